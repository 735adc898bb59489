/*
 * Runs PictureGrouper against real files in a random temp folder, which each test removes in its
 * finally block. The first test checks which files GetPictures gathers, what date each one gets
 * and their order. The second sets the groups by hand, then runs CopyFiles and DeleteFiles and
 * checks which sources survive. Private fields are read and set through reflection, so renaming
 * allPictureInfo or groupsAndFiles breaks these tests at run time rather than at compile time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace CardSharkV.Tests
{
    public class PictureGrouperTests
    {
        // A JPEG made with System.Drawing; with a date, an APP1 Exif segment holding that
        // DateTimeOriginal goes right after the SOI marker.
        static void WriteJpeg(string path, string exifDate)
        {
            byte[] jpeg;
            using (Bitmap bitmap = new Bitmap(8, 8))
            using (MemoryStream stream = new MemoryStream())
            {
                // The bitmap is encoded in memory first so its bytes can be split after the
                // two-byte SOI marker.
                bitmap.Save(stream, ImageFormat.Jpeg);
                jpeg = stream.ToArray();
            }
            MemoryStream file = new MemoryStream();
            // A JPEG must start with SOI, so only those two bytes go before the Exif segment.
            file.Write(jpeg, 0, 2);
            // With a null date no APP1 segment is written, which gives a JPEG that has no
            // DateTimeOriginal.
            if (exifDate != null)
            {
                byte[] tiff = {
                    (byte)'I', (byte)'I', 0x2A, 0, 8, 0, 0, 0,
                    1, 0, 0x69, 0x87, 4, 0, 1, 0, 0, 0, 26, 0, 0, 0, 0, 0, 0, 0,  // IFD0: Exif IFD at 26
                    1, 0, 0x03, 0x90, 2, 0, 20, 0, 0, 0, 44, 0, 0, 0, 0, 0, 0, 0 }; // DateTimeOriginal at 44
                // The trailing NUL makes a 19-character date such as 2021:07:04 10:20:30 into 20
                // bytes.
                byte[] date = Encoding.ASCII.GetBytes(exifDate + "\0");
                // The segment length counts its own two length bytes, the six-byte Exif header,
                // the 44-byte TIFF block and the date, for example 2 + 6 + 44 + 20 = 72.
                int length = 2 + 6 + tiff.Length + date.Length;
                // This is the APP1 marker, followed by the length in big-endian order, high byte
                // first.
                file.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }, 0, 4);
                file.Write(Encoding.ASCII.GetBytes("Exif\0\0"), 0, 6);
                file.Write(tiff, 0, tiff.Length);
                file.Write(date, 0, date.Length);
            }
            // Everything after the original SOI follows unchanged.
            file.Write(jpeg, 2, jpeg.Length - 2);
            File.WriteAllBytes(path, file.ToArray());
        }

        static List<GroupAndFile> AllPictureInfo(PictureGrouper grouper)
        {
            // This returns the grouper's own list rather than a copy, so the tests can change its
            // items in place.
            return (List<GroupAndFile>)typeof(PictureGrouper)
                .GetField("allPictureInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grouper);
        }

        [Fact]
        public void ScanDatesJpegsByExifAndOtherFilesByTimeSortedThroughSubfolders()
        {
            // A random folder name keeps repeated or parallel runs apart.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            try
            {
                WriteJpeg(Path.Combine(folder, "dated.jpg"), "2021:07:04 10:20:30");
                WriteJpeg(Path.Combine(folder, "sub", "undated.jpg"), null);
                string video = Path.Combine(folder, "sub", "clip.mov");
                File.WriteAllText(video, "video");
                // The .mov has no Exif data, so the test expects this fixed last write time as its
                // date.
                File.SetLastWriteTime(video, new DateTime(2020, 1, 2, 3, 4, 5));
                File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a picture");

                PictureGrouper grouper = new PictureGrouper();
                grouper.GetPictures(folder, null);

                List<GroupAndFile> found = AllPictureInfo(grouper);
                // The expected order is by date, oldest first: MinValue for the JPEG without Exif,
                // then the .mov's write time, then the Exif date. Files in sub are found, and
                // notes.txt is left out.
                Assert.Equal(new[] { "undated.jpg", "clip.mov", "dated.jpg" }, found.ConvertAll(f => f.FileInfo.Name));
                Assert.Equal(DateTime.MinValue, found[0].PictureDate);
                Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), found[1].PictureDate);
                Assert.Equal(new DateTime(2021, 7, 4, 10, 20, 30), found[2].PictureDate);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void DeleteAfterCopyKeepsSourcesThatCouldNotBeCopied()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string source = Path.Combine(folder, "card");
            string target = Path.Combine(folder, "target");
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(target);
            try
            {
                File.WriteAllText(Path.Combine(source, "a.mov"), "first camera");
                File.WriteAllText(Path.Combine(source, "b.mov"), "second file");
                PictureGrouper grouper = new PictureGrouper();
                grouper.GetPictures(source, null);

                // CreateGroups needs a running WPF application, so the groups are set directly.
                List<GroupAndFile> found = AllPictureInfo(grouper);
                found.ForEach(f => f.GroupName = "Trip");
                // groupsAndFiles is set to the same items in place of running CreateGroups.
                typeof(PictureGrouper).GetField("groupsAndFiles", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(grouper, new ObservableCollection<GroupAndFile>(found));
                GroupAndFile taken = found.Find(f => f.FileInfo.Name == "a.mov");
                // The path is built with backslashes, so it assumes Windows separators.
                string takenFolder = target + "\\" + taken.FullGroupName;
                Directory.CreateDirectory(takenFolder);
                // A different a.mov already sits where a.mov would be copied, so the copy collides
                // with it.
                File.WriteAllText(takenFolder + "\\a.mov", "other camera");

                // The assertions below expect the existing a.mov to be kept, and expect
                // DeleteFiles to remove only the source that was actually copied.
                grouper.CopyFiles(target, null);
                grouper.DeleteFiles(null);

                GroupAndFile copied = found.Find(f => f.FileInfo.Name == "b.mov");
                Assert.Equal("second file", File.ReadAllText(target + "\\" + copied.FullGroupName + "\\b.mov"));
                Assert.False(File.Exists(Path.Combine(source, "b.mov")));
                Assert.Equal("first camera", File.ReadAllText(Path.Combine(source, "a.mov")));
                Assert.Equal("other camera", File.ReadAllText(takenFolder + "\\a.mov"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}

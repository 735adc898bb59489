/*
 * Scans a folder tree for photo, raw and video files, gives each one a date, sorts them by date
 * and splits the sorted list into named groups wherever the time between consecutive files is
 * longer than a gap in minutes. Calls must run in order: GetPictures fills the shared
 * allPictureInfo list, CreateGroups rebuilds groupsAndFiles and groups from it, and CopyFiles and
 * DeleteFiles work on groupsAndFiles. Both lists hold the same entry objects, so a rename made
 * through allPictureInfo also shows in groupsAndFiles. Each long step has a DoWork wrapper for a
 * BackgroundWorker and reports percent progress when it is given a worker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using gma.Drawing.ImageInfo;

namespace CardSharkV
{
    /// <summary>
    /// Orders by PictureDate only; List.Sort is unstable, so files with equal dates may come out in
    /// any order.
    /// </summary>
    class ExifDateComparer : IComparer<GroupAndFile>
    {
        public int Compare(GroupAndFile x, GroupAndFile y)
        {
            return x.PictureDate.CompareTo(y.PictureDate);
        }
    }

    class FileNameComparer : IComparer
    {
        int IComparer.Compare(Object x, Object y)
        {
            string strX = ((FileInfo)x).Name;
            string strY = ((FileInfo)y).Name;
            return (new CaseInsensitiveComparer().Compare(strX, strY));
        }
    }

    class DirectoryNameComparer : IComparer
    {
        int IComparer.Compare(Object x, Object y)
        {
            string strX = ((DirectoryInfo)x).Name;
            string strY = ((DirectoryInfo)y).Name;
            return (new CaseInsensitiveComparer().Compare(strX, strY));
        }
    }

    class GroupAndFile
    {
        string groupName;
        FileInfo fileInfo;
        DateTime pictureDate;

        public string FullGroupName
        {
            get
            {
                return GroupPath + GroupName;
            }
        }

        /// <summary>
        /// Builds a relative path of year, then year_month, then day, followed by a trailing space;
        /// for example month 7, day 4 ends in _07\04 plus a space, so FullGroupName reads as the
        /// day folder name followed by the group name.
        /// </summary>
        public string GroupPath
        {
            get
            {
                return string.Format("{0:0000}\\{1:0000}_{2:00}\\{3:00} ", PictureDate.Year, PictureDate.Year, PictureDate.Month, PictureDate.Day);
            }
        }

        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        public FileInfo FileInfo
        {
            get { return fileInfo; }
            set { fileInfo = value; }
        }

        public DateTime PictureDate
        {
            get { return pictureDate; }
            set { pictureDate = value; }
        }

        public GroupAndFile(FileInfo file, DateTime pDate)
        {
            this.GroupName = "";
            this.FileInfo = file;
            this.PictureDate = pDate;
        }

    }

    class PictureGrouper
    {
        ObservableCollection<GroupAndFile> groupsAndFiles;
        ObservableCollection<string> groups;
        IComparer myDirectoryNameComparer;
        /// <summary>
        /// Date of the previous file during grouping; each next file is compared against it to
        /// decide where a new group starts.
        /// </summary>
        private DateTime lastImageTime;
        int groupNumber;
        string currentGroupName;
        
        List<GroupAndFile> allPictureInfo;
        HashSet<GroupAndFile> copiedFiles = new HashSet<GroupAndFile>();

        /// <summary>
        /// Patterns for non-JPEG files, which are dated by last write time instead of by picture
        /// data; a three-letter extension pattern in GetFiles also matches longer extensions such
        /// as .tiff.
        /// </summary>
        string[] otherFileExtensions = { "*.avi", "*.thm", "*.mov", "*.mpg", // video files
                                           "*.crw", "*.cr2", 
                                           "*.arw", "*.srf", "*.sr2", "*.bay", 
                                           "*.dcs", "*.dcr", "*.drf", "*.k25", "*.kdc", 
                                           "*.tif", "*.dng", "*.erf", "*.mrw", "*.nef", 
                                           "*.nrw", "*.orf", "*.ptx", "*.pef", "*.pxn", 
                                           "*.raf", "*.rw2", "*.raw", "*.rw1", "*.x3f" };

        public ObservableCollection<GroupAndFile> GroupsAndFiles
        {
            get { return groupsAndFiles; }
        }

        public ObservableCollection<string> Groups
        {
            get { return groups; }
        }

        public PictureGrouper()
        {

            ResetGroups();
            myDirectoryNameComparer = new DirectoryNameComparer();

            allPictureInfo = new List<GroupAndFile>();
        }

        /// <summary>
        /// Replaces both collections with new instances instead of clearing them, so any view bound
        /// to the old ones must read GroupsAndFiles and Groups again.
        /// </summary>
        private void ResetGroups()
        {
            groupsAndFiles = new ObservableCollection<GroupAndFile>();
            groups = new ObservableCollection<string>();
            // Starts one day after DateTime.MinValue; a first file dated more than the gap after
            // it opens a new group, so numbering normally begins at 1, not 0.
            lastImageTime = DateTime.MinValue + TimeSpan.FromDays(1);
        }

        /// <summary>
        /// DoWork handler; e.Argument must be the folder path string. When a worker is given,
        /// WorkerReportsProgress must be enabled or ReportProgress throws.
        /// </summary>
        public void GetPicturesAsync(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            string folderName = (string)e.Argument;

            GetPictures(folderName, worker);

        }
        public void GetPictures(string folderName, BackgroundWorker worker)
        {

            allPictureInfo = new List<GroupAndFile>();

            ScanFolder(folderName, worker);

            SortByTime();
        }

        /// <summary>
        /// Adds each file with its last write time as its date and continues the count from
        /// currentWorkCompleted, so the percentage carries on from the JPEG pass.
        /// </summary>
        int CollectFiles(BackgroundWorker worker, List<FileInfo> allFiles, int totalWork, int currentWorkCompleted)
        {
            foreach (FileInfo fi in allFiles)
            {
                DateTime otherDate = fi.LastWriteTime;
                GroupAndFile gaf = new GroupAndFile(fi, otherDate);
                allPictureInfo.Add(gaf);

                currentWorkCompleted++;
                if (worker != null)
                {
                    // Example: 3 of 8 files done gives 3/8*100 = 37.5, truncated to 37; with no
                    // files the loop never runs, so there is no division by zero.
                    int progress = (int)(((float)currentWorkCompleted / totalWork) * 100);
                    worker.ReportProgress(progress);
                }
            }
            return currentWorkCompleted;
        }

        void ScanFolder(string folderName, BackgroundWorker worker)
        {
            DirectoryInfo dinfo = new DirectoryInfo(folderName);

            // All subdirectories are searched; JPEGs take their date from the DTOrig value of
            // Info, and the other file types fall back to file time.
            FileInfo[] jpgFiles = dinfo.GetFiles("*.jpg", System.IO.SearchOption.AllDirectories);

            List<FileInfo> otherFiles = new List<FileInfo>();

            foreach (string otherExtension in otherFileExtensions)
            {
                FileInfo[] otherTypes = dinfo.GetFiles(otherExtension, System.IO.SearchOption.AllDirectories);
                foreach (FileInfo fi in otherTypes)
                {
                    otherFiles.Add(fi);
                }
            }

            // The total is known before any dating starts, so progress covers both passes as a
            // single 0 to 100 range.
            int totalWork = jpgFiles.Length + otherFiles.Count;

            int currentWorkCompleted = 0;

            foreach (FileInfo fi in jpgFiles)
            {
                Info info = new Info(fi.FullName);
                DateTime tOrigDate = info.DTOrig;

                GroupAndFile gaf = new GroupAndFile(fi, tOrigDate);
                allPictureInfo.Add(gaf);

                currentWorkCompleted++;
                if (worker != null)
                {
                    int progress = (int)(((float)currentWorkCompleted / totalWork) * 100);
                    worker.ReportProgress(progress);
                }
            }

            CollectFiles(worker, otherFiles, totalWork, currentWorkCompleted);

        }

        void SortByTime()
        {
            allPictureInfo.Sort(new ExifDateComparer());
        }
        /// <summary>
        /// e.Argument must be a boxed int giving the gap in minutes.
        /// </summary>
        public void CreateGroupsAsync(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            int groupGapTime = (int)e.Argument;

            CreateGroups(groupGapTime, worker);

        }
        public void CreateGroups(int groupGapTime, BackgroundWorker worker)
        {
            ResetGroups();

            groupNumber = 0;
            // The group name format comes from application resources and falls back to a two-digit
            // pattern when it is missing or empty; this reads Application.Current, so the method
            // needs a running WPF application.
            string groupFillString = Application.Current.Resources["strGroupFill"] as string;
            if (String.IsNullOrEmpty(groupFillString))
            {
                groupFillString = "Group{0:00}";
            }
            currentGroupName = string.Format(groupFillString, groupNumber);
            int totalWork = allPictureInfo.Count;
            int currentWork = 0;

            foreach (GroupAndFile gaf in allPictureInfo)
            {
                DateTime compareDate = gaf.PictureDate;

                TimeSpan difference = compareDate - lastImageTime;
                // Strictly greater: with a 30-minute gap, files at 10:00, 10:20 and 11:00 give
                // differences of 20 and 40 minutes, so the first two share a group and 11:00
                // starts the next; a difference of exactly 30 would not split.
                if (difference > TimeSpan.FromMinutes(groupGapTime))
                {
                    groupNumber++;
                    currentGroupName = string.Format(groupFillString, groupNumber);
                }

                gaf.GroupName = currentGroupName;
                groupsAndFiles.Add(gaf);

                // Groups keeps the order in which names first appear, with no duplicates, and
                // that order is chronological because the list was sorted.
                if (!groups.Contains(gaf.GroupName))
                {
                    groups.Add(gaf.GroupName);
                }

                lastImageTime = compareDate;

                currentWork++;
                if (worker != null)
                {
                    int progress = (int)(((float)currentWork / totalWork) * 100);
                    worker.ReportProgress(progress);
                }
            }
        }

        /// <summary>
        /// Does nothing when newName is already a group, so names stay unique; oldName must be in
        /// Groups, because otherwise IndexOf gives -1 and Insert throws.
        /// </summary>
        public void RenameGroup(string oldName, string newName)
        {
            if (!groups.Contains(newName))
            {
                // Renames through allPictureInfo, which holds the same objects as groupsAndFiles,
                // then puts the new name at the old position in Groups.
                foreach (GroupAndFile gaf in allPictureInfo)
                {
                    if (gaf.GroupName == oldName) gaf.GroupName = newName;
                }
                int oldIndex = groups.IndexOf(oldName);
                groups.Remove(oldName);
                groups.Insert(oldIndex, newName);
            }
        }

        /// <summary>
        /// Returns the path of the first file in the group, or an empty string when none matches;
        /// later files of a group that spans midnight go to other day folders when copied.
        /// </summary>
        public string GetFullGroupNameForDisplay(string groupName)
        {
            foreach (GroupAndFile gaf in groupsAndFiles)
            {
                if (gaf.GroupName == groupName)
                {
                    return gaf.FullGroupName;
                }
            }
            return "";
        }

        public void CopyFilesAsync(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            string destinationBaseFolder = (string)e.Argument;

            CopyFiles(destinationBaseFolder, worker);
        }
        public void CopyFiles(string destinationBaseFolder, BackgroundWorker worker)
        {
            int totalWork = groupsAndFiles.Count;
            int currentWork = 0;
            copiedFiles = new HashSet<GroupAndFile>();

            foreach (GroupAndFile gaf in groupsAndFiles)
            {
                // Each file uses its own date in the path, so one group can be copied into several
                // day folders.
                string fullDestinationFolder = destinationBaseFolder + "\\" + gaf.FullGroupName;

                try
                {
                    // Errors are ignored; if the folder is missing, the copy below fails and the
                    // source is kept.
                    Directory.CreateDirectory(fullDestinationFolder);
                }
                catch
                {

                }

                string source = gaf.FileInfo.FullName;
                string fullDestinationFileName = fullDestinationFolder + "\\" + gaf.FileInfo.Name;

                try
                {
                    // File.Copy does not overwrite, so a file already at the destination makes it
                    // throw; the existing file is kept and the source is not marked as copied.
                    File.Copy(source, fullDestinationFileName);
                    copiedFiles.Add(gaf);
                }
                catch
                {

                }

                currentWork++;
                if (worker != null)
                {
                    int progress = (int)(((float)currentWork / totalWork) * 100);
                    worker.ReportProgress(progress);
                }
            }
        }
        /// <summary>
        /// Deletes the source files that the last CopyFiles copied; the others are kept. Failures
        /// are ignored, and every file in groupsAndFiles is counted for progress.
        /// </summary>
        public void DeleteFiles(BackgroundWorker worker)
        {
            int totalWork = groupsAndFiles.Count;
            int currentWork = 0;

            foreach( GroupAndFile gaf in this.groupsAndFiles)
            {
                string fullFileName = gaf.FileInfo.FullName;
                try
                {
                    if (copiedFiles.Contains(gaf))
                    {
                        System.IO.File.Delete(fullFileName);
                    }
                }
                catch
                {

                }
                currentWork++;
                if (worker != null)
                {
                    int progress = (int)(((float)currentWork / totalWork) * 100);
                    worker.ReportProgress(progress);
                }
            }
        }


    }
}

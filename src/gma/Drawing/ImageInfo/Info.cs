/*
 * Reads a picture's EXIF original date (DateTimeOriginal, property 0x9003). DTOrig is
 * DateTime.MinValue when the file has no such date or can't be read as an image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;

namespace gma.Drawing.ImageInfo
{
    public class Info
    {
        private const int DateTimeOriginalId = 0x9003;
        private DateTime dtOrig = DateTime.MinValue;

        public Info(string fileName)
        {
            try
            {
                using (Image image = Image.FromFile(fileName))
                {
                    PropertyItem item = image.GetPropertyItem(DateTimeOriginalId);
                    string text = Encoding.ASCII.GetString(item.Value).TrimEnd('\0');
                    dtOrig = DateTime.ParseExact(text, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                // Mono reports a missing property with a plain Exception, Windows with ArgumentException;
                // either way DTOrig keeps DateTime.MinValue.
            }
        }

        public DateTime DTOrig
        {
            get { return dtOrig; }
        }
    }
}

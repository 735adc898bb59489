/*
 * Turns a bound file path into an image for display: a path ending in .jpg yields the thumbnail
 * embedded in the JPEG, or else a bitmap decoded 100 pixels wide, and any other value yields null.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace CardSharkV
{
    public class FileToThumbnailConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Null, empty or non-.jpg input falls through to the final null, so the binding shows no
        /// image.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strFilePath = value as string;
            if (strFilePath != null)
            {
                if (strFilePath.Length > 0)
                {
                    if (strFilePath.ToLower().EndsWith(".jpg"))
                    {
                        Uri imageFileUri = new Uri(strFilePath);
                        BitmapDecoder decoder = new JpegBitmapDecoder(imageFileUri, BitmapCreateOptions.DelayCreation, BitmapCacheOption.Default);
                        // Only the first frame is checked, and its embedded thumbnail is used when
                        // the file carries one.
                        if (decoder.Frames[0].Thumbnail != null)
                        {
                            return decoder.Frames[0].Thumbnail;
                        }
                        BitmapImage source = new BitmapImage();
                        source.BeginInit();
                        source.UriSource = new Uri(strFilePath);
                        // Without an embedded thumbnail the file is decoded at 100 pixels wide,
                        // and because only the width is set the height keeps the aspect ratio.
                        source.DecodePixelWidth = 100;
                        source.CreateOptions = BitmapCreateOptions.DelayCreation;
                        source.CacheOption = BitmapCacheOption.Default;
                        source.EndInit();
                        return source;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Conversion is one-way; nothing turns an image back into a path.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}

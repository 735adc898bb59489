/*
 * Builds the per-user application data path by appending two fixed folder names under the roaming
 * ApplicationData folder, ending with a separator; the path is rebuilt on each read and the folder
 * is never created here.
 */
using System;
using System.IO;

namespace CardSharkV
{
    public class AppDataInfo
    {
        public static string AppDataPath
        {
            get
            {
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string applicationFolderPath = appDataPath
                    + Path.DirectorySeparatorChar + "DorvaRel" + Path.DirectorySeparatorChar + "CardSharkV" + Path.DirectorySeparatorChar;
                return applicationFolderPath;
            }
        }
    }
}

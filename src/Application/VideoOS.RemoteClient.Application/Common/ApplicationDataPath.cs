using System;
using System.IO;
using VideoOS.Configuration;

namespace VideoOS.RemoteClient.Application.Common
{
    /// <summary>
    /// Paths of the product's files in the application-data folders.
    /// </summary>
    public static class ApplicationDataPath
    {
        /// <summary>
        /// The path of a file in the user's application-data folder of the product; the folder is made when missing.
        /// </summary>
        public static string BuildApplicationDataFilePath(string file)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AssemblyInfo.FullDescription);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, file);
        }

        /// <summary>
        /// The path of a file in a folder of the product's common application-data folder.
        /// </summary>
        public static string BuildCommonApplicationDataFilePath(string folder, string file)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AssemblyInfo.FullDescription, folder, file);
        }
    }
}

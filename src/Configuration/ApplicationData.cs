using System;
using System.IO;

namespace Torritix.Enterprise.Client.Framework.Configuration
{
    /// <summary>
    /// Folders of the product.
    /// </summary>
    public static class ApplicationData
    {
        /// <summary>
        /// The running program's folder.
        /// </summary>
        public static string InstallFolder
        {
            get { return AppContext.BaseDirectory; }
        }

        /// <summary>
        /// The path of the file in the product's folder under the user's local application data;
        /// the folder is created when missing.
        /// </summary>
        public static string GetLocalPathName(string fileName)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Torritix", "Enterprise Client");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, fileName);
        }
    }
}

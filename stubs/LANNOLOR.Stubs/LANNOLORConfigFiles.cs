// Stand-in for the maker's installation settings (LANNOLOR.DHIfl.LANNOLORConfigFiles).
using System.IO;

namespace LANNOLOR.DHIfl
{
    public static class LANNOLORConfigFiles
    {
        /// <summary>
        /// The installation root of the running program: the folder above the one that holds the
        /// library.
        /// </summary>
        public static string GetInstallationRoot()
        {
            string folder = Path.GetDirectoryName(typeof(LANNOLORConfigFiles).Assembly.Location);
            return Path.GetDirectoryName(folder) ?? folder;
        }
    }
}

using System.IO;

namespace ELVAZO.NetworkClient.Resources
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Leert einen Ordner; der Ordner selbst bleibt bestehen.
        /// </summary>
        /// <param name="path">Der Ordner</param>
        /// <param name="deleteSubFolders">Auch die Unterordner mit ihrem Inhalt löschen</param>
        public static void DeleteFilesFromFolder(string path, bool deleteSubFolders)
        {
            if (!Directory.Exists(path))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(path))
            {
                File.Delete(file);
            }
            if (deleteSubFolders)
            {
                foreach (string folder in Directory.GetDirectories(path))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}

using System.IO;

namespace ELVAZO.NetworkClient.Resources
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Leert einen Ordner; der Ordner selbst bleibt bestehen (fehlt er, wird er angelegt, z.B. für das Update).
        /// </summary>
        /// <param name="path">Der Ordner</param>
        /// <param name="deleteSubFolders">Auch die Unterordner mit ihrem Inhalt löschen</param>
        public static void DeleteFilesFromFolder(string path, bool deleteSubFolders)
        {
            Directory.CreateDirectory(path);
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

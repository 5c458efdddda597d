// Stand-in for Shell32's Shell.Application (Microsoft Shell Controls and Automation): folders and file details read from the file system.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Shell32
{
    public interface Shell
    {
        Folder NameSpace(object vDir);
    }

    [ProgId("Shell.Application")]
    public class ShellClass : Shell
    {
        public Folder NameSpace(object vDir)
        {
            var directory = new DirectoryInfo(Convert.ToString(vDir));
            return directory.Exists ? new FileSystemFolder(directory) : null;
        }
    }

    internal class FileSystemFolder : Folder
    {
        private readonly DirectoryInfo directory;

        public FileSystemFolder(DirectoryInfo directory)
        {
            this.directory = directory;
        }

        public string Title
        {
            get { return directory.Name; }
        }

        public FolderItem ParseName(string bName)
        {
            var file = new FileInfo(Path.Combine(directory.FullName, bName));
            return file.Exists ? new FileSystemFolderItem(file) : null;
        }

        public string GetDetailsOf(object vItem, int iColumn)
        {
            var file = ((FileSystemFolderItem)vItem).File;
            switch (iColumn)
            {
                case 0: return file.Name;
                // The size is a raw byte count here, where the Windows shell gives a formatted
                // size such as "12 KB".
                case 1: return file.Length.ToString();
                case 3: return file.LastWriteTime.ToString("g");
                case 4: return file.CreationTime.ToString("g");
                case 5: return file.LastAccessTime.ToString("g");
                // the file system keeps no document title: the name without its extension stands for it
                case 21: return Path.GetFileNameWithoutExtension(file.Name);
                // Column 2, the item type in the Windows shell, gives an empty string in this
                // stub.
                default: return "";
            }
        }
    }

    internal class FileSystemFolderItem : FolderItem
    {
        public FileSystemFolderItem(FileInfo file)
        {
            File = file;
        }

        public FileInfo File { get; private set; }

        public string Name
        {
            get { return File.Name; }
            set { File.MoveTo(Path.Combine(File.DirectoryName, value)); }
        }
    }
}

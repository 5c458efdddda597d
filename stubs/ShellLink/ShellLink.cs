// Stand-in for vbAccelerator.Components.Shell.ShellLink (Windows .lnk shortcuts): writes a freedesktop.org desktop entry under the shortcut's file name.
using System.IO;
using System.Text;

namespace vbAccelerator.Components.Shell
{
    public class ShellLink
    {
        public enum LinkDisplayMode
        {
            edmNormal
        }

        public string ShortCutFile { get; set; }
        public string Target { get; set; }
        public string Arguments { get; set; }
        public string Description { get; set; }
        public string IconPath { get; set; }
        /// <summary>
        /// This stub never writes DisplayMode into the entry; the vbAccelerator class stores it as
        /// the shortcut's show command.
        /// </summary>
        public LinkDisplayMode DisplayMode { get; set; }
        public string AppUserModelID { get; set; }

        public void Save()
        {
            var entry = new StringBuilder();
            entry.AppendLine("[Desktop Entry]");
            entry.AppendLine("Name=" + (string.IsNullOrEmpty(Description) ? Path.GetFileNameWithoutExtension(ShortCutFile) : Description));
            if (string.IsNullOrEmpty(Arguments))
            {
                // a document or folder: the desktop opens it with its own application
                entry.AppendLine("Type=Link");
                entry.AppendLine("URL=file://" + Target);
            }
            else
            {
                entry.AppendLine("Type=Application");
                entry.AppendLine("Exec=" + (Target.EndsWith(".exe") ? "mono " : "") + "\"" + Target + "\" " + Arguments);
            }
            if (!string.IsNullOrEmpty(IconPath))
            {
                entry.AppendLine("Icon=" + IconPath);
            }
            File.WriteAllText(ShortCutFile, entry.ToString());
        }
    }
}

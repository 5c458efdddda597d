/*
 * Reads the Lotus Notes folder from the "path" value under HKLM\SOFTWARE\Lotus\Notes. It returns
 * an empty string when the key is absent. When reading fails, it shows a message and also returns
 * empty.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ELVAZO.NetworkClient.NotesMail
{
    static class RegistryReader
    {
        public static String ReadRegistry()
        {
            RegistryKey rk = null;
            string path = "";

            Application.DoEvents();

            try
            {
                rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Lotus\\Notes");
                if (rk != null)
                {
                    // If the key exists but has no "path" value, GetValue returns null and
                    // ToString throws. Control then reaches the catch.
                    path = rk.GetValue("path").ToString();
                }
            }
            catch
            {
                MessageBox.Show(null,"Lotus Notes ist nicht installiert",
                    "Lotus Notes", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return "";
            }

            return path;
        }
    }
}

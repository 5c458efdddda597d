/*
 * Connects the session to a separate tray program that keeps a login. DDEHelper reads the stored
 * login back, and the tray is started with the login as command-line arguments to store one or
 * shut down to forget it. GetRememberedLoginData copies values into the session only after the
 * named configuration has been read, so a false result leaves the session unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ELVAZO.NetworkClient.Model;

namespace ELVAZO.NetworkClient.Resources.LegacyResources
{
    internal static class ELVAZOTray
    {
        public static bool HasRememberedLoginData(SessionData sessionData)
        {
            // Only whether the tray answers over DDE is checked; the session passed in is not
            // used.
            var login = DDEHelper.GetLoginFromDDE();
            if (login != null)
            {
                return true;
            }

            return false;
        }

        public static bool GetRememberedLoginData(SessionData sessionData)
        {
            var login = DDEHelper.GetLoginFromDDE();
            if (login != null)
            {
                var clientConfig = VB6Environement.ReadConfiguration(login.config);
                if (clientConfig != null)
                {
                    sessionData.ConfigClient = clientConfig;
                    sessionData.LoginUserId = login.userid;
                    sessionData.LoginPassword = login.password;
                    return true;
                }
            }

            return false;
        }

        public static void RememberLogin(SessionData sessionData)
        {
            // User id and password are trimmed, but the configuration name is not. Each argument
            // is quoted on its own, so spaces or quotes inside a value cannot split it or merge it
            // with another.
            var path = Path.Combine(VB6Environement.GetEnvironmentPath(), "ELVAZOTray.exe");
            Process.Start(path, QuoteArgument(sessionData.LoginUserId.Trim()) + " " + QuoteArgument(sessionData.LoginPassword.Trim()) + " " + QuoteArgument(sessionData.ConfigClient.Name));
        }

        /// <summary>
        /// Follows the Windows command-line parsing rules. Backslashes stay literal unless a quote
        /// follows them; in that case they are doubled and one more is added to escape the quote.
        /// Backslashes before the closing quote are also doubled. For example, x y\ becomes "x y\\"
        /// and a"b becomes "a\"b". An empty value becomes "" so the argument position is kept.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            value = value ?? string.Empty;
            if (value.Length > 0 && value.IndexOfAny(new[] { ' ', '\t', '\n', '\v', '"' }) < 0)
            {
                return value;
            }

            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2).Append('"');
            return sb.ToString();
        }

        public static void ClearRememberedLogin(SessionData sessionData)
        {
            var elvazoTray = Process.GetProcessesByName("ELVAZOTray").FirstOrDefault();
            if (elvazoTray != null)
            {
                // A tray without a main window gets no close message, and one that does not close
                // would be waited for forever: it is ended.
                if (!elvazoTray.CloseMainWindow() || !elvazoTray.WaitForExit(5000))
                {
                    elvazoTray.Kill();
                }
                // Waits without a limit after the close or kill, so the tray is gone before the
                // caller continues.
                elvazoTray.WaitForExit();
            }
        }
    }
}

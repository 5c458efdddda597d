/*
 * Lists the files in a log folder, keeps the 1000 whose full paths sort highest, and opens each
 * one as a session. A missing folder gives an empty list. A file that cannot be opened is logged
 * and shown in a warning box, and the rest are still read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using log4net;
using System.Reflection;

namespace ELVAZO.NetworkClient.Debug
{
    internal class ElvazoSessionReader

    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Returns at most 1000 sessions, newest first by file name, relying on names that sort by
        /// their time stamp.
        /// </summary>
        internal static List<ElvazoSession> GetLast1000Sessions(string logPath)
        {
            var result = new List<ElvazoSession>();
            if (Directory.Exists(Environment.ExpandEnvironmentVariables(logPath)))
            {
                // The path may contain environment variables such as %APPDATA%.
                var files = Directory.EnumerateFiles(Environment.ExpandEnvironmentVariables(logPath));
                // Sorting is by the whole path string, so the names must share one fixed-width
                // stamp for this to mean newest first.
                var last1000 = files.OrderByDescending(x => x).Take(1000);
                foreach (var sessionFile in last1000)
                {
                    try
                    {
                        // Each session opens its file and holds it open, so up to 1000 files stay
                        // open at once.
                        result.Add(new ElvazoSession(sessionFile));
                    }
                    catch (Exception e)
                    {
                        logger.Error("Error getting ElvazoSession from file " + sessionFile, e);
                        MessageBox.Show("Error getting ElvazoSession from file " + sessionFile, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    }
                }
            }
            return result;
        }
    }
}

/*
 * Lists the log sessions found in the configured log folder, keeps polling the ones still running,
 * and opens a tab per session that shows its parsed log lines. sessionList is filled once in
 * DebugForm_Load, activeSessions holds the list rows the timer polls, and openSessionTabs holds
 * every session tab page after the fixed overview tab at index 0. New log files reach the list
 * through the file watcher, and new lines reach a tab only through AppendLog, which consumes them
 * from the session. Menu commands open Explorer, close tabs, print timing statistics built by
 * CalculatePerformanceData, and upload abnormally ended logs on a BackgroundWorker.
 */
using log4net;
using log4net.Config;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
namespace ELVAZO.NetworkClient.Debug
{
    internal partial class DebugForm : Form
    {
        /// <summary>
        /// Logger named after the declaring type; used for watcher failures and per-file upload
        /// failures.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Assigned once in DebugForm_Load and not extended by the file watcher, so the counts and
        /// total size in the overview status bar reflect the load-time list. UpdateStatusbar needs
        /// it to be non-null.
        /// </summary>
        List<ElvazoSession> sessionList = null;
        /// <summary>
        /// Rows whose session was still active when created; timer_Tick polls them and drops each
        /// one once its session stops being active.
        /// </summary>
        List<ListViewItem> activeSessions = new List<ListViewItem>();
        /// <summary>
        /// Session tab pages only; each page's Tag holds its ucElvazoSession, which the casts in
        /// AddTab and AppendLog rely on. AddTab is the only method that adds pages here, so that
        /// holds.
        /// </summary>
        List<TabPage> openSessionTabs = new List<TabPage>();
        /// <summary>
        /// Created anew for each upload run; the progress and completion handlers of bwLogUploader
        /// write to it.
        /// </summary>
        UploadForm uploadForm = null;
        internal DebugForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Every session row is inserted at index 0, so iterating the list in reverse leaves the
        /// rows in the same order as sessionList. The watcher path and the timer are set only after
        /// the initial rows exist, so polling and file events never run against an empty list.
        /// </summary>
        private void DebugForm_Load(object sender, EventArgs e)
        {
            sessionList = ElvazoSessionReader.GetLast1000Sessions(Properties.Settings.Default.LogPath);
            foreach (ElvazoSession session in sessionList.Reverse<ElvazoSession>())
            {
                CreateNew(session);
            }
            // Date, size and file columns are fitted to their content first; listView_SizeChanged
            // then gives column 5 whatever width is left.
            listView.AutoResizeColumn(0, ColumnHeaderAutoResizeStyle.ColumnContent);
            listView.AutoResizeColumn(4, ColumnHeaderAutoResizeStyle.ColumnContent);
            listView.AutoResizeColumn(5, ColumnHeaderAutoResizeStyle.ColumnContent);
            listView_SizeChanged(this, EventArgs.Empty);
            UpdateStatusbar();
            // The designer limits the watcher to file-name changes and sets SynchronizingObject to
            // this form, so fileSystemWatcher_Created runs on the UI thread and may touch the list
            // directly.
            fileSystemWatcher.Path = System.Environment.ExpandEnvironmentVariables(Properties.Settings.Default.LogPath);
            timer.Enabled = true;
        }
        /// <summary>
        /// A session that cannot be built from the new file is logged and left out of the list,
        /// without ending the watcher.
        /// </summary>
        private void fileSystemWatcher_Created(object sender, FileSystemEventArgs e)
        {
            try
            {
                ElvazoSession session = new ElvazoSession(e.FullPath);
                CreateNew(session);
            }
            catch (Exception ex)
            {
                logger.Error("Unable to create new ElvazoSession from File " + e.FullPath, ex);
            }
        }
        /// <summary>
        /// With no Interval set in the designer, this runs at the Windows Forms Timer default of
        /// 100 ms. A row is refreshed and its new lines appended only when ReadInfo reports true.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            for (int i = 0; i < activeSessions.Count; i++)
            {
                ElvazoSession session = activeSessions[i].Tag as ElvazoSession;
                if (session != null)
                {
                    if (session.ReadInfo())
                    {
                        FillItem(activeSessions[i], session);
                        AppendLog(session);
                        if (!session.StillActive)
                        {
                            // Decrementing i after removal keeps the next row from being skipped.
                            // For rows [A,B,C], if A ends at i=0, i becomes -1, the loop raises it
                            // to 0, and B, now at index 0, is checked next.
                            activeSessions.Remove(activeSessions[i]);
                            i--;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// For a session that already has a tab, AddTab does nothing, so the existing tab is not
        /// selected.
        /// </summary>
        private void listView_DoubleClick(object sender, EventArgs e)
        {
            if (listView.SelectedItems.Count > 0)
            {
                ElvazoSession session = listView.SelectedItems[0].Tag as ElvazoSession;
                AddTab(session);
            }
        }
        /// <summary>
        /// Also called once from DebugForm_Load after the other columns are auto-sized.
        /// </summary>
        private void listView_SizeChanged(object sender, EventArgs e)
        {
            listView.Columns[5].Width = listView.Width 
                - listView.Columns[0].Width - listView.Columns[1].Width - listView.Columns[2].Width - listView.Columns[3].Width - listView.Columns[4].Width
                - 25; //25px scrollbar
        }
        private void inExplorerZeigenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The overview acts on the selected list row and does nothing without one; any other
            // tab acts on the session it shows.
            if (tabControl.SelectedIndex == 0)
            {
                if (listView.SelectedItems.Count > 0)
                {
                    ElvazoSession session = listView.SelectedItems[0].Tag as ElvazoSession;
                    // The path is quoted so that folders with spaces still work with /select; without
                    // explorer.exe (Mono) the folder is handed to the desktop.
                    ShowInFolder(session.File);
                }
            }
            else
            {
                // Every tab after the overview carries its ucElvazoSession in Tag.
                ucElvazoSession ucSession = tabControl.SelectedTab.Tag as ucElvazoSession;
                ElvazoSession session = ucSession.ElvazoSession;
                ShowInFolder(session.File);
            }
        }
        /// <summary>
        /// On Unix only the containing directory can be opened; elsewhere explorer.exe is given the
        /// file itself with /select.
        /// </summary>
        private static void ShowInFolder(string file)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                System.Diagnostics.Process.Start("xdg-open", "\"" + Path.GetDirectoryName(file) + "\"");
            else
                System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + file + "\"");
        }
        /// <summary>
        /// Index 0, the overview, can never be closed.
        /// </summary>
        private void schliessenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tabControl.SelectedIndex != 0)
            {
                TabPage page = tabControl.SelectedTab;
                ucElvazoSession ucSession = page.Tag as ucElvazoSession;
                // Once the page leaves openSessionTabs, AppendLog finds no page for this session
                // and stops consuming its lines. The reset makes a tab opened later for the same
                // session start reading from the reset position.
                ucSession.ElvazoSession.ResetReadPos();
                openSessionTabs.Remove(page);
                tabControl.TabPages.Remove(page);
            }
        }
        private void beendenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void kopierenToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// The status bar text depends on which tab is selected, so it is rebuilt on every switch.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateStatusbar();
        }
        /// <summary>
        /// The overview pools every listed session; a session tab prints a per-screen breakdown and
        /// opens the analyzer window. All statistics go to the console.
        /// </summary>
        private void performanceAnalyseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tabControl.SelectedIndex == 0)
            {
                List<PerformanceSession> psessions = new List<PerformanceSession>();
                foreach (ListViewItem item in listView.Items)
                {
                    ElvazoSession session = item.Tag as ElvazoSession;
                    if (session != null)
                    {
                        // Each file is read into a new ElvazoSession, so the analysis does not
                        // share a read position with the instance the list and tabs use.
                        ElvazoSession freshSession = new ElvazoSession(session.File);
                        PerformanceSession asession = CalculatePerformanceData(freshSession);
                        // CalculatePerformanceData returns null when the file has a START line
                        // other than "START SESSION"; such sessions are left out of the totals.
                        if (asession != null)
                        {
                            psessions.Add(asession);
                        }
                    }
                }
                // Entries of all sessions and screens are flattened and grouped by type. Each
                // group holds at least one entry, so Average, Min and Max always have input. Times
                // are aggregated in milliseconds and turned back into TimeSpan for printing.
                var entries = psessions.SelectMany(x => x.Screens.SelectMany(y => y.Entries));
                foreach (var group in entries.GroupBy(z => z.EntryType))
                {
                    Console.WriteLine("{0} - Avg {1}, Min {2}, Max {3}, Total {4}, Count {5}"
                        , group.Key
                        , TimeSpan.FromMilliseconds(group.Average(x => x.Time.TotalMilliseconds))
                        , TimeSpan.FromMilliseconds(group.Min(x => x.Time.TotalMilliseconds))
                        , TimeSpan.FromMilliseconds(group.Max(x => x.Time.TotalMilliseconds))
                        , TimeSpan.FromMilliseconds(group.Sum(x => x.Time.TotalMilliseconds))
                        , group.Count());
                }
            }
            else
            {
                ucElvazoSession ucSession = tabControl.SelectedTab.Tag as ucElvazoSession;
                // Only the tab's file path is used; the ElvazoSession object the tab shows is left
                // untouched.
                ElvazoSession session = new ElvazoSession(ucSession.ElvazoSession.File);
                PerformanceSession asession =CalculatePerformanceData(session);
                if (asession == null)
                {
                    return;
                }
                // Time not covered by any entry. For example, a Duration of 10 s, a StartupTime of
                // 2 s and entries totalling 6 s print 4 s... less the 6 s, that is, 10 - 2 - 6 = 2
                // s.
                Console.WriteLine("All Uncalculated Time {0}", asession.Duration - asession.StartupTime-TimeSpan.FromMilliseconds( asession.Screens.Sum(y => y.Entries.Sum(x => x.Time.TotalMilliseconds))));
                foreach (PerformanceScreen screen in asession.Screens)
                {
                    // The same gap per screen: its end stamp minus its start stamp minus the sum
                    // of its entries.
                    Console.WriteLine("Uncalculated Screen Time {0}",screen.TimestampEnd - screen.TimestampStart-TimeSpan.FromMilliseconds(screen.Entries.Sum(x => x.Time.TotalMilliseconds)));
                    foreach (var group in screen.Entries.GroupBy(z => z.EntryType))
                    {
                        Console.WriteLine("{0} - Avg {1}, Min {2}, Max {3}, Total {4}, Count {5}"
                            , group.Key
                            , TimeSpan.FromMilliseconds(group.Average(x => x.Time.TotalMilliseconds))
                            , TimeSpan.FromMilliseconds(group.Min(x => x.Time.TotalMilliseconds))
                            , TimeSpan.FromMilliseconds(group.Max(x => x.Time.TotalMilliseconds))
                            , TimeSpan.FromMilliseconds(group.Sum(x => x.Time.TotalMilliseconds))
                            , group.Count());
                    }
                }
                // Shown modeless, so the debugger stays usable while the analyzer is open.
                PerformanceAnalyzer analyzer = new PerformanceAnalyzer();
                analyzer.Session = asession;
                analyzer.Show();
            }
        }

        /// <summary>
        /// RunWorkerAsync has to come before ShowDialog, which blocks until
        /// bwLogUploader_RunWorkerCompleted closes the dialog. Because the dialog is modal, the
        /// menu cannot start a second run while one is going.
        /// </summary>
        private void fehlerhafteLogsÜbermittelnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            uploadForm = new UploadForm();

            bwLogUploader.RunWorkerAsync();

            uploadForm.ShowDialog();
        }
        /// <summary>
        /// Runs on a worker thread and touches no controls; progress goes out through
        /// ReportProgress only. Every file gets its own try, so one failed file does not stop the
        /// rest.
        /// </summary>
        private void bwLogUploader_DoWork(object sender, DoWorkEventArgs e)
        {
            int count = 0;
            int errorupload = 0;

            bool error = false;
            // Reads the folder again rather than using sessionList. It keeps only sessions that
            // neither ended normally nor are still running.
            List<ElvazoSession> sessions = ElvazoSessionReader.GetLast1000Sessions(Properties.Settings.Default.LogPath).Where(x=>!x.NormallyEnded && !x.StillActive).ToList();
            // The percent argument carries the raw count and userState carries the total; the
            // handler uses them as Value and Maximum. For example, 3 of 8 files done sets Maximum
            // 8 and Value 3.
            bwLogUploader.ReportProgress(count, sessions.Count);
            using (WebClient client = new WebClient())
            {
                client.Credentials = new NetworkCredential("USERNAME_PLACEHOLDER", "PASSWORD_PLACEHOLDER");
                foreach (ElvazoSession session in sessions.Reverse<ElvazoSession>())
                {
                    // SearchLoginLine is called outside the try, so an exception from it ends the
                    // whole run and reaches the completion handler as e.Error.
                    UploadInfo info = session.SearchLoginLine();
                    try
                    {
                        string result = client.DownloadString(string.Format(Properties.Settings.Default.LogServiceUrl + "is_log_uploaded/?data={0}&user={1}&filename={2}", info.Data, info.User, session.Filename));

                        // Any answer other than exactly "YES" leads to an upload of the file.
                        if (result != "YES")
                        {
                            client.UploadFile(string.Format(Properties.Settings.Default.LogServiceUrl + "log_upload/?data={0}&user={1}", info.Data, info.User), session.File);
                            // Counted only after UploadFile returns without throwing, so the total
                            // reported at the end is the number of files actually sent.
                            errorupload++;
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Debug("Fehler beim Übertrages des Logs. " + session.Filename, ex);
                        error = true;
                    }
                    // The count rises for every session, whether it was uploaded, skipped as
                    // already uploaded, or failed.
                    count++;
                    bwLogUploader.ReportProgress(count, sessions.Count);
                }
            }
            e.Result = errorupload;
            // Setting Cancel makes RunWorkerCompleted see Cancelled, which is used here to report
            // that at least one file failed.
            e.Cancel = error;
        }

        /// <summary>
        /// Runs on the UI thread. Maximum is set before Value so the value stays in range; with
        /// zero sessions both are 0.
        /// </summary>
        private void bwLogUploader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            uploadForm.progressBar1.Maximum = Convert.ToInt32(e.UserState);
            uploadForm.progressBar1.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Closing the form returns ShowDialog in the menu handler. e.Error is checked first,
        /// because reading e.Result after an exception would throw. Cancelled then means at least
        /// one file failed.
        /// </summary>
        private void bwLogUploader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            uploadForm.Close();
            if (e.Error != null)
            {
                MessageBox.Show(this, "Bei der Übermittlung ist ein Fehler aufgetreten: " + e.Error.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (e.Cancelled)
            {
                MessageBox.Show(this, "Bei der Übermittlung sind Fehler aufgetreten. Es wurden nicht alles fehlerhaften Logs übermittelt.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                MessageBox.Show(this, string.Format("{0} Fehler wurden übermittelt.", e.Result), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Sub-item layout: 0 date, 1 active, 2 error, 3 debug, 4 size, 5 file. The empty sub-items
        /// 1, 2 and 4 exist only so FillItem can index them.
        /// </summary>
        private void CreateNew(ElvazoSession session)
        {
            ListViewItem item = new ListViewItem();
            item.Text = session.StartTime.ToLongDateString() + " " + session.StartTime.ToLongTimeString();
            item.SubItems.Add("");
            item.SubItems.Add("");
            item.SubItems.Add(session.Debug ? "Ja" : "Nein");
            item.SubItems.Add("");
            item.SubItems.Add(session.Filename);
            item.Tag = session;
            FillItem(item, session);
            // Insertion at the top puts the newest file from the watcher first.
            listView.Items.Insert(0, item);
            // An active session is both tracked for polling and given a tab at once; AddTab
            // selects that tab, even during load.
            if (session.StillActive)
            {
                activeSessions.Add(item);
                AddTab(session);
            }
        }
        /// <summary>
        /// Also called from timer_Tick, so the colour and the columns follow a session as it ends.
        /// </summary>
        private void FillItem(ListViewItem item, ElvazoSession session)
        {
            // Colour precedence: still active is blue; otherwise a session that did not end
            // normally is salmon; otherwise white.
            if (session.StillActive)
            {
                item.BackColor = System.Drawing.Color.LightBlue;
            }
            else if (!session.NormallyEnded)
            {
                item.BackColor = System.Drawing.Color.LightSalmon;
            }
            else
            {
                item.BackColor = System.Drawing.Color.White;
            }
            item.SubItems[1].Text = session.StillActive ? "Ja" : "Nein";
            // The error column is the inverse of NormallyEnded.
            item.SubItems[2].Text = session.NormallyEnded ? "Nein" : "Ja";
            item.SubItems[4].Text = session.FileSizeReadable;                                      
        }

        private void AddTab(ElvazoSession elvazoSession)
        {
            // Tabs are matched by session reference, so each ElvazoSession instance gets at most
            // one tab.
            if (!openSessionTabs.Any(x => ((ucElvazoSession)x.Tag).ElvazoSession == elvazoSession))
            {
                // The title carries the start time and "aktiv" or "beendet"; AppendLog rewrites it
                // once the session ends.
                TabPage page = new TabPage();
                page.Text = elvazoSession.StartTime.ToLongDateString() + " " + elvazoSession.StartTime.ToLongTimeString() + " (" + (elvazoSession.StillActive ? "aktiv" : "beendet") + ")";
                ucElvazoSession ucSession = new ucElvazoSession();
                ucSession.ElvazoSession = elvazoSession;
                ucSession.Dock = DockStyle.Fill;
                page.Tag = ucSession;
                page.Controls.Add(ucSession);
                tabControl.TabPages.Add(page);
                openSessionTabs.Add(page);
                // Loads the lines read so far into the new tab; the page must already be in
                // openSessionTabs, or AppendLog would not find it.
                AppendLog(elvazoSession);
                tabControl.SelectedTab = page;
            }
        }
        /// <summary>
        /// Does nothing for sessions without a tab, so their lines are not consumed. Each call
        /// takes only lines not yet retrieved and redraws the display once per batch.
        /// </summary>
        internal void AppendLog(ElvazoSession session)
        {
            TabPage page = openSessionTabs.FirstOrDefault(x => ((ucElvazoSession)x.Tag).ElvazoSession == session);
            if (page != null)
            {
                ucElvazoSession ucSession = page.Tag as ucElvazoSession;
                if (ucSession != null)
                {
                    string[] lines = session.RetrieveNewLines();
                    
                    foreach (string line in lines)
                    {
                        // The prefix before " - " is split on spaces, keeping its trailing space.
                        // For example, "42 t1 INFO Net - hi" gives "42","t1","INFO","Net","",
                        // which is 5 parts. Shorter prefixes, and prefixes not led by the
                        // millisecond stamp (e.g. continuation lines), are shown as raw lines.
                        int pos = line.IndexOf(" - ");
                        // pos > 0 also sends a line that begins with " - " down the raw path.
                        if (pos > 0)
                        {
                            string[] preData = line.Substring(0, pos + 1).Split(' ');
                            int ms;
                            if (preData.Length > 4 && int.TryParse(preData[0], out ms))
                            {
                                ucSession.AppendLine(ms, preData[1], preData[2], preData[3]
                                    , line.Substring(pos + 3).Replace("\t", "    "));
                            }
                            else { ucSession.AppendLine(line); }
                        }
                        else { ucSession.AppendLine(line); }
                    }
                    // Redrawing once per batch, not once per line, keeps large batches from
                    // redrawing for each line.
                    ucSession.UpdateDisplay();
                    UpdateStatusbar();
                    if (!session.StillActive)
                    {
                        // Inside this branch StillActive is false, so the rebuilt title always
                        // ends in "beendet".
                        page.Text = session.StartTime.ToLongDateString() + " " + session.StartTime.ToLongTimeString() + " (" + (session.StillActive ? "aktiv" : "beendet") + ")";
                    }
                    if (lines.Length > 0)
                    {
                        // Only the last line of the batch is checked; a marker line that is
                        // followed by other lines in the same batch does not switch tabs.
                        if (lines[lines.Length - 1].Contains("DEBUGGER") && lines[lines.Length - 1].Contains("KEY"))
                        {
                            tabControl.SelectedTab = page;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Overview: a cap message once 1000 or more sessions are loaded, otherwise active and
        /// total counts, plus the summed size of all files. Session tab: the line cap comes first,
        /// then the 1,000,000-byte file size check, then the plain line count.
        /// </summary>
        private void UpdateStatusbar()
        {
            if (tabControl.SelectedIndex == 0)
            {
                if (sessionList.Count >= 1000)
                {
                    status.Text = "Es werden nur die letzten 1000 Logeinträge angezeigt";
                }
                else
                {
                    status.Text = "" + activeSessions.Count + " aktive Sessions, " + sessionList.Count + " Logdateien insgesamt";
                }
                info.Text = ElvazoSession.GetHumanReadableFilesize(sessionList.Sum(x => x.LastFileLength)) + " insgesamt";
            }
            else
            {
                ucElvazoSession ucSession = tabControl.SelectedTab.Tag as ucElvazoSession;

                if (ucSession.LogEntryCount >= ucElvazoSession.MaxLines)
                {
                    status.Text = "Das Log umfasst mehr als 10'000 Zeilen. Es werden nur die letzten 10'000 angezeigt.";
                }
                else if (ucSession.ElvazoSession.LastFileLength > 1000000)

                {
                    status.Text = "Das Log ist grösser als 1 MB, es werden nur die letzen 1 MB angezeigt.";
                }
                else
                {
                    status.Text = "" + ucSession.LogEntryCount + " Zeilen";
                }
                info.Text = ucSession.ElvazoSession.FileSizeReadable;
            }
        }

        /// <summary>
        /// The custom NativeMethods.WM_SHOWME message brings the window forward; every message,
        /// this one included, still goes on to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == NativeMethods.WM_SHOWME)
            {
                ShowMe();
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// A minimized window is restored first, since Activate alone leaves it minimized.
        /// </summary>
        private void ShowMe()
        {
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
            Activate();
        }

        /// <summary>
        /// Walks the session's key entries as a state machine. lastline tracks only TIME entries,
        /// so each TIME marker is paired with the previous TIME marker. A known pair adds the stamp
        /// difference to the current screen. For example, SEND at 1.0 s followed by WAIT_FOR_ANSWER
        /// at 1.2 s adds 0.2 s SendingTime. Entries that are not START, TIME or SCREEN are ignored.
        /// With no entries at all, an empty session is returned.
        /// </summary>
        private PerformanceSession CalculatePerformanceData(ElvazoSession elvazoSession)
        {
            
            List<KeyEntry> lines = elvazoSession.CalcPerformanceData();
            PerformanceSession session = new PerformanceSession();
            PerformanceScreen screen = new PerformanceScreen();
            bool isFirst = true;
            KeyEntry lastline=null;
            foreach (KeyEntry line in lines)
            {
                
                

                if (line.Text.StartsWith("START"))
                {
                    if (line.Text != "START SESSION")
                    {
                        // One START entry other than "START SESSION" rejects the whole file, and
                        // callers skip the null result.
                        return null;
                    }
                }
                else if (line.Text.StartsWith("TIME"))
                {
                    // The first TIME stamp becomes both the startup time and the start of the
                    // first screen; it has no predecessor, so it yields no entry.
                    if (isFirst){
                        isFirst = false; session.StartupTime = line.Stamp;
                        screen.TimestampStart = line.Stamp;
                    }
                    if (lastline != null)
                    {
                        string time = line.Text.Substring(5);
                        string lasttime = lastline.Text.Substring(5);
                        
                        switch (time)
                        {
                            case "USER_END":
                                if (lasttime == "USER_START")
                                {
                                    screen.Entries.Add(new PerformanceEntry(PerformanceEntryType.UserInputTime, line.Stamp - lastline.Stamp));
                                }
                                break;
                            case "SEND_LOGIN":
                                if (lasttime == "CONNECTING")
                                {
                                    screen.Entries.Add(new PerformanceEntry(PerformanceEntryType.Connecting, line.Stamp - lastline.Stamp));
                                }
                                break;
                            case "RECEIVING_LOGIN":
                                if (lasttime == "SEND_LOGIN")
                                {
                                    screen.Entries.Add(new PerformanceEntry(PerformanceEntryType.ServerAnswerTimeLogin, line.Stamp - lastline.Stamp));
                                }
                                break;
                            case "RECEIVED_LOGIN":
                                if (lasttime == "RECEIVING_LOGIN")
                                {
                                    screen.Entries.Add(new PerformanceEntry(PerformanceEntryType.ReceivingAndCalculatingTimeLogin, line.Stamp - lastline.Stamp));
                                }
                                break;
                            case "WAIT_FOR_ANSWER":
                                if (lasttime == "SEND")
                                {
                                    screen.Entries.Add(new PerformanceEntry(PerformanceEntryType.SendingTime, line.Stamp - lastline.Stamp));
                                }
                                break;
                            case "RECEIVING":
                                if (lasttime == "WAIT_FOR_ANSWER")
                                {
                                    screen.Entries.Add(new PerformanceEntry(PerformanceEntryType.ServerAnswerTime, line.Stamp - lastline.Stamp));
                                }
                                break;
                            case "RECEIVED":
                                if (lasttime == "RECEIVING")
                                {
                                    screen.Entries.Add(new PerformanceEntry(PerformanceEntryType.ReceivingAndCalculatingTime, line.Stamp - lastline.Stamp));
                                }
                                break;
                            case "CTS_END":
                                if (lasttime == "CTS_START")
                                {
                                    screen.Entries.Add(new PerformanceEntry(PerformanceEntryType.ScreenBuildingTime, line.Stamp - lastline.Stamp));
                                }
                                break;
                            case "BUILD_SCREEN_START":
                                if (lasttime == "RECEIVED")
                                {
                                    screen.Entries.Add(new PerformanceEntry(PerformanceEntryType.InternalCalculationTime, line.Stamp - lastline.Stamp));
                                }
                                break;
                            case "SEND":
                                if (lasttime == "USER_END")
                                {
                                    screen.Entries.Add(new PerformanceEntry(PerformanceEntryType.InternalCalculationTime, line.Stamp - lastline.Stamp));
                                }
                                else if (lasttime == "RECEIVED")
                                {
                                    screen.Entries.Add(new PerformanceEntry(PerformanceEntryType.InternalCalculationTime, line.Stamp - lastline.Stamp));
                                }
                                break;
                            case "USER_START":
                                // This case compares only the prefix of the previous marker, while
                                // every other case requires an exact match.
                                if (lasttime.StartsWith("BUILD_SCREEN_START"))
                                {
                                    screen.Entries.Add(new PerformanceEntry(PerformanceEntryType.ScreenBuildingTime, line.Stamp - lastline.Stamp));
                                }
                                break;
                            case "END":
                                break;
                            default:
                                break;
                        }
                        // Checked after the switch, so the UserInputTime entry of this pair lands
                        // in the screen being closed. The next screen starts at the same stamp. A
                        // screen left open after the last USER_END is never added to Screens.
                        if (time == "USER_END")
                        {
                            screen.TimestampEnd = line.Stamp;
                            session.Screens.Add(screen);
                            screen = new PerformanceScreen();
                            screen.TimestampStart = line.Stamp;
                        }
                    }
                    lastline = line;
                }
                else if (line.Text.StartsWith("SCREEN"))
                {
                    // Removes the "SCREEN" prefix and trims, which names the screen that is
                    // currently open.
                    screen.Name = line.Text.Substring(6).Trim();
                }
            }
            // Duration is the stamp of the last entry of any kind, not only TIME entries.
            KeyEntry lastentry = lines.LastOrDefault();
            if (lastentry != null)
            {
                session.Duration = lastentry.Stamp;
            }
            return session;
        }
    }
}

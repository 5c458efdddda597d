/*
 * Both AppendLine overloads build a five-column row and buffer it in newItems. UpdateDisplay then
 * moves the buffer into the ListView in one BeginUpdate/EndUpdate batch, so the caller decides how
 * often the list redraws, however many lines arrive in between.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.Debug
{
    /// <summary>
    /// The content of one log tab: the lines of a session log in a list. Lines are collected by
    /// AppendLine and shown by UpdateDisplay; only the last 10'000 stay in the list.
    /// </summary>
    class ucElvazoSession : UserControl
    {
        internal const int MaxLines = 10000;
        private ListView listView;
        private ColumnHeader chTime;
        private ColumnHeader chThread;
        private ColumnHeader chLevel;
        private ColumnHeader chLogger;
        private ColumnHeader chMessage;
        /// <summary>
        /// Rows appended since the last UpdateDisplay; it empties the buffer after moving them.
        /// </summary>
        private List<ListViewItem> newItems = new List<ListViewItem>();

        public ucElvazoSession()
        {
            InitializeComponent();
        }

        internal ElvazoSession ElvazoSession { get; set; }

        /// <summary>
        /// Number of lines received so far, including those no longer in the list.
        /// </summary>
        internal int LogEntryCount { get; private set; }

        internal void AppendLine(int ms, string thread, string level, string logger, string message)
        {
            // The milliseconds become a clock time; for example, 3723004 ms shows as 01:02:03.004.
            // Days are not shown, so the hours wrap after 24.
            ListViewItem item = new ListViewItem(TimeSpan.FromMilliseconds(ms).ToString(@"hh\:mm\:ss\.fff"));
            item.SubItems.Add(thread);
            item.SubItems.Add(level);
            item.SubItems.Add(logger);
            item.SubItems.Add(message);
            newItems.Add(item);
            LogEntryCount++;
        }

        internal void AppendLine(string rawLine)
        {
            // The raw line goes whole into the message column with its tabs widened to four
            // spaces, and the other four columns stay empty.
            ListViewItem item = new ListViewItem("");
            item.SubItems.Add("");
            item.SubItems.Add("");
            item.SubItems.Add("");
            item.SubItems.Add(rawLine.Replace("\t", "    "));
            newItems.Add(item);
            LogEntryCount++;
        }

        /// <summary>
        /// Moves the collected lines into the list, drops the oldest beyond 10'000 and scrolls to
        /// the last line.
        /// </summary>
        internal void UpdateDisplay()
        {
            if (newItems.Count == 0)
            {
                return;
            }
            // Trimming the buffer first keeps the remove count below within the list's size. For
            // example, 12,000 new rows with 500 already shown are cut to 10,000, and remove = 500
            // then clears the whole list.
            if (newItems.Count > MaxLines)
            {
                newItems.RemoveRange(0, newItems.Count - MaxLines);
            }
            listView.BeginUpdate();
            // When old and new rows fit together, this is zero or negative and the loop removes
            // nothing.
            int remove = listView.Items.Count + newItems.Count - MaxLines;
            for (int i = 0; i < remove; i++)
            {
                listView.Items.RemoveAt(0);
            }
            listView.Items.AddRange(newItems.ToArray());
            newItems.Clear();
            listView.EndUpdate();
            // The list can't be empty here, because newItems held at least one row on entry.
            listView.EnsureVisible(listView.Items.Count - 1);
        }

        private void InitializeComponent()
        {
            this.listView = new System.Windows.Forms.ListView();
            this.chTime = new System.Windows.Forms.ColumnHeader();
            this.chThread = new System.Windows.Forms.ColumnHeader();
            this.chLevel = new System.Windows.Forms.ColumnHeader();
            this.chLogger = new System.Windows.Forms.ColumnHeader();
            this.chMessage = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chTime,
            this.chThread,
            this.chLevel,
            this.chLogger,
            this.chMessage});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.Name = "listView";
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            // 
            // chTime
            // 
            this.chTime.Text = "Zeit";
            this.chTime.Width = 90;
            // 
            // chThread
            // 
            this.chThread.Text = "Thread";
            // 
            // chLevel
            // 
            this.chLevel.Text = "Level";
            // 
            // chLogger
            // 
            this.chLogger.Text = "Logger";
            this.chLogger.Width = 250;
            // 
            // chMessage
            // 
            this.chMessage.Text = "Meldung";
            this.chMessage.Width = 600;
            // 
            // ucElvazoSession
            // 
            this.Controls.Add(this.listView);
            this.Name = "ucElvazoSession";
            this.Size = new System.Drawing.Size(874, 555);
            this.ResumeLayout(false);
        }
    }
}

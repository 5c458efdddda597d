/*
 * Shows one PerformanceSession given through Session. The label sums it up, and each of its
 * screens becomes a row whose Tag holds the screen. A double-click hands that screen to a new
 * PerformanceAnalyzerScreen.
 */
using System;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.Debug
{
    /// <summary>
    /// Performance of one session: its duration and startup time and a list of its screens; a
    /// double-click on a screen opens its breakdown in a PerformanceAnalyzerScreen.
    /// </summary>
    class PerformanceAnalyzer : Form
    {
        private Label labelSession;
        private ListView listView;
        private ColumnHeader chName;
        private ColumnHeader chStart;
        private ColumnHeader chDuration;
        private PerformanceSession session = null;

        public PerformanceAnalyzer()
        {
            InitializeComponent();
        }

        public PerformanceSession Session
        {
            get { return session; }
            // The setter redraws at once through DisplayData, which reads session's members, so it
            // needs a non-null session.
            set
            {
                session = value;
                DisplayData();
            }
        }

        private void DisplayData()
        {
            labelSession.Text = "Dauer der Session: " + session.Duration.ToString("g") + ", Startzeit: " + session.StartupTime.ToString("g")
                + ", " + session.Screens.Count + " Bildschirme";
            listView.Items.Clear();
            foreach (PerformanceScreen screen in session.Screens)
            {
                ListViewItem item = new ListViewItem(screen.Name);
                item.SubItems.Add(screen.TimestampStart.ToString("g"));
                // The duration is end minus start. For example, a start of 0:00:01.5 and an end of
                // 0:00:04 show as 0:00:02.5.
                item.SubItems.Add((screen.TimestampEnd - screen.TimestampStart).ToString("g"));
                item.Tag = screen;
                listView.Items.Add(item);
            }
        }

        private void listView_DoubleClick(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one row is selected; a double-click on empty space
            // with nothing selected does nothing.
            if (listView.SelectedItems.Count > 0)
            {
                PerformanceAnalyzerScreen screenForm = new PerformanceAnalyzerScreen();
                // The Tag set in DisplayData carries the PerformanceScreen back from the row.
                screenForm.Screen = listView.SelectedItems[0].Tag as PerformanceScreen;
                screenForm.Show(this);
            }
        }

        private void InitializeComponent()
        {
            this.labelSession = new System.Windows.Forms.Label();
            this.listView = new System.Windows.Forms.ListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chStart = new System.Windows.Forms.ColumnHeader();
            this.chDuration = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // labelSession
            // 
            this.labelSession.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelSession.Name = "labelSession";
            this.labelSession.Padding = new System.Windows.Forms.Padding(3);
            this.labelSession.Size = new System.Drawing.Size(434, 24);
            this.labelSession.TabIndex = 0;
            // 
            // listView
            // 
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chStart,
            this.chDuration});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.TabIndex = 1;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
            // 
            // chName
            // 
            this.chName.Text = "Bildschirm";
            this.chName.Width = 160;
            // 
            // chStart
            // 
            this.chStart.Text = "Beginn";
            this.chStart.Width = 120;
            // 
            // chDuration
            // 
            this.chDuration.Text = "Dauer";
            this.chDuration.Width = 120;
            // 
            // PerformanceAnalyzer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 261);
            this.Controls.Add(this.listView);
            this.Controls.Add(this.labelSession);
            this.Name = "PerformanceAnalyzer";
            this.Text = "Performance Analyzer";
            this.ResumeLayout(false);
        }
    }
}

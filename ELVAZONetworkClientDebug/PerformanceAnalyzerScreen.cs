/*
 * Shows a timing breakdown for one PerformanceScreen in a small WinForms dialog. Assigning Screen
 * runs DisplayData, which totals the screen's entry durations per entry type and writes captions
 * into one label and matching seconds into another. The number label sits over the right side of
 * the caption label with a transparent background, so each figure appears beside its caption.
 * InitializeComponent builds this layout in the constructor.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
namespace ELVAZO.NetworkClient.Debug {
    class PerformanceAnalyzerScreen : Form
    {
        /// <summary>
        /// Overlays the right part of labelText. Both labels end at x 360, and this one is
        /// right-aligned, so the figures line up at the right edge.
        /// </summary>
        private TransparentLabel labelZahlen;
        private Label labelText;
        /// <summary>
        /// Stays null until Screen is assigned, so the dialog shows only its designer title until
        /// then.
        /// </summary>
        private PerformanceScreen screen = null;
        private System.ComponentModel.IContainer components = null;

        public PerformanceAnalyzerScreen()
        {
            InitializeComponent();
        }

        public PerformanceScreen Screen {
            get { return screen; }
            // Setting a null screen throws, because DisplayData reads it without a check.
            set {
                screen = value;
                // Every assignment rebuilds the title and both labels from the screen's current
                // entries.
                DisplayData();
            }
        }

        /// <summary>
        /// Makes one Sum pass over Entries per figure, counting entries of other types as 0.
        /// UserInputTime entries also reduce realBuildingTime, so user input never inflates the
        /// internal figure. Example: 3000 ms elapsed, 1000 ms user input and 1500 ms in other
        /// entries give 500 ms of uncovered time.
        /// </summary>
        private void DisplayData()
        {
            // The "g" format follows the current culture.
            this.Text = "Performance Analyzer - " + screen.TimestampStart.ToString("g");
            // Elapsed time not covered by any entry, counted as client internal work. Example:
            // 2000 ms elapsed and entries summing to 1500 ms give 500 ms; overlapping entries can
            // make it negative.
            TimeSpan realBuildingTime = screen.TimestampEnd - screen.TimestampStart - TimeSpan.FromMilliseconds(screen.Entries.Sum(x => x.Time.TotalMilliseconds));
            // Each line pairs with the same line of labelZahlen, so both texts must keep the same
            // order and blank lines.
            labelText.Text  = "Für den Aufbau dieses Fensters wurden folgende Zeiten gemessen:" + Environment.NewLine + Environment.NewLine +
                              "Daten senden:" + Environment.NewLine +
                              "Server Antwortzeit:" + Environment.NewLine +
                              "Datenempfang und Verarbeitung:" + Environment.NewLine +
                              "Client interne Verarbeitung:" + Environment.NewLine +
                              "Client Bildschirmaufbau:" + Environment.NewLine +
                              Environment.NewLine +
                              "Gesamte Antwortzeit:" + Environment.NewLine +
                              "Benutzer Eingabezeit:" + Environment.NewLine;
            // Times are shown as total seconds with three decimals, so 75.5 s prints as 75.500.
            // Total response time is the elapsed time minus the UserInputTime entries,
            // which are shown separately as user input time.
            labelZahlen.Text = Environment.NewLine + Environment.NewLine +
                               TimeSpan.FromMilliseconds(screen.Entries.Sum(y => y.EntryType == PerformanceEntryType.SendingTime ? y.Time.TotalMilliseconds : 0)).TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture) + " Sekunden" + Environment.NewLine +
                               TimeSpan.FromMilliseconds(screen.Entries.Sum(y => y.EntryType == PerformanceEntryType.ServerAnswerTime ? y.Time.TotalMilliseconds : 0)).TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture) + " Sekunden" + Environment.NewLine +
                               TimeSpan.FromMilliseconds(screen.Entries.Sum(y => y.EntryType == PerformanceEntryType.ReceivingAndCalculatingTime ? y.Time.TotalMilliseconds : 0)).TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture) + " Sekunden" + Environment.NewLine +
                               (TimeSpan.FromMilliseconds(screen.Entries.Sum(y => y.EntryType == PerformanceEntryType.InternalCalculationTime ? y.Time.TotalMilliseconds : 0)) + realBuildingTime).TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture) + " Sekunden" + Environment.NewLine +
                               TimeSpan.FromMilliseconds(screen.Entries.Sum(y => y.EntryType == PerformanceEntryType.ScreenBuildingTime ? y.Time.TotalMilliseconds : 0)).TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture) + " Sekunden" + Environment.NewLine +
                               Environment.NewLine +
                               (screen.TimestampEnd - screen.TimestampStart - TimeSpan.FromMilliseconds(screen.Entries.Sum(y => y.EntryType == PerformanceEntryType.UserInputTime ? y.Time.TotalMilliseconds : 0))).TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture) + " Sekunden" + Environment.NewLine +
                               TimeSpan.FromMilliseconds(screen.Entries.Sum(y => y.EntryType == PerformanceEntryType.UserInputTime ? y.Time.TotalMilliseconds : 0)).TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture) + " Sekunden" + Environment.NewLine;
        }

        protected override void Dispose(bool disposing)
        {
            // Child controls are disposed through base.Dispose. components only holds non-control
            // designer components.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is fixed at design time. labelText stretches with the form, while labelZahlen
        /// keeps its width and stays pinned to the right edge.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ELVAZO.NetworkClient.Debug.PerformanceAnalyzerScreen));
            this.labelZahlen = new ELVAZO.NetworkClient.Debug.TransparentLabel();
            this.labelText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelZahlen
            // 
            this.labelZahlen.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelZahlen.BackColor = System.Drawing.Color.Transparent;
            this.labelZahlen.Location = new System.Drawing.Point(214, 13);
            this.labelZahlen.Name = "labelZahlen";
            this.labelZahlen.Size = new System.Drawing.Size(146, 163);
            this.labelZahlen.TabIndex = 1;
            this.labelZahlen.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelText
            // 
            this.labelText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelText.Location = new System.Drawing.Point(13, 13);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(347, 163);
            this.labelText.TabIndex = 0;
            // 
            // PerformanceAnalyzerScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(372, 185);
            this.Controls.Add(this.labelZahlen);
            this.Controls.Add(this.labelText);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PerformanceAnalyzerScreen";
            this.Text = "Performance Analyzer";
            this.ResumeLayout(false);

        }
    }
}

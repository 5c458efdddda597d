/*
 * Wraps a chart in a user control that shows a list of items, each a text and a number, as either
 * a column chart or a 3D pie chart, and reports which item the user left-clicks. Callers fill
 * Items and set Type, then call Reload to rebuild the series; neither change redraws the chart on
 * its own. Each data point keeps its item in Tag, which the click handler reads back through hit
 * testing to raise ItemClicked. Enter and Leave on both the control and the inner chart set a
 * focus flag that OnPaint uses to draw a dotted border.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace ELVAZO.NetworkClient.WindowsFormsView.Chart
{
	// ============ interface ============

	public interface IChartItem
	{
		/// <summary>
		/// Text becomes a legend entry; Value sets the column height or slice size.
		/// </summary>
		string Text { get; }
		double Value { get; }
	}

	// ============ event args ============

	public class ItemClickedEventArgs : System.EventArgs
	{
		public IChartItem Item { get; private set; }

        public ItemClickedEventArgs(IChartItem item)
        {
            this.Item = item;
        }
	}

	public enum ChartType { Bar, Pie }

	public class ChartControl : UserControl
	{
        #region Constructor and destructor
        public ChartControl()
        {
            InitializeComponent();

            // Removes the designer's placeholder series, so the chart stays empty until Reload
            // runs.
            this.chChart.Series.Clear();
            chartItems.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Events
        public event EventHandler<ItemClickedEventArgs> ItemClicked;
        #endregion

        #region Fields
        private System.Collections.Generic.List<IChartItem> chartItems = new System.Collections.Generic.List<IChartItem>();
		private ChartType chartType = ChartType.Bar; 
		private bool focused = false;
        private System.ComponentModel.IContainer components = null;
        #endregion

        public void Reload()
		{
			int n = 0;

			chChart.Series.Clear();

			switch (chartType)
			{
				case ChartType.Bar:
					chChart.ChartAreas[0].Area3DStyle.Enable3D = false;
					chChart.ChartAreas[0].Area3DStyle.LightStyle = System.Windows.Forms.DataVisualization.Charting.LightStyle.Realistic;
					// Column positions carry no meaning here, so the x axis is hidden.
					chChart.ChartAreas[0].AxisX.Enabled = System.Windows.Forms.DataVisualization.Charting.AxisEnabled.False;
					// Each item gets its own single-point column series, so n stays 0 and
					// Points[n] is always that series' only point.
					foreach (IChartItem item in chartItems)
					{
						var serie = new System.Windows.Forms.DataVisualization.Charting.Series("");
						serie.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column;
						serie.LegendText = item.Text;
						serie.Points.AddXY(n, item.Value);
						serie.Points[n].LegendText = item.Text;
						serie.Points[n].Tag = item;
						chChart.Series.Add(serie);
					}	
					break;
				case ChartType.Pie:
					chChart.ChartAreas[0].Area3DStyle.Enable3D = true;
					chChart.ChartAreas[0].Area3DStyle.LightStyle = System.Windows.Forms.DataVisualization.Charting.LightStyle.Realistic;
					var pieSerie = new System.Windows.Forms.DataVisualization.Charting.Series("");
					pieSerie.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie;
					// The pie uses one series with a point per item; n counts up with the points,
					// so Points[n] is the point just added.
					for (n = 0; n < chartItems.Count; n++)
					{
						pieSerie.Points.AddXY(0, chartItems[n].Value);
						pieSerie.Points[n].LegendText = chartItems[n].Text;
						// Labels each slice with its value in "n" format, e.g. 1234.5 shows as
						// "1,234.50" under an English culture.
						pieSerie.Points[n].Label = string.Format("{0:n}", chartItems[n].Value);
						pieSerie.Points[n].Tag = chartItems[n];
					}
					chChart.Series.Add(pieSerie);
					break;
			}
		}

        #region Properties

        /// <summary>
        /// Returns the live list, so edits made through it take effect at the next Reload.
        /// </summary>
        public System.Collections.Generic.List<IChartItem> Items
        {
            get { return chartItems; }
        }

        public ChartType Type
        {
            get { return chartType; }
            // Only stores the type; Reload must be called to redraw in it.
            set { chartType = value; }
        }
        #endregion



		#region Control events
		private void chChart_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            if (e.Button == MouseButtons.Left)
            {
                var hitTest = chChart.HitTest(e.X, e.Y);
                // A click that lands off every data point leaves Series null or PointIndex
                // negative, and is ignored.
                if (hitTest.Series != null && hitTest.PointIndex >= 0)
                {
                    // Tag was set to the item in Reload; if it holds anything else, the event
                    // carries a null item.
                    var item = hitTest.Series.Points[hitTest.PointIndex].Tag as IChartItem;
                    this.OnItemClick(new ItemClickedEventArgs(item));
                }
            }
		}

		protected void OnItemClick(ItemClickedEventArgs e)
		{
            if (ItemClicked != null)
                ItemClicked(this, e); 
		}

		private void ChangeFocus(bool value)
		{
			focused = value;
			// Repaints so OnPaint adds or removes the border.
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (focused)
			{
				float[] pattern = { 1, 1 };
				Pen p = new Pen(SystemColors.ControlText, 1);
				p.DashPattern = pattern;
				// Width and Height less one keep the right and bottom edges of the 1-pixel
				// rectangle inside the control; the chart sits 1 pixel in from each edge, leaving
				// room for it.
				Rectangle r = new Rectangle(new Point(0, 0),
						new Size(this.Width - 1, this.Height - 1));
				e.Graphics.DrawRectangle(p, r);
			}
		}

		private void ucChart_Enter(object sender, System.EventArgs e)
		{
			ChangeFocus(true);
		}

		private void ucChart_Leave(object sender, System.EventArgs e)
		{
			ChangeFocus(false);
		}

		private void chChart_Enter(object sender, System.EventArgs e)
		{
			ChangeFocus(true);
		}

		private void chChart_Leave(object sender, System.EventArgs e)
		{
			ChangeFocus(false);
		}

		private void chChart_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.Focus();
		}
		#endregion
        #region Windows Form Designer generated code

        private System.Windows.Forms.DataVisualization.Charting.Chart chChart;

        /// <summary>
        /// Builds the chart with one area, one legend and a placeholder series, anchored on all
        /// sides, and wires the focus and mouse handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.chChart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            ((System.ComponentModel.ISupportInitialize)(this.chChart)).BeginInit();
            this.SuspendLayout();
            // 
            // chChart
            // 
            this.chChart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            chartArea1.Name = "ChartArea1";
            this.chChart.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            this.chChart.Legends.Add(legend1);
            this.chChart.Location = new System.Drawing.Point(1, 1);
            this.chChart.Name = "chChart";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            this.chChart.Series.Add(series1);
            this.chChart.Size = new System.Drawing.Size(148, 148);
            this.chChart.TabIndex = 0;
            this.chChart.Text = "chart1";
            this.chChart.Enter += new System.EventHandler(this.chChart_Enter);
            this.chChart.Leave += new System.EventHandler(this.chChart_Leave);
            this.chChart.MouseClick += new System.Windows.Forms.MouseEventHandler(this.chChart_MouseClick);
            this.chChart.MouseDown += new System.Windows.Forms.MouseEventHandler(this.chChart_MouseDown);
            // 
            // ucChart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chChart);
            this.Name = "ucChart";
            this.Enter += new System.EventHandler(this.ucChart_Enter);
            this.Leave += new System.EventHandler(this.ucChart_Leave);
            ((System.ComponentModel.ISupportInitialize)(this.chChart)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}

// Stand-in for System.Windows.Forms.DataVisualization.Charting.Chart: draws column series as bars and a pie series as slices, with a legend, and answers HitTest for the drawn points.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// This stub draws only Column and Pie series and ignores 3D styles, axis settings and the
    /// ChartArea and Legend names a series gives, unlike the real Chart, which supports many chart
    /// types and draws each series in the chart area it names.
    /// </summary>
    public class Chart : Control, ISupportInitialize
    {
        private static readonly Color[] palette =
        {
            Color.FromArgb(65, 140, 240), Color.FromArgb(252, 180, 65), Color.FromArgb(224, 64, 10),
            Color.FromArgb(5, 100, 146), Color.FromArgb(191, 191, 191), Color.FromArgb(26, 59, 105),
            Color.FromArgb(255, 227, 130), Color.FromArgb(18, 156, 221), Color.FromArgb(202, 107, 75),
            Color.FromArgb(0, 92, 219), Color.FromArgb(243, 210, 136), Color.FromArgb(80, 99, 129),
        };

        /// <summary>
        /// A drawn data point: its series, index, outline and colour.
        /// </summary>
        private class Shape
        {
            public Series Series;
            public int Index;
            public GraphicsPath Path;
            public Color Color;
        }

        public Chart()
        {
            ChartAreas = new ChartElementCollection<ChartArea> { Owner = this };
            Legends = new ChartElementCollection<Legend> { Owner = this };
            Series = new ChartElementCollection<Series> { Owner = this };
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.White;
        }

        public ChartElementCollection<ChartArea> ChartAreas { get; private set; }

        public ChartElementCollection<Legend> Legends { get; private set; }

        public ChartElementCollection<Series> Series { get; private set; }

        /// <summary>
        /// Does nothing in this stub; only EndInit has an effect, a repaint.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Invalidate();
        }

        /// <summary>
        /// The series and point drawn at x, y (client coordinates).
        /// </summary>
        public HitTestResult HitTest(int x, int y)
        {
            var result = new HitTestResult();
            // This stub lays the chart out again on each call. It hits only bars and slices, and
            // the first shape in layout order that contains the point wins; anywhere else the
            // result keeps Series null and PointIndex -1.
            using (var g = CreateGraphics())
            {
                foreach (var shape in Layout(g, false))
                {
                    if (result.Series == null && shape.Path.IsVisible(x, y))
                    {
                        result.Series = shape.Series;
                        result.PointIndex = shape.Index;
                    }
                    shape.Path.Dispose();
                }
            }
            return result;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (var shape in Layout(e.Graphics, true))
            {
                shape.Path.Dispose();
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Places legend, axis, bars and slices in the client area; draws them when draw is set.
        /// </summary>
        private List<Shape> Layout(Graphics g, bool draw)
        {
            var shapes = new List<Shape>();
            Rectangle area = Rectangle.Inflate(ClientRectangle, -5, -5);
            var columns = Series.Where(s => s.ChartType == SeriesChartType.Column).ToList();
            var pie = Series.FirstOrDefault(s => s.ChartType == SeriesChartType.Pie);

            // legend entries: one per column series, one per slice
            var legend = new List<KeyValuePair<string, Color>>();
            for (int i = 0; i < columns.Count; i++)
                legend.Add(new KeyValuePair<string, Color>(columns[i].LegendText ?? columns[i].Name, palette[i % palette.Length]));
            if (pie != null)
                for (int i = 0; i < pie.Points.Count; i++)
                    legend.Add(new KeyValuePair<string, Color>(pie.Points[i].LegendText, palette[i % palette.Length]));

            if (Legends.Count > 0 && legend.Count > 0)
            {
                int lineHeight = Font.Height + 2;
                int width = Math.Min(area.Width / 3, legend.Max(l => TextRenderer.MeasureText(l.Key ?? "", Font).Width) + 16);
                int top = area.Top + Math.Max(0, (area.Height - legend.Count * lineHeight) / 2);
                if (draw)
                {
                    for (int i = 0; i < legend.Count; i++)
                    {
                        using (var brush = new SolidBrush(legend[i].Value))
                            g.FillRectangle(brush, area.Right - width, top + i * lineHeight + 2, 10, lineHeight - 6);
                        TextRenderer.DrawText(g, legend[i].Key, Font, new Rectangle(area.Right - width + 14, top + i * lineHeight, width - 14, lineHeight), ForeColor, TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                    }
                }
                area.Width -= width + 5;
            }
            if (area.Width <= 0 || area.Height <= 0)
                return shapes;

            // This stub draws a pie only when there is no column series, and then only the first
            // pie series, unlike the real Chart, which can show both in their own chart areas.
            if (columns.Count > 0)
            {
                var values = columns.SelectMany(s => s.Points.Select(p => p.YValues[0])).ToList();
                double min = Math.Min(0, values.DefaultIfEmpty(0).Min());
                double max = Math.Max(0, values.DefaultIfEmpty(0).Max());
                if (max == min)
                    max = min + 1;

                // value axis with five grid lines
                int labelWidth = new[] { min, max }.Max(v => TextRenderer.MeasureText(v.ToString("n0"), Font).Width) + 4;
                var plot = new Rectangle(area.Left + labelWidth, area.Top + Font.Height / 2, area.Width - labelWidth, area.Height - Font.Height);
                Func<double, float> yOf = v => (float)(plot.Bottom - (v - min) / (max - min) * plot.Height);
                if (draw)
                {
                    for (int i = 0; i <= 4; i++)
                    {
                        double v = min + (max - min) * i / 4;
                        float y = yOf(v);
                        g.DrawLine(Pens.LightGray, plot.Left, y, plot.Right, y);
                        TextRenderer.DrawText(g, v.ToString("n0"), Font, new Rectangle(area.Left, (int)y - Font.Height / 2, labelWidth - 4, Font.Height), ForeColor, TextFormatFlags.Right);
                    }
                    g.DrawLine(Pens.Black, plot.Left, plot.Top, plot.Left, plot.Bottom);
                    g.DrawLine(Pens.Black, plot.Left, yOf(0), plot.Right, yOf(0));
                }

                // the series stand side by side in each category (point index)
                int categories = columns.Max(s => s.Points.Count);
                float categoryWidth = (float)plot.Width / Math.Max(categories, 1);
                float barWidth = categoryWidth * 0.8f / columns.Count;
                for (int c = 0; c < categories; c++)
                {
                    for (int s = 0; s < columns.Count; s++)
                    {
                        if (columns[s].Points.Count <= c)
                            continue;
                        float x = plot.Left + c * categoryWidth + categoryWidth * 0.1f + s * barWidth;
                        float y1 = yOf(columns[s].Points[c].YValues[0]);
                        float y0 = yOf(0);
                        var path = new GraphicsPath();
                        path.AddRectangle(new RectangleF(x, Math.Min(y0, y1), barWidth, Math.Max(Math.Abs(y0 - y1), 1)));
                        shapes.Add(new Shape { Series = columns[s], Index = c, Path = path, Color = palette[s % palette.Length] });
                    }
                }
            }
            else if (pie != null)
            {
                double total = pie.Points.Sum(p => Math.Abs(p.YValues[0]));
                int side = Math.Min(area.Width, area.Height);
                var circle = new Rectangle(area.Left + (area.Width - side) / 2, area.Top + (area.Height - side) / 2, side, side);
                float start = -90;
                for (int i = 0; i < pie.Points.Count && total > 0 && side > 0; i++)
                {
                    float sweep = (float)(360 * Math.Abs(pie.Points[i].YValues[0]) / total);
                    var path = new GraphicsPath();
                    if (sweep >= 360)
                        path.AddEllipse(circle);
                    else if (sweep > 0)
                        path.AddPie(circle, start, sweep);
                    shapes.Add(new Shape { Series = pie, Index = i, Path = path, Color = palette[i % palette.Length] });
                    start += sweep;
                }
            }

            if (draw)
            {
                foreach (var shape in shapes)
                {
                    using (var brush = new SolidBrush(shape.Color))
                        g.FillPath(brush, shape.Path);
                    g.DrawPath(Pens.White, shape.Path);
                }
                if (pie != null && columns.Count == 0)
                {
                    // slice labels half way out on the middle of the slice
                    double total = pie.Points.Sum(p => Math.Abs(p.YValues[0]));
                    int side = Math.Min(area.Width, area.Height);
                    float start = -90;
                    for (int i = 0; i < pie.Points.Count && total > 0; i++)
                    {
                        float sweep = (float)(360 * Math.Abs(pie.Points[i].YValues[0]) / total);
                        double angle = (start + sweep / 2) * Math.PI / 180;
                        var size = TextRenderer.MeasureText(pie.Points[i].Label ?? "", Font);
                        int cx = area.Left + area.Width / 2 + (int)(Math.Cos(angle) * side / 3.2);
                        int cy = area.Top + area.Height / 2 + (int)(Math.Sin(angle) * side / 3.2);
                        TextRenderer.DrawText(g, pie.Points[i].Label, Font, new System.Drawing.Point(cx - size.Width / 2, cy - size.Height / 2), ForeColor);
                        start += sweep;
                    }
                }
            }
            return shapes;
        }
    }
}

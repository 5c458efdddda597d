// Stand-in for the System.Windows.Forms.DataVisualization.Charting chart elements (areas, legends, series, points) that ChartControl uses; Mono's chart throws NotImplementedException.
using System.Collections.ObjectModel;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Column, Pie }

    public enum LightStyle { None, Simplistic, Realistic }

    public enum AxisEnabled { Auto, True, False }

    /// <summary>
    /// A collection of chart elements; every change repaints the chart that owns it.
    /// </summary>
    public class ChartElementCollection<T> : Collection<T>
    {
        internal Control Owner { get; set; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Owner?.Invalidate();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            Owner?.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            Owner?.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            Owner?.Invalidate();
        }
    }

    public class ChartArea3DStyle
    {
        public bool Enable3D { get; set; }

        public LightStyle LightStyle { get; set; }
    }

    public class Axis
    {
        public AxisEnabled Enabled { get; set; }
    }

    public class ChartArea
    {
        public string Name { get; set; }

        public ChartArea3DStyle Area3DStyle { get; } = new ChartArea3DStyle();

        public Axis AxisX { get; } = new Axis();
    }

    public class Legend
    {
        public string Name { get; set; }
    }

    public class DataPoint
    {
        public double XValue { get; set; }

        public double[] YValues { get; set; } = new double[1];

        public string LegendText { get; set; }

        public string Label { get; set; }

        public object Tag { get; set; }
    }

    public class DataPointCollection : ChartElementCollection<DataPoint>
    {
        /// <summary>
        /// Adds a point and returns its index.
        /// </summary>
        public int AddXY(double xValue, double yValue)
        {
            Add(new DataPoint { XValue = xValue, YValues = new[] { yValue } });
            return Count - 1;
        }
    }

    public class Series
    {
        public Series()
        {
        }

        public Series(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public string ChartArea { get; set; }

        public string Legend { get; set; }

        public string LegendText { get; set; }

        public SeriesChartType ChartType { get; set; }

        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    /// <summary>
    /// What lies under a point of the chart; PointIndex is -1 when no data point is hit.
    /// </summary>
    public class HitTestResult
    {
        public Series Series { get; internal set; }

        public int PointIndex { get; internal set; } = -1;
    }
}

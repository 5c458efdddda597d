using ELVAZO.NetworkClient.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.WindowsFormsView.WindowsFormsContainer
{
    /// <summary>
    /// Everything ContainerRenderer needs to measure and paint a container: sizes of columns and
    /// records, their order, the visible area and the state of the mouse and selection.
    /// </summary>
    public class ContainerRenderInfo : ICloneable
    {
        public ContainerRenderInfo()
        {
            this.ColumnInfos = new Dictionary<ScreenColumn, ColumnInfo>();
            this.RecordInfos = new Dictionary<ScreenRecord, RecordInfo>();
            this.OrderedColumns = new List<ScreenColumn>();
            this.OrderedRecords = new List<ScreenRecord>();
            this.FlattenRecords = new List<ScreenRecord>();
            this.Font = SystemFonts.DefaultFont;
            this.HeaderPadding = new Padding(3);
            this.CellPadding = new Padding(2);
        }

        public Font Font { get; set; }

        public Font FontItalic { get; set; }

        public Font FontStrikethrough { get; set; }

        public Font FontBold { get; set; }

        /// <summary>
        /// Size of a space in Font.
        /// </summary>
        public SizeF BlankCharSize { get; set; }

        public int HeaderHeight { get; set; }

        public Padding HeaderPadding { get; set; }

        public Padding CellPadding { get; set; }

        /// <summary>
        /// One entry per column, in the order of ScreenContainer.Columns.
        /// </summary>
        public Dictionary<ScreenColumn, ColumnInfo> ColumnInfos { get; private set; }

        /// <summary>
        /// One entry per record and sub-record.
        /// </summary>
        public Dictionary<ScreenRecord, RecordInfo> RecordInfos { get; private set; }

        /// <summary>
        /// The columns in display order.
        /// </summary>
        public List<ScreenColumn> OrderedColumns { get; set; }

        /// <summary>
        /// The top-level records in display order.
        /// </summary>
        public IEnumerable<ScreenRecord> OrderedRecords { get; set; }

        /// <summary>
        /// The records as painted: each ordered record followed by its sub-records
        /// (ContainerRenderer.FlattenOrderedScreenRecords).
        /// </summary>
        public List<ScreenRecord> FlattenRecords { get; set; }

        public int ExpandingAreaWidth { get; set; }

        public Rectangle ClipRectangle { get; set; }

        /// <summary>
        /// Scroll position; negative when scrolled right or down.
        /// </summary>
        public Point Offset { get; set; }

        public bool HasFocus { get; set; }

        public bool VisualStyleRendering { get; set; }

        public bool SuppressBackgroundPainting { get; set; }

        public bool UseSizeOptimizedIcons { get; set; }

        public bool AutoSizeColumns { get; set; }

        public bool HideColors { get; set; }

        public bool AlternatingRowColor { get; set; }

        public bool Descending { get; set; }

        public ScreenColumn ColumnDragging { get; set; }

        public ScreenColumn ColumnHovered { get; set; }

        public ScreenColumn ColumnClicked { get; set; }

        public ScreenColumn ColumnSizing { get; set; }

        public ScreenColumn ColumnOrdered { get; set; }

        /// <summary>
        /// A copy whose column and record infos and lists can be changed without touching this one.
        /// </summary>
        public object Clone()
        {
            var clone = (ContainerRenderInfo)this.MemberwiseClone();
            clone.ColumnInfos = this.ColumnInfos.ToDictionary(x => x.Key, x => (ColumnInfo)x.Value.Clone());
            clone.RecordInfos = this.RecordInfos.ToDictionary(x => x.Key, x => (RecordInfo)x.Value.Clone());
            clone.OrderedColumns = new List<ScreenColumn>(this.OrderedColumns);
            clone.OrderedRecords = this.OrderedRecords.ToList();
            clone.FlattenRecords = new List<ScreenRecord>(this.FlattenRecords);
            return clone;
        }
    }
}

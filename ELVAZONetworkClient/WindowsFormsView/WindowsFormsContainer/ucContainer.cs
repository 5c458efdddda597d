/*
 * Shows a ScreenContainer as a scrollable table whose measuring and painting go through
 * ContainerRenderer, all driven by the one ContainerRenderInfo held here. The constructor builds
 * column and record infos from the container and the optional mask (saved widths, column order,
 * expanded records) and flattens the records for display. Mouse handlers in the header size, move
 * or sort columns, and in the body expand parents or change the selection. Size and order changes
 * are written back to the mask and signalled by ColumnSettingsChanged. A chosen pop-up function
 * becomes RecordActions, the first raised through RecordActionChosen and the rest queued on the
 * container, while printing works on a clone of the render info.
 */
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Actions;
using ELVAZO.NetworkClient.Model.Enums;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ELVAZO.NetworkClient.WindowsFormsView.WindowsFormsContainer
{
    /// <summary>
    /// The list container of a screen: a scrollable table painted by ContainerRenderer, with
    /// record selection, expanding sub-records, sorting by a column header click and the
    /// container's pop-up functions, which answer with a RecordAction.
    /// </summary>
    public class ucContainer : UserControl
    {
        private readonly ScreenContainer screenContainer;
        private readonly ConfigPresentationMask mask;
        /// <summary>
        /// The single render state read by measuring, painting, hit testing and the print copy;
        /// handlers change it and then call Invalidate.
        /// </summary>
        private readonly ContainerRenderInfo info = new ContainerRenderInfo();
        /// <summary>
        /// Anchor of a Shift range selection; set by every body click that hits a record, including
        /// expand clicks and clicks on records that cannot be selected.
        /// </summary>
        private ScreenRecord lastClicked = null;
        /// <summary>
        /// X where a border drag or a header click began; a header click later turns into a column
        /// move once the pointer leaves it by more than 5 pixels.
        /// </summary>
        private int sizingStartX = 0;
        /// <summary>
        /// Width of the sized column when the drag began, so each move sets the width from the
        /// total distance dragged.
        /// </summary>
        private int sizingStartWidth = 0;

        /// <summary>
        /// Raised when the user chose a pop-up function for the selected records.
        /// </summary>
        public event EventHandler<RecordActionEventArgs> RecordActionChosen;

        /// <summary>
        /// Raised when the user changed the column settings kept in the mask.
        /// </summary>
        public event EventHandler ColumnSettingsChanged;

        /// <summary>
        /// The container must not be null; the mask may be null, in which case columns are measured
        /// and shown in container order and no settings are saved.
        /// </summary>
        public ucContainer(ScreenContainer screenContainer, ConfigPresentationMask mask)
        {
            this.screenContainer = screenContainer;
            this.mask = mask;
            this.DoubleBuffered = true;
            this.AutoScroll = true;
            this.BackColor = SystemColors.Window;
            this.SetStyle(ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);

            // Saved widths count only when there is one per column; an entry of 0 or less leaves
            // that column to be measured. Example: sizes [120, 0, 80] for three columns fix
            // columns 0 and 2 and measure column 1.
            var sizes = mask?.ColumnSizes ?? new int[0];
            for (int i = 0; i < screenContainer.Columns.Count; i++)
            {
                var columnInfo = new ColumnInfo();
                if (sizes.Length == screenContainer.Columns.Count && sizes[i] > 0)
                {
                    columnInfo.CurrentWidth = sizes[i];
                    columnInfo.ManualWidth = true;
                }
                info.ColumnInfos.Add(screenContainer.Columns[i], columnInfo);
            }
            var orders = mask?.ColumnOrders ?? new int[0];
            // The saved order is used only if it is a permutation of 0..n-1. Example: [2, 0, 1]
            // shows columns 2, 0, 1, while [0, 0, 1] fails the sorted check and falls back to
            // container order.
            bool validOrders = orders.Length == screenContainer.Columns.Count && orders.OrderBy(x => x).SequenceEqual(Enumerable.Range(0, orders.Length));
            info.OrderedColumns = validOrders ? orders.Select(x => screenContainer.Columns[x]).ToList() : screenContainer.Columns.ToList();

            // With ExpandRecords set, each parent starts expanded and its sub-records start
            // visible; otherwise sub-records stay hidden until their parent is clicked open.
            bool expand = mask != null && mask.ExpandRecords;
            foreach (var record in screenContainer.Records)
            {
                // The indexer overwrites rather than throws, so a record listed twice keeps a
                // single info; only the first level of sub-records is registered here.
                info.RecordInfos[record] = new RecordInfo { IsVisible = true, Expanded = expand };
                foreach (var subRecord in record.SubRecords)
                {
                    info.RecordInfos[subRecord] = new RecordInfo { IsVisible = expand, IsSubRecord = true };
                }
            }
            // This is the container's own list until SortByColumn replaces it with a sorted copy.
            info.OrderedRecords = screenContainer.Records;
            // FlattenRecords has to be rebuilt whenever OrderedRecords changes, because hit
            // testing, selection and painting all walk it.
            info.FlattenRecords = ContainerRenderer.FlattenOrderedScreenRecords(info);
            info.VisualStyleRendering = VisualStyleRenderer.IsSupported;

            // Only the container's direct pop-up functions fill the top menu level, and nested
            // functions become submenus in AddPopups; with none there is no context menu at all.
            var popups = screenContainer.Elements.OfType<ScreenFunction>().Where(x => x.IsPopup).ToList();
            if (popups.Count > 0)
            {
                this.ContextMenuStrip = new ContextMenuStrip();
                AddPopups(this.ContextMenuStrip.Items, popups);
            }
        }

        public ScreenContainer ScreenContainer
        {
            get { return this.screenContainer; }
        }

        public ContainerRenderInfo ContainerRenderInfo
        {
            get { return this.info; }
        }

        /// <summary>
        /// The screen the container belongs to (its fields and title go into the print).
        /// </summary>
        public ScreenStructure Screen { get; set; }

        /// <summary>
        /// Ctrl+P prints the container.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Without a Screen the key goes on to the base handling, because CreatePrintDocument
            // reads the screen's fields and title.
            if (keyData == (Keys.Control | Keys.P) && this.Screen != null)
            {
                Print();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Asks for the printer and prints the container there.
        /// </summary>
        public void Print()
        {
            using (var document = CreatePrintDocument(this.Screen))
            using (var dialog = new PrintDialog { Document = document, UseEXDialog = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    document.Print();
                }
            }
        }

        /// <summary>
        /// Measures columns and rows in the control's font.
        /// </summary>
        private void Measure(Graphics g)
        {
            // Runs on every paint; the scroll size below uses the header height, column widths and
            // row heights these calls leave in info.
            info.Font = this.Font;
            ContainerRenderer.CalcDefaultSizes(g, info);
            ContainerRenderer.CalcColumnWidths(g, info, false, true);
            ContainerRenderer.CalcRowHeights(g, screenContainer, info);
            info.ClipRectangle = this.ClientRectangle;
            var size = new Size(ContainerRenderer.CalcTotalWidthOfVisibleColumns(info), info.HeaderHeight + ContainerRenderer.CalcTotalHeightOfVisibleRows(info));
            // Assigned only on change, since each assignment makes the control lay out its scroll
            // bars again, and Measure runs on every paint.
            if (this.AutoScrollMinSize != size)
            {
                this.AutoScrollMinSize = size;
            }
        }

        /// <summary>
        /// Number of records that fit into the control from the first one (the container size
        /// the server asks for with CTS).
        /// </summary>
        public int CalcRowsFit()
        {
            using (var g = this.CreateGraphics())
            {
                Measure(g);
            }
            if (info.FlattenRecords.Count == 0)
            {
                // no records yet (CTS comes before them): rows of one text line
                int rowHeight = info.CellPadding.Top + (int)Math.Ceiling(info.BlankCharSize.Height) + info.CellPadding.Bottom;
                // Example: client height 300, header 24, padding 2 and 2, a space 13.2 high
                // rounded up to 14 gives rows of 18, so (300 - 24) / 18 = 15; a control shorter
                // than one row still reports 1.
                return Math.Max(1, (this.ClientSize.Height - info.HeaderHeight) / rowHeight);
            }
            // Counted from the first flattened record, index 0, whatever the current scroll
            // position.
            return ContainerRenderer.CalcRowsFitToRectangle(info, 0);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Measure(e.Graphics);
            // AutoScrollPosition is negative when scrolled, which is the sign the renderer expects
            // for Offset.
            info.Offset = this.AutoScrollPosition;
            info.HasFocus = this.Focused;
            ContainerRenderer.DrawContainer(e.Graphics, screenContainer, info);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        /// <summary>
        /// The record painted at y (client coordinates), or null.
        /// </summary>
        private ScreenRecord RecordAt(int y)
        {
            // Rows begin below the header, shifted by the negative scroll Y. Example: a header of
            // 20 scrolled down 50 puts the first row's top at -30.
            int top = info.HeaderHeight + this.AutoScrollPosition.Y;
            // Hidden sub-records take no height, so they are skipped and never hit.
            foreach (var record in info.FlattenRecords.Where(x => info.RecordInfos[x].IsVisible))
            {
                int height = info.RecordInfos[record].CurrentHeight;
                if (y >= top && y < top + height)
                {
                    return record;
                }
                top += height;
            }
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.Focus();
            // In the header a border under the pointer starts sizing; otherwise the column is only
            // remembered, and OnMouseMove or OnMouseUp later decides between moving and sorting.
            if (e.Y < info.HeaderHeight)
            {
                info.ColumnSizing = ColumnBorderAt(e.X);
                if (info.ColumnSizing != null)
                {
                    sizingStartX = e.X;
                    sizingStartWidth = info.ColumnInfos[info.ColumnSizing].CurrentWidth;
                    return;
                }
                info.ColumnClicked = ColumnAt(e.X);
                sizingStartX = e.X;
                Invalidate();
                return;
            }
            var record = RecordAt(e.Y);
            if (record == null)
            {
                return;
            }
            var recordInfo = info.RecordInfos[record];
            // The pointer X is shifted by the negative scroll X into content coordinates. A left
            // click in the expanding area of a top-level record with sub-records toggles it and
            // shows or hides its sub-records, without changing the selection.
            if (e.Button == MouseButtons.Left && e.X - this.AutoScrollPosition.X < info.ExpandingAreaWidth && record.SubRecords.Count > 0 && !recordInfo.IsSubRecord)
            {
                recordInfo.Expanded = !recordInfo.Expanded;
                record.SubRecords.ForEach(x => info.RecordInfos[x].IsVisible = recordInfo.Expanded);
            }
            else if (record.Selectable && (Control.ModifierKeys & Keys.Control) != 0 && e.Button == MouseButtons.Left)
            {
                // Ctrl+left click toggles just this record and keeps the rest of the selection.
                recordInfo.Selected = !recordInfo.Selected;
            }
            else if (record.Selectable && (Control.ModifierKeys & Keys.Shift) != 0 && lastClicked != null && e.Button == MouseButtons.Left)
            {
                // Shift+left click selects the span between the anchor and this record in
                // flattened order, including hidden sub-records in between, each set to its
                // Selectable flag; records outside the span keep their state. Example: anchor at 5
                // and click at 2 sets indexes 2 to 5.
                int from = info.FlattenRecords.IndexOf(lastClicked);
                int to = info.FlattenRecords.IndexOf(record);
                for (int i = Math.Min(from, to); i <= Math.Max(from, to); i++)
                {
                    info.RecordInfos[info.FlattenRecords[i]].Selected = info.FlattenRecords[i].Selectable;
                }
            }
            else if (record.Selectable && !(e.Button == MouseButtons.Right && recordInfo.Selected))
            {
                // A plain click selects only this record, but a right click on an already selected
                // record keeps a multiple selection so the context menu acts on all of it.
                SelectRecord(record);
            }
            lastClicked = record;
            Invalidate();
        }

        /// <summary>
        /// The column whose right border lies at x in the header (3 pixels either side), or null.
        /// </summary>
        private ScreenColumn ColumnBorderAt(int x)
        {
            // Borders are found by adding the visible column widths in display order. Example:
            // scroll 0, expanding area 16, widths 100 and 80 put borders at 116 and 196, so x =
            // 194 hits the second column.
            int right = this.AutoScrollPosition.X + info.ExpandingAreaWidth;
            foreach (var column in info.OrderedColumns.Where(c => info.ColumnInfos[c].Visible))
            {
                right += info.ColumnInfos[column].CurrentWidth;
                if (Math.Abs(x - right) <= 3)
                {
                    return column;
                }
            }
            return null;
        }

        /// <summary>
        /// Dragging a header border sizes the column.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (info.ColumnSizing != null && e.Button == MouseButtons.Left)
            {
                var columnInfo = info.ColumnInfos[info.ColumnSizing];
                // The width follows the total drag distance but never drops below the cell padding
                // plus 4. Example: padding 2 and 2 gives a minimum of 8.
                columnInfo.CurrentWidth = Math.Max(info.CellPadding.Left + info.CellPadding.Right + 4, sizingStartWidth + e.X - sizingStartX);
                columnInfo.ManualWidth = true;
                Invalidate();
            }
            else if (info.ColumnClicked != null && e.Button == MouseButtons.Left && Math.Abs(e.X - sizingStartX) > 5)
            {
                // a header dragged sideways moves the column
                info.ColumnDragging = info.ColumnClicked;
                // The column under the pointer is the drop target that the renderer marks.
                info.ColumnHovered = ColumnAt(e.X);
                Invalidate();
            }
            // The sizing cursor shows while sizing and whenever the pointer is over a header
            // border.
            this.Cursor = info.ColumnSizing != null || (e.Y < info.HeaderHeight && ColumnBorderAt(e.X) != null) ? Cursors.SizeWE : Cursors.Default;
        }

        /// <summary>
        /// A sized column's width is kept in the mask's column sizes.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (info.ColumnDragging != null)
            {
                var target = ColumnAt(e.X);
                if (target != null && target != info.ColumnDragging)
                {
                    // The dragged column takes the target's index after it has been removed.
                    // Example: A B C D with A dropped on C gives B C A D, so a column dragged
                    // right lands after the target and one dragged left lands before it.
                    int to = info.OrderedColumns.IndexOf(target);
                    info.OrderedColumns.Remove(info.ColumnDragging);
                    info.OrderedColumns.Insert(to, info.ColumnDragging);
                    if (mask != null)
                    {
                        // Stored as container column indexes in display order, the same form the
                        // constructor checks.
                        mask.ColumnOrders = info.OrderedColumns.Select(c => screenContainer.Columns.IndexOf(c)).ToArray();
                        ColumnSettingsChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            else if (info.ColumnClicked != null && e.Y < info.HeaderHeight)
            {
                // A header click without a drag sorts, and so does a release after the pointer
                // stayed within 5 pixels.
                SortByColumn(info.ColumnClicked);
            }
            // Drag and click state is cleared after every release, whether or not anything
            // changed.
            info.ColumnDragging = null;
            info.ColumnClicked = null;
            info.ColumnHovered = null;
            Invalidate();
            if (info.ColumnSizing != null)
            {
                info.ColumnSizing = null;
                if (mask != null)
                {
                    // Widths are stored in container column order, and measured widths are stored
                    // too, so after a reload every column with a width above 0 counts as manually
                    // sized.
                    mask.ColumnSizes = screenContainer.Columns.Select(c => info.ColumnInfos[c].CurrentWidth).ToArray();
                    ColumnSettingsChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Selects only this record.
        /// </summary>
        public void SelectRecord(ScreenRecord record)
        {
            // Clears every record, hidden sub-records included, so a collapsed parent keeps no
            // selected children.
            foreach (var recordInfo in info.RecordInfos.Values)
            {
                recordInfo.Selected = false;
            }
            info.RecordInfos[record].Selected = true;
            Invalidate();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var record = e.Y < info.HeaderHeight ? null : RecordAt(e.Y);
            // The container's DefaultPopup wins; otherwise the first pop-up with a name is used.
            // The preceding mouse down has already set the selection it acts on.
            var popup = screenContainer.DefaultPopup ?? screenContainer.Elements.OfType<ScreenFunction>().FirstOrDefault(x => x.IsPopup && !string.IsNullOrEmpty(x.Name));
            if (record != null && record.Selectable && popup != null && e.Button == MouseButtons.Left)
            {
                ChoosePopup(popup);
            }
        }

        /// <summary>
        /// The shown column at x, or null.
        /// </summary>
        private ScreenColumn ColumnAt(int x)
        {
            int left = this.AutoScrollPosition.X + info.ExpandingAreaWidth;
            foreach (var column in info.OrderedColumns.Where(c => info.ColumnInfos[c].Visible))
            {
                int width = info.ColumnInfos[column].CurrentWidth;
                if (x >= left && x < left + width)
                {
                    return column;
                }
                left += width;
            }
            return null;
        }

        /// <summary>
        /// Sorts the records by the column; a second click reverses the order.
        /// </summary>
        private void SortByColumn(ScreenColumn column)
        {
            // Clicking the sorted column again flips the direction, while another column starts
            // ascending. Example: A, A, B gives ascending, descending, ascending.
            info.Descending = info.ColumnOrdered == column && !info.Descending;
            info.ColumnOrdered = column;
            int index = screenContainer.Columns.IndexOf(column);
            // The key is the text of the cell at the column's container index, with "" for records
            // with fewer cells. Only top-level records are sorted, and flattening keeps each
            // sub-record under its parent.
            Func<ScreenRecord, string> key = r => r.Cells.Count > index ? r.Cells[index].Text : "";
            info.OrderedRecords = info.Descending ? screenContainer.Records.OrderByDescending(key).ToList() : screenContainer.Records.OrderBy(key).ToList();
            info.FlattenRecords = ContainerRenderer.FlattenOrderedScreenRecords(info);
            Invalidate();
        }

        private void AddPopups(ToolStripItemCollection items, IEnumerable<ScreenFunction> popups)
        {
            foreach (var popup in popups)
            {
                // Any ° in the function text is left out of the menu caption.
                var item = new ToolStripMenuItem(popup.Text.Replace("°", ""));
                // Uses a 16-pixel image from the function's icon when there is one, and no image
                // otherwise.
                item.Image = popup.Icon?.Data?.GetIconBySize(16).ToBitmap();
                // A function with child functions becomes a submenu and cannot be chosen itself.
                if (popup.Elements.OfType<ScreenFunction>().Any())
                {
                    AddPopups(item.DropDownItems, popup.Elements.OfType<ScreenFunction>());
                }
                else
                {
                    item.Click += (sender, e) => ChoosePopup(popup);
                }
                items.Add(item);
            }
        }

        /// <summary>
        /// Answers the pop-up function for the selected records: the first one now, the others
        /// queued in ScheduledRecordActions (one REC each).
        /// </summary>
        public void ChoosePopup(ScreenFunction popup)
        {
            // The selection is taken in display order, sub-records included; with nothing selected
            // no action is raised.
            var selected = info.FlattenRecords.Where(x => info.RecordInfos[x].Selected).ToList();
            if (selected.Count == 0)
            {
                return;
            }
            // The later records are queued before the event is raised, so a handler already sees
            // them. Example: three selected records queue two actions marked
            // NachfolgenderVomMehreren, each with RecordCount 3.
            for (int i = 1; i < selected.Count; i++)
            {
                screenContainer.ScheduledRecordActions.Enqueue(new RecordAction { ChosenRecord = selected[i], ChosenPopup = popup, Markierung = RecordActionMarkierung.NachfolgenderVomMehreren, RecordCount = selected.Count });
            }
            // One selected record is marked Einzelrecord; otherwise the first is ErsterVonMehreren
            // and carries the same count as the queued ones.
            var action = new RecordAction { ChosenRecord = selected[0], ChosenPopup = popup, Markierung = selected.Count == 1 ? RecordActionMarkierung.Einzelrecord : RecordActionMarkierung.ErsterVonMehreren, RecordCount = selected.Count };
            RecordActionChosen?.Invoke(this, new RecordActionEventArgs(action));
        }

        /// <summary>
        /// A print document of the container with the mask's print settings (scale mode, hidden
        /// columns, colours, orientation, margins); the column settings are saved back.
        /// </summary>
        public ContainerPrintDocument CreatePrintDocument(ScreenStructure screen)
        {
            // printing hides columns and colours on a copy, the screen keeps its own
            var printInfo = (ContainerRenderInfo)info.Clone();
            var document = new ContainerPrintDocument();
            document.ScreenContainer = screenContainer;
            document.ContainerRenderInfo = printInfo;
            // Only fields that are neither hidden nor invisible are printed beside the table.
            document.ScreenFieldsToPrint = screen.FlatFieldList.Where(x => !x.Hidden && !x.Invisible).ToArray();
            document.DocumentName = screen.ProgramTitle ?? "";
            if (mask != null)
            {
                // The mask keeps the mode as a number that is cast to ScaleMode.
                document.ScaleMode = (ScaleMode)mask.ContainerPrintScaleMode;
                document.ColumnSettings = mask.ContainerPrintColumnSettings;
                printInfo.HideColors = mask.ContainerPrintHideColors;
                printInfo.AutoSizeColumns = mask.ContainerPrintAutoSizeColumns;
                document.DefaultPageSettings.Landscape = mask.ContainerPrintLandscape;
                document.DefaultPageSettings.Margins = mask.ContainerPrintMargins;
                // Column settings changed during printing are copied back to the mask when
                // printing ends.
                document.EndPrint += (sender, e) => mask.ContainerPrintColumnSettings = document.ColumnSettings;
            }
            return document;
        }
    }

    /// <summary>
    /// Carries the RecordAction chosen for the first selected record to RecordActionChosen
    /// handlers.
    /// </summary>
    public class RecordActionEventArgs : EventArgs
    {
        public RecordAction Action { get; private set; }

        public RecordActionEventArgs(RecordAction action)
        {
            this.Action = action;
        }
    }
}

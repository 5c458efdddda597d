using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Actions;
using ELVAZO.NetworkClient.Model.Enums;
using ELVAZO.NetworkClient.WindowsFormsView.Chart;
using ELVAZO.NetworkClient.WindowsFormsView.MultilineEditor;
using ELVAZO.NetworkClient.WindowsFormsView.WindowsFormsContainer;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.WindowsFormsView
{
    /// <summary>
    /// The controls of a screen's elements other than single-line fields: list container, chart,
    /// multi-line field editor, image and frame. Places them on the screen's character grid and
    /// hands the user's choice on as a ScreenAction.
    /// </summary>
    public class ScreenElementControls
    {
        private readonly Control content;
        private readonly int charWidth;
        private readonly int rowHeight;
        private readonly Action<ScreenAction> choose;
        private readonly Dictionary<ScreenField, ucFieldEditor> editors = new Dictionary<ScreenField, ucFieldEditor>();
        private readonly Dictionary<ScreenMatrixCell, DataGridViewCell> matrixCells = new Dictionary<ScreenMatrixCell, DataGridViewCell>();
        private Control windowSized = null;
        private Action columnSettingsChanged = null;
        private string pendingFileLoad = null;
        private SessionData sessionData = null;
        private ScreenStructure screen = null;
        private Queue<RecordAction> scheduledRecordActions = null;

        public ScreenElementControls(Control content, int charWidth, int rowHeight, Action<ScreenAction> choose)
        {
            this.content = content;
            this.charWidth = charWidth;
            this.rowHeight = rowHeight;
            this.choose = choose;
            // Each resize of the window places the window-sized control again, so it keeps filling
            // the space below the other controls.
            content.Resize += (sender, e) => PlaceContainer();
        }

        /// <summary>
        /// The list container of the shown screen, or null.
        /// </summary>
        public ucContainer Container { get; private set; }

        /// <summary>
        /// Starts a new screen (its controls are added to content by Add).
        /// </summary>
        public void Clear(SessionData sessionData)
        {
            this.sessionData = sessionData;
            this.screen = sessionData.Screens.Last();
            this.editors.Clear();
            this.matrixCells.Clear();
            this.windowSized = null;
            this.columnSettingsChanged = null;
            this.pendingFileLoad = null;
            // record actions still to answer move on to the next screen's container
            this.scheduledRecordActions = this.Container?.ScreenContainer.ScheduledRecordActions;
            this.Container = null;
        }

        /// <summary>
        /// Adds the element's control; true when the element and its sub-elements are done,
        /// false for a plain field and for frames, whose elements are added on their own.
        /// </summary>
        public bool Add(ScreenElement element)
        {
            Control control = null;
            if (element is ScreenContainer)
            {
                // Settings come from the registry only when the screen brought none, and only
                // those are written back when columns change.
                if (screen.MaskPresentationConfig == null)
                {
                    // without settings from the server (CCG), those of older clients kept in the registry
                    screen.MaskPresentationConfig = Resources.ResourceProvider.VB6ReadMaskPresentationConfig(sessionData);
                    if (screen.MaskPresentationConfig != null)
                    {
                        // Copies of the values at this moment, so the write-back keeps using this
                        // screen's session and settings after Clear has moved on.
                        var keptIn = sessionData;
                        var mask = screen.MaskPresentationConfig;
                        this.columnSettingsChanged = () => Resources.ResourceProvider.VB6WriteMaskPresentationConfig(keptIn, mask);
                    }
                }
                var container = new ucContainer((ScreenContainer)element, screen.MaskPresentationConfig);
                // This goes through the field rather than calling the write-back directly, so the
                // Clear of the next screen silences this container.
                container.ColumnSettingsChanged += (sender, e) => this.columnSettingsChanged?.Invoke();
                LoadCellImages(container);
                container.Font = content.Font;
                container.Screen = screen;
                container.RecordActionChosen += (sender, e) => choose(e.Action);
                this.Container = container;
                // The window-sized control is not placed by its grid position; PlaceContainer
                // gives it the space below the other controls.
                this.windowSized = container;
                control = container;
            }
            else if (element is ScreenCanvas)
            {
                control = CreateCanvas((ScreenCanvas)element);
                this.windowSized = control;
            }
            else if (element is ScreenMatrix)
            {
                control = CreateMatrix((ScreenMatrix)element);
                this.windowSized = control;
            }
            else if (element is ScreenChart)
            {
                control = CreateChart((ScreenChart)element);
            }
            else if (element is ScreenField && ((ScreenField)element).LineCount > 1)
            {
                control = CreateEditor((ScreenField)element);
            }
            else if (element is ScreenImage)
            {
                control = CreateImage((ScreenImage)element);
            }
            else if (element is ScreenFrame)
            {
                var frame = new GroupBox();
                frame.Name = element.Name;
                frame.Text = element.Name;
                frame.Bounds = AreaOf(element.Position);
                content.Controls.Add(frame);
                // The frame goes behind the controls that lie inside its area.
                frame.SendToBack();
                // false makes the caller add the frame's own elements one by one.
                return false;
            }
            if (control == null)
            {
                // A single-line field or an element of another kind has no control here; false
                // leaves it to the caller.
                return false;
            }
            control.Name = element.Name;
            if (control != this.windowSized)
            {
                var area = AreaOf(element.Position);
                control.Location = area.Location;
                // The editor's size is left to its own settings instead of the position's area.
                if (!(control is ucFieldEditor))
                {
                    control.Size = area.Size;
                }
            }
            content.Controls.Add(control);
            return true;
        }

        /// <summary>
        /// A control that fills the window below the other controls (e.g. the notebook).
        /// </summary>
        public void AddWindowSized(Control control)
        {
            this.windowSized = control;
            content.Controls.Add(control);
        }

        /// <summary>
        /// After all elements: the container fills the window below the other controls.
        /// </summary>
        public void Finish()
        {
            PlaceContainer();
            if (this.Container != null)
            {
                // The check for the same queue matters: moving a queue into itself would dequeue
                // and enqueue forever.
                while (this.scheduledRecordActions != null && this.scheduledRecordActions != this.Container.ScreenContainer.ScheduledRecordActions && this.scheduledRecordActions.Count > 0)
                {
                    this.Container.ScreenContainer.ScheduledRecordActions.Enqueue(this.scheduledRecordActions.Dequeue());
                }
                // Only a selectable first record is selected; otherwise nothing is.
                if (this.Container.ScreenContainer.Records.Count > 0 && this.Container.ScreenContainer.Records[0].Selectable)
                {
                    this.Container.SelectRecord(this.Container.ScreenContainer.Records[0]);
                }
            }
        }

        /// <summary>
        /// The container (or matrix) fills the window below the other controls.
        /// </summary>
        private void PlaceContainer()
        {
            if (this.windowSized != null && !this.windowSized.IsDisposed)
            {
                // The top is 4 pixels below the lowest other visible control, or 4 when there is
                // none. For example, bottoms of 40 and 66 give a top of 70.
                int top = content.Controls.Cast<Control>().Where(x => x != this.windowSized && x.Visible).Select(x => x.Bottom).DefaultIfEmpty(0).Max() + 4;
                // There is a one-character margin on each side, and the size is never below one
                // character by one row. For example, with charWidth 8, a client area of 900×600
                // and a top of 70, the bounds are (8, 70, 884, 526).
                this.windowSized.Bounds = new Rectangle(charWidth, top, Math.Max(content.ClientSize.Width - 2 * charWidth, charWidth), Math.Max(content.ClientSize.Height - top - 4, rowHeight));
            }
        }

        /// <summary>
        /// Writes the multi-line fields' texts into their fields before the answer is sent.
        /// </summary>
        public void ReadBack()
        {
            foreach (var pair in this.editors.Where(x => x.Key.DisplayMode == FieldDisplayMode.Editable))
            {
                pair.Key.Data = pair.Value.Text;
            }
            foreach (var pair in this.matrixCells.Where(x => x.Key.DisplayMode == FieldDisplayMode.Editable))
            {
                // A cell still being edited is committed first, so its typed text is in Value.
                pair.Value.DataGridView.EndEdit();
                pair.Key.Data = Convert.ToString(pair.Value.Value) ?? "";
            }
        }

        /// <summary>
        /// The download (FIL) of a server (IFS) image the screen shows and the cache lacks, or
        /// null; the screen comes again once it is loaded.
        /// </summary>
        public LoadBinaryFileAction TakeFileLoad()
        {
            if (this.pendingFileLoad == null)
            {
                return null;
            }
            // The cache file is named after the last part of the server's path only.
            var action = new LoadBinaryFileAction { FileName = this.pendingFileLoad, TargetStream = Resources.ResourceProvider.SaveStreamToCache(sessionData, System.IO.Path.GetFileName(this.pendingFileLoad)) };
            // The download is handed out only once; the next call returns null.
            this.pendingFileLoad = null;
            return action;
        }

        /// <summary>
        /// Records that fit into the container (the answer to CTS), or null without a container.
        /// </summary>
        public int? CalcContainerSize()
        {
            return this.Container?.CalcRowsFit();
        }

        /// <summary>
        /// Start cell to end cell of a position on the character grid.
        /// </summary>
        private Rectangle AreaOf(Position position)
        {
            // Column + 1 leaves a one-character left margin, and +4 puts the control 4 pixels
            // down. A width or height of 0 counts as 1. For example, column 2, row 3, width 10 and
            // height 0 with charWidth 8 and rowHeight 27 give (24, 85, 80, 27).
            return new Rectangle((position.Column + 1) * charWidth, position.Row * rowHeight + 4, Math.Max(position.Width, 1) * charWidth, Math.Max(position.Height, 1) * rowHeight);
        }

        private Control CreateChart(ScreenChart screenChart)
        {
            var chart = new ChartControl();
            // Every type other than Pie, None included, is drawn as bars.
            chart.Type = screenChart.ChartType == Model.Enums.ChartType.Pie ? Chart.ChartType.Pie : Chart.ChartType.Bar;
            // A chart of type None stays empty and is never reloaded.
            if (screenChart.ChartType == Model.Enums.ChartType.None)
            {
                return chart;
            }
            foreach (var element in screenChart.Elements.OfType<ScreenChartElement>().Where(x => x.Field != null))
            {
                double value;
                // A value that does not parse counts as 0, because TryParse leaves 0 in the out
                // value.
                double.TryParse(element.Field.Data, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value);
                chart.Items.Add(new ChartItem { Text = element.Description, Value = value });
            }
            chart.Reload();
            return chart;
        }

        private class ChartItem : IChartItem
        {
            public string Text { get; set; }

            public double Value { get; set; }
        }

        private Control CreateEditor(ScreenField field)
        {
            var editor = new ucFieldEditor();
            // Mono sizes an AutoSize control from GetPreferredSize with height 0, which is one line.
            editor.AutoSize = false;
            editor.Font = content.Font;
            // A display length of zero or less falls back to the field's full length.
            editor.NumberOfChars = field.DisplayLength > 0 ? field.DisplayLength : field.LengthInChars;
            editor.NumberOfLines = field.LineCount;
            editor.SetLinesVisible(field.LineCount);
            editor.WordWrapButtonEnabled = !field.WordWrapDisabled;
            try
            {
                editor.InvalidCharMask = Resources.ResourceProvider.LoadInvalidCharSetMask(sessionData);
            }
            catch (Exceptions.NotInCacheException)
            {
                // the server sent no character set (CS2): every character is taken
            }
            editor.Text = field.Data ?? "";
            editor.ReadOnly = field.DisplayMode != FieldDisplayMode.Editable;
            editor.ToolTipText = field.TipText;
            if (field.ColorBackground.HasValue)
            {
                editor.BackColor = field.ColorBackground.Value;
            }
            editor.Visible = !field.Hidden && !field.Invisible;
            // Each field may come only once per screen; Clear empties this map for the next
            // screen.
            this.editors.Add(field, editor);
            return editor;
        }

        /// <summary>
        /// The pictures of picture columns: a cell's text names the server's file, loaded in the
        /// background; the container is painted again once they are there.
        /// </summary>
        private void LoadCellImages(ucContainer container)
        {
            var images = new List<ResourceMultiSizeImage>();
            // Only the records and their direct sub-records are searched, one level deep.
            var records = container.ScreenContainer.Records.Concat(container.ScreenContainer.Records.SelectMany(x => x.SubRecords));
            for (int i = 0; i < container.ScreenContainer.Columns.Count; i++)
            {
                if (container.ScreenContainer.Columns[i].DataType != DataType.Picture)
                {
                    continue;
                }
                // Cells beyond a record's cell count are skipped, and cells that already have a
                // picture are not loaded again.
                foreach (var cell in records.Where(x => x.Cells.Count > i).Select(x => x.Cells[i]).Where(x => x.Image == null && !string.IsNullOrWhiteSpace(x.Text)))
                {
                    cell.Image = new ResourceMultiSizeImage(cell.Text.Trim());
                    Resources.ResourceProvider.UpdateResource(sessionData, cell.Image);
                    images.Add(cell.Image);
                }
            }
            if (images.Count > 0)
            {
                // The timer polls every 250 ms and stops once every picture has loaded or failed.
                // The container is painted on every tick, the last one included.
                var timer = new Timer { Interval = 250 };
                timer.Tick += (sender, e) =>
                {
                    if (images.All(x => x.OriginalImage != null || x.Status == AsyncResourceStatus.Error))
                    {
                        timer.Stop();
                    }
                    container.Invalidate();
                };
                // The timer ends with the container, even if some pictures never arrive.
                container.Disposed += (sender, e) => timer.Dispose();
                timer.Start();
            }
        }

        /// <summary>
        /// The matrix as a table per Z value (a tab each when there are several): X across,
        /// Y down, with a sum column or row for a totalised axis.
        /// </summary>
        private Control CreateMatrix(ScreenMatrix matrix)
        {
            // The axes are the sorted distinct values of the cells, so every cell finds a row and
            // a column. Titles are matched by position in this order.
            var xs = matrix.Cells.Select(c => c.X).Distinct().OrderBy(x => x).ToList();
            var ys = matrix.Cells.Select(c => c.Y).Distinct().OrderBy(y => y).ToList();
            var zs = matrix.Cells.Select(c => c.Z).Distinct().OrderBy(z => z).ToList();
            var tabs = new TabControl();
            foreach (var z in zs)
            {
                var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AllowUserToResizeRows = false, RowHeadersWidth = 120 };
                for (int i = 0; i < xs.Count; i++)
                {
                    grid.Columns.Add("X" + xs[i], matrix.AxisX.Titles.ElementAtOrDefault(i) ?? xs[i].ToString(CultureInfo.CurrentCulture));
                }
                if (matrix.AxisX.Totalized)
                {
                    // The sum column is the last one, at index xs.Count, which SumMatrix relies
                    // on.
                    grid.Columns.Add("Summe", "Summe");
                    grid.Columns["Summe"].ReadOnly = true;
                }
                // A totalised Y axis adds one read-only row at index ys.Count.
                for (int i = 0; i < ys.Count + (matrix.AxisY.Totalized ? 1 : 0); i++)
                {
                    int row = grid.Rows.Add();
                    grid.Rows[row].HeaderCell.Value = i < ys.Count ? matrix.AxisY.Titles.ElementAtOrDefault(i) ?? ys[i].ToString(CultureInfo.CurrentCulture) : "Summe";
                    grid.Rows[row].ReadOnly = i >= ys.Count;
                }
                foreach (var cell in matrix.Cells.Where(c => c.Z == z))
                {
                    var gridCell = grid.Rows[ys.IndexOf(cell.Y)].Cells[xs.IndexOf(cell.X)];
                    gridCell.Value = cell.Data;
                    gridCell.ReadOnly = cell.DisplayMode != FieldDisplayMode.Editable;
                    // A cell may come only once in the matrix, because Add throws on a duplicate.
                    this.matrixCells.Add(cell, gridCell);
                }
                grid.CellValueChanged += (sender, e) =>
                {
                    // Only value cells trigger a new sum. Writing the sum cells raises this event
                    // again, but their indices fall outside the range, so it does not recurse.
                    if (e.ColumnIndex >= 0 && e.ColumnIndex < xs.Count && e.RowIndex >= 0 && e.RowIndex < ys.Count)
                    {
                        SumMatrix(grid, xs.Count, ys.Count);
                    }
                };
                SumMatrix(grid, xs.Count, ys.Count);
                // The tab takes the Z title, else the matrix's description, else an empty title.
                var page = new TabPage(matrix.AxisZ.Titles.ElementAtOrDefault(zs.IndexOf(z)) ?? matrix.Description ?? "");
                page.Controls.Add(grid);
                tabs.TabPages.Add(page);
            }
            return tabs;
        }

        /// <summary>
        /// Fills the sum column and row (where present) from the values of the cells.
        /// </summary>
        private static void SumMatrix(DataGridView grid, int columns, int rows)
        {
            Func<object, decimal> number = v =>
            {
                decimal d;
                // Text that is not a number counts as 0.
                return decimal.TryParse(Convert.ToString(v), NumberStyles.Number, CultureInfo.CurrentCulture, out d) ? d : 0;
            };
            // Row sums come first. The column sums below then overwrite the sum row, so its cell
            // in the sum column ends up as the total of the row sums.
            if (grid.Columns.Count > columns)
            {
                for (int r = 0; r < grid.Rows.Count; r++)
                {
                    grid.Rows[r].Cells[columns].Value = Enumerable.Range(0, columns).Sum(c => number(grid.Rows[r].Cells[c].Value)).ToString(CultureInfo.CurrentCulture);
                }
            }
            if (grid.Rows.Count > rows)
            {
                for (int c = 0; c < grid.Columns.Count; c++)
                {
                    // This loop also runs over the sum column, which gives the grand total.
                    grid.Rows[rows].Cells[c].Value = Enumerable.Range(0, rows).Sum(r => number(grid.Rows[r].Cells[c].Value)).ToString(CultureInfo.CurrentCulture);
                }
            }
        }

        /// <summary>
        /// The designer canvas: its fields as boxes on the grid, moved with the mouse when the
        /// canvas is editable; a double click opens a field's settings page (CES), the context
        /// menu removes a field or asks for the designer's help.
        /// </summary>
        private Control CreateCanvas(ScreenCanvas canvas)
        {
            var panel = new Panel();
            panel.BorderStyle = BorderStyle.FixedSingle;
            panel.BackColor = SystemColors.Window;
            panel.AutoScroll = true;
            // The scroll area is one cell larger than the canvas in each direction.
            panel.AutoScrollMinSize = new Size((canvas.Columns + 1) * charWidth, (canvas.Rows + 1) * rowHeight);
            panel.ContextMenuStrip = new ContextMenuStrip();
            panel.ContextMenuStrip.Items.Add("Hilfe zum Designer", null, (sender, e) => choose(new CanvasHelpAction { ScreenCanvas = canvas }));
            for (int i = 0; i < canvas.Fields.Count; i++)
            {
                var field = canvas.Fields[i];
                if (field.Deleted)
                {
                    continue;
                }
                // A copy of i for the handler. The index counts deleted fields too, so it stays
                // the field's place in canvas.Fields.
                int index = i;
                var box = new Label();
                box.Text = field.Description;
                box.AutoEllipsis = true;
                box.UseMnemonic = false;
                box.BorderStyle = BorderStyle.FixedSingle;
                box.BackColor = SystemColors.Info;
                box.TextAlign = field.Alignment == ScreenCanvasFieldAlignment.Rechts ? ContentAlignment.MiddleRight : field.Alignment == ScreenCanvasFieldAlignment.Center ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleLeft;
                // Unlike AreaOf, the left margin column and the 4-pixel offset are not added here.
                box.Bounds = new Rectangle(field.Column * charWidth, field.Row * rowHeight, Math.Max(field.Width, 1) * charWidth, rowHeight - 4);
                box.DoubleClick += (sender, e) =>
                {
                    if (field.HasSettingsPage)
                    {
                        choose(new ShowDesignerElementSettingsPageAction { ScreenCanvasFieldIndex = index });
                    }
                };
                box.ContextMenuStrip = new ContextMenuStrip();
                box.ContextMenuStrip.Items.Add("Hilfe zum Designer", null, (sender, e) => choose(new CanvasHelpAction { ScreenCanvas = canvas }));
                if (canvas.Editable && field.CanBeDeleted)
                {
                    box.ContextMenuStrip.Items.Add("Entfernen", null, (sender, e) =>
                    {
                        // The field is only marked as deleted and stays in the list, so the
                        // indices of the other fields do not shift.
                        field.Deleted = true;
                        box.Dispose();
                    });
                }
                if (canvas.Editable)
                {
                    // dragged in whole grid cells inside the canvas
                    Point grab = Point.Empty;
                    // The grab point inside the box keeps the box from jumping to the cursor.
                    box.MouseDown += (sender, e) => grab = e.Location;
                    box.MouseMove += (sender, e) =>
                    {
                        if (e.Button != MouseButtons.Left)
                        {
                            return;
                        }
                        var at = panel.PointToClient(box.PointToScreen(e.Location));
                        // Positions are rounded to the nearest cell and kept so the whole box
                        // stays inside the canvas. AutoScrollPosition is zero or negative, so
                        // subtracting it adds the scrolled distance. For example, charWidth 8 and
                        // 21 pixels give (21 + 4) / 8 = 3.
                        int column = Math.Max(0, Math.Min(canvas.Columns - Math.Max(field.Width, 1) + 1, (at.X - grab.X - panel.AutoScrollPosition.X + charWidth / 2) / charWidth));
                        // Rows are kept between 1 and canvas.Rows.
                        int row = Math.Max(1, Math.Min(canvas.Rows, (at.Y - grab.Y - panel.AutoScrollPosition.Y + rowHeight / 2) / rowHeight));
                        // The field and box are only updated when the cell changes, not on every
                        // pixel.
                        if (column != field.Column || row != field.Row)
                        {
                            field.Column = column;
                            field.Row = row;
                            // Box coordinates are relative to the visible area, so the scroll
                            // offset is added back.
                            box.Location = new Point(column * charWidth + panel.AutoScrollPosition.X, row * rowHeight + panel.AutoScrollPosition.Y);
                        }
                    };
                }
                panel.Controls.Add(box);
            }
            return panel;
        }

        private Control CreateImage(ScreenImage screenImage)
        {
            var picture = new PictureBox();
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            if (screenImage.Image == null && screenImage.IfsImage)
            {
                // an image of the server's IFS comes with FIL into the cache
                var cached = new ResourceMultiSizeImage(screenImage.Name);
                cached.TempPath = Resources.ResourceProvider.GetSessionTempDir(sessionData);
                if (cached.Exists)
                {
                    cached.LoadInfo();
                    screenImage.Image = cached;
                }
                else
                {
                    // TakeFileLoad hands this on; until then the image stays null and the picture
                    // stays empty.
                    this.pendingFileLoad = screenImage.Name;
                }
            }
            else if (screenImage.Image == null && !string.IsNullOrEmpty(screenImage.Name))
            {
                // loaded from the server in the background (GetFile, or Icons before ELVAZO 4.1)
                screenImage.Image = new ResourceMultiSizeImage(screenImage.Name);
                Resources.ResourceProvider.UpdateResource(sessionData, screenImage.Image);
            }
            var image = screenImage.Image;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                // While the image is null, the timer keeps ticking until the picture is disposed.
                if (image == null || image.OriginalImage == null)
                {
                    return;
                }
                timer.Stop();
                // An icon is shown at its largest native size, and other images at 256×256 at
                // most.
                picture.Image = image.IsIcon ? image.OriginalImage.Icon.GetBiggestNativeIcon().ToBitmap() : image.GetImage(256, 256);
            };
            picture.Disposed += (sender, e) => timer.Dispose();
            timer.Start();
            // a double click asks for the image's help (sizes and scaling)
            picture.DoubleClick += (sender, e) =>
            {
                var original = image?.OriginalImage;
                // This is the scale of the Zoom display, or 1 when there is no image. For example,
                // a 200×100 picture and a 400×400 image give min(0.5, 0.25) = 0.25.
                float scale = original != null && original.Width > 0 ? Math.Min((float)picture.Width / original.Width, (float)picture.Height / original.Height) : 1f;
                choose(new ImageHelpAction { ScreenImage = screenImage, DisplaySize = picture.Size, Skalierung = scale });
            };
            return picture;
        }
    }
}

using ELVAZO.NetworkClient.Model;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;

namespace ELVAZO.NetworkClient.WindowsFormsView.WindowsFormsContainer
{
    public class ContainerPrintDocument : PrintDocument
    {
        private int columnIndex = 0;
        private int recordIndex = 0;
        private ContainerRenderInfo infoDefaults = null;
        private string fieldString = "";
        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ScreenField[] ScreenFieldsToPrint { get; set; }
        public ScreenContainer ScreenContainer { get; set; }
        public ContainerRenderInfo ContainerRenderInfo { get; set; }
        public ScaleMode ScaleMode { get; set; }
        public int PageCountX { get; set; }
        public int PageCountY { get; set; }
        public int PageCount { get; set; }

        public ConfigColumnPrint[] ColumnSettings
        {
            get
            {
                return ContainerRenderInfo.OrderedColumns.Select(x => new ConfigColumnPrint() { Index = ScreenContainer.Columns.IndexOf(x), Name = x.TextSmall, Hidden = !ContainerRenderInfo.ColumnInfos[x].Visible }).ToArray();
            }
            set
            {
                var visible = ContainerRenderInfo.ColumnInfos.ToDictionary(x => x.Key, x => x.Value.Visible);
                try
                {
                    for (int i = 0; i < value.Length; i++)
                    {
                        var cfg = value[i];
                        var col = ScreenContainer.Columns[cfg.Index];

                        // this check shouldn't be neccessary when the print settings are discarded properly when the container configuration changes,
                        // but it doesn't cost much anyway
                        if (col.TextSmall == cfg.Name)
                        {
                            ContainerRenderInfo.ColumnInfos[col].Visible = !cfg.Hidden;
                        }
                        else
                        {
                            throw new ArgumentOutOfRangeException();
                        }
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Entries applied before the mismatch are taken back, so none of the settings is kept.
                    foreach (var kvp in visible)
                        ContainerRenderInfo.ColumnInfos[kvp.Key].Visible = kvp.Value;
                    logger.Debug("Die Containerspalteneinstellungen für den Druck entsprechen nicht mehr der definition im ELVAZO, die Einstellungen werden verworfen.");
                }
            }
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            // Paging state must be reset here because the same document can be printed again after
            // a preview; stale indexes would start mid-table.
            columnIndex = 0;
            recordIndex = 0;
            PageCountX = 1;
            PageCountY = 1;
            PageCount = 1;

            // Work on a clone so the print-only flags and column filtering below never change the
            // on-screen container state.
            infoDefaults = (ContainerRenderInfo)ContainerRenderInfo.Clone();

            // header display offset is stored in info.Offset, top left is 0,0
            infoDefaults.Offset = new Point(0, 0);

            // force color to be fullblack, not a shade of gray
            infoDefaults.HasFocus = true;

            // don't show mouseover cell border and don't apply mouseover shade to cells, used only for displaying containers
            infoDefaults.ColumnDragging = null;
            infoDefaults.ColumnHovered = null;

            // don't highlight column header, used only for displaying containers
            infoDefaults.ColumnClicked = null;

            // don't show any column sizers, used only for displaying containers
            infoDefaults.ColumnSizing = null;

            // render cell text and lines only, no borders and shades, used only for displaying containers
            infoDefaults.VisualStyleRendering = false;

            // don't paint the background, it's already white
            infoDefaults.SuppressBackgroundPainting = true;

            // print preview will paint images in a different size than actual printing and must adjust for that
            infoDefaults.UseSizeOptimizedIcons = PrintController.IsPreview;

            // Only visible columns take part in layout and pagination; hidden ones are dropped
            // once for the whole print job.
            infoDefaults.OrderedColumns = infoDefaults.OrderedColumns.Where(x => infoDefaults.ColumnInfos[x].Visible).ToList();

            var fieldList = new System.Collections.Generic.List<string>();
            foreach (var field in ScreenFieldsToPrint)
            {
                // A field without a description is appended to the previous entry, e.g. "Date: 01"
                // followed by a blank-description field "12" gives "Date: 01 12". A leading
                // blank-description field still gets its own entry, as ": data".
                if (string.IsNullOrEmpty(field.Description) && fieldList.Count > 0)
                {
                    fieldList[fieldList.Count - 1] = fieldList[fieldList.Count - 1] + " " + field.Data;
                }
                else
                {
                    fieldList.Add(field.Description + ": " + field.Data);
                }
            }
            // Fields are joined into one line such as "A: 1 / B: 2" and printed as the footer on
            // every page.
            fieldString = string.Join(" / ", fieldList);
            
            base.OnBeginPrint(e);
        }

        protected override void OnQueryPageSettings(QueryPageSettingsEventArgs e)
        {
            base.OnQueryPageSettings(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            // Page coordinates are 1/100 inch: points scaled by 72/100 are the same on every
            // surface (Mono's print surface draws Display units as points).
            e.Graphics.PageUnit = GraphicsUnit.Point;
            e.Graphics.ScaleTransform(0.72f, 0.72f);
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            e.Graphics.CompositingQuality = CompositingQuality.HighQuality;

            // Step 0: Prepare the layout

            if (PageCountX == 1 && PageCountY == 1)
            {
                // preliminary size calc needed because AutoSizeColumns mode is being used
                SizeF displayBlankCharSize = infoDefaults.BlankCharSize;
                // This runs on the first page only (both counters are 1), so later pages reuse the
                // widths and heights measured here on the printer graphics.
                ContainerRenderer.CalcDefaultSizes(e.Graphics, infoDefaults);

                // if in container prints mode, calculate new colum widths to match the blank char size used in print
                if (!infoDefaults.AutoSizeColumns)
                {
                    infoDefaults.ColumnInfos.ToList().ForEach(a =>
                    {
                        // Converts display widths to print widths by keeping the number of
                        // characters constant. For example, 70 px of text area at 7 px per char is
                        // 10 chars; at 5 px per printed char that becomes 50 px, plus padding.
                        int charareaWidthToScale = a.Value.CurrentWidth - (infoDefaults.CellPadding.Left + infoDefaults.CellPadding.Right);
                        float nrCharsWide = charareaWidthToScale / displayBlankCharSize.Width;
                        int newCharareaWidth = (int)(nrCharsWide * infoDefaults.BlankCharSize.Width);
                        a.Value.CurrentWidth = infoDefaults.CellPadding.Left + newCharareaWidth + infoDefaults.CellPadding.Right;
                    });
                }

                // determine the width of each column including icons painted, must be done in container prints mode too to know pages needed
                ContainerRenderer.CalcColumnWidths(e.Graphics, infoDefaults, infoDefaults.AutoSizeColumns, false);

                // the header height and row heights contain the total height of the records visible in container
                // will never need to recalc account for printer res because row height is in display pixels not printer/page pixels
                ContainerRenderer.CalcRowHeights(e.Graphics, ScreenContainer, infoDefaults);
            }

            // Step 1: Prepare clipping rectangle for the given mode and page zoom factor to paginate by

            // makes a copy of all the property values of this object (ignoring events)
            ContainerRenderInfo info = (ContainerRenderInfo)infoDefaults.Clone();

            // offset the clipping rect to visible allowed x and y area of the page, adjusting for hard margins
            int clippingOffsetX = e.MarginBounds.X;
            int clippingOffsetY = e.MarginBounds.Y;
            // Preview graphics start at the page edge, but printer graphics start at the hard
            // margin, so the offset is reduced by that amount only when actually printing.
            if (!PrintController.IsPreview)
            {
                clippingOffsetX -= (int)e.PageSettings.HardMarginX;
                clippingOffsetY -= (int)e.PageSettings.HardMarginY;
            }

            // Zoom only ever shrinks, since each fit mode takes the minimum with 1. A table
            // smaller than the margin area is never enlarged.
            float zoom = 1f;

            // normal: no zoom
            // scale to page area: zoom detected when printing, using either width, height, or both for best fit
            if (ScaleMode == ScaleMode.ColumnsFit || ScaleMode == ScaleMode.Page)
            {
                int allColumnsWidth = ContainerRenderer.CalcTotalWidthOfVisibleColumns(infoDefaults);
                // For example, a 1600 px table on an 800 px margin width gives zoom 0.5, which
                // halves every column.
                float zoomx = (float)e.MarginBounds.Width / allColumnsWidth;
                zoom = Math.Min(zoom, zoomx);
            }

            if (ScaleMode == ScaleMode.RecordsFit || ScaleMode == ScaleMode.Page)
            {
                // The header is added because it is drawn on each page and must fit alongside all
                // rows.
                int allRowsHeight = info.HeaderHeight + ContainerRenderer.CalcTotalHeightOfVisibleRows(infoDefaults);
                float zoomy = (float)e.MarginBounds.Height / allRowsHeight;
                zoom = Math.Min(zoom, zoomy);
            }

            // scale to increase print output detail if zoom factor is less than 1, must be calculated last
            e.Graphics.ScaleTransform(zoom, zoom);

            // The clip rectangle is in unscaled units, so the page area is divided by zoom. At
            // zoom 0.5 an 800 px margin width becomes a 1600 px clip width. Ceiling avoids cutting
            // off a final partial pixel.
            info.ClipRectangle = new Rectangle(
                (int)(clippingOffsetX / zoom),
                (int)(clippingOffsetY / zoom),
                (int)Math.Ceiling(e.MarginBounds.Width / zoom),
                (int)Math.Ceiling(e.MarginBounds.Height / zoom)
                );

            // Step 2: Calculate which columns and rows will fit on the page, given the clipping rectangle

            // given the cliprect and the given columns and row heights calc which will fit into the cliprect and return count
            // skip past the columns and rows already painted
            // include the height of the header row   
            int columnsFittedX = ContainerRenderer.CalcColumnsFitToRectangle(info, columnIndex);
            int rowsFittedY = ContainerRenderer.CalcRowsFitToRectangle(info, recordIndex);

            // just do columns and rows that will fit
            info.OrderedColumns = info.OrderedColumns.Skip(columnIndex).Take(columnsFittedX).ToList();
            info.FlattenRecords = ContainerRenderer.FlattenOrderedScreenRecords(info).Skip(recordIndex).Take(rowsFittedY).ToList();

            // Step 4: Paint the column headers and contents

            ContainerRenderer.DrawContainer(e.Graphics, ScreenContainer, info);

            // Footer text is drawn below the bottom margin. The font size is divided by zoom so
            // the text prints at a constant 6 pt whatever the scaling.
            var footerFont = new Font(FontFamily.GenericSansSerif, 6.0f / zoom);
            var footerBrush = new SolidBrush(Color.Black);
            e.Graphics.DrawString(DocumentName, footerFont
                , footerBrush,
                (e.MarginBounds.Left) / zoom,
                (e.MarginBounds.Bottom) / zoom
                    );
            string pageString = "Seite " + PageCount;
            // Measured at the same zoomed font so the page number ends exactly at the right
            // margin.
            float pageStringWidth = e.Graphics.MeasureString(pageString, footerFont).Width;
            e.Graphics.DrawString(pageString, footerFont
                , footerBrush,
                (e.MarginBounds.Right) / zoom - pageStringWidth,
                (e.MarginBounds.Bottom) / zoom
                    );

            // Measured with the margin width as a wrap limit so long field lists wrap inside the
            // margins. The leading newline places the fields on the line below the title.
            SizeF fieldMaxSize = e.Graphics.MeasureString(Environment.NewLine + fieldString, footerFont, (int)((e.MarginBounds.Right - e.MarginBounds.Left) / zoom));
            e.Graphics.DrawString(Environment.NewLine + fieldString, footerFont
                , footerBrush,
                new RectangleF(new PointF((e.MarginBounds.Left) / zoom, (e.MarginBounds.Bottom) / zoom),fieldMaxSize)
                    );
            footerFont.Dispose();
            footerBrush.Dispose();

            // Step 3: Paginate horizontally and vertically if there are columns or rows left over unpainted

            if (columnIndex + columnsFittedX < infoDefaults.OrderedColumns.Where(x => info.ColumnInfos[x].Visible).Count())
            {
                columnIndex = columnIndex + columnsFittedX;
                PageCountX++;
                PageCount++;
                e.HasMorePages = true;
            }
            else if (recordIndex + rowsFittedY < ContainerRenderer.FlattenOrderedScreenRecords(infoDefaults).Count)
            {
                // Starting a new row band returns to the first column slice.
                columnIndex = 0;
                recordIndex = recordIndex + rowsFittedY;
                PageCountX = 1;
                PageCountY++;
                PageCount++;
                e.HasMorePages = true;
            }

            base.OnPrintPage(e);
        }
    }
}

using ELVAZO.ElvazoDrawings;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Enums;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace ELVAZO.NetworkClient.WindowsFormsView.WindowsFormsContainer
{
    /// <summary>
    /// Diese Klasse übernimmt die Zeichung des Containers.
    /// </summary>
    public class ContainerRenderer
    {
        /// <summary>
        /// A single logger is shared by all static methods of this class.
        /// </summary>
        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Hollt oder Berechnet die CharSize und die CellPadding.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="info"></param>
        public static void CalcDefaultSizes(Graphics g, ContainerRenderInfo info)
        {
            // The derived fonts are created on every call from info.Font. Cell drawing picks them
            // by ScreenCellEffect, so this must run before DrawContainer.
            info.FontItalic = new Font(info.Font, FontStyle.Italic);
            info.FontStrikethrough = new Font(info.Font, FontStyle.Strikeout);
            info.FontBold = new Font(info.Font, FontStyle.Bold);
            // The size of a single space is the base unit: its width scales column.Width character
            // counts, and its height sets header and expander sizes.
            info.BlankCharSize = g.MeasureString(" ", info.Font);
            // Example: padding 3 and 3 with a text height of 15.2 gives 3 + 16 + 3 = 22.
            info.HeaderHeight = info.HeaderPadding.Top + (int)Math.Ceiling(info.BlankCharSize.Height) + info.HeaderPadding.Bottom;
        }

        /// <summary>
        /// Bestimmt für alle freien sichtbaren Spalten, die Breite einer Spalte.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="info"></param>
        /// <param name="autoSize">Setzt bei den Spalten die manualWidth auf false.</param>
        /// <param name="includeDefaultSize">Die default Breite soll bei Berechnung mit berücksichtigt werden.</param>
        public static void CalcColumnWidths(Graphics g, ContainerRenderInfo info, bool autoSize, bool includeDefaultSize)
        {
            foreach (var kvpColumn in info.ColumnInfos)
            {
                CalcColumnWidth(g, info, kvpColumn.Key, autoSize, includeDefaultSize);
            }
        }

        /// <summary>
        /// Bestimmt für eine Spalte, falls diese nicht manuell auf eine Breite festgelegt wurde, die neue Breite.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="info"></param>
        /// <param name="column">Spalte</param>
        /// <param name="autoSize">Setzt bei der Spalte die manualWidth auf false.</param>
        /// <param name="includeDefaultSize">Die default Breite soll bei Berechnung mit berücksichtigt werden.</param>
        public static void CalcColumnWidth(Graphics g, ContainerRenderInfo info, ScreenColumn column, bool autoSize, bool includeDefaultSize)
        {
            var columnInfo = info.ColumnInfos[column];
            // Columns the user sized by hand keep their width unless autoSize forces a
            // recalculation.
            if (autoSize || !columnInfo.ManualWidth)
            {
                if (autoSize)
                    logger.DebugFormat("Container: Spaltenbreite für Spalte {0} wird automatisch ermittelt.", column.TextWide);

                // Bilder (Icons) benötigen keine Breitenberechnung (fest 16 Pixel)
                if (column.DataType == DataType.Picture)
                {
                    // Image columns always get 16 px plus padding. They are then marked manual, so
                    // later calculations without autoSize keep that width.
                    columnInfo.CurrentWidth = info.CellPadding.Left + 16 + info.CellPadding.Right;
                    columnInfo.ManualWidth = true;
                    return;
                }

                float maxWidth = 0;

                // Erst die MGA mit reinrechnen
                if (includeDefaultSize)
                {
                    // column.Width is a character count. Example: 10 chars × 7 px gives 70 px.
                    maxWidth = column.Width * info.BlankCharSize.Width;
                }

                // Breite des Textes rechnen
                var column_size = g.MeasureString(column.TextSmall, info.Font);

                // Rahmen von Spaltenüberschriften mit rechnen
                maxWidth = info.HeaderPadding.Left + Math.Max(column_size.Width, maxWidth) + info.HeaderPadding.Right;

                // Mit minimum Breite der Spalte vergleichen
                if (includeDefaultSize)
                {
                    // Depending on the character count, the measured sample string can be wider
                    // than the space-based estimate above.
                    maxWidth = Math.Max(maxWidth, MeasureColumnDefaultWidth(g, info, column.Width));
                }

                // alle sichtbare Records durchlaufen
                for (int iVisibleRecords = 0; iVisibleRecords < info.RecordInfos.Count; iVisibleRecords++)
                {
                    var record = info.RecordInfos.ElementAt(iVisibleRecords).Key;

                    // Prüfen, ob der Record die Breite wideste Column-Breite hat
                    // (die Zelle der Spalte liegt an deren Stelle in ScreenContainer.Columns, wie ColumnInfos)
                    int iCell = info.ColumnInfos.Keys.ToList().IndexOf(column);

                    // Prüfung ob eine Zelle existiert
                    if (record.Cells.Count <= iCell || iCell == -1)
                        continue;

                    var cell = record.Cells[iCell];

                    // Rahmen von Zellen mitrechnen
                    var cell_size = g.MeasureString(cell.Text, info.Font);
                    // Every record is measured, including collapsed or hidden ones, so the width
                    // does not jump when rows are expanded.
                    maxWidth = Math.Max(info.CellPadding.Left + cell_size.Width + info.CellPadding.Right, maxWidth);
                }

                // Wert konvertieren
                columnInfo.CurrentWidth = (int)Math.Ceiling(maxWidth);

                // AutoWide ist nur aktiv wenn es auch einen Record gibt
                if (info.RecordInfos.Count > 0)
                    columnInfo.ManualWidth = true;
            }
        }

        /// <summary>
        /// Berechnung der Spaltenbreite in Abhängigkeit der DefaultSize
        /// </summary>
        /// <param name="g"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        private static int MeasureColumnDefaultWidth(Graphics g, ContainerRenderInfo info, int charCount)
        {
            // PRB1479 - passende Berechnungsvorschrift je nach "Zeichenbreite"
            // kleine chars erfordern zusätzlichen Platz, sodass optische Breite wider erwarten eher zu klein wirkt.
            if (charCount <= 4)
            {
                // kurze Zahlenfelder mit dem breiten W berechnen -> "WWWW"
                return (int)g.MeasureString(new string('W', charCount), info.Font).Width;
            }
            else if (charCount <= 10)
            {
                // mittlere Zeichenfelder von Titeln mit dem breiten A berechnen -> "AAAAAAAAAA"
                return (int)g.MeasureString(new string('A', charCount), info.Font).Width;
            }
            else
            {
                // grosse Zeitenfelder von Massentext bzw Beschreibungen -> "aaaaa...."
                return (int)g.MeasureString(new string('a', charCount), info.Font).Width;
            }
        }

        /// <summary>
        /// Bestimmt für alle Records die Höhe für einzelne Reocords.
        /// </summary>
        /// <param name="screenContainer"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public static void CalcRowHeights(Graphics g, ScreenContainer screenContainer, ContainerRenderInfo info)
        {
            // The expander area is as wide as a text line plus padding, so the +/- glyph fits.
            // Without sub-records it keeps its earlier value.
            if (screenContainer.HasSubRecords)
                info.ExpandingAreaWidth = info.CellPadding.Left + (int)Math.Ceiling(info.BlankCharSize.Height) + info.CellPadding.Right;

            for (int iVisibleRecords = 0; iVisibleRecords < info.RecordInfos.Count; iVisibleRecords++)
            {
                var record = info.RecordInfos.ElementAt(iVisibleRecords).Key;
                var recordInfo = info.RecordInfos.ElementAt(iVisibleRecords).Value;

                float maxHeight = 0;
                for (int i = 0; i < info.ColumnInfos.Count; i++)
                {
                    // Spalte
                    var column = info.ColumnInfos.ElementAt(i).Key;
                    var columnInfo = info.ColumnInfos.ElementAt(i).Value;

                    // Höhe bei Bildern bzw. Icons
                    if (column.DataType == DataType.Picture)
                    {
                        // Image columns contribute their inner width as the height, so icons stay
                        // square.
                        maxHeight = Math.Max(columnInfo.CurrentWidth - info.CellPadding.Left - info.CellPadding.Right, maxHeight);
                        continue;
                    }

                    // bei allen anderen Datentypen
                    if (record.Cells.Count > i)
                    {
                        var cell = record.Cells[i];
                        maxHeight = Math.Max(g.MeasureString(cell.Text, info.Font).Height, maxHeight);
                    }
                }
                // Example: padding 2 and 2 with a tallest text of 15.3 gives 2 + 16 + 2 = 20.
                recordInfo.CurrentHeight = info.CellPadding.Top + (int)Math.Ceiling(maxHeight) + info.CellPadding.Bottom;
            }
        }

        /// <summary>
        /// Bestimmung der Gesamthöhe der sichtbaren Rows
        /// </summary>
        /// <param name="info"></param>
        public static int CalcTotalHeightOfVisibleRows(ContainerRenderInfo info)
        {
            // Summe aller visible Records holen
            return info.FlattenRecords.Sum(x => info.RecordInfos[x].IsVisible ? info.RecordInfos[x].CurrentHeight : 0);
        }

        /// <summary>
        /// Bestimmung der Gesamtbreite der sichtbaren Columns
        /// </summary>
        /// <param name="info"></param>
        public static int CalcTotalWidthOfVisibleColumns(ContainerRenderInfo info)
        {
            // Begin mit Expanding Area Width

            return info.ExpandingAreaWidth + info.OrderedColumns.Sum(x => info.ColumnInfos[x].Visible ? info.ColumnInfos[x].CurrentWidth : 0);
        }

        /// <summary>
        /// Berechnet die maximal möglich angezeigten Columns ab einem Index
        /// </summary>
        /// <param name="info"></param>
        public static int CalcColumnsFitToRectangle(ContainerRenderInfo info, int startColumn)
        {
            int width = info.ExpandingAreaWidth;
            // TakeWhile stops at the first column whose running sum, starting from the expander
            // width, exceeds the clip width. The lambda mutates width as a side effect, so the
            // query must be enumerated only once. Example: expander 20, widths 100, 150, 200, clip
            // 300 gives 120, 270, then 470, so 2 columns fit. Invisible columns still count their
            // CurrentWidth here.
            int columnsFit = info.OrderedColumns.Skip(startColumn).TakeWhile(x => (width += info.ColumnInfos[x].CurrentWidth) <= info.ClipRectangle.Width).Count();

            // Speziallfall: die erste Column (ab Index) ist breiter als das Cliprectangle
            if (columnsFit == 0)
                columnsFit = 1;

            return columnsFit;
        }

        /// <summary>
        /// Berechnet die maximal möglich angezeigten Rows ab einem Index
        /// </summary>
        /// <param name="info"></param>
        public static int CalcRowsFitToRectangle(ContainerRenderInfo info, int startRecord)
        {
            // Summe aller visible SubRecords holen
            int height = info.HeaderHeight;
            // Invisible records add 0 to the running height, so they are counted as fitting
            // without using space. The header height is charged first, so the rows share the clip
            // height minus the header. The running sum is captured by the lambda, so the query is
            // enumerated only once.
            int recordsFit = info.FlattenRecords.Skip(startRecord).TakeWhile(x => (height += info.RecordInfos[x].IsVisible ? info.RecordInfos[x].CurrentHeight : 0) <= info.ClipRectangle.Height).Count();

            // Speziallfall: der erste Record (ab Index) ist höher als das Cliprectangle
            if (recordsFit == 0)
                recordsFit = 1;

            // At least one row is always reported, so scrolling advances even when one row is
            // taller than the clip rectangle.
            return recordsFit;
        }

        /// <summary>
        /// Holt die Position eines ScreenRecords.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="record"></param>
        /// <returns></returns>
        public static Rectangle? GetPositionOfScreenRecord(ContainerRenderInfo info, ScreenRecord record)
        {
            RecordInfo recordInfo = info.RecordInfos[record];

            if (recordInfo.IsVisible)
            {
                // Summe aller visible SubRecords holen DEFEKT -> Nur sichtbare Records per Definition vorher filtern, sonst kumulierte Höhe falsch!
                int recordY = FlattenOrderedScreenRecords(info).Where(x => info.RecordInfos[x].IsVisible).TakeWhile(x => x != record).Sum(x => info.RecordInfos[x].CurrentHeight);
                // The width sums all columns, including invisible ones. The total drawn in
                // DrawContainer skips invisible columns, so the two can differ.
                int recordWidth = info.ColumnInfos.Sum(x => x.Value.CurrentWidth);

                // The X position is the expander width, without any scroll offset.
                return new Rectangle(info.ExpandingAreaWidth, recordY, recordWidth, recordInfo.CurrentHeight);
            }
            else
                return null;
        }

        /// <summary>
        /// Zeichnet von dem uebergebenen Graphics Objekt den Container.
        /// Spalten, Zeilen, Anzeigebereich etc. wird über uebergebene Properties gesteuert.
        /// </summary>
        /// <param name="g">Graphics-Objekt</param>
        public static void DrawContainer(Graphics g, ScreenContainer screenContainer, ContainerRenderInfo info)
        {
            // Nothing is drawn without a container, not even the background.
            if (screenContainer == null)
                return;

            // Hintergrund in "Controlfarbe" zeichnen
            if (!info.SuppressBackgroundPainting)
                g.Clear(SystemColors.Control);


            // Bei GUI's deren WindowStyle Rendering disabled ist, war der Drehpfeil ein Pfeil nach unten (falsch).
            // Falls der Anwender das Rendering wieder einschaltet (Bedienfeldautomation - Texteigenschaften, Einstellung zurücksetzen) wird der Pfeil korrekt angezeigt.
            // Das muss im kompletten Setup manuell nachvollzogen werden. Daher gilt info.VisualStyleRendering sowohl für XP wie auch nch VISTA.
            VisualStyleRenderer vsrExpanderClose = null;
            VisualStyleRenderer vsrExpanderOpen = null;
            Size expanderButtonSize = Size.Empty;
            if (info.VisualStyleRendering)
            {
                // Expander
                vsrExpanderClose = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Closed);
                vsrExpanderOpen = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Opened);
                // The glyph size is used to centre the themed expander in the expander area.
                // Without visual styles it stays empty and the +/- text is drawn instead.
                expanderButtonSize = vsrExpanderOpen.GetPartSize(g, ThemeSizeType.True);
            }

            // Ausrichtung für Header und Text
            // Der Text soll nicht umgebrochen werden, sondern mit ... enden
            using (StringFormat sfNear = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter, Alignment = StringAlignment.Near })
            using (StringFormat sfCenter = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter, Alignment = StringAlignment.Center })
            using (StringFormat sfFar = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter, Alignment = StringAlignment.Far })
            using (StringFormat sfExpander = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            using (SolidBrush brushWhite = new SolidBrush(Color.White))
            using (SolidBrush brushBlack = new SolidBrush(Color.Black))
            using (SolidBrush brushAlternative = new SolidBrush(Color.LightGray))
            using (SolidBrush brushAlternativeRow = new SolidBrush(SystemColors.Info))
            using (SolidBrush brushColumnDrag = new SolidBrush(Color.FromArgb(128, Color.Gray)))
            using (Pen penDotted = new Pen(brushBlack, 1) { DashStyle = DashStyle.Dot })
            using (Pen penSeperator = new Pen(brushAlternative, 1))
            {

                bool focus = info.HasFocus;

                // Zeichnet den Standardhintergrund
                int x = info.ClipRectangle.Left + info.Offset.X;
                // The offset holds the scroll position and is usually negative, so content moves
                // up and left.
                int y = info.ClipRectangle.Top + info.Offset.Y;

                // Summe der anzuzeigenden Höhe mit Offset holen
                int totalHeight = CalcTotalHeightOfVisibleRows(info);

                // Summe der anzuzeigenden Breite mit Offset holen
                int totalWidth = info.OrderedColumns.Sum(ci => info.ColumnInfos[ci].Visible ? info.ColumnInfos[ci].CurrentWidth : 0);

                // Hintergrund
                if (!info.SuppressBackgroundPainting)
                    g.FillRectangle(brushWhite, new Rectangle(x + info.ExpandingAreaWidth, y + info.HeaderHeight, Math.Max(totalWidth, (int)g.VisibleClipBounds.Width), Math.Max(totalHeight, (int)g.VisibleClipBounds.Height)));

                // Columnhintergrundfarben Zeichnen
                for (var i = 0; i < info.OrderedColumns.Count; i++)
                {
                    var column = info.OrderedColumns[i];
                    var columnInfo = info.ColumnInfos[column];
                    if (columnInfo.Visible)
                    {
                        // Only the first visible column absorbs the expander area in its X step. The
                        // fill itself starts after that area, so the expander column stays uncoloured.
                        int expandWidth = i == info.OrderedColumns.FindIndex(c => info.ColumnInfos[c].Visible) ? info.ExpandingAreaWidth : 0;
                        // Spalte
                        // Hintergrundfarbe wird pro Spalte gesetzt
                        if (column.AlternativeColor != null && !info.HideColors)
                        {
                            using (SolidBrush brushColor = new SolidBrush(column.AlternativeColor.Value))
                            {
                                // The fill uses the whole content height, not only the visible
                                // part. Drawing outside the clip is simply clipped by GDI+.
                                g.FillRectangle(brushColor, new RectangleF(x + expandWidth, y + info.HeaderHeight, columnInfo.CurrentWidth, totalHeight));
                            }
                        }

                        // Breite verschieben
                        x += columnInfo.CurrentWidth + expandWidth;
                    }
                }

                // The row cursor starts below the header. The header is drawn after the rows, so
                // it paints over any row that has scrolled up beneath it.
                y = info.ClipRectangle.Top + info.HeaderHeight + info.Offset.Y;
                bool alternatingRows = false;
                // alle sichtbare Records durchlaufen

                foreach (var record in info.FlattenRecords)
                {
                    RecordInfo recordInfo = info.RecordInfos[record];

                    if (recordInfo.IsVisible)
                    {
                        // c1 keeps a row whose bottom is still at or below 0. Example: height 20
                        // and y = -15 passes, y = -25 does not.
                        bool c1 = (y >= (0 - recordInfo.CurrentHeight));

                        // sub bounce
                        bool c2 = (y >= (0 - record.SubRecords.Sum(s => info.RecordInfos[s].IsVisible ? info.RecordInfos[s].CurrentHeight : 0)));

                        // wenn beide zutreffen, dann ist der Record tatsächlich sichtbar
                        if (c1 || c2)
                        {
                            Color textColor = SystemColors.ControlText;
                            Color bgColorSelected = SystemColors.MenuHighlight;
                            int recordTableHeight = recordInfo.CurrentHeight - info.CellPadding.Top - info.CellPadding.Bottom;

                            x = info.ClipRectangle.Left + info.Offset.X;

                            // einen Record sichtbar Machen in alternativen Farben
                            // Record wird auf Farbe gesetzt
                            if (info.AlternatingRowColor && !info.HideColors)
                            {
                                // The flag toggles only for rows that are actually painted, so
                                // rows skipped above the viewport do not take part in the
                                // striping. Rows that are not visible do not toggle it either.
                                alternatingRows = !alternatingRows;
                            }

                            // Record ist selektiert -> Farbe setzen
                            if (recordInfo.Selected)
                            {
                                textColor = SystemColors.HighlightText;
                                bgColorSelected = SystemColors.MenuHighlight;
                                if (!focus)
                                {
                                    textColor = SystemColors.ControlText;
                                    bgColorSelected = SystemColors.InactiveCaption;
                                }

                                using (var recordBrush = new SolidBrush(bgColorSelected))
                                {
                                    // The selection spans all visible columns but not the expander
                                    // area.
                                    g.FillRectangle(recordBrush, new Rectangle(x + info.ExpandingAreaWidth, y, totalWidth, recordInfo.CurrentHeight));
                                }
                            }

                            // Expander zeichnen
                            if (info.ExpandingAreaWidth > 0)
                            {
                                // Positionen berechnen
                                int hX = x + info.ExpandingAreaWidth / 2 - 1;
                                // hX and hY are one pixel left of and above the centre, so the
                                // dotted lines meet the glyph.
                                int halfRowHeight = recordInfo.CurrentHeight / 2;
                                int hY = y + halfRowHeight - 1;

                                // Linie zum Child
                                if (!recordInfo.IsSubRecord && record.SubRecords.Count > 0)
                                {
                                    // Linie in der Mitte unter Knöchen ziehen
                                    Point expanderPoint = new Point(x + (info.ExpandingAreaWidth - expanderButtonSize.Width) / 2, y + (recordInfo.CurrentHeight - expanderButtonSize.Height) / 2);
                                    if (recordInfo.Expanded)
                                    {
                                        // die Höhe der ersten beiden Knöpfe, abzüglich die Höhe des zweiten Knopfes (verdoppelung)
                                        int penHeight = halfRowHeight + record.SubRecords.Sum(s => info.RecordInfos[s].CurrentHeight);
                                        penHeight -= info.RecordInfos[record.SubRecords.Last()].CurrentHeight / 2;
                                        g.DrawLine(penDotted, hX, hY, hX, hY + penHeight);

                                        // Mit Windows visueller Pfeil zeichnen? Der darunterliegende hintergrund ist Schwarz!!
                                        if (vsrExpanderOpen != null)
                                            vsrExpanderOpen.DrawBackground(g, new Rectangle(expanderPoint, expanderButtonSize));
                                        // Mit klassischen - Zeichen
                                        else
                                            g.DrawString("-", info.Font, brushBlack, new Rectangle(x, y, info.ExpandingAreaWidth, recordInfo.CurrentHeight), sfExpander);
                                    }
                                    else
                                    {
                                        // Mit Windows visueller Pfeil zeichnen? Der darunterliegende hintergrund ist Schwarz!!
                                        if (vsrExpanderClose != null)
                                            vsrExpanderClose.DrawBackground(g, new Rectangle(expanderPoint, expanderButtonSize));
                                        // Mit klassischen + Zeichen
                                        else
                                            g.DrawString("+", info.Font, brushBlack, new Rectangle(x, y, info.ExpandingAreaWidth, recordInfo.CurrentHeight), sfExpander);
                                    }
                                }

                                if (recordInfo.IsSubRecord)
                                {
                                    // Sub-rows draw a horizontal stub from the parent's vertical
                                    // line into their own row.
                                    g.DrawLine(penDotted, hX, hY, x + info.ExpandingAreaWidth, hY);
                                }
                            }

                            // alle sichtbaren Spalten durchlaufen
                            x += info.ExpandingAreaWidth;
                            for (var iColumns = 0; iColumns < info.OrderedColumns.Count; iColumns++)
                            {
                                var column = info.OrderedColumns[iColumns];
                                var columnInfo = info.ColumnInfos[column];
                                // nur sichtbare Spalten
                                if (columnInfo.Visible)
                                {
                                    // hole die physische Cell, falls vorhanden
                                    int nRealCellIndex = screenContainer.Columns.IndexOf(column);
                                    // Cells are looked up by the column's position in
                                    // screenContainer.Columns, not by its display order, so
                                    // reordered columns still find their own data. IndexOf returns
                                    // -1 for an unknown column, which would pass this check and
                                    // throw on the index that follows.
                                    if (record.Cells.Count > nRealCellIndex)
                                    {
                                        var cell = record.Cells[nRealCellIndex];
                                        int cell_width = columnInfo.CurrentWidth - info.CellPadding.Left - info.CellPadding.Right;
                                        // alternative Colors
                                        if (alternatingRows && (!recordInfo.Selected) && (column.AlternativeColor == null))
                                        {
                                            g.FillRectangle(brushAlternativeRow, new Rectangle(x, y, columnInfo.CurrentWidth, recordInfo.CurrentHeight));
                                        }
                                        if ((cell.BackgroundColor != null) && (!recordInfo.Selected))
                                        {
                                            // A per-cell background overrides the alternating
                                            // stripe, but it is skipped on selected rows so the
                                            // selection colour stays.
                                            using (var cellBrush = new SolidBrush(cell.BackgroundColor.Value))
                                                g.FillRectangle(cellBrush, new Rectangle(x, y, columnInfo.CurrentWidth, recordInfo.CurrentHeight));
                                        }

                                        // Aktuelle Column betrachten:
                                        // Ist die Spalte ein Bild
                                        if (column.DataType == DataType.Picture)
                                        {
                                            // keine Zeichnung bei schmaler Spalte (evtl. optisch nicht angesagt)
                                            if (cell_width >= 6)
                                            {
                                                // ist in der Zelle ein Bild gespeichert und nicht nur "hasImage" = false (SelectionView)
                                                if ((cell.Image != null) && (cell.Image.OriginalImage != null))
                                                {
                                                    // wenn Original Image ein Icon ist MUSS es zu anderen Berechnungswegen kommen
                                                    // uA bei der Nutzung von GetImageRepresentation - nur für  PNG relevant
                                                    if (cell.Image.IsIcon)
                                                    {
                                                        // Icon bestmöglich in der Zelle darstellen
                                                        System.Drawing.Icon suitedIcon = null;
                                                        // Icons are drawn square at the smaller of the inner
                                                        // width and the inner height. Example: inner width
                                                        // 30 and height 16 give 16×16.
                                                        int drawSize = Math.Min(cell_width, recordTableHeight);
                                                        // Icon in passender Größe zeichnen
                                                        if (info.UseSizeOptimizedIcons == true)
                                                        {
                                                            suitedIcon = cell.Image.OriginalImage.Icon.GetIconBySize(drawSize);
                                                            if (suitedIcon != null)
                                                            {
                                                                g.DrawIconUnstretched(suitedIcon, new Rectangle(x + info.CellPadding.Left, y + info.CellPadding.Top, drawSize, drawSize));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Standard 
                                                            suitedIcon = cell.Image.OriginalImage.Icon.GetBiggestNativeIcon();
                                                            if (suitedIcon != null)
                                                            {
                                                                GraphicsUnit pageUnit = GraphicsUnit.Point;
                                                                using (var image = IconSet.GetBitmapFromIcon(suitedIcon))
                                                                {
                                                                    // The call fills pageUnit with the bitmap's own
                                                                    // unit; that unit is then passed to DrawImage as the
                                                                    // source-rectangle unit.
                                                                    image.GetBounds(ref pageUnit);
                                                                    g.DrawImage(image, new Rectangle(x + info.CellPadding.Left - 1, y + info.CellPadding.Top, drawSize, drawSize), new Rectangle(0, 0, image.Width, image.Height), pageUnit);
                                                                }
                                                            }
                                                        }

                                                    }
                                                    else
                                                    {
                                                        //Zoom using resize and not proportinal width

                                                        var projectImage = cell.Image.GetImage(256, 256);
                                                        if (projectImage != null)
                                                        {

                                                            float widthRatio = Math.Min((float)cell_width / projectImage.Width, 1);
                                                            float heightRatio = Math.Min((float)recordTableHeight / projectImage.Height, 1);
                                                            float ratio = Math.Min(widthRatio, heightRatio);
                                                            int newWidth = (int)(projectImage.Width * ratio);
                                                            int newHeight = (int)(projectImage.Height * ratio);

                                                            // Extreme ratios can truncate a side to 0. DrawImage
                                                            // is skipped then, and any drawing exception is
                                                            // logged with the file name instead of aborting the
                                                            // whole paint.
                                                            if (newWidth > 0 && newHeight > 0)
                                                            {
                                                                try
                                                                {
                                                                    g.DrawImage(projectImage, new Rectangle(x + info.CellPadding.Left, y + info.CellPadding.Top, newWidth, newHeight), new Rectangle(0, 0, projectImage.Width, projectImage.Height), GraphicsUnit.Pixel);
                                                                }
                                                                catch (Exception ex)
                                                                {
                                                                    logger.Error("Fehler bei Bild " + cell.Image.GetFilename(), ex);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // GDI+ Standard Text
                                            StringFormat sf = sfNear;
                                            Font f = info.Font;

                                            switch (column.Alignment)
                                            {
                                                case ScreenColumnAlignment.Left:
                                                    sf = sfNear;
                                                    break;
                                                case ScreenColumnAlignment.Center:
                                                    sf = sfCenter;
                                                    break;
                                                case ScreenColumnAlignment.Right:
                                                    sf = sfFar;
                                                    break;
                                            }

                                            switch (cell.Effect)
                                            {
                                                case ScreenCellEffect.None:
                                                    f = info.Font;
                                                    break;
                                                case ScreenCellEffect.Italic:
                                                    f = info.FontItalic;
                                                    break;
                                                case ScreenCellEffect.StrikeThru:
                                                    f = info.FontStrikethrough;
                                                    break;
                                                case ScreenCellEffect.Bold:
                                                    f = info.FontBold;
                                                    break;
                                            }

                                            // Sinnlose Zeilen unsichtbar zeichnen!
                                            if (!record.Selectable)
                                            {
                                                // textColor is assigned per row, so once a
                                                // non-selectable row sets gray, the remaining cells
                                                // of that row stay gray. The next row resets it at
                                                // the top of its loop.
                                                textColor = Color.Gray;
                                            }

                                            // Zeichne zeilenweise
                                            if (cell_width > 0)
                                            {
                                                using (SolidBrush textBrush = new SolidBrush(textColor))
                                                {
                                                    // The text is trimmed so leading or trailing blanks
                                                    // in the data do not shift alignment. NoWrap with
                                                    // EllipsisCharacter keeps it on one line and cuts it
                                                    // with "...". This throws if cell.Text is null.
                                                    g.DrawString((cell.Text).Trim(), f, textBrush, new RectangleF(x + info.CellPadding.Left, y + info.CellPadding.Top, cell_width, recordTableHeight), sf);
                                                }
                                            }
                                        }
                                    }

                                    // zur folgenden Cell verschieben
                                    x += columnInfo.CurrentWidth;
                                }
                            }

                            // Linie zur folgenden Row ziehen
                            x = info.ClipRectangle.Left + info.Offset.X;
                            // The separator sits on the row's last pixel line, inside its height,
                            // so rows do not overlap.
                            g.DrawLine(penSeperator, new Point(x + info.ExpandingAreaWidth, y + recordInfo.CurrentHeight - 1), new Point(x + info.ExpandingAreaWidth + totalWidth - 1, y + recordInfo.CurrentHeight - 1));
                        }

                        // zur folgenden Row verschieben
                        y += recordInfo.CurrentHeight;
                    }

                    // siehe PRB #376: Lösung des Problems muss pro Row geprüft werden, ob diese noch sichtbar ist.Passt sie nicht mehr in das Anzeigefeld, wird die default Test Lösung zurückgewiesen.
                    if (y > info.ClipRectangle.Bottom)
                        break;
                }


                // Header-Zeichnung


                x = info.ClipRectangle.Left + info.Offset.X;
                y = info.ClipRectangle.Top + info.Offset.Y;

                // alle sichtbaren Spalten durchlaufen
                for (int iCols = 0; iCols < info.OrderedColumns.Count; iCols++)
                {
                    var column = info.OrderedColumns[iCols];
                    var columnInfo = info.ColumnInfos[column];
                    // nur sichtbare Spalten
                    if (columnInfo.Visible)
                    {
                        // Breite verschieben
                        int expanderWidth = iCols == info.OrderedColumns.FindIndex(c => info.ColumnInfos[c].Visible) ? info.ExpandingAreaWidth : 0;

                        // Linie als Seperator ziehen
                        g.DrawLine(penSeperator, new Point(x + expanderWidth - 1, y + info.HeaderHeight), new Point(x + expanderWidth - 1, y + info.HeaderHeight + totalHeight - 1));


                        // The header rectangle starts at ClipRectangle.Top without the vertical
                        // offset, so the header stays fixed while the rows scroll.
                        PaintColumnHeader(g, column, info.ColumnInfos[column], new Rectangle(x, info.ClipRectangle.Top, columnInfo.CurrentWidth + expanderWidth, info.HeaderHeight), info.VisualStyleRendering, info);


                        // Wenn die Spalte bewegt wird
                        if (column == info.ColumnDragging)
                        {
                            g.FillRectangle(brushColumnDrag, new Rectangle(x, y, columnInfo.CurrentWidth + expanderWidth, info.HeaderHeight + totalHeight));
                        }

                        // Position verschieben
                        x += columnInfo.CurrentWidth + expanderWidth;

                    }
                }

                // Linie als Seperator rechts ziehen
                g.DrawLine(penSeperator, new Point(x - 1, y + info.HeaderHeight), new Point(x - 1, y + info.HeaderHeight + totalHeight - 1));
                // Headerzeichnung über Covertdivoverlay
                if (x <= g.VisibleClipBounds.Width)
                {
                    if (!info.SuppressBackgroundPainting)
                    {
                        ScreenColumn sc = new ScreenColumn();
                        ColumnInfo ci = new ColumnInfo() { CurrentWidth = (int)g.VisibleClipBounds.Width - x };
                        PaintColumnHeader(g, sc, ci, new Rectangle(x, info.ClipRectangle.Top, ci.CurrentWidth, info.HeaderHeight), info.VisualStyleRendering, info);
                    }
                }
            }
        }


        /// <summary>
        /// Paintet einen ColumnHeader
        /// Dies war einmal eine Hilfsfunktion für DrawContainer - Sie wird aber von der XP-Steuerung genutzt
        /// Um diese nicht von Vista ausnehmen zu müssen, sollte besser auch container render um eine Funktion ergänzt 
        /// werden, welche einen ColumnHeader bezogen auf den Index des Columns zeichnen kann.
        /// </summary>
        /// <param name="g">Wo gezeichnet werden soll</param>
        /// <param name="sc">Spaltenobjekt</param>
        /// <param name="ci">Informationen zum Spaltenobjekt</param>
        /// <param name="rectangle">Bereich des ColumnHeaders</param>
        /// <param name="visualStyleRendering">Mit Windows Visual Styles zeichnen</param>
        /// <param name="info"></param>
        public static void PaintColumnHeader(Graphics g, ScreenColumn sc, ColumnInfo ci, Rectangle rectangle, bool visualStyleRendering, ContainerRenderInfo info)
        {
            VisualStyleRenderer vsrHeaderNormal = null;
            VisualStyleRenderer vsrHeaderPressed = null;
            VisualStyleRenderer vsrHeaderHot = null;
            VisualStyleRenderer vsrSortDown = null;
            VisualStyleRenderer vsrSortUp = null;

            int sortMarkerWidth = 0;
            if (visualStyleRendering)
            {
                vsrHeaderNormal = new VisualStyleRenderer(VisualStyleElement.Header.Item.Normal);
                vsrHeaderPressed = new VisualStyleRenderer(VisualStyleElement.Header.Item.Pressed);
                vsrHeaderHot = new VisualStyleRenderer(VisualStyleElement.Header.Item.Hot);
                vsrSortDown = new VisualStyleRenderer(VisualStyleElement.Header.SortArrow.SortedDown);
                vsrSortUp = new VisualStyleRenderer(VisualStyleElement.Header.SortArrow.SortedUp);
                // The marker width is reserved from the text area only for the sorted column.
                sortMarkerWidth = vsrSortDown.GetPartSize(g, ThemeSizeType.True).Width;
            }
            else
            {
                // Without visual styles, the glyph width is measured from the font.
                sortMarkerWidth = (int)Math.Ceiling(g.MeasureString("▼", info.Font).Width);
            }

            using (StringFormat sfNear = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter, Alignment = StringAlignment.Near })
            using (StringFormat sfCenter = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter, Alignment = StringAlignment.Center })
            using (StringFormat sfFar = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter, Alignment = StringAlignment.Far })
            using (SolidBrush brushButton = new SolidBrush(SystemColors.Control))
            using (SolidBrush brushAlternative = new SolidBrush(Color.LightGray))
            using (SolidBrush brushBlack = new SolidBrush(Color.Black))
            using (Pen penSeperator = new Pen(brushAlternative, 1))
            {
                // Paint mit Standard-Control (Stift, Brush und Schriftgrad) den ColumnHeader

                SizeF charsizeColumn = g.MeasureString(sc.TextWide, info.Font);

                string head = sc.TextWide;

                // Start (headerPoint.X wohin)
                int x = rectangle.X;
                int y = rectangle.Y;
                int height = rectangle.Height;
                int width = rectangle.Width;

                int clientWidth = width - info.HeaderPadding.Left - info.HeaderPadding.Right;
                int clientHeight = height - info.HeaderPadding.Top - info.HeaderPadding.Bottom;


                // On the sorted column, the arrow's width is taken from the text area so the two
                // do not overlap.
                if (sc == info.ColumnOrdered)
                    clientWidth -= sortMarkerWidth;

                // Falls der TextWideText nicht mehr in die Spalte passt
                if (clientWidth < charsizeColumn.Width)
                {
                    // berechne schmalen Headertext
                    head = sc.TextSmall;
                }

                // Hintergrund und ColumnHeader in bestimmter Farbe je nachdem der Button gedrückt ist oder die Maus darüber geklickt wird VISTA Look or normal
                if (info.ColumnClicked == sc)
                {
                    // Clicked
                    if (vsrHeaderPressed != null)
                        // hier sieht man nur einen hellgrauen Rahmen
                        vsrHeaderPressed.DrawBackground(g, new Rectangle(x, y, width, height));
                    else
                        g.FillRectangle(brushAlternative, x, y, width - 1, height - 1);
                }
                else if (info.ColumnHovered == sc)
                {
                    // Hovered
                    if (vsrHeaderHot != null)
                        vsrHeaderHot.DrawBackground(g, new Rectangle(x, y, width, height));
                    else
                        g.FillRectangle(brushButton, x, y, width - 1, height - 1);
                }
                else
                {
                    // normal
                    if (vsrHeaderNormal != null)
                        vsrHeaderNormal.DrawBackground(g, new Rectangle(x, y, width, height));
                    else
                        g.FillRectangle(brushButton, x, y, width - 1, height - 1);
                }


                // Text zeichnen
                if (clientWidth > 0)
                {
                    switch (sc.Alignment)
                    {
                        case ScreenColumnAlignment.Left:
                            g.DrawString(head, info.Font, brushBlack, new RectangleF(x + info.HeaderPadding.Left, y + info.HeaderPadding.Top, clientWidth, clientHeight), sfNear);
                            break;
                        case ScreenColumnAlignment.Center:
                            g.DrawString(head, info.Font, brushBlack, new RectangleF(x + info.HeaderPadding.Left, y + info.HeaderPadding.Top, clientWidth, clientHeight), sfCenter);
                            break;
                        case ScreenColumnAlignment.Right:
                            g.DrawString(head, info.Font, brushBlack, new RectangleF(x + info.HeaderPadding.Left, y + info.HeaderPadding.Top, clientWidth, clientHeight), sfFar);
                            break;
                    }
                }

                // SORTIERPFEIL
                if (info.ColumnOrdered == sc)
                {
                    if (info.Descending)
                    {
                        if (vsrSortDown != null)
                            vsrSortDown.DrawBackground(g, new Rectangle(x + width - info.HeaderPadding.Right - sortMarkerWidth, y + info.HeaderPadding.Top, sortMarkerWidth, clientHeight));
                        else
                            g.DrawString("▼", info.Font, brushBlack, new Rectangle(x + width - info.HeaderPadding.Right - sortMarkerWidth, y + info.HeaderPadding.Top, sortMarkerWidth, clientHeight));
                    }
                    else
                    {
                        if (vsrSortUp != null)
                            vsrSortUp.DrawBackground(g, new Rectangle(x + width - info.HeaderPadding.Right - sortMarkerWidth, y + info.HeaderPadding.Top, sortMarkerWidth, clientHeight));
                        else
                            g.DrawString("▲", info.Font, brushBlack, new Rectangle(x + width - info.HeaderPadding.Right - sortMarkerWidth, y + info.HeaderPadding.Top, sortMarkerWidth, clientHeight));
                    }
                }

                // Rahmen zeichnen
                if (!visualStyleRendering)
                    g.DrawRectangle(penSeperator, x, y, width - 1, height - 1);

                // The bottom line is always drawn, so the header stays separated from the rows in
                // both modes.
                g.DrawLine(penSeperator, new Point(x, y + height - 1), new Point(x + width, y + height - 1));
            }
        }

        /// <summary>
        /// Liefert Eine Liste mit ScreenRecords wie sie im FilteredView Angezeigt werden.
        /// (Ein Record und darunter dessen SubRecords)
        /// </summary>
        /// <returns></returns>
        public static List<ScreenRecord> FlattenOrderedScreenRecords(ContainerRenderInfo info)
        {
            // Only one level of sub-records is flattened. Deeper sub-records do not appear in this
            // list.
            List<ScreenRecord> records = new List<ScreenRecord>();
            foreach (ScreenRecord record in info.OrderedRecords)
            {
                records.Add(record);
                records.AddRange(record.SubRecords);
            }

            return records;
        }
    }
}

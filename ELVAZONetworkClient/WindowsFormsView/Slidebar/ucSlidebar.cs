/*
 * Draws a horizontal strip of buttons in which item 0 is fixed at the left and the remaining items
 * scroll sideways behind it by xOffset. A left-button drag moves xOffset directly, and on release
 * the last drag step becomes traction. The 10 ms timer adds traction to the offset and decays it,
 * so the strip coasts to a stop, and DoCorrectXPos clamps the offset at each step. Hover and press
 * go through DoHoverSelectButton, which sets the highlighted or selected index that OnPaint uses
 * to pick colors; releasing over the still-pressed button raises ItemClicked. AddItem and IconSize
 * remeasure items and recompute totalWidth and sliderStartPos, while OnResize derives IconSize
 * from the height and rebuilds the pens and brushes in SelectColorStyle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;

namespace ELVAZO.NetworkClient.WindowsFormsView.Slidebar
{
    public enum SliderbarType { Dark, Bright }

    public class ucSlidebar : Control
    {
        #region Fields

        // colors
        Pen penBackground;
        /// <summary>
        /// Button pens and brushes come in normal, hover (highlight) and pressed (selected) pairs;
        /// DrawButton picks a pair by comparing the item index with highlighted and selected.
        /// </summary>
        Pen penButtonNormal;
        Pen penButtonHighlight;
        Pen penButtonSelected;
        Pen penTriangle;

        Brush brushBackground;
        Brush brushButtonNormal;
        Brush brushButtonHighlight;
        Brush brushButtonSelected;
        /// <summary>
        /// Gradient brush that fills the scroll arrows; its rectangle is built around the vertical
        /// middle, where OnPaint draws the arrows.
        /// </summary>
        Brush brushTriangle;

        // Metro colors
        Color bgColor;
        /// <summary>
        /// Text colors: fgSelected is used for both hovered and pressed buttons, fgNormal for the
        /// rest and for the empty captions.
        /// </summary>
        Color fgNormal;
        Color fgSelected;

        Pen penLine;
        /// <summary>
        /// Draw the two horizontal lines at the bottom of the button band in OnPaint.
        /// </summary>
        Pen penBackground1;
        Pen penBackground2;

        /// <summary>
        /// Paints with bgColor over the area left of sliderStartPos and at the right edge, hiding
        /// scrolling buttons that slide under the main button or past the edge.
        /// </summary>
        Brush brushFrame;

        /// <summary>
        /// SelectColorStyle overwrites roundedBorder, buttonIndentX and mainButtonIndentX (0, 0, 2
        /// in metro style; 5, 5, 5 otherwise); buttonIndentY and splitterHeight stay at 5.
        /// </summary>
        int roundedBorder = 5;
        int buttonIndentY = 5;
        int buttonIndentX = 5;
        int splitterHeight = 5;
        int mainButtonIndentX = 3;

        /// <summary>
        /// Indexes into items, with -1 meaning none; DoHoverSelectButton sets one of them and
        /// clears the other.
        /// </summary>
        int highlighted = -1;
        int selected = -1;

        /// <summary>
        /// Index 0 is the fixed main button; indexes 1 and up form the scrolling part.
        /// </summary>
        List<SlidebarItem> items = null;

        Timer springTimer = null;

        /// <summary>
        /// oldMousePos is the X at which the current drag last moved the strip; oldMouseX and
        /// oldMouseY hold the last pointer position, and -1 after the pointer leaves, which stops
        /// the timer from hover-testing.
        /// </summary>
        int oldMousePos = -1;
        int oldMouseX = -1;
        int oldMouseY = -1;

        /// <summary>
        /// xOffset is the horizontal scroll of items 1 and up, kept at or below 0 by DoCorrectXPos;
        /// moveTraction is the last drag step; traction is the current coasting speed in pixels per
        /// tick.
        /// </summary>
        double xOffset = 0;
        double moveTraction = 0;
        double traction = 0;

        /// <summary>
        /// free is false from an accepted left press until its release; mouseAction becomes true
        /// once a drag has passed the DRAG_TRACTION threshold.
        /// </summary>
        bool free = true;
        bool mouseAction = false;

        /// <summary>
        /// totalWidth is the width of every item, main button included, plus the gaps between them;
        /// sliderStartPos is the X where the scrolling items begin.
        /// </summary>
        int totalWidth = 0;
        int sliderStartPos = 0;

        /// <summary>
        /// bt01WFact multiplies an indent to size the gap after the main button; DRAG_TRACTION is
        /// how many pixels a press must move before the strip starts to follow it.
        /// </summary>
        const int bt01WFact = 4;
        const int DRAG_TRACTION = 6;

        /// <summary>
        /// True when the press began at or left of sliderStartPos, that is on the main button, so
        /// the drag does not scroll.
        /// </summary>
        bool mouseNoTraction = false;

        /// <summary>
        /// Counts timer ticks since the last drag step; after five ticks moveTraction is cleared,
        /// so a release after a pause does not coast.
        /// </summary>
        int tractionCounter = 0;

        SliderbarType sliderbarType = SliderbarType.Dark;

        /// <summary>
        /// Captions shown when there are no items at all, and when only the main button exists.
        /// </summary>
        string txtNoFunc = "Keine Funktionen";
        string txtNoMoreFunc = "Keine weiteren Funktionen";

        /// <summary>
        /// Computed by OnResize from the control height while items exist, and used as the icon
        /// size for measuring and drawing.
        /// </summary>
        int iconSize = 0;

        /// <summary>
        /// splitMove is true while the pointer rests over the bottom splitterHeight pixels with no
        /// button down; a following left drag then resizes the height.
        /// </summary>
        bool splitMove = false;
        bool isResizable = true;

        Color identificationColor = Color.Green;
        bool useIdentificationColor = false;
        bool useMetro = true;

        /// <summary>
        /// Set by OnPaint when either scroll arrow is visible; OnMouseMove scrolls only while it is
        /// true.
        /// </summary>
        bool arrowsDrawn = false;

        #endregion

        #region Constructor

        public ucSlidebar()
        {
            // All drawing happens in OnPaint, and double buffering keeps the frequent timer-driven
            // repaints from flickering.
            SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer |
                ControlStyles.OptimizedDoubleBuffer, true);

            items = new List<SlidebarItem>();

            // The timer runs from construction onwards; while traction is 0, a tick only advances
            // tractionCounter.
            springTimer = new Timer();
            springTimer.Interval = 10;
            springTimer.Enabled = true;

            springTimer.Tick += new EventHandler(springTimer_Tick);

            tractionCounter = 0;

            // Items are measured with this font in CalculateButton.
            this.Font = SystemFonts.MessageBoxFont;
        }

        /// <summary>
        /// Each tick adds traction to xOffset and then divides traction by 1.175: a release speed
        /// of 20 gives 17.02, then 14.49, and so on, snapping to 0 below 0.35 after about 26 ticks
        /// and about 134 pixels in all.
        /// </summary>
        void springTimer_Tick(object sender, EventArgs e)
        {
            if (Enabled)
            {
                tractionCounter++;
                if (tractionCounter > 4)
                {
                    tractionCounter = 0;
                    moveTraction = 0;
                }

                if (traction != 0)
                {
                    // Any coasting cancels a pressed button, so it cannot be clicked while the
                    // strip is moving.
                    selected = -1;
                    if (free)
                    {
                        xOffset += traction;
                        traction /= 1.175;
                        if (traction < 0 && traction > -0.35) traction = 0;
                        if (traction > 0 && traction < 0.35) traction = 0;

                        // A clamp does not zero traction, so at either end the strip stays pinned
                        // while traction decays.
                        DoCorrectXPos();
                        // The buttons move under a pointer that stands still, so the hover is
                        // tested again (state 2 means hover).
                        if (oldMouseX > -1 && oldMouseY > -1) DoHoverSelectButton(oldMouseX, oldMouseY, 2);
                        Invalidate();
                    }
                }
            }
        }

        #endregion

        #region Helper functions

        bool DoCorrectXPos()
        {
            // roomWidth is the visible width of the scrolling area; lastPos is how far left it may
            // scroll. For example, Width 400, sliderStartPos 80 and indent 5 give a room of 315,
            // and totalWidth 700 with a 60-wide main button gives lastPos 326, so xOffset is
            // clamped to [-326, 0].
            var roomWidth = Width - sliderStartPos - buttonIndentX;

            var isCorrected = false;

            if (items.Count > 1)
            {
                int lastPos = totalWidth - roomWidth - items[0].ItemWidth + 1;

                if (-xOffset > lastPos)
                {
                    xOffset = -lastPos;
                    isCorrected = true;
                }
            }

            // This runs after the left clamp: when the content fits, lastPos is negative and the
            // first clamp makes xOffset positive, so this step pins it back at 0. Returns true if
            // either clamp applied.
            if (xOffset > 0)
            {
                xOffset = 0;
                isCorrected = true;
            }

            return isCorrected;
        }

        /// <summary>
        /// State 1 is a press and sets selected; any other state is a hover and sets highlighted.
        /// Only the vertical band inside the border and indents counts, and both horizontal edges
        /// of a button are inclusive, so with metro's zero gap the shared pixel goes to the lower
        /// index.
        /// </summary>
        void DoHoverSelectButton(int x, int y, int state)
        {
            bool found = false;

            int pos = 0;

            // arrows
            if (!free)
            {
                // While a left press is held (free is false), every call clears both indexes.
                selected = -1;
                highlighted = -1;
            }
            else if (y > roundedBorder + buttonIndentY && y < Height - roundedBorder - buttonIndentY)
            {
                // item 0
                if (items.Count > 0)
                {
                    // The main button's left edge uses buttonIndentY as its X indent, matching
                    // where OnPaint draws it.
                    pos = roundedBorder + buttonIndentY;
                    if (x >= pos && x <= pos + items[0].ItemWidth)
                    {
                        if (state == 1)
                        {
                            selected = 0;
                            highlighted = -1;
                        }
                        else
                        {
                            selected = -1;
                            highlighted = 0;
                        }

                        found = true;
                    }
                }

                if (!found)
                {
                    if (items.Count > 1)
                    {
                        // Scrolling buttons respond only inside the visible scrolling area, so
                        // parts hidden under the main button or past the right edge do not react.
                        if (x > sliderStartPos - buttonIndentX && x < Width - roundedBorder - 1)
                        {
                            // Walks the buttons from the scrolled start, adding each width and the
                            // gap, in the same order OnPaint uses to place them.
                            pos = sliderStartPos + (int)xOffset;
                            for (int i = 1; i < items.Count; i++)
                            {
                                if (x >= pos && x <= pos + items[i].ItemWidth)
                                {
                                    if (state == 1)
                                    {
                                        selected = i;
                                        highlighted = -1;
                                    }
                                    else
                                    {
                                        selected = -1;
                                        highlighted = i;
                                    }

                                    found = true;
                                    break;
                                }

                                pos += items[i].ItemWidth + buttonIndentX;
                            }
                        }
                    }
                }

                // none
                if (!found)
                {
                    selected = -1;
                    highlighted = -1;
                }

                // While coasting, the timer tick repaints, so this call repaints only when
                // traction is 0.
                if (traction == 0) Invalidate();
            }
            else
            {
                selected = -1;
                highlighted = -1;
                if (traction == 0) Invalidate();
            }
        }

        /// <summary>
        /// Sets the selected <see cref="SlidebarItem"/> and raises the <see cref="ItemClicked"/> event. 
        /// </summary>
        /// <param name="item">The <see cref="SlidebarItem"/> which must raise the <see cref="ItemClicked"/> event.</param>
        public void PerformItemClick(SlidebarItem item)
        {
            // Inline to PerformItemClick(int itemIndex)
            PerformItemClick(items.IndexOf(item));
        }

        /// <summary>
        /// Sets the selected <see cref="SlidebarItem"/> and raises the <see cref="ItemClicked"/> event. 
        /// </summary>
        /// <param name="itemIndex">The index of the <see cref="SlidebarItem"/> which must raise the <see cref="ItemClicked"/> event.</param>
        public void PerformItemClick(int itemIndex)
        {
            // An index out of range, including the -1 that IndexOf gives for an item not in the
            // list, is ignored without raising anything.
            if (items.Count > itemIndex && itemIndex > -1)
            {
                // selected stays set, so the item paints as pressed until a later hover, press,
                // leave or coasting step clears it.
                selected = itemIndex;
                Invalidate();
                OnItemClick(new ItemClickedEventArgs(items[selected]));
            }
        }

        #endregion

        #region Publics

        /// <summary>
        /// Returns the <see cref="Control"/> itsself.
        /// </summary>
        public System.Windows.Forms.Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// Raised by PerformItemClick and by a left release over the still-pressed button.
        /// </summary>
        public event EventHandler<ItemClickedEventArgs> ItemClicked;

        /// <summary>
        /// Get or set the IconSize parameter. All references will be recalulated.
        /// </summary>
        public int IconSize
        {
            get { return iconSize; }
            // Every item is remeasured before the totals, because CalculateTotalWidth sums the new
            // ItemWidth values and sliderStartPos depends on item 0's width.
            set
            {
                iconSize = value;
                items.ForEach(a => CalculateButton(a));
                CalculateTotalWidth();
            }
        }

        /// <summary>
        /// Get or set the no function caption.
        /// </summary>
        public string CaptionNoFunction
        {
            get { return txtNoFunc; }
            set
            {
                txtNoFunc = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Get or set the no more function caption.
        /// </summary>
        public string CaptionNoMoreFunction
        {
            get { return txtNoMoreFunc; }
            set
            {
                txtNoMoreFunc = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Get or set if the slidebar is resizeable by dragging to control panel.
        /// </summary>
        public bool Resizable
        {
            get { return isResizable; }
            set { isResizable = value; }
        }

        /// <summary>
        /// Get or set teh Enbaled property.
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            // This hides the base property, so the reset runs only through a ucSlidebar reference;
            // setting Enabled through a Control reference skips it.
            set
            {
                if (value)
                {
                    selected = -1;
                    highlighted = -1;
                }
                base.Enabled = value;
            }

        }

        /// <summary>
        /// Calculate all sizes of a specific item.
        /// </summary>
        /// <param name="item">The <see cref="SlidebarItem"/> which must be calculated.</param>
        void CalculateButton(SlidebarItem item)
        {
            // Width is the larger of the text width and, if an icon is set, IconSize, plus 10:
            // text 48 wide with IconSize 32 gives 58, and text 20 wide gives 42.
            int maxWidth;

            var textSize = TextRenderer.MeasureText(item.Text, this.Font);

            maxWidth = textSize.Width;

            if (item.Icon != null)
            {
                if (maxWidth < IconSize)
                {
                    maxWidth = IconSize;
                }
            }

            item.ItemWidth = maxWidth + 10;
            // OnResize derives IconSize from item 0's TextHeight.
            item.TextHeight = textSize.Height;
            Invalidate();
        }

        /// <summary>
        /// Calculate the total width. Should be called after adding a new <see cref="SlidebarItem"/>.
        /// </summary>
        void CalculateTotalWidth()
        {
            // Adds every width and buttonIndentX between neighbours, n-1 gaps in all: widths 60,
            // 50 and 70 with gap 5 give 190.
            this.totalWidth = 0;
            for (int i = 0; i < items.Count; i++)
            {
                totalWidth += items[i].ItemWidth;
                if (i + 1 < items.Count)
                {
                    this.totalWidth += this.buttonIndentX;
                }
            }

            if (items.Count > 0)
            {
                // In the non-metro style a 60-wide main button gives 5 + 60 + 4*5 = 85; in metro
                // it gives 0 + 60 + 4*2 = 68. With no items, the previous value is kept.
                sliderStartPos = roundedBorder + items[0].ItemWidth + bt01WFact * this.mainButtonIndentX;
            }
        }

        /// <summary>
        /// Add an <see cref="SlidebarItem"/>.
        /// </summary>
        /// <param name="Item">The <see cref="SlidebarItem"/> which will be added.</param>
        public void AddItem(SlidebarItem Item)
        {
            items.Add(Item);
            // Measuring must come before the totals, which read this item's ItemWidth.
            CalculateButton(Item);
            CalculateTotalWidth();
            if (Item.Icon != null)
            {
                // An icon reload repaints the control; OnHandleDestroyed detaches this handler
                // again.
                Item.Icon.Reload += new EventHandler(Icon_Reload);
            }
        }

        /// <summary>
        /// Helper method to draw a rounded rectangle.
        /// </summary>
        /// <param name="gfx">The given <see cref="Graphics"/> object.</param>
        /// <param name="Bounds">The bounds of the rectangle.</param>
        /// <param name="CornerRadius">The radian of the corners.</param>
        /// <param name="DrawPen">The used pen for drawing.</param>
        /// <param name="FillBrush">The brush which will be used to fill the object.</param>
        private void DrawRoundedRectangle(Graphics gfx, Rectangle Bounds, int CornerRadius, System.Drawing.Pen DrawPen, System.Drawing.Brush FillBrush)
        {
            // Bounds shrink by the pen width rounded up on every side, so the outline stays inside
            // the requested rectangle; the 1-pixel pens used here remove 1 pixel on each side.
            int strokeOffset = Convert.ToInt32(Math.Ceiling(DrawPen.Width), NumberFormatInfo.InvariantInfo);
            Bounds = Rectangle.Inflate(Bounds, -strokeOffset, -strokeOffset);

            // The caps are set on the caller's pen object itself, so they stay set afterwards.
            DrawPen.EndCap = DrawPen.StartCap = LineCap.Round;

            // Metro style fills a plain rectangle, ignoring both the corner size and the outline
            // pen.
            if (useMetro)
            {
                gfx.FillRectangle(FillBrush, Bounds);
                return;
            }

            using (GraphicsPath gfxPath = new GraphicsPath())
            {
                // Each arc's bounding square is CornerRadius wide, so the drawn corner has a
                // radius of CornerRadius/2, which is 4 for the 8 every caller passes.
                gfxPath.AddArc(Bounds.X, Bounds.Y, CornerRadius, CornerRadius, 180, 90);
                gfxPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y, CornerRadius, CornerRadius, 270, 90);
                gfxPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 0, 90);
                gfxPath.AddArc(Bounds.X, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 90, 90);
                gfxPath.CloseAllFigures();
                gfx.FillPath(FillBrush, gfxPath);
                gfx.DrawPath(DrawPen, gfxPath);
            }
        }

        /// <summary>
        /// Draw a function button.
        /// </summary>
        /// <param name="index">The item index which will be drawn.</param>
        /// <param name="x">The X position.</param>
        /// <param name="y">The Y position.</param>
        /// <param name="width">The width of the new button.</param>
        /// <param name="height">The height of the new button.</param>
        private void DrawButton(Graphics g, int index, int x, int y, int width, int height)
        {
            Color fgColor;

            Rectangle rect;
            int originX, originY;

            int correctX = 0;
            int correctY = 0;

            Icon icon = null;
            Pen pBackground = penButtonNormal;
            Brush bBackground = brushButtonNormal;

            // Adding 2 offsets the 1-pixel inset of DrawRoundedRectangle: a button at x with width
            // w fills x+1 to x+w+1.
            width = width + 2;

            // The null-conditional leaves icon null when the icon has no data, and the button is
            // then drawn as text only.
            if (items[index].Icon != null) icon = items[index].Icon.Data?.GetIconBySize(IconSize);

            // Buttons lying wholly left of 0 or right of Width are skipped.
            if (x + items[index].ItemWidth > 0 && x < Width)
            {
                // draw
                if (index == highlighted)
                {
                    // The hover check comes first, so an item that is both hovered and pressed
                    // draws as hovered.
                    fgColor = fgSelected;
                    DrawRoundedRectangle(g, new Rectangle(x, y, width, height), 8, penButtonHighlight, brushButtonHighlight);
                }
                else if (index == selected)
                {
                    // A pressed button shifts its icon and text one pixel right and down.
                    correctX = 1;
                    correctY = 1;

                    fgColor = fgSelected;
                    DrawRoundedRectangle(g, new Rectangle(x, y, width, height), 8, penButtonSelected, brushButtonSelected);
                }
                else
                {
                    fgColor = fgNormal;
                    DrawRoundedRectangle(g, new Rectangle(x, y, width, height), 8, pBackground, bBackground);
                }

                // icon
                if (icon != null)
                {
                    // Centers the icon in the item: ItemWidth 58 and IconSize 32 give 29 - 16 - 1
                    // = 12.
                    originX = (int)(items[index].ItemWidth / 2.0 - IconSize / 2.0) - 1;

                    g.DrawIcon(icon, x + correctX + originX, y + correctY + 5);
                    // Text sits below the icon after its 5-pixel top margin and a 2-pixel gap, in
                    // a box half the button height.
                    rect = new Rectangle(x + correctX - 1, y + correctY + IconSize + 2 + 5, width, height / 2);
                    TextRenderer.DrawText(g, items[index].Text, this.Font, rect, fgColor, TextFormatFlags.HorizontalCenter);
                }
                else
                {
                    rect = new Rectangle(x + correctX - 1, y + correctY, width, height);
                    TextRenderer.DrawText(g, items[index].Text, this.Font, rect, fgColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }
        }

        /// <summary>
        /// Inverse of the IconSize formula in OnResize: icon 32 and a text height of 15 in the
        /// non-metro style give 32 + 2 + 15 + 10 + 10 + 10 = 79, which OnResize maps back to 32
        /// when item 0's text measures like the sample string.
        /// </summary>
        public int GetPreferredControlHeight(int iconHeight)
        {
            int ret = 0;

            ret = iconHeight + 2 + TextRenderer.MeasureText("dummy", this.Font).Height;
            ret += 10; // border padding
            ret += 2 * this.buttonIndentY; // margin top & bottom
            ret += 2 * roundedBorder; // rounded border top & bottom
            return ret;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get or Set the IdentificationColor which can be used as background color.
        /// </summary>
        public Color IdentificationColor
        {
            get { return identificationColor; }
            set
            {
                identificationColor = value;
                SelectColorStyle();
                Invalidate();
            }
        }


        /// <summary>
        /// Get or Set if the IdentificationColor or SystemColor must be used as background color.
        /// </summary>
        public bool UseIdentificationColor
        {
            get { return useIdentificationColor; }
            set
            {
                useIdentificationColor = value;
                SelectColorStyle();
                Invalidate();
            }
        }

        /// <summary>
        /// Get or Set if the flat and metro design should be used.
        /// </summary>
        public bool UseMetro
        {
            get { return useMetro; }
            set
            {
                // Changes the indents through SelectColorStyle, but totalWidth and sliderStartPos
                // are recomputed only when IconSize is next set or an item is added.
                useMetro = value;
                SelectColorStyle();
                Invalidate();
            }
        }

        #endregion

        /// <summary>
        /// The indents change at once, but the pens and brushes are built only while the client
        /// area is non-empty, so before the control has a size they keep their earlier values or
        /// stay null.
        /// </summary>
        void SelectColorStyle()
        {
            roundedBorder = useMetro ? 0 : 5;
            buttonIndentX = useMetro ? 0 : 5;
            mainButtonIndentX = useMetro ? 2 : 5;

            Rectangle rect = ClientRectangle;
            if (rect.Width > 0 && rect.Height > 0)
            {
                // The set built by the previous call is released before the new one is built.
                foreach (var old in new IDisposable[] { penBackground, brushBackground, penButtonNormal, brushButtonNormal, penButtonHighlight, brushButtonHighlight, penButtonSelected, brushButtonSelected, penTriangle, brushTriangle, brushFrame, penLine, penBackground1, penBackground2 })
                    old?.Dispose();

                penBackground = new Pen(SystemColors.Control);
                brushBackground = new SolidBrush(SystemColors.Control);

                penButtonNormal = new Pen(SystemColors.Control);
                brushButtonNormal = new SolidBrush(SystemColors.Control);

                penButtonHighlight = new Pen(SystemColors.GradientActiveCaption);
                brushButtonHighlight = new SolidBrush(SystemColors.GradientActiveCaption);

                penButtonSelected = new Pen(SystemColors.GradientActiveCaption);
                brushButtonSelected = new SolidBrush(SystemColors.GradientActiveCaption);

                penTriangle = new Pen(SystemColors.ControlDark);
                brushTriangle = new LinearGradientBrush(new Rectangle(0, rect.Height / 2 - 5, 13, 12), SystemColors.ControlDark, SystemColors.ControlDarkDark, 90);

                bgColor = SystemColors.Control;
                brushFrame = new SolidBrush(bgColor);

                fgSelected = SystemColors.HighlightText; // TextColor
                fgNormal = SystemColors.ControlText; // ControlText;

                penLine = new Pen(SystemColors.ControlLight); // ControlLight
                penBackground1 = new Pen(SystemColors.ControlDark);
                penBackground2 = new Pen(SystemColors.Control);

                if (useIdentificationColor)
                {
                    // The panel color is each channel scaled to 75% with alpha kept: (0, 128, 0)
                    // becomes (0, 96, 0); the frame uses the identification color unchanged.
                    float r = identificationColor.R;
                    float g = identificationColor.G;
                    float b = identificationColor.B;

                    float correct = 0.75F;

                    r *= correct;
                    g *= correct;
                    b *= correct;

                    var darkColor = Color.FromArgb(identificationColor.A, (int)r, (int)g, (int)b);

                    penBackground.Dispose();
                    brushBackground.Dispose();
                    penBackground = new Pen(darkColor);
                    brushBackground = new SolidBrush(darkColor);

                    bgColor = identificationColor;
                    brushFrame.Dispose();
                    brushFrame = new SolidBrush(bgColor);
                }

                // Metro style gives the panels the frame color, which also replaces the darkened
                // identification shade.
                if (useMetro)
                {
                    penBackground.Dispose();
                    brushBackground.Dispose();
                    penBackground = new Pen(bgColor);
                    brushBackground = new SolidBrush(bgColor);
                }
            }
        }

        private void Icon_Reload(object sender, EventArgs e)
        {
            Invalidate();
        }

        #region Overrides

        /// <summary>
        /// Paint order matters: clear, the two panels, the scrolling buttons, then frame and panel
        /// fills over the main area that hide buttons scrolled to the left, the main button on top,
        /// a right-edge strip, the arrows, and the bottom lines.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            int x, y, h, i;

            Graphics g = e.Graphics;

            // Button height: Height 79 in the non-metro style gives 79 - 10 - 10 - 1 = 58, and
            // metro gives 79 - 0 - 10 - 1 + 1 = 69.
            h = Height - 2 * roundedBorder - 2 * buttonIndentY - 1;
            if (useMetro) h++;

            g.Clear(bgColor);

            if (items.Count > 0)
            {
                // The scrolling panel starts just left of sliderStartPos and reaches almost to the
                // right edge.
                Rectangle rect = new Rectangle(sliderStartPos - roundedBorder, roundedBorder, Width - sliderStartPos - 1, Height - (2 * roundedBorder + 1));

                DrawRoundedRectangle(g, new Rectangle(roundedBorder, roundedBorder, items[0].ItemWidth + roundedBorder * 2, Height - (2 * roundedBorder + 1)), 8, penBackground, brushBackground);
                DrawRoundedRectangle(g, rect, 8, penBackground, brushBackground);

                if (items.Count == 1)
                {
                    TextRenderer.DrawText(g, txtNoMoreFunc, this.Font, rect, fgNormal, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }

                // Same placement walk as the hit test in DoHoverSelectButton.
                x = sliderStartPos + (int)xOffset;
                y = roundedBorder + buttonIndentY;
                for (i = 1; i < items.Count; i++)
                {
                    DrawButton(g, i, x, y, items[i].ItemWidth, h);
                    x += items[i].ItemWidth + buttonIndentX;
                }

                // Paints frame color from x 0 across the main button and its gap, covering
                // scrolling buttons that slid left, then repaints the main panel background over
                // it.
                g.FillRectangle(brushFrame, new Rectangle(0, roundedBorder + buttonIndentY, items[0].ItemWidth + bt01WFact * buttonIndentX + 1, h));
                g.FillRectangle(brushBackground, new Rectangle(roundedBorder + 1, roundedBorder + buttonIndentY, items[0].ItemWidth + bt01WFact * mainButtonIndentX, h));

                x = roundedBorder + buttonIndentY;
                DrawButton(g, 0, x, y, items[0].ItemWidth, h);

                // A frame strip buttonIndentY wide at the right edge hides the part of the buttons
                // that runs past the panel.
                g.FillRectangle(brushFrame, new Rectangle(Width - buttonIndentY, roundedBorder + buttonIndentY, buttonIndentY, h));
            }
            else
            {
                // With no items, one panel spans the whole control and shows the no-function
                // caption.
                var rect = new Rectangle(roundedBorder, roundedBorder, Width - (2 * roundedBorder + 1), Height - (2 * roundedBorder + 1));

                DrawRoundedRectangle(g, rect, 8, penBackground, brushBackground);
                TextRenderer.DrawText(g, txtNoFunc, this.Font, rect, fgNormal, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            // Recomputed on every paint; OnMouseMove reads it to allow dragging.
            arrowsDrawn = false;
            // left side
            if (xOffset < 0)
            {
                // The left arrow appears whenever the strip is scrolled at all.
                int xs = sliderStartPos - buttonIndentX + 2;
                int ys = this.ClientRectangle.Height / 2;

                Point[] leftButton = new Point[] { new Point(xs, ys), new Point(xs + 5, ys - 5), new Point(xs + 5, ys + 5) };
                g.FillPolygon(brushTriangle, leftButton);
                g.DrawPolygon(penTriangle, leftButton);

                arrowsDrawn = true;
            }

            // right side
            if (items.Count > 1)
            {
                var roomWidth = Width - sliderStartPos - buttonIndentX;

                // Same limit as DoCorrectXPos: the right arrow shows while more content lies to
                // the right; when the content fits, lastPos is at most 0 and no arrow is drawn.
                int lastPos = totalWidth - roomWidth - items[0].ItemWidth + 1;
                if (-xOffset < lastPos)
                {
                    int xb = Width - buttonIndentY - 2;
                    int yb = this.ClientRectangle.Height / 2;

                    Point[] rightButton = new Point[] { new Point(xb, yb), new Point(xb - 5, yb - 5), new Point(xb - 5, yb + 5) };
                    g.FillPolygon(brushTriangle, rightButton);
                    g.DrawPolygon(penTriangle, rightButton);

                    arrowsDrawn = true;
                }
            }

            // With h 58 and indent 5, the two lines lie at y 67 and 66.
            g.DrawLine(penBackground2, new Point(0, h + 2 * buttonIndentY - 1), new Point(Width, h + 2 * buttonIndentY - 1));
            g.DrawLine(penBackground1, new Point(0, h + 2 * buttonIndentY - 2), new Point(Width, h + 2 * buttonIndentY - 2));
        }

        protected override void OnResize(EventArgs e)
        {
            if (items.Count > 0)
            {
                // Whatever height is left after borders, margins, text line, 2 pixel gap and 10 of
                // padding goes to the icon; e.g. height 79 with text 15 and indents 5 gives 32.
                // control height - 2 * sliderIndent - 2 * rectIndent - textHeight - iconIndent - dummy
                this.IconSize = Height - 2 * roundedBorder - 2 * buttonIndentY - items[0].TextHeight - 2 - 10;
            }

            // The triangle brush depends on the height, so pens and brushes are rebuilt on every
            // resize; IconSize above was computed with the indents as they stood before this call.
            SelectColorStyle();

            base.OnResize(e);

            // A wider control lowers lastPos, so the offset is clamped again.
            DoCorrectXPos();
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // The MouseLeave event is raised only while enabled.
            if (Enabled)
            {
                base.OnMouseLeave(e);

                if (highlighted != -1 || selected != -1)
                {
                    highlighted = -1;
                    selected = -1;
                    // Resetting the stored position stops the timer tick from hover-testing a
                    // pointer that has left.
                    oldMouseX = -1;
                    oldMouseY = -1;
                    Invalidate();
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Enabled)
            {
                base.OnMouseDown(e);

                // Stored for every button, so the duplicate-position check in OnMouseMove sees
                // this point.
                oldMouseX = e.X;
                oldMouseY = e.Y;

                if (e.Button == MouseButtons.Left)
                {
                    if (e.Y > roundedBorder + buttonIndentY && e.Y < Height - roundedBorder - buttonIndentY)
                    {
                        if (items.Count > 0)
                        {
                            // A press inside the button band marks the hit button as pressed and
                            // starts a possible drag, stopping any coasting.
                            DoHoverSelectButton(e.X, e.Y, 1);
                            {
                                oldMousePos = e.X;
                                traction = 0;
                                moveTraction = 0;

                                free = false;

                                // A press on the main button never scrolls the strip, even when
                                // dragged.
                                mouseNoTraction = (e.X <= sliderStartPos);
                            }
                        }
                    }
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled)
            {
                base.OnMouseUp(e);

                if (e.Button == MouseButtons.Left)
                {
                    // Only a press that OnMouseDown accepted is finished here.
                    if (!free)
                    {
                        {
                            if (selected > -1)
                            {
                                // A click counts only when the strip is not coasting at release.
                                if (traction == 0)
                                {
                                    // neu.2012-01-31 - Hover wackelt wenn die Sliderbar rubber-paging liefert.
                                    var buttonLeft = roundedBorder + buttonIndentY;
                                    if (selected > 0)
                                    {
                                        // Left edge of a scrolling button: the scrolled start plus
                                        // the width and gap of each item before it; with selected
                                        // 3, widths 50 and 70 and gap 5, that is sliderStartPos +
                                        // xOffset + 130.
                                        buttonLeft = sliderStartPos + (int)xOffset + items.Skip(1).Take(selected - 1).Sum(x => x.ItemWidth + buttonIndentX);
                                    }
                                    // The current cursor position must still lie within the
                                    // pressed button's column, over the full control height.
                                    if (new Rectangle(buttonLeft, 0, items[selected].ItemWidth, Height).Contains(PointToClient(MousePosition)))
                                    {
                                        OnItemClick(new ItemClickedEventArgs(items[selected]));
                                    }
                                    Invalidate();
                                }
                                // If an ItemClicked handler disabled the control, selected is left
                                // set.
                                if (Enabled) selected = -1;
                            }
                            oldMousePos = -1;

                            mouseAction = false;

                            free = true;
                            // The release speed is the last drag step, or 0 when the timer cleared
                            // it after a pause, so a quick flick coasts and a slow drag stops.
                            traction = moveTraction;
                        }
                    }
                }
                else
                {
                    // A release of any other button discards the pending drag speed.
                    moveTraction = 0;
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A move to the same position returns before anything else, including the base
            // MouseMove event.
            if (oldMouseX == e.X && oldMouseY == e.Y)
                return;

            if (Enabled)
            {
                base.OnMouseMove(e);

                oldMouseX = e.X;
                oldMouseY = e.Y;

                {
                    // With no button down, the bottom splitterHeight pixels arm resizing;
                    // splitMove then keeps its value during a left drag.
                    if (e.Button == MouseButtons.None && isResizable)
                    {
                        if (e.Y >= this.Height - splitterHeight)
                        {
                            if (Cursor != Cursors.HSplit) Cursor = Cursors.HSplit;
                            splitMove = true;
                        }
                        else
                        {
                            if (Cursor != Cursors.Default) Cursor = Cursors.Default;
                            splitMove = false;
                        }
                    }

                    if (e.Button == MouseButtons.Left)
                    {
                        if (splitMove && isResizable)
                        {
                            // The height follows the pointer's Y, clamped to 53..128; the
                            // resulting resize recomputes IconSize in OnResize.
                            var mHeight = e.Y;
                            if (mHeight < 53)
                                mHeight = 53;
                            if (mHeight > 128)
                                mHeight = 128;
                            this.Height = mHeight;
                            Invalidate();
                        }
                        else if (!free)
                        {
                            // The step is measured from where the strip last moved, not from the
                            // press point.
                            var mMoving = e.X - oldMousePos;
                            // Scrolling needs a visible arrow and, at first, a move of at least 6
                            // pixels: a press at 100 and a move to 104 does nothing, and a move to
                            // 107 scrolls by 7; after that every move applies.
                            if (arrowsDrawn && (mouseAction || !(Math.Abs(mMoving) < DRAG_TRACTION)))
                            {
                                mouseAction = true;

                                oldMousePos = e.X;

                                if (!mouseNoTraction)
                                {
                                    // Restarting the counter keeps moveTraction alive as the
                                    // release speed.
                                    tractionCounter = 0;
                                    xOffset += mMoving;
                                    DoCorrectXPos();

                                    moveTraction = mMoving;
                                    traction = 0;
                                }

                                // Any real drag cancels the pressed button, so the release does
                                // not click.
                                selected = -1;
                                highlighted = -1;
                                Invalidate();
                            }
                        }
                        else
                        {
                            // Left button held without an accepted press: no drag, and any marks
                            // are cleared.
                            selected = -1;
                            highlighted = -1;
                            Invalidate();
                        }
                    }
                    else
                    {
                        // With no left button, the move is treated as a hover.
                        DoHoverSelectButton(e.X, e.Y, 2);
                    }
                }
            }
        }

        /// <summary>
        /// A helper method to raise the <see cref="ItemClicked"/> event.
        /// </summary>
        /// <param name="e">Parameter which contains a reference to the <see cref="SlidebarItem"/>.</param>
        protected void OnItemClick(ItemClickedEventArgs e)
        {
            // Handlers run at once on the calling thread, inside the mouse or PerformItemClick
            // call.
            if (ItemClicked != null)
            {
                ItemClicked(this, e);
            }
        }

        /// <summary>
        /// Guarantee, that all timers are stopped if control destroyed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Stops the timer and detaches the icon handlers, so neither calls back into a control
            // without a window. A handle that is only recreated keeps both.
            if (RecreatingHandle)
            {
                base.OnHandleDestroyed(e);
                return;
            }

            if (springTimer != null)
            {
                // The remove works with a new delegate because delegates compare equal by target
                // and method.
                springTimer.Tick -= new EventHandler(springTimer_Tick);
                springTimer.Dispose();
                // Nulling the field skips this block on a later destroy; a control whose handle is
                // created again afterwards has no timer, so coasting no longer runs.
                springTimer = null;
            }

            // Removes the Reload handlers that AddItem attached, one per item that has an icon.
            foreach (var item in items)
            {
                if (item.Icon != null)
                {
                    item.Icon.Reload -= new EventHandler(Icon_Reload);
                }
            }

            base.OnHandleDestroyed(e);
        }

        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "ucSlidebar";
            this.Size = new Size(123, 36);
            this.ResumeLayout(false);
        }
    }
}

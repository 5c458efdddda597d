/*
 * Draws a custom status bar control. It lays out up to nine title/value text pairs in three
 * columns, an optional program icon and, on the right, a block with a row count, a refresh timer,
 * a position text, a default action and two browse buttons. A 20 ms WinForms timer drives a small
 * state machine that slides an attention or information message up over the regular content and
 * back. All three layers move by shared vertical offsets that OnPaint reads. Setters store values
 * and invalidate, and OnPaint recomputes the layout on every paint and records the hit rectangles
 * and button positions that the mouse handlers test.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Globalization;
using ELVAZO.NetworkClient.ElvazoHelper;

namespace ELVAZO.NetworkClient.WindowsFormsView.Statusbar
{
    /// <summary>
    /// Custom Control ucStatusbar
    /// </summary>
    public class ucStatusbar : Control
    {
        /// <summary>
        /// Text shown on the third row of the container block. It is also measured in bold when the
        /// block width is computed, so a long action text pushes the whole block further left.
        /// </summary>
        private string defaultAction = default(string);

        #region clearfields
        /// <summary>
        /// ProgramIcon
        /// </summary>
        private Icon pgmIcon = null;
        /// <summary>
        /// Text1
        /// </summary>
        private string txtInfo1 = "";
        /// <summary>
        /// Text2
        /// </summary>
        private string txtInfo2 = "";
        /// <summary>
        /// Text3
        /// </summary>
        private string txtInfo3 = "";
        /// <summary>
        /// Text4
        /// </summary>
        private string txtInfo4 = "";
        /// <summary>
        /// Text5
        /// </summary>
        private string txtInfo5 = "";
        /// <summary>
        /// Text6
        /// </summary>
        private string txtInfo6 = "";
        /// <summary>
        /// Text7
        /// </summary>
        private string txtInfo7 = "";
        /// <summary>
        /// Text8
        /// </summary>
        private string txtInfo8 = "";
        /// <summary>
        /// Text9
        /// </summary>
        private string txtInfo9 = "";

        /// <summary>
        /// Title1
        /// </summary>
        private string txtTitle1 = "";
        /// <summary>
        /// Title2
        /// </summary>
        private string txtTitle2 = "";
        /// <summary>
        /// Title3
        /// </summary>
        private string txtTitle3 = "";
        /// <summary>
        /// Title4
        /// </summary>
        private string txtTitle4 = "";
        /// <summary>
        /// Title5
        /// </summary>
        private string txtTitle5 = "";
        /// <summary>
        /// Title6
        /// </summary>
        private string txtTitle6 = "";
        /// <summary>
        /// Title7
        /// </summary>
        private string txtTitle7 = "";
        /// <summary>
        /// Title8
        /// </summary>
        private string txtTitle8 = "";
        /// <summary>
        /// Title9
        /// </summary>
        private string txtTitle9 = "";
        #endregion


        /// <summary>
        /// ShowContainerBlock
        /// </summary>
        private bool showContainerBlock = false;
        /// <summary>
        /// StatusbarContainerInfoType
        /// </summary>
        private StatusbarContainerInfoType stbCiType = StatusbarContainerInfoType.None;
        /// <summary>
        /// ShowContainerTimer
        /// </summary>
        private bool showContainerTimer = true;
        /// <summary>
        /// ContainerTimerLocked
        /// </summary>
        private bool containerTimerLocked = false;
        /// <summary>
        /// HideContainerButtons
        /// </summary>
        private bool hideContainerButtons = false;
        /// <summary>
        /// Horizontal gap in pixels between the back and next buttons. DoHoverSelectButton uses the
        /// same value to separate their hit areas.
        /// </summary>
        private int buttonSpace=1;
        /// <summary>
        /// Margin in pixels between the next button and the control's right edge. It enters both
        /// the block position and the button position.
        /// </summary>
        private int buttonSpaceRight = 5;

        /// <summary>
        /// Record count shown on the block's first row. Exactly 1 selects the singular wording, and
        /// any other value, including 0, selects the plural.
        /// </summary>
        private int rowCount = 0;
        /// <summary>
        /// Seconds shown beside the refresh icon as "{0}s". Any value whose text is no wider than
        /// "999s" takes no extra room, because that width is the minimum.
        /// </summary>
        private int containerTimer = 0;

        /// <summary>
        /// Pending message texts that the state machine rolls in. OnPaint draws the txtRolling
        /// copies instead, so a message stays visible while it scrolls away even after its pending
        /// text has been cleared.
        /// </summary>
        private string txtAttention = "";
        private string txtInformation = "";

        /// <summary>
        /// Feeds only the two identification pens built in SelectColorStyle.
        /// </summary>
        private Color identificationColor = Color.Green;
        private bool useIdentificationColor = false;

        /// <summary>
        /// DefaultActionIsBold
        /// </summary>
        private bool defaultActionIsBold = false;
        /// <summary>
        /// DefaultActionIcon
        /// </summary>
        private Icon defaultActionIcon = null;

        /// <summary>
        /// When true, OnPaint draws one line per column (titles and infos 1, 4 and 7), skips the
        /// program icon and the container block, and OnMouseUp raises none of the click events.
        /// </summary>
        private bool smallStatusbar = false;

        /// <summary>
        /// Ticks to wait in the regular state before rolling to a pending message; at the 20 ms
        /// interval, 100 ticks is about two seconds. Setters push rollingCounter to waitDuration +
        /// 1 so that the next check passes at once.
        /// </summary>
        private const int waitDuration = 100;
        private const int changeDuration = 100;
        /// <summary>
        /// Calls rollingTimer_Tick every 20 ms from construction until the handle is destroyed. The
        /// timer is added to components, so Dispose also releases it.
        /// </summary>
        private System.Windows.Forms.Timer rollingTimer = null;
        /// <summary>
        /// Tick counter of the state machine. Only the ShowRegular state increments it, while the
        /// ShowAttention and ShowInformation states compare it with waitDuration to decide when to
        /// move on.
        /// </summary>
        private int rollingCounter = 0;

        /// <summary>
        /// Vertical pixel offsets of the regular, information and attention layers, where 0 means
        /// drawn in place. A layer about to roll in starts at Height, just below the client area,
        /// and every rolling tick subtracts offsetYMovement from all three. The constructor parks
        /// both messages at -100, above the visible area.
        /// </summary>
        private double offsetYRegular = 0;
        private double offsetYInformation = 0;
        private double offsetYAttention = 0;

        /// <summary>
        /// Pixels moved per rolling tick. Example: with Height 60, a roll takes 22 ticks (60 - 22 ×
        /// 2.75 = -0.5, clamped to 0), which is about 440 ms at the 20 ms interval.
        /// </summary>
        private const double offsetYMovement = 2.75;

        /// <summary>
        /// Current phase of the roll. The Attention and Information setters, OnMouseEnter and
        /// OnMouseDown all branch on it, and only rollingTimer_Tick and OnMouseDown change it.
        /// </summary>
        private RollingState rolling = RollingState.ShowRegular;
        private string txtRollingAttention = "";
        private string txtRollingInformation = "";

        /// <summary>
        /// Pressed look of the timer icon and the program icon. A value of 1 draws the icon one
        /// pixel right and down, and 0 draws it in place. Only the DoHoverSelect methods and
        /// OnMouseLeave set these values.
        /// </summary>
        private int timerState = 0;
        private int programIconState = 0;
        /// <summary>
        /// In Metro mode, backgrounds are filled flat with bgColor and pressed or highlighted
        /// buttons are filled as plain rectangles, without the rounded outline.
        /// </summary>
        private bool useMetro = false;

        /// <summary>
        /// Raised on mouse release after a press on, or a drag onto, a browse button.
        /// PerformBrowseButtonClick also raises it.
        /// </summary>
        public event EventHandler<BrowseButtonClickedEventArgs> BrowseButtonClicked;
        /// <summary>
        /// Raised when a mouse release falls inside the timer rectangle from the last paint and no
        /// browse click was armed.
        /// </summary>
        public event EventHandler<EventArgs> TimerClicked;
        /// <summary>
        /// Raised when a release falls inside the program icon rectangle, but not when the same
        /// release already hit the timer rectangle.
        /// </summary>
        public event EventHandler<EventArgs> ProgramIconClicked;

        /// <summary>
        /// Each Show state waits, and each RollingTo state moves all layers up by offsetYMovement
        /// per tick until the incoming layer reaches 0. Leaving regular prefers attention over
        /// information. While both texts are set, attention and information alternate, and a
        /// message whose text becomes empty hands over to the other one or back to regular.
        /// </summary>
        private enum RollingState
        {
            ShowRegular,
            RollingToAttention,
            ShowAttention,
            RollingToInformation,
            ShowInformation,
            RollingToRegular,
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ucStatusbar()
        {
            // Double buffering with all painting done in WM_PAINT means the frequent repaints
            // during a roll are composed off-screen before being shown.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            // components owns the tooltip and the rolling timer, so Dispose releases both of them.
            components = new System.ComponentModel.Container();
            toolTip = new ToolTip(components);

            rollingTimer = new System.Windows.Forms.Timer(components);
            rollingTimer.Interval = 20;
            rollingTimer.Enabled = true;
            rollingTimer.Tick += new System.EventHandler(rollingTimer_Tick);

            // Every text measurement depends on Font, including GetPreferredControlHeight and the
            // line heights computed in OnPaint.
            Font = SystemFonts.MessageBoxFont;

            // Only the regular layer starts in view. The messages start 100 pixels above the
            // control until a roll places them at Height.
            offsetYRegular = 0;
            offsetYAttention = -100;
            offsetYInformation = -100;

            timerRectangle = new Rectangle(0, 0, 0, 0);
            programIconRectangle = new Rectangle(0, 0, 0, 0);

            // Provisional button position based on the Width at construction time. OnPaint
            // recomputes buttonX whenever it draws the container block.
            buttonX = this.Width - buttonSpaceRight - buttonWidth - 4 - buttonWidth;
            buttonY = 5;

            // For both fields, -1 means that no browse button is hovered or pressed.
            highlighted = selected = -1;

            // Both gradients use a fixed 54×54 rectangle (button size plus 10) at angle 90, so the
            // shade runs from top to bottom. The selected brush reverses the highlight colors to
            // look pressed. SelectColorStyle later replaces both brushes with solid ones once the
            // control has a size.
            Rectangle BrushRect = new Rectangle(0, 0, buttonWidth+10, buttonHeight+10);

            penButtonNormal = new Pen(Color.FromArgb(63, 63, 63));
            brushButtonNormal = new SolidBrush(Color.FromArgb(63, 63, 63));

            penButtonHighlight = new Pen(Color.FromArgb(227, 227, 227));
            brushButtonHighlight = new LinearGradientBrush(BrushRect, Color.FromArgb(227, 227, 227), Color.FromArgb(154, 154, 154), 90);

            penButtonSelected = new Pen(Color.FromArgb(154, 154, 154));
            brushButtonSelected = new LinearGradientBrush(BrushRect, Color.FromArgb(154, 154, 154), Color.FromArgb(227, 227, 227), 90);

            // DrawButton chooses between these two foreground colors according to the button's
            // state.
            fgSelected = SystemColors.ControlText;
            fgNormal = SystemColors.HighlightText;

            // Starting background color. SelectColorStyle sets it again and builds the remaining
            // background brushes and pens.
            bgColor = SystemColors.Control;
            brushBackgroundColor = new SolidBrush(bgColor);
        }

        /// <summary>
        /// control enabled
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                // Re-enabling clears any hover or press state left from before, so no button comes
                // back drawn as highlighted or pressed.
                if (value)
                {
                    this.selected = -1;
                    this.highlighted = -1;
                }
                base.Enabled = value;
            }
        }

        /// <summary>
        /// set/get icon for program logo
        /// </summary>
        public Icon ProgramIcon
        {
            get { return pgmIcon; }
            set
            {
                // This setter and the plain setters below only store the value and invalidate.
                // OnPaint derives all positions from the fields, so nothing else needs updating.
                pgmIcon = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoText1
        /// </summary>
        public string InfoText1
        {
            get { return txtInfo1; }
            set
            {
                txtInfo1 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoText2
        /// </summary>
        public string InfoText2
        {
            get { return txtInfo2; }
            set
            {
                txtInfo2 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoText3
        /// </summary>
        public string InfoText3
        {
            get { return txtInfo3; }
            set
            {
                txtInfo3 = value;
                this.Invalidate();
            }
        }

        private bool ssl = false;
        /// <summary>
        /// ssl
        /// </summary>
        public bool SSL
        {
            get { return ssl; }
            set
            {
                // When true, the normal layout draws infos 1 to 3 row by row and puts IconSSL
                // before the row chosen by SSLLine. IconSSL must be set whenever this is true,
                // because paint reads its size.
                ssl = value;
                this.Invalidate();
            }
        }
        private int sslLine = 2;
        /// <summary>
        /// SSL line
        /// </summary>
        public int SSLLine
        {
            get { return sslLine; }
            set
            {
                // Values are clamped to the range 1 to 3, so 0 becomes 1 and 5 becomes 3.
                this.sslLine = value;

                // Grenzen setzen
                if (this.sslLine<1) this.sslLine = 1;
                if (this.sslLine > 3) this.sslLine = 3;

                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoText4
        /// </summary>
        public string InfoText4
        {
            get { return txtInfo4; }
            set
            {
                txtInfo4 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoText5
        /// </summary>
        public string InfoText5
        {
            get { return txtInfo5; }
            set
            {
                txtInfo5 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoText6
        /// </summary>
        public string InfoText6
        {
            get { return txtInfo6; }
            set
            {
                txtInfo6 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoText7
        /// </summary>
        public string InfoText7
        {
            get { return txtInfo7; }
            set
            {
                txtInfo7 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoText8
        /// </summary>
        public string InfoText8
        {
            get { return txtInfo8; }
            set
            {
                txtInfo8 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoText9
        /// </summary>
        public string InfoText9
        {
            get { return txtInfo9; }
            set
            {
                txtInfo9 = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// set/get InfoTitle1
        /// </summary>
        public string InfoTitle1
        {
            get { return txtTitle1; }
            set
            {
                txtTitle1 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoTitle2
        /// </summary>
        public string InfoTitle2
        {
            get { return txtTitle2; }
            set
            {
                txtTitle2 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoTitle3
        /// </summary>
        public string InfoTitle3
        {
            get { return txtTitle3; }
            set
            {
                txtTitle3 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoTitle4
        /// </summary>
        public string InfoTitle4
        {
            get { return txtTitle4; }
            set
            {
                txtTitle4 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoTitle5
        /// </summary>
        public string InfoTitle5
        {
            get { return txtTitle5; }
            set
            {
                txtTitle5 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoTitle6
        /// </summary>
        public string InfoTitle6
        {
            get { return txtTitle6; }
            set
            {
                txtTitle6 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoTitle7
        /// </summary>
        public string InfoTitle7
        {
            get { return txtTitle7; }
            set
            {
                txtTitle7 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoTitle8
        /// </summary>
        public string InfoTitle8
        {
            get { return txtTitle8; }
            set
            {
                txtTitle8 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get InfoTitle9
        /// </summary>
        public string InfoTitle9
        {
            get { return txtTitle9; }
            set
            {
                txtTitle9 = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// set/get ShowContainerBlock
        /// </summary>
        public bool ShowContainerBlock
        {
            get { return showContainerBlock; }
            set
            {
                // The block is drawn only in the normal layout, so this flag shows nothing while
                // SmallStatusbar is true.
                showContainerBlock = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get ContainerRowCount
        /// </summary>
        public int ContainerRowCount
        {
            get { return rowCount; }
            set
            {
                rowCount = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get ContainerInfo
        /// </summary>
        public StatusbarContainerInfoType ContainerInfo
        {
            get { return this.stbCiType; }
            set
            {
                // Only FirstRow and LastRow put a text on the block's second row. Any other value
                // leaves that row blank.
                this.stbCiType = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get ShowContainerTimer
        /// </summary>
        public bool ShowContainerTimer
        {
            get { return showContainerTimer; }
            set
            {
                // Showing the timer widens the block and enables the timer hit test. IconRefresh
                // must then be set, because paint reads its width.
                showContainerTimer = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get ContainerTimerLocked
        /// </summary>
        public bool ContainerTimerLocked
        {
            get { return containerTimerLocked; }
            set
            {
                // Selects IconRefreshStopped instead of IconRefresh for drawing. The layout still
                // reserves IconRefresh's width.
                containerTimerLocked = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get ContainerTimer
        /// </summary>
        public int ContainerTimer
        {
            get { return containerTimer; }
            set
            {
                containerTimer = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// set/get DefaultAction
        /// </summary>
        public string DefaultAction
        {
            get { return defaultAction; }
            set
            {
                defaultAction = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get DefaultActionIcon
        /// </summary>
        public Icon DefaultActionIcon
        {
            get { return defaultActionIcon; }
            set
            {
                defaultActionIcon = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get DefaultActionIsBold
        /// </summary>
        public bool DefaultActionIsBold
        {
            get { return defaultActionIsBold; }
            set
            {
                defaultActionIsBold = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// set/get SmallStatusbar
        /// </summary>
        public bool SmallStatusbar
        {
            get { return smallStatusbar; }
            set
            {
                smallStatusbar = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get IdentificationColor
        /// </summary>
        public Color IdentificationColor
        {
            get { return identificationColor; }
            set
            {
                identificationColor = value;
                // SelectColorStyle rebuilds the brushes and pens, but it does nothing while the
                // control has zero width or height.
                this.SelectColorStyle();
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get UseIdentificationColor
        /// </summary>
        public bool UseIdentificationColor
        {
            get { return useIdentificationColor; }
            set
            {
                useIdentificationColor = value;
                this.SelectColorStyle();
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get HideContainerButtons
        /// </summary>
        public bool HideContainerButtons
        {
            get { return hideContainerButtons; }
            set
            {
                // Hidden buttons make DoHoverSelectButton return false, so no browse click can be
                // armed. Because buttonX becomes Width, the block's text also moves toward the
                // right edge.
                hideContainerButtons = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// set/get Attention
        /// </summary>
        public string Attention
        {
            get { return txtAttention; }
            set
            {
                // While attention is rolling in or shown, a non-empty value replaces the visible
                // text at once, and an empty value pushes the counter past waitDuration so that
                // the shown attention leaves on its next tick. In any other state, the text is
                // stored and the counter pushed so the state machine reacts at its next check.
                // Setting empty over empty changes nothing and keeps the regular wait running.
                if (this.rolling == RollingState.RollingToAttention
                    || this.rolling == RollingState.ShowAttention)
                {
                    this.txtAttention = value;
                    if (!string.IsNullOrEmpty(this.txtAttention))
                    {
                        this.txtRollingAttention = value;
                        this.Invalidate();
                    }
                    else
                    {
                        this.rollingCounter = waitDuration + 1;
                    }
                }
                else
                {
                    // Example: in ShowRegular with rollingCounter at 40, setting a text makes the
                    // counter 101. The next tick raises it to 102, passes waitDuration, places the
                    // attention at offset Height and starts RollingToAttention.
                    if (!string.IsNullOrEmpty(this.txtAttention) || !string.IsNullOrEmpty(value))
                    {
                        this.txtAttention = value;
                        this.rollingCounter = waitDuration + 1;
                    }
                }
            }
        }
        /// <summary>
        /// set/get Information
        /// </summary>
        public string Information
        {
            get { return txtInformation; }
            set
            {
                // Works like the Attention setter, but against the information states and fields.
                if (this.rolling == RollingState.RollingToInformation
                    || this.rolling == RollingState.ShowInformation)
                {
                    this.txtInformation = value;
                    if (!string.IsNullOrEmpty(this.txtInformation))
                    {
                        this.txtRollingInformation = value;
                        this.Invalidate();
                    }
                    else
                    {
                        this.rollingCounter = waitDuration + 1;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.txtInformation) || !string.IsNullOrEmpty(value))
                    {
                        this.txtInformation = value;
                        this.rollingCounter = waitDuration + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Metrodesign aktivieren/deaktivieren
        /// </summary>
        public bool UseMetro
        {
            get { return this.useMetro; }
            set
            {
                // Switches how backgrounds and pressed or highlighted buttons are filled; see
                // DrawRoundedRectangle and OnPaint.
                this.useMetro = value;
                this.SelectColorStyle();
                this.Invalidate();
            }
        }

        /// <summary>
        /// IconSSL
        /// </summary>
        public Icon IconSSL { get; set; }
        /// <summary>
        /// IconAttention
        /// </summary>
        public IconSet IconAttention { get; set; }
        /// <summary>
        /// IconInfo
        /// </summary>
        public IconSet IconInfo { get; set; }
        /// <summary>
        /// IconRefresh
        /// </summary>
        public Icon IconRefresh { get; set; }
        /// <summary>
        /// IconRefreshStopped
        /// </summary>
        public Icon IconRefreshStopped { get; set; }
        /// <summary>
        /// IconBack
        /// </summary>
        public Icon IconBack { get; set; }
        /// <summary>
        /// IconNext
        /// </summary>
        public Icon IconNext { get; set; }
        /// <summary>
        /// IconRowCount
        /// </summary>
        public Icon IconRowCount { get; set; }
        /// <summary>
        /// IconFirst
        /// </summary>
        public Icon IconFirst { get; set; }

        /// <summary>
        /// Button size in pixels. OnPaint overwrites buttonHeight with Height - 10 whenever it
        /// draws the block, so buttons fill the bar's height less two 5-pixel margins, while their
        /// width stays 44.
        /// </summary>
        private int buttonWidth=44;
        private int buttonHeight=44;

        /// <summary>
        /// Retrieves the preferred height of the control.
        /// </summary>
        /// <param name="IconHeight">height of icons</param>
        /// <returns>preferred height</returns>
        public int GetPreferredControlHeight(int IconHeight)
        {
            // Returns the height the layout needs; it does not change the control's size.
            int height = 0;

            if (this.smallStatusbar)
            {
                // Small bar: one text line plus half of it. Example: a 15-pixel line gives 15 + 7
                // = 22 with integer division.
                height = TextRenderer.MeasureText("1", Font).Height;
                height += height / 2;
            }
            else
            {
                // Normal bar: the icon height plus 12, or three text lines plus 6, whichever is
                // larger. Example: a 48-pixel icon gives 60, while three lines of 45 give 51, so
                // 60 is returned.
                height = IconHeight + 10 + 2;
                int h = TextRenderer.MeasureText("1" + Environment.NewLine + "2" + Environment.NewLine + "3", Font).Height + 6;
                if (h > height) height = h;
            }

            return height;
        }

        /// <summary>
        /// Selects the given browse button and raises the click event.
        /// </summary>
        /// <param name="button">browse button</param>
        public void PerformBrowseButtonClick(BrowseButtonType button)
        {
            // Draws the button pressed until the next mouse move, press or leave changes the
            // button state. The event is then raised directly, whatever the values of
            // SmallStatusbar and HideContainerButtons.
            this.selected = (int)button;
            this.Invalidate();
            OnBrowseButtonClicked(new BrowseButtonClickedEventArgs(button));
        }

        private void rollingTimer_Tick(object sender, System.EventArgs e)
        {
            switch (this.rolling)
            {
                case RollingState.ShowRegular:
                    // Only this state counts ticks, so the regular content stays in view for at
                    // least waitDuration ticks unless a setter pushes the counter.
                    this.rollingCounter++;

                    if (this.rollingCounter > waitDuration)
                    {
                        this.rollingCounter = 0;

                        // Attention takes precedence over information. The incoming message starts
                        // at offset Height, just below the visible area, and its text is copied
                        // into the rolling field that OnPaint draws.
                        if (this.txtAttention.Length > 0)
                        {
                            this.offsetYAttention = this.Height;
                            this.txtRollingAttention = this.txtAttention;
                            this.rolling = RollingState.RollingToAttention;
                        }
                        else if (this.txtInformation.Length > 0)
                        {
                            this.offsetYInformation = this.Height;
                            this.txtRollingInformation = this.txtInformation;
                            this.rolling = RollingState.RollingToInformation;
                        }
                    }

                    break;
                case RollingState.RollingToAttention:
                    // All three offsets move together, so the outgoing layer scrolls up and out by
                    // the same amount that the incoming one rises.
                    this.offsetYRegular -= offsetYMovement;
                    this.offsetYAttention -= offsetYMovement;
                    this.offsetYInformation -= offsetYMovement;
                    this.Invalidate();

                    // Snapping to exactly 0 matters because 2.75-pixel steps rarely land on 0, and
                    // the shown layer must sit in place.
                    if (this.offsetYAttention <= 0)
                    {
                        this.offsetYAttention = 0;
                        this.rolling = RollingState.ShowAttention;
                    }

                    break;
                case RollingState.ShowAttention:
                    // This state does not increment the counter, so the message stays until a
                    // setter pushes rollingCounter past waitDuration or a press dismisses it. If
                    // information is empty but attention is still set, the attention remains
                    // shown.
                    if (this.rollingCounter > waitDuration)
                    {
                        this.rollingCounter = 0;

                        if (this.txtInformation.Length > 0)
                        {
                            this.offsetYInformation = this.Height;
                            this.txtRollingInformation = this.txtInformation;
                            this.rolling = RollingState.RollingToInformation;
                        }
                        else 
                        {
                            if (this.txtAttention.Length == 0)
                            {
                                // The regular layer comes back from below, and the message layer
                                // scrolls up and away together with the other offsets.
                                this.offsetYRegular = this.Height;
                                this.rolling = RollingState.RollingToRegular;
                            }
                        }
                    }

                    break;
                case RollingState.RollingToInformation:
                    this.offsetYRegular -= offsetYMovement;
                    this.offsetYAttention -= offsetYMovement;
                    this.offsetYInformation -= offsetYMovement;
                    this.Invalidate();

                    if (this.offsetYInformation <= 0)
                    {
                        this.offsetYInformation = 0;
                        this.rolling = RollingState.ShowInformation;
                    }

                    break;
                case RollingState.ShowInformation:
                    if (this.rollingCounter > waitDuration)
                    {
                        this.rollingCounter = 0;

                        // Mirrors the ShowAttention branch: any pending attention takes over, and
                        // the state returns to regular only once the information text is empty.
                        if (this.txtAttention.Length > 0)
                        {
                            this.offsetYAttention = this.Height;
                            this.txtRollingAttention = this.txtAttention;
                            this.rolling = RollingState.RollingToAttention;
                        }
                        else
                        {
                            if (this.txtInformation.Length == 0)
                            {
                                this.offsetYRegular = this.Height;
                                this.rolling = RollingState.RollingToRegular;
                            }
                        }
                    }

                    break;
                case RollingState.RollingToRegular:
                    this.offsetYRegular -= offsetYMovement;
                    this.offsetYAttention -= offsetYMovement;
                    this.offsetYInformation -= offsetYMovement;
                    this.Invalidate();

                    // The roll ends when the regular layer reaches its place. Both message layers
                    // have by then moved above the client area.
                    if (this.offsetYRegular <= 0)
                    {
                        this.offsetYRegular = 0;
                        this.rolling = RollingState.ShowRegular;
                    }

                    break;
            }
        }

        /// <summary>
        /// DrawRoundedRectangle
        /// </summary>
        /// <param name="gfx">gfx</param>
        /// <param name="Bounds">Bounds</param>
        /// <param name="CornerRadius">CornerRadius</param>
        /// <param name="DrawPen">DrawPen</param>
        /// <param name="FillBrush">FillBrush</param>
        private void DrawRoundedRectangle(Graphics gfx, Rectangle Bounds, int CornerRadius, Pen DrawPen, Brush FillBrush)
        {
            // Bounds shrink on every side by the pen width rounded up, so a 1.0 pen insets by 1
            // pixel and the stroke stays inside the given rectangle.
            int strokeOffset = Convert.ToInt32(Math.Ceiling(DrawPen.Width), NumberFormatInfo.InvariantInfo);
            Bounds = Rectangle.Inflate(Bounds, -strokeOffset, -strokeOffset);

            DrawPen.EndCap = DrawPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;

            // The Metro branch fills a plain rectangle and draws no outline.
            if (this.useMetro)
            {
                // Rechteck füllen
                gfx.FillRectangle(FillBrush, Bounds);
            }
            else
            {
                using (GraphicsPath gfxPath = new GraphicsPath())
                {
                    // Each arc's bounding square is CornerRadius pixels wide, so the visible
                    // rounding radius is half the value; 8 rounds the corners by 4 pixels. The
                    // arcs run clockwise, top-left to bottom-left, so CloseAllFigures joins them
                    // into one outline.
                    gfxPath.AddArc(Bounds.X, Bounds.Y, CornerRadius, CornerRadius, 180, 90);
                    gfxPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y, CornerRadius, CornerRadius, 270, 90);
                    gfxPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 0, 90);
                    gfxPath.AddArc(Bounds.X, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 90, 90);
                    gfxPath.CloseAllFigures();

                    // Rechteck füllen
                    gfx.FillPath(FillBrush, gfxPath);

                    // Rechteck den Rand zeichnen
                    gfx.DrawPath(DrawPen, gfxPath);
                }
            }
        }

        private void DrawButton(Graphics g, bool highlighted, bool selected, int x, int y, int width, int height, Icon image)
        {
            Color fg;
            int ix, iy;
            int shiftX = 0;
            int shiftY = 0;

            // A button is drawn only if part of it lies horizontally inside the control, for
            // example not when a narrow control pushes buttonX below -44.
            if ((x + buttonWidth > 0) && x < this.Width)
            {
                // Highlight wins when both flags are true. A selected button also shifts its icon
                // one pixel right and down, and a button in neither state draws only its icon.
                if (highlighted)
                {
                    fg = fgSelected;
                    // strokecolor darker
                    DrawRoundedRectangle(g, new Rectangle(x, y, width, height), 8, penButtonHighlight, brushButtonHighlight);
                }
                else
                    if (selected)
                    {
                        shiftX = 1;
                        shiftY = 1;
                        fg = fgSelected;
                        // strokecolor darker
                        DrawRoundedRectangle(g, new Rectangle(x, y, width, height), 8, penButtonSelected, brushButtonSelected);
                    }
                    else
                    {
                        fg = fgNormal;
                    }

                // draw icon
                ix = (int)(buttonWidth / 2d - image.Width / 2d);
                // The icon is centered using the buttonWidth and buttonHeight fields rather than
                // the width and height parameters, and the callers pass the same values. Example:
                // a 16-pixel icon in a 44×50 button gives ix = 14 and iy = 17.
                iy = (int)(buttonHeight / 2d - image.Height / 2d);

                g.DrawIcon(image, new Rectangle(x + shiftX + ix, y + shiftY + iy, image.Width, image.Height));
            }
        }

        /// <summary>
        /// Armed by a press or drag onto a browse button; pendingButtonType holds the direction the
        /// release will report.
        /// </summary>
        private bool OnMouseUpSendClick = false;
        /// <summary>
        /// Browse direction the armed click reports on release. The mouse handlers derive it from
        /// selected: 0 gives BrowseDown and 1 gives BrowseUp.
        /// </summary>
        private BrowseButtonType pendingButtonType = BrowseButtonType.BrowseDown;

        /// <summary>
        /// OnPaint event handler.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Size size;
            Rectangle rect;
            string txt;
            int shiftright = 5;
            // The regular layer is drawn at its roll offset, truncated to whole pixels.
            int shifttop = (int)offsetYRegular;
            int blockright;

            Graphics g = e.Graphics;

            int blockleft = 0;
            Icon scaledIcon = null;

            // In the normal style, brushBackground is the vertical gradient that SelectColorStyle
            // sizes to the client area.
            if (this.useMetro)
            {
                g.Clear(this.bgColor);
            }
            else
            {
                g.FillRectangle(brushBackground, this.ClientRectangle);
            }

            if (!this.smallStatusbar)
            {
                if (pgmIcon != null)
                {
                    int x = 0;
                    int y = 0;
                    // Add space
                    shiftright += 5;

                    // State 1 means the left button is held over the icon, so it is drawn one
                    // pixel right and down.
                    if (this.programIconState == 1)
                    {
                        x++;
                        y++;
                    }

                    // The stored rectangle ignores the pressed shift but includes the roll offset.
                    // DoHoverSelectProgramIcon and OnMouseUp test against it, and it changes only
                    // when the icon is drawn.
                    this.programIconRectangle = new Rectangle(shiftright, (int)Math.Round(this.Height / 2d - pgmIcon.Height / 2d, 0) + (int)this.offsetYRegular, pgmIcon.Width, pgmIcon.Height);
                    g.DrawIcon(pgmIcon, shiftright + x, (int)Math.Round(this.Height / 2d - pgmIcon.Height / 2d, 0) + (int)this.offsetYRegular + y);
                    shiftright += pgmIcon.Width + 5;
                }
            }
            if (smallStatusbar)
            {
                #region smallStatusbar
                if (txtTitle1.Length > 0)
                {
                    txt = txtTitle1;
                    size = TextRenderer.MeasureText(txt, Font);
                    rect = new Rectangle(new Point(shiftright, shifttop), new Size(size.Width, Height));
                    TextRenderer.DrawText(g, txt, Font, rect, fgColorLight, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                    // A title column advances by its width minus 2, so its value column sits close
                    // to it. A value column advances by its width plus a 15-pixel gap.
                    shiftright += size.Width - 2;
                }

                txt = txtInfo1;
                size = TextRenderer.MeasureText(txt, Font);
                rect = new Rectangle(new Point(shiftright, shifttop), new Size(size.Width, Height));
                TextRenderer.DrawText(g, txt, Font, rect, fgColor, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                shiftright += size.Width + 15;
                #endregion
            }
            else
            {
                #region !smallStatusbar
                // In the normal layout, each column is three lines joined with NewLine and
                // centered vertically. The title column, in fgColorLight, is drawn only when at
                // least one of its three titles is non-empty, so empty titles take no space.
                if ((txtTitle1.Length > 0) || (txtTitle2.Length > 0) || (txtTitle3.Length > 0))
                {
                    txt = txtTitle1 + Environment.NewLine + txtTitle2 + Environment.NewLine + txtTitle3;
                    size = TextRenderer.MeasureText(txt, Font);
                    rect = new Rectangle(new Point(shiftright, shifttop), new Size(size.Width, Height));
                    TextRenderer.DrawText(g, txt, Font, rect, fgColorLight, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                    shiftright += size.Width - 2;
                }

                if (ssl)
                {
                    int lineheight1 = TextRenderer.MeasureText("1", Font).Height;
                    // The difference lineheight2 - lineheight1 is the distance from one line to
                    // the next. Stepping the rows by it places them where a three-line DrawText
                    // would.
                    int lineheight2 = TextRenderer.MeasureText("1" + Environment.NewLine + "2", Font).Height;
                    int lineheight3 = TextRenderer.MeasureText("1" + Environment.NewLine + "2" + Environment.NewLine + "3", Font).Height;
                    // Offset that centers IconSSL against a single text line. It is negative when
                    // the icon is taller than the line.
                    int sslheight = (lineheight1 / 2) - (this.IconSSL.Height / 2);
                    int sslwidth = this.IconSSL.Width;

                    int shiftSSLtop;
                    int w;
                    int maxwidth = 0;
                    int sslShift;
                    int sslSpace = 1;

                    // The first row starts where a vertically centered three-line block would
                    // begin. Example: Height 60 and a 45-pixel block give 30 - 22 = 8.
                    shiftSSLtop = ((this.Height / 2) - (lineheight3 / 2));

                    #region Row 1
                    
                    sslShift = 0;

                    w = TextRenderer.MeasureText(this.txtInfo1, Font).Width;

                    if (this.sslLine == 1)
                    {
                        // The chosen row's text moves right by the icon width plus 1. The width
                        // compared with maxwidth includes that shift.
                        sslShift = sslwidth + sslSpace;
                        g.DrawIcon(this.IconSSL, new Rectangle(shiftright + 1, shiftSSLtop + shifttop + sslheight, sslwidth, this.IconSSL.Height));
                    }
                    else
                    {
                        sslShift = 0;
                    }
                    
                    rect = new Rectangle(new Point(shiftright + sslShift, shiftSSLtop + shifttop), new Size(w, lineheight1));
                    TextRenderer.DrawText(g, this.txtInfo1, Font, rect, fgColor, TextFormatFlags.NoPrefix);

                    shiftSSLtop += lineheight2 - lineheight1;
                    w += sslShift;
                    if (w > maxwidth) maxwidth = w;
                    #endregion

                    #region Row 2

                    sslShift = 0;

                    w = TextRenderer.MeasureText(this.txtInfo2, Font).Width;
                    
                    if (this.sslLine == 2)
                    {
                        sslShift = sslwidth + sslSpace;
                        g.DrawIcon(this.IconSSL, new Rectangle(shiftright + 1, shiftSSLtop + shifttop + sslheight, sslwidth, this.IconSSL.Height));
                    }
                    else
                    {
                        sslShift = 0;
                    }

                    rect = new Rectangle(new Point(shiftright + sslShift, shiftSSLtop + shifttop), new Size(w, lineheight1));
                    TextRenderer.DrawText(g, this.txtInfo2, Font, rect, fgColor, TextFormatFlags.NoPrefix);

                    shiftSSLtop += lineheight2 - lineheight1;
                    w += sslShift;
                    if (w > maxwidth) maxwidth = w;
                    #endregion

                    #region Row 3

                    sslShift = 0;

                    w = TextRenderer.MeasureText(this.txtInfo3, Font).Width;
                    
                    if (this.sslLine == 3)
                    {
                        sslShift = sslwidth + sslSpace;
                        g.DrawIcon(this.IconSSL, new Rectangle(shiftright + 1, shiftSSLtop + shifttop + sslheight, sslwidth, this.IconSSL.Height));
                    }
                    else
                    {
                        sslShift = 0;
                    }

                    rect = new Rectangle(new Point(shiftright + sslShift, shiftSSLtop + shifttop), new Size(w, lineheight1));
                    TextRenderer.DrawText(g, this.txtInfo3, Font, rect, fgColor, TextFormatFlags.NoPrefix);
                    
                    w += sslShift;
                    if (w > maxwidth) maxwidth = w;
                    #endregion

                    // The column advances by its widest row, so the next column clears the SSL
                    // icon as well.
                    shiftright += maxwidth + 15;
                }
                else
                {
                    txt = txtInfo1 + Environment.NewLine + txtInfo2 + Environment.NewLine + txtInfo3;
                    size = TextRenderer.MeasureText(txt, Font);
                    rect = new Rectangle(new Point(shiftright, shifttop), new Size(size.Width, Height));
                    TextRenderer.DrawText(g, txt, Font, rect, fgColor, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                    shiftright += size.Width + 15;
                }
                #endregion
            }

            if (smallStatusbar)
            {
                #region smallStatusbar
                // Row 2

                if (txtTitle4.Length > 0)
                {
                    txt = txtTitle4;
                    size = TextRenderer.MeasureText(txt, Font);
                    rect = new Rectangle(new Point(shiftright, shifttop), new Size(size.Width, Height));
                    TextRenderer.DrawText(g, txt, Font, rect, fgColorLight, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                    shiftright += size.Width - 2;
                }

                txt = txtInfo4;
                size = TextRenderer.MeasureText(txt, Font);
                rect = new Rectangle(new Point(shiftright, shifttop), new Size(size.Width, Height));
                TextRenderer.DrawText(g, txt, Font, rect, fgColor, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                // Same gap as the first small column: the value is followed by 15 pixels before
                // the third column.
                shiftright += size.Width + 15;
                #endregion
            }
            else
            {
                #region !smallStatusbar
                if ((txtTitle4.Length > 0) || (txtTitle5.Length > 0) || (txtTitle6.Length > 0))
                {
                    txt = txtTitle4 + Environment.NewLine + txtTitle5 + Environment.NewLine + txtTitle6;
                    size = TextRenderer.MeasureText(txt, Font);
                    rect = new Rectangle(new Point(shiftright, shifttop), new Size(size.Width, Height));
                    TextRenderer.DrawText(g, txt, Font, rect, fgColorLight, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                    shiftright += size.Width - 2;
                }

                txt = txtInfo4 + Environment.NewLine + txtInfo5 + Environment.NewLine + txtInfo6;
                size = TextRenderer.MeasureText(txt, Font);
                rect = new Rectangle(new Point(shiftright, shifttop), new Size(size.Width, Height));
                TextRenderer.DrawText(g, txt, Font, rect, fgColor, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                shiftright += size.Width + 15;
                #endregion
            }

            if (smallStatusbar)
            {
                #region smallStatusbar
                // Row 3
                if (txtTitle7.Length > 0)
                {
                    txt = txtTitle7;
                    size = TextRenderer.MeasureText(txt, Font);
                    rect = new Rectangle(new Point(shiftright, shifttop), new Size(size.Width, Height));
                    TextRenderer.DrawText(g, txt, Font, rect, fgColorLight, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                    shiftright += size.Width - 2;
                }

                txt = txtInfo7;
                size = TextRenderer.MeasureText(txt, Font);
                rect = new Rectangle(new Point(shiftright, shifttop), new Size(size.Width, Height));
                TextRenderer.DrawText(g, txt, Font, rect, fgColor, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                // The last column gets no trailing gap.
                shiftright += size.Width;
                #endregion
            }
            else
            {
                #region !smallStatusbar
                if ((txtTitle7.Length>0) || (txtTitle8.Length>0) || (txtTitle9.Length>0))
                {
                    txt = txtTitle7 + Environment.NewLine + txtTitle8 + Environment.NewLine + txtTitle9;
                    size = TextRenderer.MeasureText(txt, Font);
                    rect = new Rectangle(new Point(shiftright, shifttop), new Size(size.Width, Height));
                    TextRenderer.DrawText(g, txt, Font, rect, fgColorLight, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                    shiftright += size.Width - 2;
                }

                txt = txtInfo7 + Environment.NewLine + txtInfo8 + Environment.NewLine + txtInfo9;
                size = TextRenderer.MeasureText(txt, Font);
                rect = new Rectangle(new Point(shiftright, shifttop), new Size(size.Width, Height));
                TextRenderer.DrawText(g, txt, Font, rect, fgColor, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                // The last column gets no trailing gap.
                shiftright += size.Width;
                #endregion
            }

            if (this.showContainerBlock)
            {
                if (!this.smallStatusbar)
                {
                    #region showContainerBlock
                    int rowtop, rowleft;
                    int timerOffset = 0;
                    int timerWidth = 0;

                    Icon img;

                    string sflRows;
                    string sTimer = "";

                    string sFirst = "";
                    int rowsWidth, minRowsWidth;

                    int lineheight1 = TextRenderer.MeasureText("1", Font).Height;
                    int lineheight2 = TextRenderer.MeasureText("1" + Environment.NewLine + "2", Font).Height;
                    int lineheight3 = TextRenderer.MeasureText("1" + Environment.NewLine + "2" + Environment.NewLine + "3", Font).Height;

                    #region sflRows
                    // Exactly 1 takes the singular form, and every other count the plural.
                    sflRows = string.Format(rowCount == 1 ? "{0} Datensatz" : "{0} Datensätze", rowCount);

                    rowsWidth = TextRenderer.MeasureText(sflRows, Font).Width;
                    // The minimum width comes from "999 Datensätze", so the block keeps a stable
                    // width for counts of up to three digits.
                    minRowsWidth = TextRenderer.MeasureText("999 Datensätze", Font).Width;
                    if (rowsWidth < minRowsWidth) rowsWidth = minRowsWidth;

                    // The timer starts 10 pixels right of the space reserved for the row count.
                    timerOffset = rowsWidth + 10;
                    #endregion

                    if (this.showContainerTimer)
                    {
                        #region showContainerTimer
                        sTimer = string.Format("{0}s", this.containerTimer);

                        timerWidth = TextRenderer.MeasureText(sTimer, Font).Width;
                        // Timer width is text plus 2, plus IconRefresh, plus 10, with "999s" as
                        // the minimum, which again keeps the block from jittering as the count
                        // ticks.
                        timerWidth += 2 + this.IconRefresh.Width + 10;

                        int minTimerWidth = TextRenderer.MeasureText("999s", Font).Width + 2 + this.IconRefresh.Width + 10;
                        if (timerWidth < minTimerWidth) timerWidth = minTimerWidth;
                        #endregion
                    }

                    // The block takes the widest of row count plus timer, the position text and
                    // the bold default action. Example: 90 + 50 against 60 and 120 gives 140.
                    int blockwidth = rowsWidth + timerWidth;
                    switch (this.stbCiType)
                    {
                        case StatusbarContainerInfoType.FirstRow:
                            sFirst = "Anfang";
                            break;
                        case StatusbarContainerInfoType.LastRow:
                            sFirst = "Ende";
                            break;
                    }
                    size = TextRenderer.MeasureText(sFirst, Font);

                    if (size.Width > blockwidth) blockwidth = size.Width;

                    // Breite von default aktion prüfen
                    Font boldFont = new Font(Font, FontStyle.Bold);
                    // Measuring in bold even when the action is drawn regular means toggling
                    // DefaultActionIsBold never changes the block width. This paint disposes
                    // boldFont at the end of the block.
                    size = TextRenderer.MeasureText(this.defaultAction, boldFont);
                    if (size.Width > blockwidth) blockwidth = size.Width;

                    #region width

                    // Example: with Width 800 and blockwidth 120, 800 - 5 - 44 - 1 - 44 - 120 - 5
                    // - 25 = 556. The 25 pixels before rowleft leave room for the icons drawn left
                    // of each row. The block is painted after the columns, so filling it covers
                    // any column text that ran underneath.
                    blockleft = this.Width - this.buttonSpaceRight - this.buttonWidth - this.buttonSpace - this.buttonWidth - blockwidth - 5 - 25;
                    blockright = blockleft;

                    rect = new Rectangle(new Point(blockleft, 0), new Size(this.Width - blockleft, this.Height));
                    if (this.useMetro)
                    {
                        g.FillRectangle(this.brushBackgroundColor, rect);
                    }
                    else
                    {
                        g.FillRectangle(this.brushBackground, rect);
                    }
                    #endregion

                    #region buttons
                    this.buttonY = 5;
                    // Example: a 60-pixel bar gives 50-pixel buttons starting at y 5.
                    this.buttonHeight = this.Height - (this.buttonY * 2);

                    if (!hideContainerButtons)
                    {
                        // Example: with Width 800, buttonX is 706, so back spans 706 to 750 and
                        // next starts at 751.
                        this.buttonX = this.Width - buttonSpaceRight - this.buttonWidth - this.buttonSpace - this.buttonWidth;

                        DrawButton(g, (highlighted == 0), (selected == 0), buttonX, this.buttonY, this.buttonWidth, this.buttonHeight, this.IconBack);
                        DrawButton(g, ((highlighted == 1)), (selected == 1), buttonX + this.buttonWidth + buttonSpace, this.buttonY, this.buttonWidth, this.buttonHeight, this.IconNext);
                    }
                    else
                    {
                        // Setting Width moves the text block to the right edge and puts the button
                        // hit area outside the client area.
                        this.buttonX = this.Width;
                    }
                    #endregion

                    #region drawing

                    // Example: 706 - 120 - 5 = 581. The block rows ignore the roll offsets, so
                    // they stay in place while messages roll beside them.
                    rowleft = this.buttonX - blockwidth - 5;

                    rowtop = (this.Height / 2) - (lineheight3 / 2);

                    #region Row 1 sflRows
                    // sflRows
                    rect = new Rectangle(new Point(rowleft, rowtop), new Size(blockwidth, lineheight1));
                    TextRenderer.DrawText(g, sflRows, Font, rect, fgColor, TextFormatFlags.NoPrefix);
                    // IconRowCount sits 3 pixels left of the text and is centered on the first
                    // line. It must be set whenever the block is drawn.
                    g.DrawIcon(IconRowCount, new Rectangle(rowleft - IconRowCount.Width - 3, rowtop + (lineheight1 / 2 - IconRowCount.Height / 2), IconRowCount.Width, IconRowCount.Height));
                    #endregion

                    if (this.showContainerTimer)
                    {
                        #region sTimer
                        int dx = 0;
                        int dy = 0;

                        // sTimer
                        img = this.containerTimerLocked ? IconRefreshStopped : IconRefresh;

                        // The timer text starts after timerOffset, the icon and a 2 px gap.
                        // IconRefresh's width is used even while the stopped icon is shown.
                        rect = new Rectangle(new Point(rowleft + timerOffset + IconRefresh.Width + 2, rowtop), new Size(blockwidth, lineheight1));
                        TextRenderer.DrawText(g, sTimer, Font, rect, fgColor, TextFormatFlags.NoPrefix);
                        // The timer icon is drawn pressed while the left button is held over it.
                        if (this.timerState == 1)
                        {
                            dx++;
                            dy++;
                        }
                        g.DrawIcon(img, new Rectangle(rowleft + timerOffset + dx, rowtop + (lineheight1 / 2 - img.Height / 2) + dy, img.Width, img.Height));

                        // Update Timer Rectangle
                        this.timerRectangle = new Rectangle(rowleft + timerOffset, rowtop + (lineheight1 / 2 - img.Height / 2), img.Width, img.Height);
                        #endregion
                    }
                    // Advance by one line height to the second row.
                    rowtop += lineheight2 - lineheight1;

                    #region Row 2 sFirst
                    if (sFirst.Length > 0)
                    {
                        rect = new Rectangle(new Point(rowleft, rowtop), new Size(blockwidth, lineheight1));
                        TextRenderer.DrawText(g, sFirst, Font, rect, fgColor, TextFormatFlags.NoPrefix);
                        if (IconFirst != null)
                        {
                            g.DrawIcon(IconFirst, new Rectangle(rowleft - IconFirst.Width - 2, rowtop + (lineheight1 / 2 - IconFirst.Height / 2), IconFirst.Width, IconFirst.Height));
                        }
                    }
                    #endregion
                    // Advance by one line height to the third row.
                    rowtop += lineheight2 - lineheight1;

                    #region Row 3 - defaultAction
                    Font font;
                    if (this.defaultActionIsBold)
                        font = boldFont;
                    else
                        font = this.Font;

                    rect = new Rectangle(new Point(rowleft, rowtop), new Size(blockwidth, lineheight1));
                    // Bold applies only to drawing here. The width was already reserved using the
                    // bold measurement.
                    TextRenderer.DrawText(g, this.defaultAction, font, rect, fgColor, TextFormatFlags.NoPrefix);
                    if (this.defaultActionIcon != null)
                    {
                        g.DrawIcon(this.defaultActionIcon, rowleft - this.defaultActionIcon.Width - 2, rowtop + (lineheight1 / 2 - defaultActionIcon.Height / 2));
                    } 
                    boldFont.Dispose();
                    #endregion

                    #endregion
                    #endregion
                }
                else
                {
                    // Without the block, the messages get the full width.
                    blockright = this.Width;
                }
            }
            else
            {
                blockright = this.Width;
            }

            // Messages are drawn after everything else, so a rolling message covers the regular
            // columns. Each message sits at its own offset, which lies outside the client area
            // when it is not in view.
            shifttop = (int)this.offsetYAttention;
            if (this.IconAttention != null)
            {
                if (smallStatusbar)
                {
                    // The small bar asks the set for a 16-pixel icon and the normal bar for a
                    // 48-pixel one. Both draw it at x 10 and start the text after the icon plus
                    // 15, that is, 5 pixels past the icon.
                    scaledIcon = this.IconAttention.GetIconBySize(16);
                    shiftright = scaledIcon.Width + 15;
                    g.DrawIcon(scaledIcon, new Rectangle(10, this.Height / 2 - scaledIcon.Height / 2 + (int)this.offsetYAttention, scaledIcon.Width, scaledIcon.Height));
                }
                else
                {
                    scaledIcon = this.IconAttention.GetIconBySize(48);
                    shiftright = scaledIcon.Width + 15;
                    g.DrawIcon(scaledIcon, 10, 1 + this.Height / 2 - scaledIcon.Height / 2 + (int)this.offsetYAttention);
                }
            }
            // The text rectangle ends at blockright and wraps words while staying vertically
            // centered, so a long message wraps instead of running under the container block.
            rect = new Rectangle(new Point(shiftright, shifttop), new Size(blockright - shiftright, this.Height));
            TextRenderer.DrawText(g, this.txtRollingAttention, this.Font, rect, this.fgColor, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);

            shifttop = (int)this.offsetYInformation;
            if (this.IconInfo != null)
            {
                if (smallStatusbar)
                {
                    scaledIcon = this.IconInfo.GetIconBySize(16);
                    shiftright = scaledIcon.Width + 15;
                    g.DrawIcon(scaledIcon, new Rectangle(10, this.Height / 2 - scaledIcon.Height / 2 + (int)this.offsetYInformation, scaledIcon.Width, scaledIcon.Height));
                }
                else
                {
                    scaledIcon = this.IconInfo.GetIconBySize(48);
                    shiftright = scaledIcon.Width + 15;
                    g.DrawIcon(scaledIcon, 10, 1 + this.Height / 2 - scaledIcon.Height / 2 + (int)this.offsetYInformation);
                }
            }
            rect = new Rectangle(new Point(shiftright, shifttop), new Size(blockright - shiftright, this.Height));
            TextRenderer.DrawText(g, this.txtRollingInformation, this.Font, rect, this.fgColor, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);

            // Two one-pixel lines along the top edge are drawn last, dark above light, over all
            // content.
            g.DrawLine(penBackground1, 0, 0, this.Width, 0);
            g.DrawLine(penBackground2, 0, 1, this.Width, 1);
        }

        /// <summary>
        /// OnResize event handler.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // The background gradient is built from ClientRectangle, so it must be rebuilt at the
            // new size before repainting.
            SelectColorStyle();
            this.Invalidate();
        }

        /// <summary>
        /// OnMouseEnter event handler.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // The tooltip shows the full pending text of the message in view, which matters
            // because the drawn text may be wrapped or cut. In the regular states, any tooltip is
            // removed. It is updated only on enter, not while the pointer moves.
            switch (this.rolling)
            {
                case RollingState.RollingToAttention:
                case RollingState.ShowAttention:
                    if (!string.IsNullOrEmpty(this.txtAttention))
                    {
                        this.toolTip.SetToolTip(this, this.txtAttention);
                    }
                    break;
                case RollingState.RollingToInformation:
                case RollingState.ShowInformation:
                    if (!string.IsNullOrEmpty(this.txtInformation))
                    {
                        this.toolTip.SetToolTip(this, this.txtInformation);
                    }
                    break;
                default:
                    this.toolTip.RemoveAll();
                    break;
            }
        }

        /// <summary>
        /// OnMouseMove event handler.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Every move first disarms the pending click. It is re-armed only while the left
            // button is held over a browse button, so dragging off a button cancels the click.
            OnMouseUpSendClick = false;

            if (e.Button == MouseButtons.Left)
            {
                // State 1 means the left button is held. State 2 means hover, which both icon
                // methods treat like 0.
                DoHoverSelectTimerIcon(e.X, e.Y, 1);
                DoHoverSelectProgramIcon(e.X, e.Y, 1);

                if (DoHoverSelectButton(e.X, e.Y, 1))
                {
                    OnMouseUpSendClick = true;
                    // Back (selected 0) reports BrowseDown and next (selected 1) reports BrowseUp.
                    pendingButtonType = this.selected == 0 ? BrowseButtonType.BrowseDown : BrowseButtonType.BrowseUp;
                }
            }
            else
            {
                DoHoverSelectTimerIcon(e.X, e.Y, 2);
                DoHoverSelectProgramIcon(e.X, e.Y, 2);
                DoHoverSelectButton(e.X, e.Y, 2);
            }
        }

        /// <summary>
        /// OnMouseDown event handler.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            bool button = false;

            base.OnMouseDown(e);

            OnMouseUpSendClick = false;

            if (e.Button == MouseButtons.Left)
            {
                DoHoverSelectTimerIcon(e.X, e.Y, 1);
                DoHoverSelectProgramIcon(e.X, e.Y, 1);

                // The assignment inside the condition records whether the press hit a button,
                // which decides the dismissal below.
                if (button = DoHoverSelectButton(e.X, e.Y, 1))
                {
                    OnMouseUpSendClick = true;
                    pendingButtonType = this.selected == 0 ? BrowseButtonType.BrowseDown : BrowseButtonType.BrowseUp;
                }
            }
            else
            {
                DoHoverSelectTimerIcon(e.X, e.Y, 2);
                DoHoverSelectProgramIcon(e.X, e.Y, 2);

                button = DoHoverSelectButton(e.X, e.Y, 2);
            }
            // A press anywhere else while a message is fully shown dismisses it. Its pending text
            // is cleared, and the roll moves to the other message if one is waiting, otherwise
            // back to regular. Presses during a roll do not dismiss anything.
            if (!button)
            {
                if (this.rolling == RollingState.ShowAttention)
                {
                    this.txtAttention = "";

                    if (this.txtInformation.Length > 0)
                    {
                        this.offsetYInformation = this.Height;
                        this.txtRollingInformation = this.txtInformation;
                        this.rolling = RollingState.RollingToInformation;
                    }
                    else
                    {
                        this.offsetYRegular = this.Height;
                        this.rolling = RollingState.RollingToRegular;
                    }
                    // Reset so the wait counts from zero once the roll finishes.
                    this.rollingCounter = 0;
                }
                else
                {
                    if (this.rolling == RollingState.ShowInformation)
                    {
                        this.txtInformation = "";

                        if (this.txtAttention.Length > 0)
                        {
                            this.offsetYAttention = this.Height;
                            this.txtRollingAttention = this.txtAttention;
                            this.rolling = RollingState.RollingToAttention;
                        }
                        else
                        {
                            this.offsetYRegular = this.Height;
                            this.rolling = RollingState.RollingToRegular;
                        }
                        this.rollingCounter = 0;
                    }
                }
            }
        }

        /// <summary>
        /// OnMouseUp event handler.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // State 0 drops any pressed look on the icons.
            DoHoverSelectProgramIcon(e.X, e.Y, 0);
            DoHoverSelectTimerIcon(e.X, e.Y, 0);

            if (OnMouseUpSendClick)
            {
                OnMouseUpSendClick = false;
                // In the small layout, or with buttons hidden, an armed click is dropped without
                // an event.
                if (!smallStatusbar && !this.hideContainerButtons)
                {
                    OnBrowseButtonClicked(new BrowseButtonClickedEventArgs(pendingButtonType));
                }
            }
            else
            {
                if (showContainerTimer
                    && !smallStatusbar)
                {
                    // The hit test uses inclusive edges and the rectangle from the last paint. A
                    // timer hit returns before the program icon is checked.
                    if (e.X >= this.timerRectangle.X
                        && e.X <= this.timerRectangle.X + this.timerRectangle.Width)
                    {
                        if (e.Y >= this.timerRectangle.Y
                            && e.Y <= this.timerRectangle.Y + this.timerRectangle.Height)
                        {
                            OnTimerClicked(new EventArgs());
                            return;
                        }
                    }
                }

                if ((pgmIcon != null)
                    && !smallStatusbar)
                {
                    if (e.X >= this.programIconRectangle.X
                        && e.X <= this.programIconRectangle.X + this.programIconRectangle.Width)
                    {
                        if (e.Y >= this.programIconRectangle.Y
                            && e.Y <= this.programIconRectangle.Y + this.programIconRectangle.Height)
                        {
                            OnProgramIconClicked(new EventArgs());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// OnMouseLeave event handler.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if ((this.highlighted != -1) || (this.selected != -1))
            {
                this.highlighted = -1;
                this.selected = -1;
                this.programIconState = 0;
                this.timerState = 0;
                this.Invalidate();
            }
            this.toolTip.RemoveAll();
        }

        /// <summary>
        /// OnBrowseButtonClicked event handler.
        /// </summary>
        protected void OnBrowseButtonClicked(BrowseButtonClickedEventArgs e)
        {
            // The event is raised only when handlers are attached.
            if (BrowseButtonClicked != null)
            {
                BrowseButtonClicked(this, e);
            }
        }

        /// <summary>
        /// OnTimerClicked event handler.
        /// </summary>
        protected void OnTimerClicked(EventArgs e)
        {
            if (TimerClicked != null)
            {
                TimerClicked(this, e);
            }
        }

        /// <summary>
        /// OnProgramIconClicked event handler.
        /// </summary>
        protected void OnProgramIconClicked(EventArgs e)
        {
            if (ProgramIconClicked != null)
            {
                ProgramIconClicked(this, e);
            }
        }

        /// <summary>
        /// DoHoverSelectPgmIcon
        /// </summary>
        /// <param name="x">x-coordinate from mouse</param>
        /// <param name="y">y-coordinate from mouse</param>
        /// <param name="state">state</param>
        /// <returns>operation completed</returns>
        private bool DoHoverSelectProgramIcon(int x, int y, int state)
        {
            int newState = 0;

            // Normalizing 2 to 0 means only a left-button press over the icon (state 1) gives the
            // pressed look, while hovering or leaving resets it. The method always returns false.
            if (state == 2) state = 0;

            if ((pgmIcon != null) && !smallStatusbar)
            {
                #region  do we hit program icon?
                if (x >= this.programIconRectangle.X
                    && x <= this.programIconRectangle.X + this.programIconRectangle.Width)
                {
                    if (y >= this.programIconRectangle.Y
                        && y <= this.programIconRectangle.Y + this.programIconRectangle.Height)
                    {
                        newState = state;
                    }
                }
                #endregion
            }

            // Repaint only when the state changes, rather than on every mouse move.
            if (newState != this.programIconState)
            {
                this.programIconState = newState;

                Invalidate();
            }

            return false;
        }

        /// <summary>
        /// DoHoverSelectTimerIcon
        /// </summary>
        /// <param name="x">x-coordinate from mouse</param>
        /// <param name="y">y-coordinate from mouse</param>
        /// <param name="state">state</param>
        /// <returns>operation completed</returns>
        private bool DoHoverSelectTimerIcon(int x, int y, int state)
        {
            int newState = 0;

            // Same rule as for the program icon, applied to the timer rectangle; this method also
            // always returns false.
            if (state == 2) state = 0;

            if (this.showContainerTimer
                && !smallStatusbar)
            {
                #region  do we hit timer icon?
                if (x >= this.timerRectangle.X
                    && x <= this.timerRectangle.X + this.timerRectangle.Width)
                {
                    if (y >= this.timerRectangle.Y
                        && y <= this.timerRectangle.Y + this.timerRectangle.Height)
                    {
                        newState = state;
                    }
                }
                #endregion
            }

            if (newState != this.timerState)
            {
                this.timerState = newState;

                Invalidate();
            }

            return false;
        }

        /// <summary>
        /// DoHoverSelectButton
        /// </summary>
        /// <param name="x">x-coordinate from mouse</param>
        /// <param name="y">y-coordinate from mouse</param>
        /// <param name="state">state</param>
        /// <returns>operation completed</returns>
        private bool DoHoverSelectButton(int x, int y, int state)
        {
            // For highlighted and selected, -1 means none, 0 back, 1 next. State 1
            // (left button down) selects, any other state highlights.
            int newHighlighted = -1, newSelected = -1;
            bool buttonclicked = false;
            // With buttons hidden, the method returns at once and leaves the previous highlighted
            // and selected values unchanged.
            if (this.hideContainerButtons)
                return false;

            if (x >= this.buttonX
                    && y >= this.buttonY
                    && x <= this.buttonX + this.buttonWidth * 2 + buttonSpace
                    && y <= this.buttonY + this.buttonHeight)
            {
                // The back button covers x up to buttonX + buttonWidth inclusive, and next starts
                // at buttonX + buttonWidth + buttonSpace. With buttonSpace 1, no integer pixel
                // lies between them, while a wider space gives a gap that clears both buttons.
                if (x <= this.buttonX + this.buttonWidth)
                {
                    buttonclicked = true;

                    if (state == 1)
                    {
                        newHighlighted = -1;
                        newSelected = 0;
                    }
                    else
                    {
                        newHighlighted = 0;
                        newSelected = -1;
                    }
                }
                else
                    if (x >= this.buttonX + this.buttonWidth + buttonSpace)
                    {
                        buttonclicked = true;

                        if (state == 1)
                        {
                            newHighlighted = -1;
                            newSelected = 1;
                        }
                        else
                        {
                            newHighlighted = 1;
                            newSelected = -1;
                        }
                    }
            }


            // Repaint only when something changed, so hovering within one button does not
            // invalidate on every move.
            if ((newHighlighted != this.highlighted) || (newSelected != this.selected))
            {
                this.highlighted = newHighlighted;
                this.selected = newSelected;
                this.Invalidate();
            }
            return buttonclicked;
        }

        /// <summary>
        /// selectColorStyle
        /// </summary>
        private void SelectColorStyle()
        {
            // A gradient brush cannot be built from an empty client rectangle, hence the size
            // guard. The colors come from SystemColors in both styles, and identificationColor
            // feeds only the two identification pens, the second at alpha 85 of 255.
            if (this.Width != 0 && this.Height != 0)
            {
                brushButtonHighlight = new SolidBrush(SystemColors.GradientActiveCaption);
                brushButtonSelected = new SolidBrush(SystemColors.GradientActiveCaption);

                bgColor = SystemColors.Control;
                brushBackgroundColor = new SolidBrush(bgColor);
                brushBackground = new LinearGradientBrush(this.ClientRectangle, SystemColors.Control, SystemColors.ControlDark, 90);

                penBackground1 = new Pen(SystemColors.ControlDark);
                penBackground2 = new Pen(SystemColors.Control);

                fgColor = SystemColors.ControlText;
                fgColorLight = SystemColors.ControlDarkDark;
                penColor = new Pen(fgColor);
                penColorLight = new Pen(fgColorLight);

                penIdentification = new Pen(identificationColor);
                penIdentificationAlpha = new Pen(Color.FromArgb(85, identificationColor));
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Created in SelectColorStyle, so these are null until the control has had a non-empty
        /// size.
        /// </summary>
        private Brush brushBackground;
        private Pen penBackground1;
        private Pen penBackground2;
        private Pen penColor;
        private Pen penColorLight;
        private Pen penIdentification;
        private Pen penIdentificationAlpha;
        private Color fgColor;
        private Color fgColorLight;

        /// <summary>
        /// width of identification area
        /// </summary>
        private const int identificationWidth = 1;

        private Pen penButtonNormal;
        private Pen penButtonHighlight;
        private Pen penButtonSelected;
        private Brush brushButtonNormal;
        private Brush brushButtonHighlight;
        private Brush brushButtonSelected;

        // Colors from Control
        private Color bgColor;
        private Color fgNormal;
        private Color fgSelected;

        private Brush brushBackgroundColor;

        /// <summary>
        /// Top-left corner of the back button from the last layout. DoHoverSelectButton hit-tests
        /// against it.
        /// </summary>
        private int buttonX;
        private int buttonY;

        /// <summary>
        /// control is highlighted
        /// </summary>
        private int highlighted;
        /// <summary>
        /// control is selected
        /// </summary>
        private int selected;

        /// <summary>
        /// Set during paint from the drawn timer icon and read by the hover and release hit tests.
        /// It starts as an empty rectangle at the origin.
        /// </summary>
        private Rectangle timerRectangle;
        /// <summary>
        /// Set whenever the program icon is drawn and read by the hover and release hit tests.
        /// </summary>
        private Rectangle programIconRectangle;

        /// <summary>
        /// Dispose() has been called
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the tooltip and the rolling timer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OnHandleDestroyed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Unhooking and disposing stops ticks from invalidating a control without a handle.
            // Setting the field to null makes a later destroy skip this block.
            if (this.rollingTimer != null)
            {
                this.rollingTimer.Tick -= new System.EventHandler(rollingTimer_Tick);
                this.rollingTimer.Dispose();
                this.rollingTimer = null;
            }

            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Created in the constructor under components. OnMouseEnter sets its text and OnMouseLeave
        /// clears it.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTip;

        /// <summary>
        /// Destructor
        /// </summary>
        ~ucStatusbar() {}
        #endregion
    }
}

/*
 * Builds a one-row tool strip for a multiline editor and turns its button actions into public
 * events. Clicks and check toggles reach private handlers wired in the constructor, and each
 * handler re-raises the matching event only when it has a subscriber. The host pushes state the
 * other way through properties. Caret values rewrite the right-aligned position label, WordWrap
 * and ShowHelpLine set check state, tooltips and the shift buttons' enabled state, and the icon
 * properties replace the designer images. InitializeComponent must run before any of these members
 * touch a button, and the constructor makes sure it does.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.WindowsFormsView.MultilineEditor
{
    /// <summary>
    /// Toolbar strip for the editor: shows the caret position and forwards each button action to
    /// the host as an event.
    /// </summary>
    public class StatusBar : UserControl
    {
        #region Components
        /// <summary>
        /// Holds ten items in the order they are added, which is also their left-to-right order,
        /// except for the right-aligned tslMessage.
        /// </summary>
        private ToolStrip toolStrip1;
        /// <summary>
        /// Toggles on click (CheckOnClick), so its Checked state is the word wrap flag that
        /// WordWrap reads.
        /// </summary>
        private ToolStripButton tsiWordWrap;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsiTemplateOpen;
        private ToolStripButton tsiTemplateSave;
        /// <summary>
        /// Starts hidden (Visible is false in InitializeComponent) and no member of this class
        /// changes that, so a click, and with it InsertClipboardClicked, needs the button to be
        /// made visible first.
        /// </summary>
        private ToolStripButton tsiInsertClipboard;
        /// <summary>
        /// Right-aligned label in the monospaced Courier New, so the caret text keeps one width as
        /// the digits change; only UpdateInformation writes its text, and it stays empty until a
        /// caret or insert mode property is first set.
        /// </summary>
        private ToolStripLabel tslMessage;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton tsiHelplineLeft;
        /// <summary>
        /// Toggle for the guide line; ShowHelpLine enables the two shift buttons beside it
        /// together.
        /// </summary>
        private ToolStripButton tsiHelpline;
        private ToolStripButton tsiHelplineRight;
        #endregion 

        #region Fields

        /// <summary>
        /// Kept so the getters can return them and WordWrap can pick a bitmap; each stays null
        /// until its setter receives a non-null value.
        /// </summary>
        private Icon wordWrapEnabledIcon = null;
        private Icon wordWrapDisabledIcon = null;
        private Icon templateOpenIcon = null;
        private Icon templateSaveIcon = null;
        private Icon insertClipboardIcon = null;
        private Icon helplineShiftLeftIcon = null;
        private Icon helplineShiftRightIcon = null;
        private Icon helplineShowIcon = null;

        /// <summary>
        /// Caret values start at 1, so the first display with no other assignment reads "001 /
        /// 001".
        /// </summary>
        private int caretX = 1;
        /// <summary>
        /// Printed first in the label, so caretY 12 with caretX 5 gives "012 / 005".
        /// </summary>
        private int caretY = 1;
        /// <summary>
        /// Only InsertMode reads or writes this flag.
        /// </summary>
        private bool insertMode = true;

        /// <summary>
        /// Disposed in Dispose when non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Events
        /// <summary>
        /// Raised on a tsiInsertClipboard click, with that button as sender.
        /// </summary>
        public event EventHandler<EventArgs> InsertClipboardClicked;

        public event EventHandler<EventArgs> SaveTemplateClicked;

        public event EventHandler<EventArgs> OpenTemplateClicked;

        /// <summary>
        /// Raised from tsiWordWrap.CheckedChanged, which fires both for user clicks and for
        /// WordWrap assignments that change the value; assigning the current value raises nothing.
        /// </summary>
        public event EventHandler<EventArgs> WordWrapCheckedChanged;

        /// <summary>
        /// Raised once per click on the left shift button, which ShowHelpLine enables only while
        /// the line is shown.
        /// </summary>
        public event EventHandler<EventArgs> HelplineShiftLeft;

        public event EventHandler<EventArgs> HelplineShiftRight;

        /// <summary>
        /// Fires for user toggles and for ShowHelpLine writes that change the state, because
        /// tsiHelpline uses CheckOnClick.
        /// </summary>
        public event EventHandler<EventArgs> HelplineCheckedChanged; 
        #endregion

        #region Construction
        /// <summary>
        /// The handlers are attached after InitializeComponent because the buttons do not exist
        /// before it runs.
        /// </summary>
        public StatusBar()
        {
            InitializeComponent();

            tsiWordWrap.CheckedChanged += new EventHandler(tsiWordWrap_CheckedChanged);
            tsiInsertClipboard.Click += new EventHandler(tsiInsertClipboard_Click);
            tsiTemplateOpen.Click += new EventHandler(tsiTemplateOpen_Click);
            tsiTemplateSave.Click += new EventHandler(tsiTemplateSave_Click);
            tsiHelpline.CheckedChanged += new EventHandler(tsiHelpline_CheckedChanged);
            tsiHelplineLeft.Click += new EventHandler(tsiHelplineLeft_Click);
            tsiHelplineRight.Click += new EventHandler(tsiHelplineRight_Click);
        }

        /// <summary>
        /// Forwards the clicked ToolStripButton as sender, not this StatusBar; the same holds for
        /// every handler below.
        /// </summary>
        void tsiHelplineRight_Click(object sender, EventArgs e)
        {
            // With no subscriber the click is dropped; the check keeps the call from throwing on a
            // null delegate.
            if (HelplineShiftRight != null)
            {
                HelplineShiftRight(sender, e);
            }
        }

        void tsiHelplineLeft_Click(object sender, EventArgs e)
        {
            if (HelplineShiftLeft != null)
            {
                HelplineShiftLeft(sender, e);
            }
        }

        void tsiHelpline_CheckedChanged(object sender, EventArgs e)
        {
            if (HelplineCheckedChanged != null)
            {
                HelplineCheckedChanged(sender, e);
            }
        }

        void tsiTemplateSave_Click(object sender, EventArgs e)
        {
            if (SaveTemplateClicked != null)
            {
                SaveTemplateClicked(sender, e);
            }
        }

        void tsiTemplateOpen_Click(object sender, EventArgs e)
        {
            if (OpenTemplateClicked != null)
            {
                OpenTemplateClicked(sender, e);
            }
        }

        void tsiInsertClipboard_Click(object sender, EventArgs e)
        {
            if (InsertClipboardClicked != null)
            {
                InsertClipboardClicked(sender, e);
            }
        }

        void tsiWordWrap_CheckedChanged(object sender, EventArgs e)
        {
            if (WordWrapCheckedChanged != null)
            {
                WordWrapCheckedChanged(sender, e);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Pads caretY and caretX to at least three digits each: 7 and 42 give "007 / 042", 1234
        /// keeps all four digits, and -3 becomes "-003".
        /// </summary>
        void UpdateInformation()
        {
            // tslMessage is created in InitializeComponent, so this guard only matters for calls
            // made before that.
            if (tslMessage == null)
                return;
            tslMessage.Text = String.Format("{0} / {1}", caretY.ToString("000"), caretX.ToString("000"));
        }
        #endregion

        #region Properties

        public bool WordWrap
        {
            get
            {
                // Reads the button state, so a user click shows up here even though the setter's
                // image and tooltip updates did not run.
                return tsiWordWrap.Checked;
            }
            set
            {
                // Assigning a different value raises CheckedChanged, so WordWrapCheckedChanged
                // also fires for changes made from code.
                tsiWordWrap.Checked = value;
                // Without both icons the designer image stays in place; ToBitmap builds a new
                // bitmap on every assignment.
                if (WordWrapDisabledIcon != null && WordWrapEnabledIcon != null)
                {
                    tsiWordWrap.Image = (value == true) ? WordWrapEnabledIcon.ToBitmap() : WordWrapDisabledIcon.ToBitmap();
                }
                // The tooltip names the action the next click would take, which is the opposite of
                // the current state.
                tsiWordWrap.ToolTipText = value == true ? "Zeilenumbruch deaktivieren" : "Zeilenumbruch aktivieren";
            }
        }

        /// <summary>
        /// Greys out the word wrap button without changing its Checked state or image.
        /// </summary>
        public bool WordWrapButtonEnabled
        {
            get
            {
                return tsiWordWrap.Enabled;
            }
            set
            {
                if (tsiWordWrap == null)
                    return;
                tsiWordWrap.Enabled = value;
            }
        }

        public bool ShowHelpLine
        {
            get
            {
                return tsiHelpline.Checked;
            }
            set
            {
                // A click toggles Checked through CheckOnClick without passing through this
                // setter, so the tooltip and the shift buttons follow only when the host writes
                // this property.
                tsiHelpline.Checked = value;
                tsiHelpline.ToolTipText = tsiHelpline.Checked ? "Hilfsline ausblenden" : "Hilfsline einblenden";
                // The shift buttons are usable only while the guide line is shown.
                tsiHelplineLeft.Enabled = tsiHelpline.Checked;
                tsiHelplineRight.Enabled = tsiHelpline.Checked;
            }
        }

        public Icon WordWrapEnabledIcon
        {
            get { return wordWrapEnabledIcon; }
            set
            {
                // Null is ignored, so an icon once set cannot be cleared through this property.
                if (value == null)
                    return;
                // This shows the enabled image whatever the current state, so assign both icons
                // before WordWrap to get the image that matches.
                wordWrapEnabledIcon = value;
                tsiWordWrap.Image = WordWrapEnabledIcon.ToBitmap();
            }
        }

        public Icon WordWrapDisabledIcon
        {
            get { return wordWrapDisabledIcon; }
            set
            {
                if (value == null)
                    return;
                // Shows the disabled image even while word wrap is on, until WordWrap is assigned
                // again.
                wordWrapDisabledIcon = value;
                tsiWordWrap.Image = wordWrapDisabledIcon.ToBitmap();
            }
        }

        /// <summary>
        /// Replaces the open button's designer image; a null value keeps both the stored icon and
        /// the current image.
        /// </summary>
        public Icon TemplateOpenIcon
        {
            get { return templateOpenIcon; }
            set
            {
                if (value == null)
                    return;
                templateOpenIcon = value;
                tsiTemplateOpen.Image = templateOpenIcon.ToBitmap();
            }
        }

        public Icon TemplateSaveIcon
        {
            get { return templateSaveIcon; }
            set
            {
                if (value == null)
                    return;
                templateSaveIcon = value;
                tsiTemplateSave.Image = templateSaveIcon.ToBitmap();
            }
        }

        public Icon InsertClipboardIcon
        {
            get { return insertClipboardIcon; }
            set
            {
                if (value == null)
                    return;
                insertClipboardIcon = value;
                tsiInsertClipboard.Image = insertClipboardIcon.ToBitmap();
            }
        }

        public Icon HelplineShiftLeftIcon
        {
            get { return helplineShiftLeftIcon; }
            set
            {
                if (value == null)
                    return;
                helplineShiftLeftIcon = value;
                tsiHelplineLeft.Image = helplineShiftLeftIcon.ToBitmap();
            }
        }

        public Icon HelplineShiftRightIcon
        {
            get { return helplineShiftRightIcon; }
            set
            {
                if (value == null)
                    return;
                helplineShiftRightIcon = value;
                tsiHelplineRight.Image = helplineShiftRightIcon.ToBitmap();
            }
        }

        public Icon HelplineShowIcon
        {
            get { return helplineShowIcon; }
            set
            {
                if (value == null)
                    return;
                helplineShowIcon = value;
                tsiHelpline.Image = helplineShowIcon.ToBitmap();
            }
        }

        /// <summary>
        /// Each write redraws the whole label, so setting CaretX and then CaretY formats the text
        /// twice, the first time with the old Y value.
        /// </summary>
        public int CaretX
        {
            get { return caretX; }
            set
            {
                caretX = value;
                UpdateInformation();
            }
        }

        public int CaretY
        {
            get { return caretY; }
            set
            {
                caretY = value;
                UpdateInformation();
            }
        }

        /// <summary>
        /// The stored value does not change the text UpdateInformation builds.
        /// </summary>
        public bool InsertMode
        {
            get { return insertMode; }
            set
            {
                insertMode = value;
                UpdateInformation();
            }
        }

        #endregion

        /// <summary>
        /// The component container is disposed only when disposing is true, that is when called
        /// through Dispose(); base.Dispose runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the items, loads their images from the resource file and sets sizes and texts,
        /// then adds them to toolStrip1 between SuspendLayout and ResumeLayout so layout runs once
        /// at the end. The buttons use the image-only display style, so their Text values appear
        /// only as automatic tooltips until a property setter assigns ToolTipText.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusBar));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsiTemplateOpen = new System.Windows.Forms.ToolStripButton();
            this.tsiTemplateSave = new System.Windows.Forms.ToolStripButton();
            this.tsiInsertClipboard = new System.Windows.Forms.ToolStripButton();
            this.tslMessage = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsiWordWrap = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsiHelplineLeft = new System.Windows.Forms.ToolStripButton();
            this.tsiHelpline = new System.Windows.Forms.ToolStripButton();
            this.tsiHelplineRight = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsiTemplateOpen,
            this.tsiTemplateSave,
            this.tsiInsertClipboard,
            this.tslMessage,
            this.toolStripSeparator2,
            this.tsiWordWrap,
            this.toolStripSeparator1,
            this.tsiHelplineLeft,
            this.tsiHelpline,
            this.tsiHelplineRight});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(564, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsiTemplateOpen
            // 
            this.tsiTemplateOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsiTemplateOpen.Image = ((System.Drawing.Image)(resources.GetObject("tsiTemplateOpen.Image")));
            this.tsiTemplateOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsiTemplateOpen.Name = "tsiTemplateOpen";
            this.tsiTemplateOpen.Size = new System.Drawing.Size(23, 22);
            this.tsiTemplateOpen.Text = "Vorlage laden...";
            // 
            // tsiTemplateSave
            // 
            this.tsiTemplateSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsiTemplateSave.Image = ((System.Drawing.Image)(resources.GetObject("tsiTemplateSave.Image")));
            this.tsiTemplateSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsiTemplateSave.Name = "tsiTemplateSave";
            this.tsiTemplateSave.Size = new System.Drawing.Size(23, 22);
            this.tsiTemplateSave.Text = "Vorlage speichern...";
            // 
            // tsiInsertClipboard
            // 
            this.tsiInsertClipboard.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsiInsertClipboard.Image = ((System.Drawing.Image)(resources.GetObject("tsiInsertClipboard.Image")));
            this.tsiInsertClipboard.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsiInsertClipboard.Name = "tsiInsertClipboard";
            this.tsiInsertClipboard.Size = new System.Drawing.Size(23, 22);
            this.tsiInsertClipboard.Text = "Einfügen";
            this.tsiInsertClipboard.Visible = false;
            // 
            // tslMessage
            // 
            this.tslMessage.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tslMessage.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tslMessage.Name = "tslMessage";
            this.tslMessage.Size = new System.Drawing.Size(0, 22);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // tsiWordWrap
            // 
            this.tsiWordWrap.CheckOnClick = true;
            this.tsiWordWrap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsiWordWrap.Image = ((System.Drawing.Image)(resources.GetObject("tsiWordWrap.Image")));
            this.tsiWordWrap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsiWordWrap.Name = "tsiWordWrap";
            this.tsiWordWrap.Size = new System.Drawing.Size(23, 22);
            this.tsiWordWrap.Text = "Zeilenumbruch aktivieren";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // tsiHelplineLeft
            // 
            this.tsiHelplineLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsiHelplineLeft.Image = ((System.Drawing.Image)(resources.GetObject("tsiHelplineLeft.Image")));
            this.tsiHelplineLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsiHelplineLeft.Name = "tsiHelplineLeft";
            this.tsiHelplineLeft.Size = new System.Drawing.Size(23, 22);
            this.tsiHelplineLeft.Text = "Hilfsline nach links verschieben";
            // 
            // tsiHelpline
            // 
            this.tsiHelpline.CheckOnClick = true;
            this.tsiHelpline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsiHelpline.Image = ((System.Drawing.Image)(resources.GetObject("tsiHelpline.Image")));
            this.tsiHelpline.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsiHelpline.Name = "tsiHelpline";
            this.tsiHelpline.Size = new System.Drawing.Size(23, 22);
            this.tsiHelpline.Text = "Hilfsline zeigen";
            // 
            // tsiHelplineRight
            // 
            this.tsiHelplineRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsiHelplineRight.Image = ((System.Drawing.Image)(resources.GetObject("tsiHelplineRight.Image")));
            this.tsiHelplineRight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsiHelplineRight.Name = "tsiHelplineRight";
            this.tsiHelplineRight.Size = new System.Drawing.Size(23, 22);
            this.tsiHelplineRight.Text = "Hilfsline nach rechts verschieben";
            // 
            // StatusBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.toolStrip1);
            this.Name = "StatusBar";
            this.Size = new System.Drawing.Size(564, 25);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

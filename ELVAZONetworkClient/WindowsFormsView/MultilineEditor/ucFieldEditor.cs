/*
 * Builds a fixed-width text field editor by stacking a column ruler, a multiline text box and a
 * status bar, with the width taken from a character count and the height from a visible line
 * count. SetControlPositions redoes the layout after resizes, font changes and changes to word
 * wrap or the help line. Every change to the box's text runs through HandleSpecialChars,
 * ApplyWordWrap and ReformatTextbox while fireTextChangedEvent is cleared, and is then raised
 * again as the control's own TextChanged. A timer with a 3 ms interval and the key handlers push
 * the caret's column and row to the ruler and the status bar. Status bar buttons toggle word wrap
 * and the help line, insert clipboard text and load or save templates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace ELVAZO.NetworkClient.WindowsFormsView.MultilineEditor
{
    /// <summary>
    /// Hosts tbTextbox, trTopRuler, sbStatus and the thin red lbHelpLine label. The edited text
    /// lives only in tbTextbox, while the word wrap and help line switches live in sbStatus, and
    /// the properties below read them back from there.
    /// </summary>
    public class ucFieldEditor : UserControl
    {
        #region Api-Definitions

        // The user32 caret, scroll and edit messages are not available under Mono; the TextBox's
        // managed members (GetLineFromCharIndex, GetFirstCharIndexFromLine, ScrollToCaret) stand
        // in for them.
        #endregion

        #region private members

        private TextEntry tbTextbox;
        /// <summary>
        /// Calls UpdatePosition on every tick, so caret changes that no key handler sees still
        /// reach the ruler and the status bar.
        /// </summary>
        private System.Windows.Forms.Timer tiUpdatePosition;

        /// <summary>
        /// True while typing inserts. The Insert key flips it, and while it is false KeyPress
        /// selects the next character so that typing replaces it.
        /// </summary>
        private bool insertMode = true;
        /// <summary>
        /// Caret index and first visible row from the last UpdatePosition call; the starting value
        /// of -1 forces the first call to refresh.
        /// </summary>
        private int oldSelection = -1;
        private int oldFirstVisibleRow = -1;
        /// <summary>
        /// Line width in characters. It drives the control width, the ruler, hard wrapping in
        /// ApplyWordWrap and the upper bound of the help line.
        /// </summary>
        private int numberOfChars = 70;
        /// <summary>
        /// Only used to cap the preferred height in GetPreferredSize.
        /// </summary>
        private int numberOfLines = 99;
        /// <summary>
        /// Separate from Control.Enabled: when it is false, KeyDown swallows keys and the text
        /// turns gray, but the box keeps focus and selection.
        /// </summary>
        private bool enabled = true;
        private string toolTipText = "";
        private bool leftRulerVisible = false;
        /// <summary>
        /// Stops OnFontChanged from running again when it assigns the rounded font.
        /// </summary>
        private bool preventFontChange = false;
        /// <summary>
        /// Set by SetLinesVisible to one less than the requested count.
        /// </summary>
        private int visibleLinesCount = 0;

        #endregion

        private System.ComponentModel.IContainer components = null;

        private StatusBar sbStatus;
        private TopRuler trTopRuler;
        private Label lbHelpLine;
        private String fileName = String.Empty;
        /// <summary>
        /// Cleared while tbTextbox_TextChanged rewrites the text, so that the rewrites do not run
        /// the handler again.
        /// </summary>
        private bool fireTextChangedEvent = true;
        /// <summary>
        /// True between MouseDown and MouseUp on the ruler, and only while the help line is shown.
        /// </summary>
        private bool helpLineDragging = false;
        /// <summary>
        /// Help line column; 0 means unset and reads back as numberOfChars through
        /// HelpLinePosition.
        /// </summary>
        private int helplinePosition = 0;
        /// <summary>
        /// Replaces every character that HandleSpecialChars rejects.
        /// </summary>
        private Char invalidCharChar = ' '; // initialize with whitespace-character (just to not have warning that field can be null since it will be initialized in constructor)

        /// <summary>
        /// Wires the status bar and ruler events, takes the replacement character for rejected
        /// input, creates the edit window and performs a first layout.
        /// </summary>
        public ucFieldEditor()
        {
            InitializeComponent();
            // The control paints itself, double-buffered, which avoids flicker while the children
            // are moved on each layout.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.UserPaint |
                          ControlStyles.DoubleBuffer |
                          ControlStyles.OptimizedDoubleBuffer, true);

            // GrowAndShrink makes the layout use GetPreferredSize, whose width always comes from
            // numberOfChars.
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;


            // Every resize runs SetControlPositions again.
            this.Resize += new EventHandler(ucFieldEditor_Resize);
            this.sbStatus.Font = this.Font;
            // Status bar buttons are routed to the sbStatus_ handlers further down.
            this.sbStatus.WordWrapCheckedChanged += new EventHandler<EventArgs>(sbStatus_WordWrapCheckedChanged);
            this.sbStatus.InsertClipboardClicked += new EventHandler<EventArgs>(sbStatus_InsertClipboardClicked);
            this.sbStatus.OpenTemplateClicked += new EventHandler<EventArgs>(sbStatus_OpenTemplateClicked);
            this.sbStatus.SaveTemplateClicked += new EventHandler<EventArgs>(sbStatus_SaveTemplateClicked);
            this.sbStatus.HelplineShiftLeft += new EventHandler<EventArgs>(sbStatus_HelplineShiftLeft);
            this.sbStatus.HelplineShiftRight += new EventHandler<EventArgs>(sbStatus_HelplineShiftRight);
            this.sbStatus.HelplineCheckedChanged += new EventHandler<EventArgs>(sbStatus_HelplineCheckedChanged);
            // Press, drag and release on the ruler move the help line, but only while it is
            // visible.
            this.trTopRuler.MouseDown += new MouseEventHandler(trTopRuler_MouseDown);
            this.trTopRuler.MouseMove += new MouseEventHandler(trTopRuler_MouseMove);
            this.trTopRuler.MouseUp += new MouseEventHandler(trTopRuler_MouseUp);
            
            // A throwaway TextBox with UseSystemPasswordChar reports the system password
            // character, and the using block disposes it at once.
            using (var textBox = new TextBox() { UseSystemPasswordChar = true })
            {
                this.invalidCharChar = textBox.PasswordChar;
            }

            // Creates the edit window.
            SetCaret();
            SetControlPositions(); // actually not necessary, since the code within will be run again on every resize of the control (during initialisation)
        }

        /// <summary>
        /// Lays out the children from the current state: the control width comes from
        /// numberOfChars, the ruler and status bar are as wide as the client area, the text box
        /// fills the height between them, and the help line label sits at its measured pixel
        /// column.
        /// </summary>
        private void SetControlPositions()
        {
            // Only the width is recomputed; the height stays as it is.
            this.ClientSize = new Size(this.CalculateTextboxWidth(this.numberOfChars), this.ClientSize.Height);
            this.trTopRuler.Left = 0;
            this.trTopRuler.Width = this.ClientSize.Width;
            // The text box fills the height between ruler and status bar, which is as wide as the
            // control (their anchoring does not follow under Mono).
            this.tbTextbox.Height = Math.Max(this.sbStatus.Top - this.tbTextbox.Top, 0);
            this.sbStatus.Width = this.ClientSize.Width;

            // Pixel x of the help line, measured as the width of HelpLinePosition dots in the
            // control font.
            int posHelpLine = this.GetPositionOfCharIndex(this.HelpLinePosition);

            // resize textbox to the helpLine if wordWrap and helpLine are turned on
            if (this.WordWrapEnabled && this.HelpLineVisible)
            {
                // With both switched on, the box's client area ends at the help line plus one
                // scroll bar width, so soft wraps break at the help line column instead of at the
                // full width.
                int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;
                this.tbTextbox.ClientSize = (new Size((posHelpLine + scrollBarWidth), this.tbTextbox.ClientSize.Height));
            }
            else
            {
                // Otherwise the box spans the whole control width, and soft wraps follow
                // numberOfChars.
                this.tbTextbox.Width = this.ClientSize.Width;
            }

            if (this.HelpLineVisible)
            {
                // The 2-pixel label lies over the text box, covers its full height and is brought
                // to the front so the box does not hide it.
                this.lbHelpLine.Top = tbTextbox.Top;
                this.lbHelpLine.Left = posHelpLine;
                this.lbHelpLine.Height = this.tbTextbox.Height;
                this.lbHelpLine.Visible = true;
                this.lbHelpLine.BringToFront();
            }
            else
            {
                this.lbHelpLine.Visible = false;
            }

            // The ruler repaints to match the new width and caret column.
            this.trTopRuler.Invalidate();
            this.tbTextbox.Invalidate();
        }

        /// <summary>
        /// Converts a client width for chars characters into an outer width, using a temporary
        /// TextBox to add the border. The vertical scroll bar width is added on top.
        /// </summary>
        private int CalculateTextboxWidth(int chars)
        {
            int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;
            int widthInPixel = this.GetPositionOfCharIndex(chars);
            int textboxWidth = 0;

            using (var tb = new TextBox())
            {
                // Setting ClientSize makes the temporary TextBox add its border to Width, which is
                // read back right away.
                tb.ClientSize = new Size(widthInPixel, 10);
                textboxWidth = tb.Width;
            }

            return textboxWidth + scrollBarWidth;
        }

        /// <summary>
        /// Pixel width of position dots in the control font. The layout takes this as the width of
        /// that many columns, which holds for a fixed-pitch font such as the Courier New set in
        /// InitializeComponent. Example: 3 measures "...".
        /// </summary>
        private int GetPositionOfCharIndex(int position)
        {
            String testString = "";
            for (int i = 0; i < position; i++)
                testString += ".";
            
            return TextRenderer.MeasureText(testString, this.Font).Width;
        }

        /// <summary>
        /// Creates the edit window. The caret keeps the text box's own shape in both modes (a
        /// caret of its own needs user32, which Mono lacks).
        /// </summary>
        private void SetCaret()
        {
            // Forces the text box's handle to exist now, before the first layout and text
            // operations.
            tbTextbox.CreateControl();
        }

        /// <summary>
        /// 0-based row (soft wraps included) of a character index, found from the rows' first
        /// characters; GetLineFromCharIndex counts from 1 under Mono.
        /// </summary>
        private static int GetRowOfCharIndex(TextBox textBox, int index)
        {
            // Moves down one row while a next row exists and starts at or before index. Example:
            // rows start at 0, 10 and 20 and index is 15; the loop stops at row 1 because row 2
            // starts at 20, which is past 15. An index past the end lands on the last row.
            int row = 0;
            int start;
            while ((start = textBox.GetFirstCharIndexFromLine(row + 1)) != -1 && start <= index)
                row++;
            return row;
        }

        /// <summary>
        /// 1-based column and row of the caret, with soft-wrapped rows counted. Example: caret 15
        /// in a row starting at 10 (row index 1) gives (6, 2).
        /// </summary>
        Point GetXY()
        {
            var pos = this.tbTextbox.SelectionStart;
            int row = GetRowOfCharIndex(this.tbTextbox, pos);
            int indexOfFirstChar = this.tbTextbox.GetFirstCharIndexFromLine(row);
            var col = pos - indexOfFirstChar;
            return new Point(col + 1, row + 1);
        }

        /// <summary>
        /// Updates the ruler and the status bar only when the caret index or the first visible row
        /// has changed since the last call, so most timer ticks do nothing.
        /// </summary>
        private void UpdatePosition()
        {
            var pos = this.tbTextbox.SelectionStart;
            // The character at client point (1, 1) is the top-left visible one, and its row shows
            // whether the box has scrolled.
            var firstVisibleRow = GetRowOfCharIndex(this.tbTextbox, this.tbTextbox.GetCharIndexFromPosition(new Point(1, 1)));

            if (oldSelection != pos || !(oldFirstVisibleRow == firstVisibleRow))
            {
                Point current = GetXY();
                trTopRuler.CaretX = current.X;
                sbStatus.CaretX = current.X;
                sbStatus.CaretY = current.Y;
                oldSelection = pos;
                oldFirstVisibleRow = firstVisibleRow; // is provoked by deletion (backspace and delete) and extra textinput
            }
        }

        /// <summary>
        /// Reassigning Text makes the edit control recalculate its line breaks, but it also resets
        /// the caret. The selection is saved first and restored afterwards.
        /// </summary>
        private void ReformatTextbox()
        {
            int selectionStart = this.tbTextbox.SelectionStart;
            int selectionLength = this.tbTextbox.SelectionLength;

            // When this runs outside tbTextbox_TextChanged, for example from KeyDown, each of
            // these two Text assignments runs that handler's full pipeline.
            this.tbTextbox.Text += "x";    // force recalculation of line breaks
            this.tbTextbox.Text = this.tbTextbox.Text.Substring(0, this.tbTextbox.Text.Length - 1);   // remove x letter again

            // ScrollToCaret brings the restored caret back into view.
            this.tbTextbox.SelectionStart = selectionStart;
            this.tbTextbox.SelectionLength = selectionLength;
            this.tbTextbox.ScrollToCaret();
        }

        /// <summary>
        /// Lays the text out in a hidden TextBox of the same size and font. Each of its lines that
        /// does not start after a "\n" begins at a soft wrap, where a "\n" is inserted. Dropping
        /// every "\r" and mapping "\n" to "\r\n" turns soft and hard breaks alike into CRLF.
        /// Example: "ab" soft-wrapped before "cd", then "\r\nef", becomes "ab\r\ncd\r\nef".
        /// </summary>
        public string GetLines()
        {
            // The hidden box copies the width, height, font and vertical scroll bar so that its
            // soft wraps match the visible box. It keeps TextBox's default word wrap whatever
            // tbTextbox.WordWrap is set to.
            var tb = new TextBox();
            tb.Multiline = true;
            tb.Width = tbTextbox.Width;
            tb.Height = tbTextbox.Height;
            tb.Font = tbTextbox.Font;
            tb.ScrollBars = ScrollBars.Vertical;
            tb.CreateControl();
            tb.Text = tbTextbox.Text;
            var text = new StringBuilder(tb.Text);
            // Rows are walked from last to first, so each insertion only shifts text after rows
            // that are already done, and the row start indices read from tb stay valid.
            for (int row = GetRowOfCharIndex(tb, tb.TextLength); row > 0; row--)
            {
                int start = tb.GetFirstCharIndexFromLine(row);
                if (tb.Text[start - 1] != '\n')
                    text.Insert(start, "\n");			// insert soft line-break character to wrapped textlines
            }
            // The hidden box is disposed before the string is built, and the result comes only
            // from the StringBuilder.
            tb.Dispose();
            return text.ToString().Replace("\r", "").Replace("\n", "\r\n");
        }

        /// <summary>
        /// Stores one less than the requested count, and CalculatedPreferedHeight adds that one
        /// back when it measures. Example: 5 stores 4, and the height measures five text lines.
        /// </summary>
        public void SetLinesVisible(int visibleLineCount)
        {
            this.VisibleLinesCount = visibleLineCount - 1;
            this.Height = this.CalculatedPreferedHeight(this.VisibleLinesCount);
        }

        /// <summary>
        /// Measures visibleLineCount + 1 lines of ".\n" in the control font and adds the ruler and
        /// status bar heights. Example: 1 measures two text lines.
        /// </summary>
        public int CalculatedPreferedHeight(int visibleLineCount)
        {
            String testString = "";
            for (int i = 0; i < visibleLineCount + 1; i++)
                testString += ".\n";

            int textboxHeight = TextRenderer.MeasureText(testString, this.Font).Height;
            return textboxHeight + this.trTopRuler.Height + this.sbStatus.Height;
        }

        /// <summary>
        /// Hard-wraps only when word wrap is off. Positions are 1-based, as the VisualBasic Strings
        /// functions expect, and intLineStart is the start of the current line. For every
        /// line longer than numberOfChars, a CRLF is inserted after column numberOfChars. Example
        /// with numberOfChars 5: "abcdefg" becomes "abcde\r\nfg".
        /// </summary>
        public void ApplyWordWrap()
        {
            if (this.WordWrapEnabled)
            {
            }
            else
            {
                Int32 intBreakPos = 0;
                Int32 intLineStart = 1;
                Int32 selectionStart = this.tbTextbox.SelectionStart;
                bool doExit = false;
                do
                {
                    // InStr returns the 1-based index of the next CR at or after the line start,
                    // or 0 if there is none.
                    intBreakPos = Strings.InStr(intLineStart, this.tbTextbox.Text, "\r", Microsoft.VisualBasic.CompareMethod.Binary);
                    // With no CR left, the rest of the text is the last line. The loop ends after
                    // this pass unless that line is longer than numberOfChars, in which case
                    // another pass cuts the remainder again.
                    if (intBreakPos == 0)
                    {
                        // end condition
                        intBreakPos = Strings.Len(this.tbTextbox.Text) + 1;
                        if (!((this.tbTextbox.Text.Length - intLineStart + 1) > this.numberOfChars))
                        {
                            doExit = true;
                        }
                    }

                    // The line from intLineStart up to the break is too long.
                    if ((intBreakPos - intLineStart) > this.numberOfChars)
                    {
                        // This branch is taken when the line is exactly one character too long and
                        // its CRLF follows. That character moves to the start of the next line and
                        // the old CRLF is dropped. Example with numberOfChars 5: "abcdef\r\ngh"
                        // becomes "abcde\r\nfgh".
                        if (Strings.Mid(this.tbTextbox.Text, intLineStart + this.numberOfChars + 1, 2) == Constants.vbCrLf)
                        {
                            this.tbTextbox.Text = Strings.Left(this.tbTextbox.Text, intLineStart + this.numberOfChars - 1) + Constants.vbCrLf + Strings.Mid(this.tbTextbox.Text, intLineStart + this.numberOfChars, 1) + Strings.Mid(this.tbTextbox.Text, intBreakPos + Constants.vbCrLf.Length);
                        }
                        else
                        {
                            this.tbTextbox.Text = Strings.Left(this.tbTextbox.Text, intLineStart + this.numberOfChars - 1) + Constants.vbCrLf + Strings.Mid(this.tbTextbox.Text, intLineStart + this.numberOfChars);
                        }


                        // A caret whose 1-based position is at or after the line's original end
                        // moves right by the two inserted characters; a caret inside the line
                        // keeps its index.
                        if (!((selectionStart + 1) < intBreakPos))
                        {
                            // keep selection constraints
                            selectionStart += Constants.vbCrLf.Length;
                        }
                        // Assigning Text above resets the caret, so the saved position is written
                        // back after each cut.
                        this.tbTextbox.SelectionStart = selectionStart;

                        // The next pass starts right after the inserted CRLF, on the remainder,
                        // which may still be too long.
                        intLineStart = intLineStart + this.numberOfChars + Constants.vbCrLf.Length;
                    }
                    else
                    {
                        // The line fits, so the next pass starts past its CR and the one character
                        // after it.
                        intLineStart = intBreakPos + Constants.vbCrLf.Length;
                    }
                } while (!doExit);
            }

        }

        /// <summary>
        /// Runs only when InvalidCharMask is set. Tabs are always expanded to spaces. Every other
        /// character except '\n' is checked against the mask, which is indexed by character code.
        /// Characters from 256 on, or those marked false, become invalidCharChar.
        /// </summary>
        private void HandleSpecialChars()
        {
            System.Text.StringBuilder strBldTemp = new System.Text.StringBuilder(this.tbTextbox.Text);
            int selectionStart = this.tbTextbox.SelectionStart;
            int selectionLength = this.tbTextbox.SelectionLength;

            if (this.InvalidCharMask != null)
            {
                // Index of the last '\n', or -1 before any, so i - lastNewlineIndex is the 1-based
                // column of a tab.
                int lastNewlineIndex = -1;
                for (int i = 0; i < strBldTemp.Length; i++)
                {
                    char currentChar = strBldTemp[i];
                    if (currentChar == '\t') // do not keep tabs in textbox at all
                    {
                        // With word wrap on, every tab becomes five spaces; otherwise it is padded
                        // up to the next tab stop.
                        int charsToNextTab = 5;
                        if (!this.WordWrapEnabled)
                        {
                            charsToNextTab = this.CalculateCharsToNextTabIndex(i - lastNewlineIndex);
                        }

                        // replace tab char with whitespaces to next tab position
                        strBldTemp.Remove(i, 1);
                        // i skips the inserted spaces, and selectionStart grows by each tab's
                        // added length.
                        strBldTemp.Insert(i, new string(' ', charsToNextTab));
                        i += charsToNextTab - 1;
                        selectionStart += charsToNextTab - 1;
                    }
                    else if (currentChar == '\n') // save last newline char index to calculate whitespaces needed to next tab index
                    {
                        lastNewlineIndex = i;
                    }
                    else if (currentChar >= 256 || this.InvalidCharMask[currentChar] == false)
                    {
                        // Replacement keeps the text length, so the indices after it stay the
                        // same.
                        strBldTemp[i] = this.invalidCharChar;
                    }
                }

                // Writing Text back raises TextChanged again; inside tbTextbox_TextChanged the
                // cleared flag stops that second run.
                this.tbTextbox.Text = strBldTemp.ToString();
                this.tbTextbox.SelectionStart = selectionStart;
                this.tbTextbox.SelectionLength = selectionLength;
            }
        }

        /// <summary>
        /// Spaces that move a 1-based column to the next stop, so the following character lands on
        /// a multiple of 5. Example: column 3 gives 2 and the next character is at column 5; column
        /// 5 gives 5 and the next character is at column 10.
        /// </summary>
        private int CalculateCharsToNextTabIndex(int currentIndex)
        {
            int tabSizeInChars = 5;
            int charsToNextTab = tabSizeInChars - (currentIndex % tabSizeInChars);
            if (charsToNextTab == 0)
                charsToNextTab = tabSizeInChars;

            return charsToNextTab;
        }

        /// <summary>
        /// Clamps the column to 1..numberOfChars and lays out again only when the value changes.
        /// Example with numberOfChars 70: 0 becomes 1 and 85 becomes 70.
        /// </summary>
        private void SetHelplinePosition(int pos)
        {
            var oldHelpLinePosition = this.HelpLinePosition;

            if (pos >= this.numberOfChars)
            {
                this.HelpLinePosition = this.numberOfChars;
            }
            else
            {
                this.HelpLinePosition = Math.Max(pos, 1);
            }

            // refresh positions if changed
            if (oldHelpLinePosition != this.HelpLinePosition)
                SetControlPositions();
        }

        #region overridden

        /// <summary>
        /// Hidden from the property grid and from serialization, so the designer does not overwrite
        /// the value that the constructor sets.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new AutoSizeMode AutoSizeMode
        {
            get
            {
                return base.AutoSizeMode;
            }
            set
            {
                base.AutoSizeMode = value;
            }
        }

        /// <summary>
        /// The status bar follows the control's back color.
        /// </summary>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                this.sbStatus.BackColor = value;
                base.BackColor = value;
            }
        }

        /// <summary>
        /// Font of the status bar alone; the constructor first sets it to the control font.
        /// </summary>
        public Font StatusFont
        {
            get
            {
                return this.sbStatus.Font;
            }
            set
            {
                this.sbStatus.Font = value;
            }
        }

        public int SelectionStart
        {
            get
            {
                return this.tbTextbox.SelectionStart;
            }
            set
            {
                this.tbTextbox.SelectionStart = value;
            }
        }

        public bool CanUndo
        {
            get
            {
                return this.tbTextbox.CanUndo;
            }
        }

        public void Undo()
        {
            tbTextbox.Undo();
        }

        public void Cut()
        {
            tbTextbox.Cut();
        }

        public void Copy()
        {
            tbTextbox.Copy();
        }

        public void Paste()
        {
            tbTextbox.Paste();
        }

        public void Delete()
        {
            RaiseKeyEvent(this, new KeyEventArgs(Keys.Delete));
        }

        public void SelectAll()
        {
            tbTextbox.SelectAll();
        }

        public int SelectionLength
        {
            get
            {
                return tbTextbox.SelectionLength;
            }
        }

        public int TextLength
        {
            get
            {
                return tbTextbox.TextLength;
            }
        }

        /// <summary>
        /// Set on both the control and the inner box, so that right-clicking the text shows the
        /// same menu.
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return base.ContextMenuStrip;
            }
            set
            {
                base.ContextMenuStrip = value;
                this.tbTextbox.ContextMenuStrip = value;
            }
        }

        /// <summary>
        /// The getter reads the ruler, while the setter writes the field and the ruler together,
        /// which keeps them equal; the setter also resizes the control.
        /// </summary>
        public int NumberOfChars
        {
            get
            {
                return this.trTopRuler.NumberOfChars;
            }
            set
            {
                this.numberOfChars = value;
                this.trTopRuler.NumberOfChars = value;
                this.SetControlPositions();
            }
        }

        public int NumberOfLines
        {
            get
            {
                return this.numberOfLines;
            }
            set
            {
                this.numberOfLines = value;
            }
        }

        public bool LeftRulerVisible
        {
            get
            {
                return this.leftRulerVisible;
            }
            set
            {
                this.leftRulerVisible = value;
                this.SetControlPositions();
            }
        }

        /// <summary>
        /// Lines of the box split at hard breaks only, unlike Text, which also breaks at soft
        /// wraps.
        /// </summary>
        public string[] Lines
        {
            get
            {
                return this.tbTextbox.Lines;
            }
        }

        public string ToolTipText
        {
            get
            {
                return this.toolTipText;
            }
            set
            {
                this.toolTipText = value;
            }
        }

        /// <summary>
        /// The getter returns GetLines, with soft wraps turned into CRLF. The setter writes the
        /// box, which runs tbTextbox_TextChanged on the new text.
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
        public override string Text
        {
            get
            {
                return this.GetLines();
            }
            set
            {
                this.tbTextbox.Text = value;
            }
        }

        public override bool Focused
        {
            get
            {
                return tbTextbox.Focused;
            }
        }

        /// <summary>
        /// Hides Control.Enabled: the control itself stays enabled, and only the gray text, the
        /// blocked keys in KeyDown and the text box's SuppressContextMenu flag follow this value.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
                this.tbTextbox.ForeColor = this.enabled ? SystemColors.ControlText : SystemColors.GrayText;
                this.tbTextbox.SuppressContextMenu = !this.enabled;
            }
        }

        /// <summary>
        /// Also disables the status bar. Text color and the menu flag are recomputed from enabled,
        /// not from the read-only value.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this.tbTextbox.ReadOnly;
            }
            set
            {
                this.tbTextbox.ReadOnly = value;
                this.sbStatus.Enabled = !value;
                this.tbTextbox.ForeColor = this.enabled ? SystemColors.ControlText : SystemColors.GrayText;
                this.tbTextbox.SuppressContextMenu = !this.enabled;
            }
        }

        /// <summary>
        /// Indexed by character code in HandleSpecialChars; while it is null, tab expansion and
        /// character replacement are both skipped.
        /// </summary>
        public virtual bool[] InvalidCharMask { get; set; }

        public virtual string LastUsedTemplateFile { get; set; }

        public bool WordWrapButtonEnabled
        {
            get
            {
                return this.sbStatus.WordWrapButtonEnabled;
            }
            set
            {
                this.sbStatus.WordWrapButtonEnabled = value;
                if (!value)
                {
                    this.WordWrapEnabled = false;
                }
            }
        }

        /// <summary>
        /// Ignored while the word wrap button is disabled; otherwise it keeps the status bar toggle
        /// and the box's WordWrap in step. It does not lay the control out again, so callers run
        /// SetControlPositions.
        /// </summary>
        public bool WordWrapEnabled
        {
            get
            {
                return this.sbStatus.WordWrap;
            }
            set
            {
                if (WordWrapButtonEnabled)
                {
                    this.sbStatus.WordWrap = value;
                    this.tbTextbox.WordWrap = value;
                }
            }
        }

        public int VisibleLinesCount
        {
            get
            {
                return this.visibleLinesCount;
            }

            protected set
            {
                this.visibleLinesCount = value;
            }
        }

        /// <summary>
        /// Stored in the status bar; changing it does not lay the control out again by itself.
        /// </summary>
        public bool HelpLineVisible
        {
            get
            {
                return this.sbStatus.ShowHelpLine;
            }
            set
            {
                this.sbStatus.ShowHelpLine = value;
            }
        }

        /// <summary>
        /// The getter turns 0 into numberOfChars and stores it, so the help line starts at the
        /// right edge until it is moved. Values are clamped only in SetHelplinePosition, not here.
        /// </summary>
        public int HelpLinePosition
        {
            get
            {
                if (this.helplinePosition == 0)
                {
                    this.helplinePosition = this.numberOfChars;
                }
                return this.helplinePosition;
            }
            set
            {
                this.helplinePosition = value;
            }
        }

        /// <summary>
        /// This and the following icon properties pass straight through to the status bar buttons.
        /// </summary>
        public Icon WordWrapEnabledIcon
        {
            get
            {
                return this.sbStatus.WordWrapEnabledIcon;
            }
            set
            {
                this.sbStatus.WordWrapEnabledIcon = value;
            }
        }

        public Icon WordWrapDisabledIcon
        {
            get
            {
                return this.sbStatus.WordWrapDisabledIcon;
            }
            set
            {
                this.sbStatus.WordWrapDisabledIcon = value;
            }
        }

        public Icon TemplateOpenIcon
        {
            get
            {
                return this.sbStatus.TemplateOpenIcon;
            }
            set
            {
                this.sbStatus.TemplateOpenIcon = value;
            }
        }

        public Icon TemplateSaveIcon
        {
            get
            {
                return this.sbStatus.TemplateSaveIcon;
            }
            set
            {
                this.sbStatus.TemplateSaveIcon = value;
            }
        }

        public Icon InsertClipboardIcon
        {
            get
            {
                return this.sbStatus.InsertClipboardIcon;
            }
            set
            {
                this.sbStatus.InsertClipboardIcon = value;
            }
        }

        public Icon HelplineShiftLeftIcon
        {
            get
            {
                return this.sbStatus.HelplineShiftLeftIcon;
            }
            set
            {
                this.sbStatus.HelplineShiftLeftIcon = value;
            }
        }

        public Icon HelplineShiftRightIcon
        {
            get
            {
                return this.sbStatus.HelplineShiftRightIcon;
            }
            set
            {
                this.sbStatus.HelplineShiftRightIcon = value;
            }
        }

        public Icon HelplineShowIcon
        {
            get
            {
                return this.sbStatus.HelplineShowIcon;
            }
            set
            {
                this.sbStatus.HelplineShowIcon = value;
            }
        }

        /// <summary>
        /// Width always comes from numberOfChars. An unconstrained height of int.MaxValue keeps the
        /// current height; any other proposal is clamped between the height for 1 and for
        /// NumberOfLines visible lines, each measured with one extra line by
        /// CalculatedPreferedHeight.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            int preferredHeight = proposedSize.Height;
            if (preferredHeight == int.MaxValue)
            {
                // preferred height should be disabled
                preferredHeight = this.Height;
            }
            else
            {
                preferredHeight = Math.Max(preferredHeight, this.CalculatedPreferedHeight(1));
                preferredHeight = Math.Min(preferredHeight, this.CalculatedPreferedHeight(this.NumberOfLines));
            }
            return new Size(this.CalculateTextboxWidth(this.numberOfChars), preferredHeight);
        }
        #endregion

        #region eventhandlers

        /// <summary>
        /// Rounds the font size down to a whole point and assigns the new font. That assignment
        /// raises OnFontChanged again, which the flag turns into a no-op, so only the outer call
        /// passes the event on and lays out. Example: 9.75 becomes 9. The new Font keeps only the
        /// family and size, so the style is regular.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            if (!this.preventFontChange)
            {
                this.preventFontChange = true;
                this.Font = new Font(this.Font.FontFamily, (float)Math.Floor(this.Font.Size));
                base.OnFontChanged(e);

                // The text box uses the same font, so the measured column widths match its text.
                this.tbTextbox.Font = this.Font;

                SetControlPositions();

                this.preventFontChange = false;

            }
        }

        private void ucFieldEditor_Resize(object sender, EventArgs e)
        {
            SetControlPositions();
        }

        private void tiUpdatePosition_Tick(object sender, EventArgs e)
        {
            UpdatePosition();
        }

        /// <summary>
        /// Handles editing keys before the box does, then refreshes the caret display.
        /// </summary>
        private void tbTextbox_KeyDown(object sender, KeyEventArgs e)
        {

            if (!enabled)
            {
                e.SuppressKeyPress = true;
                e.Handled = true;
                return;
            }

            // Ctrl+Backspace deletes from just after the last space or '\n' before the caret's
            // previous character up to the end of any selection. Example: in "foo bar" with the
            // caret at 7, the search runs over "foo ba", finds the space at 3, and deletes from 4,
            // which leaves "foo ".
            if (e.KeyData == (Keys.Control | Keys.Back))
            {
                if (this.tbTextbox.SelectionStart > 0)
                {
                    var endSelection = this.tbTextbox.SelectionStart + this.tbTextbox.SelectionLength;
                    var space = this.tbTextbox.Text.Substring(0, this.tbTextbox.SelectionStart - 1).LastIndexOf(" ") + 1;
                    space = Math.Max(this.tbTextbox.Text.Substring(0, this.tbTextbox.SelectionStart - 1).LastIndexOf("\n") + 1, space);  // fixes issue with 0 selectionstart at beginning of line
                    if (space == -1)
                        space = 0;
                    this.tbTextbox.SelectionStart = space;
                    this.tbTextbox.SelectionLength = endSelection - space;
                    this.tbTextbox.SelectedText = "";
                }
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
            else if (e.KeyData == (Keys.Control | Keys.A))
            {
                this.tbTextbox.SelectAll();
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
            else if (e.KeyData == Keys.Insert && e.Modifiers == Keys.None)
            {
                insertMode = !insertMode;
                sbStatus.InsertMode = insertMode;
                sbStatus.Invalidate();
                SetCaret();
            }
            else
            {
                // Backspace and Delete reformat here, before the key takes effect, and again in
                // KeyUp afterwards.
                switch (e.KeyCode)
                {
                    case Keys.Back:
                    case Keys.Delete:
                        ReformatTextbox();
                        break;
                }
            }
            // Runs after every key, including those swallowed above.
            UpdatePosition();
        }

        /// <summary>
        /// Once the deletion has happened, the line breaks are recalculated for the shorter text.
        /// </summary>
        private void tbTextbox_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Back:
                case Keys.Delete:
                    ReformatTextbox();
                    break;
                case Keys.Tab:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// In overwrite mode a printable key first selects the next character, so typing replaces
        /// it. Example: "abc" with the caret at 1 and 'x' typed gives "axc". A next character below
        /// ' ', such as CR or LF, is not selected, and at the end of the text nothing is selected.
        /// </summary>
        private void tbTextbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // overwrite selected text 
            if (this.insertMode == false && e.KeyChar >= ' ')
            {
                int selStart = this.tbTextbox.SelectionStart;
                if ((selStart - 1) < (this.tbTextbox.Text.Length - 1))
                    if (this.tbTextbox.Text.Substring(selStart, 1)[0] >= ' ')
                        this.tbTextbox.SelectionLength = 1;
            }
        }

        /// <summary>
        /// Order matters: tabs become spaces before ApplyWordWrap counts columns, and the reformat
        /// runs on the final text.
        /// </summary>
        private void tbTextbox_TextChanged(object sender, EventArgs e)
        {
            // when some text is pasted into textfield, the whole text will be wrapped by word 
            if (this.fireTextChangedEvent)
            {
                this.fireTextChangedEvent = false; // prevent recursion
                
                this.HandleSpecialChars();
                this.ApplyWordWrap();

                // Line breaks are recalculated for the already processed text.
                this.ReformatTextbox();

                this.fireTextChangedEvent = true;
                // The control's own TextChanged is raised only after the processed text is in
                // place.
                this.OnTextChanged(e);
            }
        }
        
        /// <summary>
        /// Focus given to the control goes to the inner text box.
        /// </summary>
        protected override void Select(bool directed, bool forward)
        {
            this.tbTextbox.Select();
        }

        #endregion

        #region control events

        /// <summary>
        /// When the box is editable, Ctrl+Tab inserts a tab, which goes through
        /// tbTextbox_TextChanged, and Ctrl+Shift+Tab is swallowed; other keys go to the base
        /// handling.
        /// </summary>
        protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (!this.ReadOnly)
            {
                switch (keyData)
                {
                    case (Keys.Tab | Keys.Control):
                        tbTextbox.Paste("\t");
                        return (true);
                    case (Keys.Tab | Keys.Shift | Keys.Control): // block
                        return true;
                }
            }
            return (base.ProcessCmdKey(ref msg, keyData));
        }

        #endregion

        /// <summary>
        /// Column is X divided by the integer pixel width of one ruler column. Example: a ruler 700
        /// wide with 70 columns gives 10 px per column, so X 355 gives column 35.
        /// </summary>
        private void trTopRuler_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.HelpLineVisible)
            {
                SetHelplinePosition(e.X / (this.trTopRuler.Width / this.numberOfChars));
                this.helpLineDragging = false;
            }
        }

        private void trTopRuler_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.HelpLineVisible)
                this.helpLineDragging = true;
        }

        /// <summary>
        /// While dragging, the help line follows the mouse column by column, using the same formula
        /// as MouseUp.
        /// </summary>
        private void trTopRuler_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.HelpLineVisible && this.helpLineDragging )
                SetHelplinePosition(e.X / (this.trTopRuler.Width / this.numberOfChars));
        }

        private void sbStatus_HelplineShiftLeft(object sender, EventArgs e)
        {
            // Stops at column 1, as SetHelplinePosition does; 0 would read back as numberOfChars.
            if ((this.HelpLinePosition - 1) >= 1)
            {
                this.HelpLinePosition -= 1;
                SetControlPositions();
            }
        }

        /// <summary>
        /// Moves the help line one column right, stopping at numberOfChars.
        /// </summary>
        private void sbStatus_HelplineShiftRight(object sender, EventArgs e)
        {
            if ((this.HelpLinePosition + 1) <= numberOfChars)
            {
                if (this.HelpLinePosition != numberOfChars)
                {
                    this.HelpLinePosition += 1;
                }
                SetControlPositions();
            }
        }

        /// <summary>
        /// sender is the status bar's toolbar button, and its Checked state becomes the help line
        /// setting.
        /// </summary>
        private void sbStatus_HelplineCheckedChanged(object sender, EventArgs e)
        {
            ToolStripButton button = sender as ToolStripButton;
            this.HelpLineVisible = button.Checked;
            SetControlPositions();
        }

        /// <summary>
        /// Turning wrap off turns soft wraps into hard CRLFs through GetLines, moves the caret to
        /// the end, and hard-wraps any line still longer than numberOfChars. GetLines runs after
        /// SetControlPositions has given the box its full width, so the wraps it records are the
        /// ones for that width.
        /// </summary>
        private void sbStatus_WordWrapCheckedChanged(object sender, EventArgs e)
        {
            ToolStripButton button = sender as ToolStripButton;
            this.WordWrapEnabled = button.Checked;
            SetControlPositions();

            if (this.WordWrapEnabled == false)
            {
                this.tbTextbox.Text = GetLines();
                this.tbTextbox.SelectionStart = this.tbTextbox.TextLength;
                this.ApplyWordWrap();
                this.ReformatTextbox();
            }
        }

        /// <summary>
        /// AppendText goes through tbTextbox_TextChanged like typed text.
        /// </summary>
        private void sbStatus_InsertClipboardClicked(object sender, EventArgs e)
        {
            // textbox and clipboard has the same mask, so nothing special must be handled here
            this.tbTextbox.AppendText(Clipboard.GetText());
        }

        /// <summary>
        /// Writes the box text as it stands, without turning soft wraps into CRLF, using
        /// Encoding.Default. A last used path fills in the dialog's folder and file name.
        /// </summary>
        private void sbStatus_SaveTemplateClicked(object sender, EventArgs e)
        {
            using (SaveFileDialog sfdSaveTemplateFile = new SaveFileDialog())
            {
                sfdSaveTemplateFile.Filter = "Text Datei (*.txt)|*.txt";
                sfdSaveTemplateFile.Title = "Vorlagen speichern...";
                if (!String.IsNullOrEmpty(this.LastUsedTemplateFile))
                {
                    sfdSaveTemplateFile.InitialDirectory = Path.GetDirectoryName(this.LastUsedTemplateFile);
                    sfdSaveTemplateFile.FileName = Path.GetFileName(this.LastUsedTemplateFile);
                }
                if (sfdSaveTemplateFile.ShowDialog() == DialogResult.OK)
                {
                    File.WriteAllText(Path.Combine(sfdSaveTemplateFile.FileName), this.tbTextbox.Text, Encoding.Default);
                    this.LastUsedTemplateFile = sfdSaveTemplateFile.FileName;
                }
            }
        }

        /// <summary>
        /// The loaded text, read with Encoding.Default, replaces the current selection or goes in
        /// at the caret, then passes through tbTextbox_TextChanged.
        /// </summary>
        private void sbStatus_OpenTemplateClicked(object sender, EventArgs e)
        {
            using (OpenFileDialog ofdLoadTemplateFile = new OpenFileDialog())
            {
                ofdLoadTemplateFile.Multiselect = false;
                ofdLoadTemplateFile.Filter = "Text Datei (*.txt)|*.txt";
                ofdLoadTemplateFile.Title = "Vorlage laden...";
                if (!String.IsNullOrEmpty(this.LastUsedTemplateFile))
                {
                    ofdLoadTemplateFile.InitialDirectory = Path.GetDirectoryName(this.LastUsedTemplateFile);
                    ofdLoadTemplateFile.FileName = Path.GetFileName(this.LastUsedTemplateFile);
                }
                if (ofdLoadTemplateFile.ShowDialog() == DialogResult.OK)
                {
                    this.tbTextbox.SelectedText = File.ReadAllText(ofdLoadTemplateFile.FileName, Encoding.Default);
                    this.LastUsedTemplateFile = ofdLoadTemplateFile.FileName;
                }
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tiUpdatePosition = new System.Windows.Forms.Timer(this.components);
            this.lbHelpLine = new System.Windows.Forms.Label();
            this.tbTextbox = new ELVAZO.NetworkClient.WindowsFormsView.MultilineEditor.TextEntry();
            this.trTopRuler = new ELVAZO.NetworkClient.WindowsFormsView.MultilineEditor.TopRuler();
            this.sbStatus = new ELVAZO.NetworkClient.WindowsFormsView.MultilineEditor.StatusBar();
            this.SuspendLayout();
            // 
            // tiUpdatePosition
            // 
            this.tiUpdatePosition.Enabled = true;
            this.tiUpdatePosition.Interval = 3;
            this.tiUpdatePosition.Tick += new System.EventHandler(this.tiUpdatePosition_Tick);
            // 
            // lbHelpLine
            // 
            this.lbHelpLine.BackColor = System.Drawing.Color.Red;
            this.lbHelpLine.Location = new System.Drawing.Point(374, 48);
            this.lbHelpLine.Name = "lbHelpLine";
            this.lbHelpLine.Size = new System.Drawing.Size(2, 50);
            this.lbHelpLine.TabIndex = 3;
            this.lbHelpLine.Text = "label1";
            this.lbHelpLine.Visible = false;
            // 
            // tbTextbox
            // 
            this.tbTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.tbTextbox.Location = new System.Drawing.Point(0, 23);
            this.tbTextbox.Margin = new System.Windows.Forms.Padding(0);
            this.tbTextbox.MaxLength = 0;
            this.tbTextbox.Multiline = true;
            this.tbTextbox.Name = "tbTextbox";
            this.tbTextbox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbTextbox.Size = new System.Drawing.Size(629, 253);
            this.tbTextbox.SuppressContextMenu = false;
            this.tbTextbox.TabIndex = 0;
            this.tbTextbox.TextChanged += new System.EventHandler(this.tbTextbox_TextChanged);
            this.tbTextbox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbTextbox_KeyDown);
            this.tbTextbox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbTextbox_KeyPress);
            this.tbTextbox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbTextbox_KeyUp);
            // 
            // trTopRuler
            // 
            this.trTopRuler.CaretPosVisible = true;
            this.trTopRuler.CaretX = 1;
            this.trTopRuler.Location = new System.Drawing.Point(0, 4);
            this.trTopRuler.Name = "trTopRuler";
            this.trTopRuler.NumberOfChars = 70;
            this.trTopRuler.Size = new System.Drawing.Size(629, 26);
            this.trTopRuler.TabIndex = 2;
            this.trTopRuler.Text = "topRuler1";
            // 
            // sbStatus
            // 
            this.sbStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sbStatus.AutoSize = true;
            this.sbStatus.BackColor = System.Drawing.SystemColors.Control;
            this.sbStatus.CaretX = 1;
            this.sbStatus.CaretY = 1;
            this.sbStatus.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sbStatus.HelplineShiftLeftIcon = null;
            this.sbStatus.HelplineShiftRightIcon = null;
            this.sbStatus.HelplineShowIcon = null;
            this.sbStatus.InsertClipboardIcon = null;
            this.sbStatus.InsertMode = true;
            this.sbStatus.Location = new System.Drawing.Point(0, 281);
            this.sbStatus.Margin = new System.Windows.Forms.Padding(4);
            this.sbStatus.Name = "sbStatus";
            this.sbStatus.ShowHelpLine = false;
            this.sbStatus.Size = new System.Drawing.Size(629, 25);
            this.sbStatus.TabIndex = 1;
            this.sbStatus.TabStop = false;
            this.sbStatus.TemplateOpenIcon = null;
            this.sbStatus.TemplateSaveIcon = null;
            this.sbStatus.WordWrap = false;
            this.sbStatus.WordWrapButtonEnabled = true;
            this.sbStatus.WordWrapDisabledIcon = null;
            this.sbStatus.WordWrapEnabledIcon = null;
            // 
            // ucFieldEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbHelpLine);
            this.Controls.Add(this.tbTextbox);
            this.Controls.Add(this.trTopRuler);
            this.Controls.Add(this.sbStatus);
            this.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(20, 50);
            this.Name = "ucFieldEditor";
            this.Size = new System.Drawing.Size(629, 306);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #endregion
    }
}

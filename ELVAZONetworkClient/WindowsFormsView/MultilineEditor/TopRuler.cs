using System;
using System.Drawing;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.WindowsFormsView.MultilineEditor
{
    /// <summary>
    /// Character ruler above the editor's text: a tick per column, longer ones every 5, the
    /// column number every 10, and a marker at the caret column.
    /// </summary>
    public class TopRuler : Control
    {
        private int numberOfChars = 70;
        private int caretX = 1;
        private bool caretPosVisible = true;

        /// <summary>
        /// Raised on a click into the ruler; the sender is the ruler.
        /// </summary>
        public event EventHandler<MouseEventArgs> RulerClick;

        public TopRuler()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public int NumberOfChars
        {
            get { return this.numberOfChars; }
            set
            {
                this.numberOfChars = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 1-based column of the caret.
        /// </summary>
        public int CaretX
        {
            get { return this.caretX; }
            set
            {
                if (this.caretX != value)
                {
                    this.caretX = value;
                    this.Invalidate();
                }
            }
        }

        public bool CaretPosVisible
        {
            get { return this.caretPosVisible; }
            set
            {
                this.caretPosVisible = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Left edge of column (1-based) in pixels, measured in the (fixed-pitch) font as the
        /// editor measures its width; the text box's border and margin lie before column 1.
        /// </summary>
        private float GetColumnLeft(int column)
        {
            float pitch = (TextRenderer.MeasureText(new string('.', this.numberOfChars + 1), this.Font).Width - TextRenderer.MeasureText(".", this.Font).Width) / (float)Math.Max(this.numberOfChars, 1);
            return 3 + (column - 1) * pitch;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            g.Clear(this.BackColor);
            using (var font = new Font(this.Font.FontFamily, Math.Max(this.Font.Size - 2, 6)))
            {
                // numbers on top, ticks below them (the text box may cover the ruler's lower edge)
                int bottom = font.Height + 6;
                if (this.caretPosVisible)
                {
                    float left = this.GetColumnLeft(this.caretX);
                    g.FillRectangle(Brushes.Red, left, font.Height, Math.Max(this.GetColumnLeft(this.caretX + 1) - left, 2), bottom - font.Height);
                }
                for (int column = 1; column <= this.numberOfChars; column++)
                {
                    int x = (int)this.GetColumnLeft(column);
                    int length = column % 10 == 0 ? 6 : column % 5 == 0 ? 4 : 2;
                    g.DrawLine(SystemPens.ControlDarkDark, x, bottom, x, bottom - length);
                    if (column % 10 == 0)
                    {
                        TextRenderer.DrawText(g, column.ToString(), font, new Point(x - 2, 0), this.ForeColor);
                    }
                }
                g.DrawLine(SystemPens.ControlDark, 0, bottom, this.ClientSize.Width, bottom);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (this.RulerClick != null)
            {
                this.RulerClick(this, e);
            }
        }
    }
}

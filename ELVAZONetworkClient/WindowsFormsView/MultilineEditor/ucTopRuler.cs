/*
 * Wraps one TopRuler, docked to fill the control, and forwards its mouse clicks through an event
 * of its own while passing its character count straight through.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.WindowsFormsView.MultilineEditor
{
    public class ucTopRuler : UserControl
    {
        private TopRuler trRuler;

        public event EventHandler<MouseEventArgs> RulerClick;

        private IContainer components = null;

        public ucTopRuler()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates trRuler; subscribing earlier would
            // hit a null field.
            this.trRuler.RulerClick += new EventHandler<MouseEventArgs>(trRuler_RulerClick);
        }

        private void trRuler_RulerClick(object sender, MouseEventArgs e)
        {
            if (RulerClick != null)
            {
                // The inner ruler, not this control, is passed on as sender.
                RulerClick(sender, e);
            }
        }

        public int NumberOfChars
        {
            get
            {
                return this.trRuler.NumberOfChars;
            }
            set
            {
                // No checking here; InitializeComponent starts the ruler at 70.
                this.trRuler.NumberOfChars = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.trRuler = new TopRuler();
            this.SuspendLayout();
            // 
            // trRuler
            // 
            this.trRuler.CaretPosVisible = false;
            this.trRuler.CaretX = 1;
            this.trRuler.Dock = DockStyle.Fill;
            this.trRuler.Location = new Point(0, 0);
            this.trRuler.Margin = new Padding(4);
            this.trRuler.Name = "trRuler";
            this.trRuler.NumberOfChars = 70;
            this.trRuler.Size = new Size(593, 24);
            this.trRuler.TabIndex = 0;
            // 
            // ucTopRuler
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.trRuler);
            this.Font = new Font("Courier New", 9.75F);
            this.Margin = new Padding(4);
            this.Name = "ucTopRuler";
            this.Size = new Size(593, 24);
            this.ResumeLayout(false);
        }
    }
}

/*
 * A fixed-size login form collects a user name and a masked password, with MinimumSize equal to
 * MaximumSize. btOK is the AcceptButton and carries DialogResult.OK, while btCancel is the
 * CancelButton and carries DialogResult.Cancel, so a ShowDialog caller can tell the outcome. An OK
 * click and Enter in the password box only hide the form.
 */
using System;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.NotesMail
{
    /// <summary>
    /// Login dialog shown when the web server answers 401. The caller reads tbBenutzer and
    /// tbPasswort after ShowDialog returns, which is why those two fields are public.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox tbBenutzer;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.TextBox tbPasswort;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.PrintDialog printDialog1;
        private System.Windows.Forms.Button btCancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Every control field stays null until InitializeComponent has run.
        /// </summary>
        public Form1()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only an explicit Dispose call passes true; on the finalizer path the components
            // container is left alone.
            if (disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            // Runs in both paths so the form's own handle and controls are released.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.label1 = new System.Windows.Forms.Label();
            this.tbBenutzer = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbPasswort = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Benutzer";
            // 
            // tbBenutzer
            // 
            this.tbBenutzer.Location = new System.Drawing.Point(9, 23);
            this.tbBenutzer.Name = "tbBenutzer";
            this.tbBenutzer.Size = new System.Drawing.Size(256, 20);
            this.tbBenutzer.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Passwort";
            // 
            // tbPasswort
            // 
            this.tbPasswort.Location = new System.Drawing.Point(9, 72);
            this.tbPasswort.Name = "tbPasswort";
            this.tbPasswort.PasswordChar = '*';
            this.tbPasswort.Size = new System.Drawing.Size(256, 20);
            this.tbPasswort.TabIndex = 3;
            this.tbPasswort.UseSystemPasswordChar = true;
            this.tbPasswort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbPasswort_KeyPress);
            // 
            // btOK
            // 
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(115, 98);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(72, 21);
            this.btOK.TabIndex = 4;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(193, 98);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(72, 21);
            this.btCancel.TabIndex = 5;
            this.btCancel.Text = "Abbrechen";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // printDialog1
            // 
            this.printDialog1.UseEXDialog = true;
            // 
            // Form1
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(273, 126);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.tbPasswort);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbBenutzer);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(289, 164);
            this.MinimumSize = new System.Drawing.Size(289, 164);
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.Text = "Anmeldung";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Hiding instead of disposing keeps the entered text readable by the caller, and the same
        /// form object is shown again on every further 401.
        /// </summary>
        private void btOK_Click(object sender, System.EventArgs e)
        {
            Hide();
        }

        private void tbPasswort_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Enter (char 13) in the password field submits the login just like the OK button.
            if(e.KeyChar == (char)Keys.Enter)
            {
                // The Click handler ignores its arguments, so the key event's sender and args pass
                // through unchanged.
                btOK_Click(sender, e);
            }
        }
    }
}

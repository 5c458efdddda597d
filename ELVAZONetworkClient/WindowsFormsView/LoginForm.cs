/*
 * Builds the login dialog in code and hands the outcome to the view as an action. The constructor
 * fills the configuration list and preselects an entry, which through SelectedIndexChanged copies
 * its values into the boxes. Login writes the boxes back into the chosen or a new ConfigClient and
 * into sessionData, then sends EnterAction. Closing without logging in sends ExitAction instead,
 * and the chosen flag ensures the view gets only one of the two.
 */
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Actions;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.WindowsFormsView
{
    /// <summary>
    /// Asks for the configuration (server, port, library, SSL), the user and the password. A new
    /// configuration is entered under "Neue Konfiguration".
    /// </summary>
    internal class LoginForm : Form
    {
        private const string NewConfiguration = "<Neue Konfiguration>";

        private readonly WindowsFormsView view;
        private readonly LoginInformation loginInformation;
        private readonly SessionData sessionData;
        private readonly ComboBox cbConfiguration = new ComboBox();
        private readonly TextBox tbServer = new TextBox();
        private readonly TextBox tbPort = new TextBox();
        private readonly TextBox tbLibrary = new TextBox();
        private readonly CheckBox chkSsl = new CheckBox();
        private readonly TextBox tbUser = new TextBox();
        private readonly TextBox tbPassword = new TextBox();
        private readonly ListBox lbSessions = new ListBox();
        private readonly Button btnLogin = new Button();
        private readonly Button btnCancel = new Button();
        /// <summary>
        /// Set once an action has been sent to the view; OnFormClosed reads it.
        /// </summary>
        private bool chosen = false;

        public LoginForm(WindowsFormsView view, LoginInformation loginInformation, SessionData sessionData)
        {
            this.view = view;
            this.loginInformation = loginInformation;
            this.sessionData = sessionData;

            Name = "LoginForm";
            Text = "ELVAZO Network Client - Anmeldung";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 330);

            cbConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
            chkSsl.Text = "SSL verwenden";
            tbPassword.UseSystemPasswordChar = true;
            AddRow(0, "Konfiguration", cbConfiguration, "cbConfiguration");
            AddRow(1, "Server", tbServer, "tbServer");
            AddRow(2, "Port", tbPort, "tbPort");
            AddRow(3, "Bibliothek", tbLibrary, "tbLibrary");
            AddRow(4, "", chkSsl, "chkSsl");
            AddRow(5, "Benutzer", tbUser, "tbUser");
            AddRow(6, "Passwort", tbPassword, "tbPassword");
            // the sessions running on this workstation, as the session manager knows them
            lbSessions.Height = 56;
            lbSessions.Items.AddRange(loginInformation.ActiveSessions.ToArray());
            AddRow(7, "Sitzungen", lbSessions, "lbSessions");

            btnLogin.Name = "btnLogin";
            btnLogin.Text = "Anmelden";
            btnLogin.Location = new Point(160, 290);
            btnLogin.Click += (sender, e) => Login();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Abbrechen";
            btnCancel.Location = new Point(260, 290);
            btnCancel.Click += (sender, e) => Close();
            Controls.Add(btnLogin);
            Controls.Add(btnCancel);
            AcceptButton = btnLogin;
            CancelButton = btnCancel;

            // SelectedItem only accepts an item already in the list, so the session's
            // configuration is put first when the list lacks it.
            if (sessionData.ConfigClient != null && !loginInformation.Configurations.Contains(sessionData.ConfigClient))
            {
                loginInformation.Configurations.Insert(0, sessionData.ConfigClient);
            }
            cbConfiguration.Items.AddRange(loginInformation.Configurations.ToArray());
            // The placeholder string is always the last item. Choosing it makes SelectedItem as
            // ConfigClient null, which clears the boxes and later makes Login create a new
            // configuration.
            cbConfiguration.Items.Add(NewConfiguration);
            // This handler is attached before SelectedItem is set below, so the preselection
            // already fills the boxes.
            cbConfiguration.SelectedIndexChanged += (sender, e) => ShowConfiguration(cbConfiguration.SelectedItem as ConfigClient);
            // The order of preference is the session's configuration, then the one named like the
            // last used one, then the first stored one. With none stored, the placeholder is
            // chosen.
            cbConfiguration.SelectedItem = sessionData.ConfigClient
                ?? loginInformation.Configurations.FirstOrDefault(x => loginInformation.LastUsedConfiguration != null && x.Name == loginInformation.LastUsedConfiguration.Name)
                ?? loginInformation.Configurations.FirstOrDefault()
                ?? (object)NewConfiguration;
            // This runs after the preselection, whose ShowConfiguration would otherwise overwrite
            // this user id with the configuration's LastUserId.
            if (!string.IsNullOrEmpty(sessionData.LoginUserId))
            {
                tbUser.Text = sessionData.LoginUserId;
            }
            tbPassword.Text = sessionData.LoginPassword ?? "";
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            (tbUser.Text.Length == 0 ? tbUser : tbPassword).Focus();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Closing by Cancel, Escape or the title bar counts as exit. After Login, chosen is
            // already true, so closing the window then sends nothing more.
            if (!chosen)
            {
                chosen = true;
                view.ChooseAction(new ExitAction());
            }
        }

        /// <summary>
        /// Places row n at y = 12 + n*30, with its label 3 pixels lower at x = 12. For example, row
        /// 7 puts the session list at (120, 222). An empty title adds no label.
        /// </summary>
        private void AddRow(int row, string title, Control control, string name)
        {
            if (title.Length > 0)
            {
                var label = new Label();
                label.Text = title;
                label.Location = new Point(12, 15 + row * 30);
                label.AutoSize = true;
                Controls.Add(label);
            }
            control.Name = name;
            control.Location = new Point(120, 12 + row * 30);
            control.Width = 225;
            Controls.Add(control);
        }

        private void ShowConfiguration(ConfigClient config)
        {
            tbServer.Text = config?.ServerAddress ?? "";
            // The port is written with the invariant culture, matching the invariant parse in
            // Login.
            tbPort.Text = config != null ? config.Port.ToString(CultureInfo.InvariantCulture) : "";
            tbLibrary.Text = config?.Library ?? "";
            chkSsl.Checked = config != null && config.UseSsl;
            tbUser.Text = config?.LastUserId ?? "";
        }

        private void Login()
        {
            int port;
            // A port that is not an integer keeps the dialog open with the port box focused. No
            // other field is checked.
            if (!int.TryParse(tbPort.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
            {
                tbPort.Focus();
                return;
            }
            var config = cbConfiguration.SelectedItem as ConfigClient;
            if (config == null)
            {
                config = new ConfigClient();
                loginInformation.Configurations.Add(config);
            }
            config.ServerAddress = tbServer.Text.Trim();
            config.Port = port;
            config.Library = tbLibrary.Text.Trim();
            config.UseSsl = chkSsl.Checked;
            // Only an unnamed configuration gets a name, built as library@server. For example,
            // LIB1 on host01 gives LIB1@host01. An existing name is kept.
            if (string.IsNullOrEmpty(config.Name))
            {
                config.Name = config.Library + "@" + config.ServerAddress;
            }
            config.LastUserId = tbUser.Text.Trim();
            loginInformation.LastUsedConfiguration = config;
            sessionData.ConfigClient = config;
            sessionData.LoginUserId = config.LastUserId;
            sessionData.LoginPassword = tbPassword.Text;

            // The window stays until the session has logged on (HideLogin).
            foreach (Control control in Controls)
            {
                // Every control, the buttons included, is disabled, so no second login or cancel
                // can start while the session logs on.
                control.Enabled = false;
            }
            Text = "ELVAZO Network Client - Anmeldung läuft...";
            // Set before the action, so a later close of the window does not also send ExitAction.
            chosen = true;
            view.ChooseAction(new EnterAction());
        }
    }
}

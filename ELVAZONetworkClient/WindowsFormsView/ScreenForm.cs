using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Actions;
using ELVAZO.NetworkClient.Model.Enums;
using ELVAZO.NetworkClient.WindowsFormsView.Slidebar;
using ELVAZO.NetworkClient.WindowsFormsView.Statusbar;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.WindowsFormsView
{
    /// <summary>
    /// The session's window: function bar at the top, the screen's fields on a character grid,
    /// status bar at the bottom.
    /// </summary>
    internal partial class ScreenForm : Form
    {
        private const int IconSize = 32;

        private readonly WindowsFormsView view;
        private readonly Panel content;
        private readonly ucStatusbar statusbar;
        private readonly ToolTip toolTip;
        private readonly Dictionary<ScreenField, Control> fieldControls = new Dictionary<ScreenField, Control>();
        private readonly Dictionary<SlidebarItem, ScreenFunction> functions = new Dictionary<SlidebarItem, ScreenFunction>();
        private readonly int charWidth;
        private readonly int rowHeight;
        private ucSlidebar slidebar = null;
        private ScreenStructure screen = null;
        private bool closing = false;
        private bool sessionStarted = false;

        /// <summary>
        /// True while the shown screen waits for the user's action.
        /// </summary>
        public bool WaitingForAction { get; set; }

        public ScreenForm(WindowsFormsView view)
        {
            this.view = view;
            Name = "ScreenForm";
            Text = "ELVAZO Network Client";
            ClientSize = new Size(900, 600);
            StartPosition = FormStartPosition.CenterScreen;
            KeyPreview = true;

            toolTip = new ToolTip();
            content = new Panel();
            content.Name = "content";
            content.Dock = DockStyle.Fill;
            content.AutoScroll = true;

            statusbar = new ucStatusbar();
            statusbar.Name = "statusbar";
            statusbar.IconSSL = SystemIcons.Shield;
            statusbar.IconInfo = CreateIconSet(SystemIcons.Information);
            statusbar.IconAttention = CreateIconSet(SystemIcons.Warning);
            statusbar.Dock = DockStyle.Bottom;
            // The status bar's height follows the icon size.
            statusbar.Height = statusbar.GetPreferredControlHeight(IconSize);

            Controls.Add(content);
            Controls.Add(statusbar);

            // The width of one character is the width of ten zeros divided by ten, so rounding
            // error is spread over ten characters.
            charWidth = TextRenderer.MeasureText("0000000000", Font).Width / 10;
            // Fields are drawn rowHeight - 4 high, which leaves a gap between rows.
            rowHeight = Font.Height + 14;
        }

        public void Setup(SessionData sessionData)
        {
            statusbar.UseMetro = UseMetro(sessionData);
            statusbar.InfoTitle1 = "Benutzer";
            statusbar.InfoText1 = sessionData.LoginUserId ?? "";
            statusbar.InfoTitle2 = "Bibliothek";
            statusbar.InfoText2 = sessionData.SessionLibrary ?? "";
            statusbar.InfoTitle3 = "Buchhaltung";
            statusbar.InfoText3 = sessionData.SessionBuchhaltung ?? "";
            statusbar.InfoTitle4 = "Projekt";
            statusbar.InfoText4 = sessionData.SessionProjekt ?? "";
            statusbar.InfoTitle5 = "System";
            statusbar.InfoText5 = sessionData.SessionDescription ?? "";
            statusbar.InfoTitle6 = "Job";
            statusbar.InfoText6 = sessionData.SessionJobNumber ?? "";
            statusbar.InfoTitle7 = "Serverzeit";
            statusbar.InfoText7 = sessionData.SessionServerTime.ToString("g", CultureInfo.CurrentCulture);
            statusbar.InfoTitle8 = "Programm";
            statusbar.InfoText8 = sessionData.LoginProgram ?? "";
            statusbar.InfoTitle9 = "Maske";
            // The mask name is filled in per screen by ShowScreen.
            statusbar.InfoText9 = "";
            statusbar.SSL = sessionData.SessSSLUsed;
            // This flag has to be set before Show, or SetVisibleCore keeps the window hidden.
            sessionStarted = true;
            Show();
        }

        public void ShowScreen(SessionData sessionData)
        {
            // Keys and clicks are ignored from here until WaitingForAction is set again.
            WaitingForAction = false;
            screen = sessionData.Screens.Last();
            Text = string.IsNullOrEmpty(screen.ProgramTitle) ? "ELVAZO Network Client" : screen.ProgramTitle;

            content.SuspendLayout();
            // The controls are copied to a list first, because disposing a control removes it from
            // the collection being read.
            foreach (var control in content.Controls.Cast<Control>().ToList())
            {
                control.Dispose();
            }
            fieldControls.Clear();
            // The element controls are reset before the new elements are added, so no map keeps a
            // field of the old screen.
            ElementControls.Clear(sessionData);
            AddElements(screen.Elements);
            ShowElementControls();
            if (screen is ScreenStructureMenu)
            {
                content.Controls.Add(new ucMenu(sessionData, screen) { Dock = DockStyle.Fill });
            }
            content.ResumeLayout();

            // The function bar is built after the content, from the same screen.
            BuildSlidebar(sessionData);

            if (!(screen is ScreenStructureMenu))
            {
                // A menu screen keeps the icon already shown.
                statusbar.ProgramIcon = screen.Icon?.Data?.GetIconBySize(IconSize);
            }
            statusbar.InfoText8 = screen.ProgramName ?? "";
            statusbar.InfoText9 = screen.MaskName ?? "";
            statusbar.Information = screen.StatusText ?? "";
            // The first error field gets both the error text and the focus.
            var errorField = fieldControls.Keys.FirstOrDefault(x => x.IsError);
            statusbar.Attention = errorField?.ErrorText ?? "";

            if (!Visible)
            {
                Show();
            }
            Activate();
            // Without an error, focus goes to the first visible editable text box, or stays where
            // it is when there is none.
            var focus = errorField != null ? fieldControls[errorField] : fieldControls.Values.OfType<TextBox>().FirstOrDefault(x => !x.ReadOnly && x.Visible);
            focus?.Focus();
        }

        /// <summary>
        /// Rows of the character grid that are left below the screen's elements.
        /// </summary>
        public int CalcContainerSize()
        {
            var containerSize = ElementControls.CalcContainerSize();
            if (containerSize.HasValue)
            {
                return containerSize.Value;
            }
            int used = content.Controls.Cast<Control>().Select(x => x.Bottom).DefaultIfEmpty(0).Max();
            // With no container, this is the whole rows left below the lowest control, at least 1.
            // For example, a height of 600, a lowest bottom of 220 and a rowHeight of 27 give 14.
            return System.Math.Max(1, (content.ClientSize.Height - used) / rowHeight);
        }

        public void ShowAttention(string message)
        {
            statusbar.Attention = message;
        }

        public void CloseScreen()
        {
            closing = true;
            Close();
        }

        protected override void SetVisibleCore(bool value)
        {
            // The window runs the UI thread's message loop from Init on; it is shown from Setup on.
            base.SetVisibleCore(value && sessionStarted);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            ScreenAction action = null;
            if (e.KeyCode == Keys.Enter)
            {
                action = new EnterAction();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                action = new ExitAction();
            }
            else if (e.KeyCode == Keys.F1)
            {
                // F1 outside a field does nothing.
                var field = fieldControls.FirstOrDefault(x => x.Value.Focused).Key;
                if (field != null)
                {
                    action = new FieldHelpAction { ScreenField = field };
                }
            }
            else if (e.KeyCode >= Keys.F2 && e.KeyCode <= Keys.F24 && screen != null)
            {
                // Function key n answers the screen's function "000n" (Enter is "0000").
                var name = (e.KeyCode - Keys.F1 + 1).ToString("0000", CultureInfo.InvariantCulture);
                // Popup functions cannot be reached by function key.
                var function = screen.Elements.OfType<ScreenFunction>().FirstOrDefault(x => !x.IsPopup && x.Name == name);
                if (function != null)
                {
                    action = new FunctionAction { ChosenFunction = function };
                }
            }
            if (action != null)
            {
                // Only keys that became an action are swallowed; all others reach the focused
                // control.
                e.Handled = true;
                e.SuppressKeyPress = true;
                Choose(action);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A close by the user becomes an exit request to the server. CloseScreen sets closing
            // so the window can really close, and other close reasons go through unchanged.
            if (!closing && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Choose(new ExitAction());
            }
            base.OnFormClosing(e);
        }

        private void Choose(ScreenAction action)
        {
            // A second key or click before the next screen is ignored, so only one action is sent
            // per screen.
            if (!WaitingForAction)
            {
                return;
            }
            WaitingForAction = false;
            // Only text boxes hold input; labels are display-only.
            foreach (var pair in fieldControls.Where(x => x.Key.DisplayMode == FieldDisplayMode.Editable && x.Value is TextBox))
            {
                pair.Key.Data = pair.Value.Text;
            }
            // All input is written into the model before the action goes on.
            ElementControls.ReadBack();
            view.ChooseAction(action);
        }

        private void AddElements(IEnumerable<ScreenElement> elements)
        {
            foreach (var element in elements)
            {
                if (AddElementControl(element))
                {
                    continue;
                }
                // Functions are left out here because they appear in the function bar. Other
                // elements that were not handled are searched for elements of their own.
                if (element is ScreenField)
                {
                    AddField((ScreenField)element);
                }
                else if (!(element is ScreenFunction))
                {
                    AddElements(element.Elements);
                }
            }
        }

        private void AddField(ScreenField field)
        {
            // The place must be found before this field is added; a reference field can only be
            // one added earlier.
            var location = PlaceOf(field);
            bool visible = !field.Hidden && !field.Invisible;
            if (field.DisplayTitle && !string.IsNullOrEmpty(field.Description))
            {
                var title = new Label();
                title.AutoSize = true;
                title.UseMnemonic = false;
                title.Text = field.Description;
                title.Location = new Point(location.X, location.Y + 3);
                title.Visible = visible;
                content.Controls.Add(title);
                // The field moves right by the title's width plus one character.
                location.X += title.PreferredWidth + charWidth;
            }

            Control control;
            if (field.DisplayMode == FieldDisplayMode.DisplayOnly)
            {
                var output = new Label();
                output.BorderStyle = BorderStyle.Fixed3D;
                output.UseMnemonic = false;
                output.TextAlign = ContentAlignment.MiddleLeft;
                control = output;
            }
            else
            {
                var textBox = new TextBox();
                textBox.MaxLength = field.LengthInChars;
                textBox.ReadOnly = field.DisplayMode != FieldDisplayMode.Editable;
                textBox.UseSystemPasswordChar = field.Password;
                if (field.Uppercase)
                {
                    textBox.CharacterCasing = CharacterCasing.Upper;
                }
                control = textBox;
            }
            control.Name = field.Name;
            control.Text = field.Data;
            control.Location = location;
            // The width is the display length in characters plus 8 for the border, at least one
            // character.
            control.Size = new Size(System.Math.Max(field.DisplayLength, 1) * charWidth + 8, rowHeight - 4);
            control.Visible = visible;
            // Error colour comes before field colour, and field colour before background colour.
            var color = field.IsError ? Color.FromArgb(255, 224, 224) : field.ColorField ?? field.ColorBackground;
            if (color.HasValue)
            {
                control.BackColor = color.Value;
            }
            toolTip.SetToolTip(control, field.IsError ? field.ErrorText : field.TipText);
            content.Controls.Add(control);
            fieldControls.Add(field, control);
        }

        /// <summary>
        /// Grid cell of the field, or the place beside or under its reference field.
        /// </summary>
        private Point PlaceOf(ScreenField field)
        {
            var position = field.Position;
            // An unknown reference name, or one not yet added, falls back to the field's own grid
            // cell.
            var reference = fieldControls.FirstOrDefault(x => x.Key.Name == position.ReferenzFeld).Value;
            switch (position.FieldAttachmentBehaviour)
            {
                case FieldAttachmentBehaviour.RechtsMitAbstand:
                case FieldAttachmentBehaviour.RechtsOhneAbstand:
                    if (reference != null)
                    {
                        // RechtsMitAbstand leaves a one-character gap.
                        return new Point(reference.Right + (position.FieldAttachmentBehaviour == FieldAttachmentBehaviour.RechtsMitAbstand ? charWidth : 0), reference.Top);
                    }
                    break;
                case FieldAttachmentBehaviour.UntenMitTextwechselUeberschrift:
                case FieldAttachmentBehaviour.UntenOhneTextwechselUeberschrift:
                    if (reference != null)
                    {
                        return new Point(reference.Left, reference.Top + rowHeight);
                    }
                    break;
            }
            // This is the same grid formula as AreaOf in ScreenElementControls.
            return new Point((position.Column + 1) * charWidth, position.Row * rowHeight + 4);
        }

        private void BuildSlidebar(SessionData sessionData)
        {
            // Each screen gets a new function bar, and the old one is removed and disposed.
            if (slidebar != null)
            {
                Controls.Remove(slidebar);
                slidebar.Dispose();
            }
            functions.Clear();
            slidebar = new ucSlidebar();
            slidebar.Name = "slidebar";
            slidebar.UseMetro = UseMetro(sessionData);
            slidebar.IconSize = IconSize;
            slidebar.Dock = DockStyle.Top;
            slidebar.Height = slidebar.GetPreferredControlHeight(IconSize);
            // The first item has no function, so a click on it sends Enter.
            slidebar.AddItem(new SlidebarItem { Text = "Eingabe" });
            foreach (var function in screen.Elements.OfType<ScreenFunction>().Where(x => !x.IsPopup))
            {
                var item = new SlidebarItem { Text = function.Text, Icon = function.Icon };
                functions.Add(item, function);
                slidebar.AddItem(item);
            }
            slidebar.ItemClicked += (sender, e) => Choose(functions.ContainsKey(e.Item) ? (ScreenAction)new FunctionAction { ChosenFunction = functions[e.Item] } : new EnterAction());
            Controls.Add(slidebar);
            // The content is brought to the front so its fill dock takes the space left after the
            // top-docked bar.
            content.BringToFront();
        }

        private static bool UseMetro(SessionData sessionData)
        {
            return sessionData.DefaultStyle == VisualStyle.Metro || sessionData.DefaultStyle == VisualStyle.V400;
        }

        private static IconSet CreateIconSet(Icon icon)
        {
            using (var stream = new MemoryStream())
            {
                icon.Save(stream);
                // The stream is rewound so IconSet reads the icon from its start.
                stream.Position = 0;
                return new IconSet(stream);
            }
        }
    }
}

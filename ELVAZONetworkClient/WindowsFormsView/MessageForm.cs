/*
 * Builds a message dialog in code from a ScreenMessage and records in Answer which button closed
 * it. Icon, bold heading, wrapped text and links are stacked top to bottom in a flow panel,
 * followed by a row of buttons derived from the name of the Buttons value. The form sizes itself
 * to that content.
 */
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Enums;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.WindowsFormsView
{
    /// <summary>
    /// A message of the server with its buttons (named by MessageButtons, e.g. YesNoCancel) and,
    /// for help messages, its links.
    /// </summary>
    internal class MessageForm : Form
    {
        public MessageAnswer Answer { get; private set; }

        public MessageForm(ScreenMessage message)
        {
            Name = "MessageForm";
            Text = string.IsNullOrEmpty(message.Title) ? "ELVAZO Network Client" : message.Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            // Cancel is the default, so closing the window without a button, for example from the
            // title bar, reports Cancel.
            Answer = MessageAnswer.Cancel;

            var panel = new FlowLayoutPanel();
            panel.FlowDirection = FlowDirection.TopDown;
            panel.AutoSize = true;
            panel.Padding = new Padding(10);
            panel.Location = new Point(0, 0);

            var icon = IconOf(message.MessageType);
            if (icon != null)
            {
                var picture = new PictureBox();
                picture.Image = icon.ToBitmap();
                picture.Size = icon.Size;
                panel.Controls.Add(picture);
            }
            if (!string.IsNullOrEmpty(message.HeadingLine))
            {
                panel.Controls.Add(new Label { AutoSize = true, UseMnemonic = false, Text = message.HeadingLine, Font = new Font(Font, FontStyle.Bold) });
            }
            // UseMnemonic is off, so an ampersand in the server's text shows as is. MaximumSize of
            // 500 by 0 wraps long text at 500 pixels with no height limit.
            panel.Controls.Add(new Label { Name = "lbText", AutoSize = true, UseMnemonic = false, MaximumSize = new Size(500, 0), Text = message.Text ?? "" });
            // Only anchors of the exact form <a href="...">text</a> become links. The href is kept
            // in Tag and passed to Process.Start on click; any other text in Link is not shown.
            foreach (Match link in Regex.Matches(message.Link ?? "", "<a href=\"([^\"]*)\">([^<]*)</a>"))
            {
                var linkLabel = new LinkLabel();
                linkLabel.AutoSize = true;
                linkLabel.UseMnemonic = false;
                linkLabel.Text = link.Groups[2].Value;
                linkLabel.Tag = link.Groups[1].Value;
                linkLabel.LinkClicked += (sender, e) => Process.Start((string)((LinkLabel)sender).Tag);
                panel.Controls.Add(linkLabel);
            }

            var buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            // The enum's name is split at capital letters, so YesNoCancel gives Yes, No and Cancel
            // buttons in that order. A part that is not a MessageAnswer name is skipped, and if
            // none matches, a single OK button is added.
            foreach (Match name in Regex.Matches(message.Buttons.ToString(), "[A-Z][a-z]*"))
            {
                MessageAnswer answer;
                if (Enum.TryParse(name.Value, out answer))
                {
                    AddButton(buttons, answer);
                }
            }
            if (buttons.Controls.Count == 0)
            {
                AddButton(buttons, MessageAnswer.Ok);
            }
            // The first button answers Enter and gets the focus in OnShown.
            AcceptButton = (IButtonControl)buttons.Controls[0];
            panel.Controls.Add(buttons);

            Controls.Add(panel);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ((Control)AcceptButton).Focus();
        }

        private void AddButton(FlowLayoutPanel buttons, MessageAnswer answer)
        {
            var button = new Button();
            button.Name = "btn" + answer;
            // Any answer other than Yes, No or Ok is labelled Abbrechen.
            button.Text = answer == MessageAnswer.Yes ? "Ja" : answer == MessageAnswer.No ? "Nein" : answer == MessageAnswer.Ok ? "OK" : "Abbrechen";
            button.Click += (sender, e) =>
            {
                Answer = answer;
                Close();
            };
            if (answer == MessageAnswer.Cancel)
            {
                // Pressing Escape then clicks this button, which reports Cancel.
                CancelButton = button;
            }
            buttons.Controls.Add(button);
        }

        /// <summary>
        /// Message types without a case get no icon, and the constructor then adds no picture box.
        /// </summary>
        private static Icon IconOf(MessageType messageType)
        {
            switch (messageType)
            {
                case MessageType.Information:
                    return SystemIcons.Information;
                case MessageType.Warning:
                    return SystemIcons.Warning;
                case MessageType.Error:
                    return SystemIcons.Error;
                case MessageType.Question:
                    return SystemIcons.Question;
                default:
                    return null;
            }
        }
    }
}

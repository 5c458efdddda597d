using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Actions;
using ELVAZO.NetworkClient.Model.Enums;
using ELVAZO.NetworkClient.WindowsFormsView.Statusbar;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.WindowsFormsView
{
    /// <summary>
    /// The screen's other elements (container, chart, multi-line fields, images, frames) and the
    /// status bar's container block with its browse buttons.
    /// </summary>
    internal partial class ScreenForm
    {
        private ScreenElementControls elementControls = null;

        private ScreenElementControls ElementControls
        {
            get
            {
                if (elementControls == null)
                {
                    elementControls = new ScreenElementControls(content, charWidth, rowHeight, Choose);
                    // the container block paints these icons unchecked
                    statusbar.IconRefresh = SystemIcons.Application;
                    statusbar.IconRefreshStopped = SystemIcons.Application;
                    statusbar.IconBack = SystemIcons.Application;
                    statusbar.IconNext = SystemIcons.Application;
                    statusbar.IconRowCount = SystemIcons.Application;
                    statusbar.IconFirst = SystemIcons.Application;
                    // the back button reports BrowseDown, the next button BrowseUp
                    statusbar.BrowseButtonClicked += (sender, e) => Choose(new ContainerAction { ActionType = e.ButtonType == BrowseButtonType.BrowseDown ? ContainerActionType.Previous : ContainerActionType.Next });
                }
                return elementControls;
            }
        }

        /// <summary>
        /// Toggle rules: the target field, or the fields of the target page or frame (and the
        /// frame), are shown while the source field's value passes the rule.
        /// </summary>
        private void ApplyToggleFields()
        {
            foreach (var toggle in screen.ToggleFields)
            {
                Control source;
                if (!fieldControls.TryGetValue(toggle.SourceField, out source))
                {
                    continue;
                }
                var fields = toggle.TargetElement is ScreenField ? new[] { (ScreenField)toggle.TargetElement } : toggle.TargetElement.Elements.WhereScreenElement(x => x is ScreenField).Cast<ScreenField>().ToArray();
                var targets = fields.Where(x => fieldControls.ContainsKey(x)).Select(x => fieldControls[x]).ToList();
                targets.AddRange(content.Controls.OfType<GroupBox>().Where(x => toggle.TargetElement is ScreenFrame && x.Name == toggle.TargetElement.Name));
                EventHandler apply = (sender, e) => targets.ForEach(x => x.Visible = toggle.CheckValue(source.Text));
                source.TextChanged += apply;
                apply(source, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A button beside each input field with a search function.
        /// </summary>
        private void AddSearchButtons()
        {
            foreach (var pair in fieldControls.Where(x => x.Key.DisplayMode == FieldDisplayMode.Editable).ToList())
            {
                var search = pair.Key.Elements.OfType<ScreenFunctionSearch>().FirstOrDefault();
                if (search == null)
                {
                    continue;
                }
                var field = pair.Key;
                var control = pair.Value;
                var button = new Button();
                button.Name = field.Name + "_Suche";
                button.Text = "...";
                button.TabStop = false;
                button.Bounds = new Rectangle(control.Right + 2, control.Top, control.Height, control.Height);
                button.Visible = control.Visible;
                toolTip.SetToolTip(button, search.Text);
                button.Click += (sender, e) => Search(field, control, search, button);
                control.Parent.Controls.Add(button);
            }
        }

        /// <summary>
        /// The field's search: calendar, colour and file dialogs fill the field here; the
        /// server's search is asked with SearchAction (SRC), with alternate actions also
        /// LookupAction or DirectEditAction (SRI).
        /// </summary>
        private void Search(ScreenField field, Control control, ScreenFunctionSearch search, Control button)
        {
            if (search is ScreenFunctionSearchCalendar)
            {
                var calendar = new MonthCalendar();
                calendar.MaxSelectionCount = 1;
                var popup = new ToolStripDropDown();
                popup.Items.Add(new ToolStripControlHost(calendar));
                calendar.DateSelected += (sender, e) =>
                {
                    control.Text = e.Start.ToShortDateString();
                    popup.Close();
                };
                popup.Show(button, 0, button.Height);
            }
            else if (search is ScreenFunctionSearchColor)
            {
                using (var dialog = new ColorDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        control.Text = string.Format("#{0:X2}{1:X2}{2:X2}", dialog.Color.R, dialog.Color.G, dialog.Color.B);
                    }
                }
            }
            else if (search is ScreenFunctionSearchFileOpen || search is ScreenFunctionSearchFileSave)
            {
                using (FileDialog dialog = search is ScreenFunctionSearchFileOpen ? (FileDialog)new OpenFileDialog() : new SaveFileDialog())
                {
                    dialog.Title = search.Text;
                    dialog.FileName = control.Text;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        control.Text = dialog.FileName;
                    }
                }
            }
            else if (search.AlternateActions)
            {
                var menu = new ContextMenuStrip();
                menu.Items.Add("Suchen...", null, (sender, e) => Choose(new SearchAction { ScreenField = field }));
                menu.Items.Add("Auswahl...", null, (sender, e) => Choose(new LookupAction { ScreenField = field }));
                menu.Items.Add("Direkt bearbeiten...", null, (sender, e) => Choose(new DirectEditAction { ScreenField = field }));
                menu.Show(button, 0, button.Height);
            }
            else
            {
                Choose(new SearchAction { ScreenField = field });
            }
        }

        /// <summary>
        /// Adds the control of a container, chart, multi-line field, image, matrix or notebook;
        /// false for the elements added by AddElements itself.
        /// </summary>
        private bool AddElementControl(ScreenElement element)
        {
            if (!(element is ScreenNotebook))
            {
                return ElementControls.Add(element);
            }
            // one tab per page, holding the controls of the page's elements
            var tabs = new TabControl();
            tabs.Name = element.Name;
            foreach (var page in element.Elements.OfType<ScreenPages>())
            {
                var tabPage = new TabPage(page.Name);
                tabPage.AutoScroll = true;
                tabs.TabPages.Add(tabPage);
                int before = content.Controls.Count;
                AddElements(page.Elements);
                foreach (var control in content.Controls.Cast<Control>().Skip(before).ToList())
                {
                    tabPage.Controls.Add(control);
                }
            }
            ElementControls.AddWindowSized(tabs);
            return true;
        }

        /// <summary>
        /// After the elements are added: places the container, fills the status bar's container
        /// block and answers the next record action the user chose for several records.
        /// </summary>
        private void ShowElementControls()
        {
            ElementControls.Finish();
            AddSearchButtons();
            ApplyToggleFields();
            var container = ElementControls.Container;
            statusbar.ShowContainerBlock = container != null;
            // a server image missing in the cache is loaded first (FIL)
            BeginInvoke(new Action(() =>
            {
                if (WaitingForAction)
                {
                    var load = ElementControls.TakeFileLoad();
                    if (load != null)
                    {
                        Choose(load);
                    }
                }
            }));
            if (container == null)
            {
                return;
            }
            statusbar.ContainerRowCount = container.ScreenContainer.Records.Count;
            statusbar.ContainerInfo = StatusbarContainerInfoType.None;
            statusbar.DefaultAction = container.ScreenContainer.DefaultPopup?.Text ?? "";
            if (container.ScreenContainer.ScheduledRecordActions.Count > 0)
            {
                // runs once the screen waits for the user's action
                BeginInvoke(new Action(() =>
                {
                    if (WaitingForAction && container.ScreenContainer.ScheduledRecordActions.Count > 0)
                    {
                        Choose(container.ScreenContainer.ScheduledRecordActions.Dequeue());
                    }
                }));
            }
        }
    }
}

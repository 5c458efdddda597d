/*
 * Shows the server's menu file as a group tree with the programs of the selected group in a list
 * beside it. Each tree rebuild first refills the favourite and recent groups from the shared
 * presentation settings, then restores the previous selection. Selecting a node fills the list,
 * and the list fills the shared image lists. Icons load through ResourceProvider; an icon that is
 * not ready yet shows nothing until its Reload event triggers a full image refresh. The context
 * menu and program starts change the settings, save them and rebuild the tree, so every change
 * goes through BuildTree.
 */
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Enums;
using ELVAZO.NetworkClient.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.WindowsFormsView
{
    /// <summary>
    /// The menu of a menu screen: the groups of the server's menu file (with favourites and recent
    /// programs) as a tree, the programs of the chosen group beside it. A program is started as a
    /// new client (DIASPGM ... /AUTOLOGIN) and added to the recent programs.
    /// </summary>
    internal class ucMenu : UserControl
    {
        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly SessionData sessionData;
        private readonly ConfigPresentation presentationConfig;
        private readonly ConfigPresentationMask menuConfig;
        private readonly Menufile menufile;
        private readonly TreeView tvGroups = new TreeView();
        private readonly ListView lvItems = new ListView();
        private readonly ImageList ilGroups = new ImageList();
        private readonly ImageList ilItems = new ImageList();
        private readonly ContextMenuStrip cmItems = new ContextMenuStrip();
        /// <summary>
        /// Every icon whose Reload event this control has subscribed, kept so Dispose can
        /// unsubscribe them.
        /// </summary>
        private readonly List<ResourceIcon> icons = new List<ResourceIcon>();

        public ucMenu(SessionData sessionData, ScreenStructure screen)
        {
            this.sessionData = sessionData;
            // The presentation settings are read once and stored on the session's client
            // configuration, so later menus reuse the same object and its changes.
            if (sessionData.ConfigClient.PresentationConfig == null)
            {
                sessionData.ConfigClient.PresentationConfig = ResourceProvider.VB6ReadPresentationConfiguration(sessionData) ?? new ConfigPresentation();
            }
            presentationConfig = sessionData.ConfigClient.PresentationConfig;
            // Mask settings come from the screen first, then from the stored settings, and
            // otherwise are defaults.
            menuConfig = screen.MaskPresentationConfig ?? ResourceProvider.VB6ReadMenuMaskPresentationConfig(sessionData) ?? new ConfigPresentationMask();
            menufile = ResourceProvider.GetMenuFile(sessionData, ResourceProvider.GetMenufileUrl(sessionData));

            Name = "ucMenu";
            ilGroups.ColorDepth = ColorDepth.Depth32Bit;
            ilItems.ColorDepth = ColorDepth.Depth32Bit;

            tvGroups.Name = "tvGroups";
            tvGroups.Dock = DockStyle.Left;
            tvGroups.Width = 240;
            tvGroups.HideSelection = false;
            tvGroups.ImageList = ilGroups;
            tvGroups.AfterSelect += (sender, e) => ShowItems();
            tvGroups.AfterExpand += (sender, e) => SetGroupImage(e.Node);
            tvGroups.AfterCollapse += (sender, e) => SetGroupImage(e.Node);

            lvItems.Name = "lvItems";
            lvItems.Dock = DockStyle.Fill;
            lvItems.MultiSelect = false;
            lvItems.ContextMenuStrip = cmItems;
            lvItems.ItemActivate += (sender, e) => StartSelectedProgram();
            lvItems.ItemDrag += (sender, e) => DragShellLink((MenufileItem)((ListViewItem)e.Item).Tag);

            cmItems.Opening += (sender, e) => BuildContextMenu();

            var splitter = new Splitter();
            splitter.Dock = DockStyle.Left;
            // Docking is applied in reverse order of adding, so the tree and splitter dock left
            // first and the list, added first, fills what is left.
            Controls.Add(lvItems);
            Controls.Add(splitter);
            Controls.Add(tvGroups);

            // Runs after the event handlers are attached, so selecting the root fires AfterSelect
            // and fills the list.
            BuildTree();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var icon in icons)
                {
                    // Unsubscribed so an icon that finishes loading later no longer calls into
                    // this disposed control.
                    icon.Reload -= Icon_Reload;
                }
                ilGroups.Dispose();
                ilItems.Dispose();
                cmItems.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The menu file's groups below the menu; favourites and recent programs come from the
        /// presentation settings.
        /// </summary>
        private void BuildTree()
        {
            // The favourite and recent groups are refilled on every rebuild, so changes to the
            // settings show up in the tree.
            foreach (var group in menufile.Entries.OfType<MenufileGroupFavoriten>())
            {
                group.Entries.Clear();
                group.Entries.AddRange(presentationConfig.MenuFavorites);
            }
            foreach (var group in menufile.Entries.OfType<MenufileGroupRecent>())
            {
                group.Entries.Clear();
                group.Entries.AddRange(presentationConfig.MenuRecents);
            }

            // Groups are the same menufile objects across rebuilds, so the old selection can be
            // found again by reference after the nodes are recreated.
            var selected = tvGroups.SelectedNode?.Tag;
            tvGroups.BeginUpdate();
            tvGroups.Nodes.Clear();
            // The menu file itself is the root group.
            var root = AddGroupNode(tvGroups.Nodes, menufile);
            if (menuConfig.OpenGroups)
            {
                // Expanding fires AfterExpand, which sets the open-group icon.
                root.ExpandAll();
            }
            else
            {
                root.Expand();
            }
            // Falls back to the root when nothing was selected or the group is gone. Setting the
            // selection fires AfterSelect, which refills the list.
            tvGroups.SelectedNode = FindNode(tvGroups.Nodes, selected) ?? root;
            tvGroups.EndUpdate();
            RefreshImages();
        }

        private TreeNode AddGroupNode(TreeNodeCollection nodes, MenufileGroup group)
        {
            var node = nodes.Add(group.Beschreibung);
            node.Tag = group;
            // Only subgroups become tree nodes; program entries appear in the list when the group
            // is selected.
            foreach (var subGroup in group.Entries.OfType<MenufileGroup>())
            {
                AddGroupNode(node.Nodes, subGroup);
            }
            return node;
        }

        private static TreeNode FindNode(TreeNodeCollection nodes, object tag)
        {
            foreach (TreeNode node in nodes)
            {
                // Depth-first search comparing tags by reference; the first match wins, and null
                // means no node carries the tag.
                var found = node.Tag == tag ? node : FindNode(node.Nodes, tag);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The programs of the chosen group, shown as the menu's display mode says.
        /// </summary>
        private void ShowItems()
        {
            var group = tvGroups.SelectedNode?.Tag as MenufileGroup;
            var displayMode = menuConfig.DisplayMode;
            lvItems.BeginUpdate();
            lvItems.Items.Clear();
            // Both image lists are set again on every call because the text-only modes clear them
            // below.
            lvItems.LargeImageList = ilItems;
            lvItems.SmallImageList = ilItems;
            switch (displayMode)
            {
                case MenuDisplayMode.Small:
                    lvItems.View = View.SmallIcon;
                    break;
                case MenuDisplayMode.TextOnly:
                case MenuDisplayMode.AlphaSorted:
                    lvItems.View = View.List;
                    lvItems.LargeImageList = null;
                    lvItems.SmallImageList = null;
                    break;
                default:
                    lvItems.View = View.LargeIcon;
                    break;
            }
            // Only the alphabetic mode sorts; the other modes keep the menu file's order.
            lvItems.Sorting = displayMode == MenuDisplayMode.AlphaSorted ? SortOrder.Ascending : SortOrder.None;
            if (group != null)
            {
                foreach (var item in group.Entries.OfType<MenufileItem>())
                {
                    var listItem = lvItems.Items.Add(item.Beschreibung);
                    listItem.Tag = item;
                    listItem.ToolTipText = item.Program;
                }
            }
            lvItems.EndUpdate();
            RefreshImages();
        }

        private void SetGroupImage(TreeNode node)
        {
            var group = (MenufileGroup)node.Tag;
            // An expanded node uses IconOpen and a collapsed one IconClosed; each falls back to
            // Icon.
            var icon = node.IsExpanded ? group.IconOpen ?? group.Icon : group.IconClosed ?? group.Icon;
            // The same index for the selected state keeps the icon from changing when the node is
            // selected.
            node.ImageIndex = node.SelectedImageIndex = AddImage(ilGroups, icon, group.IconNummer);
        }

        /// <summary>
        /// Icons of the tree and the list; icons still loading follow with their Reload event.
        /// </summary>
        private void RefreshImages()
        {
            // Image indexes are positions in the lists, so both lists are cleared and every node
            // and item gets a fresh index.
            ilGroups.Images.Clear();
            ilGroups.ImageSize = new System.Drawing.Size(16, 16);
            ilItems.Images.Clear();
            // Big gives 48 pixels, Small 16, and every other mode 32; for example, Normal yields
            // 32×32 icons.
            int size = menuConfig.DisplayMode == MenuDisplayMode.Big ? 48 : menuConfig.DisplayMode == MenuDisplayMode.Small ? 16 : 32;
            ilItems.ImageSize = new System.Drawing.Size(size, size);
            foreach (var node in tvGroups.Nodes.Cast<TreeNode>().SelectMany(Flatten))
            {
                SetGroupImage(node);
            }
            foreach (ListViewItem listItem in lvItems.Items)
            {
                var item = (MenufileItem)listItem.Tag;
                // Without its own icon, an item tries a resource named after its program, for
                // example "ABC.ico" for program ABC.
                listItem.ImageIndex = AddImage(ilItems, item.Icon ?? ResourceIcon.GetResoure(item.Program + ".ico"), item.IconNummer);
            }
        }

        private static IEnumerable<TreeNode> Flatten(TreeNode node)
        {
            // Yields the node before its subtree, in pre-order.
            return new[] { node }.Concat(node.Nodes.Cast<TreeNode>().SelectMany(Flatten));
        }

        /// <summary>
        /// Adds the icon to the list; an icon the server has not (yet) delivered is replaced by the
        /// toolbar icon of the entry's icon number. -1 when there is none.
        /// </summary>
        private int AddImage(ImageList imageList, ResourceIcon icon, int iconNummer)
        {
            // The toolbar fallback applies only for icon numbers 1 to 64; for example, number 5
            // with no loaded icon becomes "5.ico".
            if ((icon == null || icon.Data == null) && iconNummer >= 1 && iconNummer <= 64)
            {
                icon = ResourceIcon.GetResoure(iconNummer + ".ico");
            }
            if (icon == null)
            {
                return -1;
            }
            // Subscribes each icon once, however often it is added.
            if (!icons.Contains(icon))
            {
                icons.Add(icon);
                icon.Reload += Icon_Reload;
            }
            // An icon never requested is requested now. If it has no data yet, -1 is returned and
            // its later Reload refreshes all images.
            if (icon.Status == AsyncResourceStatus.None)
            {
                ResourceProvider.UpdateResource(sessionData, icon);
            }
            if (icon.Data == null)
            {
                return -1;
            }
            // Every call appends a new image at the list's current size, so the returned index is
            // the last position.
            imageList.Images.Add(icon.Data.GetIconBySize(imageList.ImageSize.Width));
            return imageList.Images.Count - 1;
        }

        private void Icon_Reload(object sender, EventArgs e)
        {
            // BeginInvoke needs a created handle, and it only posts the refresh onto the control's
            // thread without waiting.
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke((Action)RefreshImages);
            }
        }

        private void BuildContextMenu()
        {
            // The menu is rebuilt on every opening so it reflects the current selection and
            // settings.
            cmItems.Items.Clear();
            var item = lvItems.SelectedItems.Count > 0 ? (MenufileItem)lvItems.SelectedItems[0].Tag : null;
            if (item != null)
            {
                var start = cmItems.Items.Add("Starten", null, (sender, e) => StartProgram(item));
                start.Font = new System.Drawing.Font(start.Font, System.Drawing.FontStyle.Bold);
                // Favourite commands appear only when the menu file has a favourites group to show
                // them.
                if (menufile.Entries.OfType<MenufileGroupFavoriten>().Any())
                {
                    bool isFavorite = presentationConfig.MenuFavorites.Contains(item);
                    cmItems.Items.Add(isFavorite ? "Aus Favoriten entfernen" : "Zu Favoriten hinzufügen", null, (sender, e) =>
                    {
                        // Removes the item by equality, then adds it at the end unless it was a
                        // favourite when the menu opened; the rebuild then refills the favourites
                        // group.
                        var favorites = presentationConfig.MenuFavorites.Where(x => !x.Equals(item)).ToList();
                        if (!isFavorite)
                        {
                            favorites.Add(item);
                        }
                        presentationConfig.MenuFavorites = favorites.ToArray();
                        BuildTree();
                    });
                }
                cmItems.Items.Add(new ToolStripSeparator());
            }
            var view = new ToolStripMenuItem("Ansicht");
            AddDisplayMode(view, "Große Symbole", MenuDisplayMode.Big);
            AddDisplayMode(view, "Symbole", MenuDisplayMode.Normal);
            AddDisplayMode(view, "Kleine Symbole", MenuDisplayMode.Small);
            AddDisplayMode(view, "Nur Text", MenuDisplayMode.TextOnly);
            AddDisplayMode(view, "Nur Text, alphabetisch", MenuDisplayMode.AlphaSorted);
            view.DropDownItems.Add(new ToolStripSeparator());
            var openGroups = (ToolStripMenuItem)view.DropDownItems.Add("Alle Gruppen geöffnet", null, (sender, e) => ChangeSetting(() => menuConfig.OpenGroups = !menuConfig.OpenGroups));
            openGroups.Checked = menuConfig.OpenGroups;
            var autoHide = (ToolStripMenuItem)view.DropDownItems.Add("Nach Programmstart minimieren", null, (sender, e) => ChangeSetting(() => menuConfig.AutoHide = !menuConfig.AutoHide));
            autoHide.Checked = menuConfig.AutoHide;
            cmItems.Items.Add(view);
        }

        private void AddDisplayMode(ToolStripMenuItem view, string text, MenuDisplayMode displayMode)
        {
            // Each entry is checked when its mode is the current one; choosing it stores the mode
            // through ChangeSetting.
            var mode = (ToolStripMenuItem)view.DropDownItems.Add(text, null, (sender, e) => ChangeSetting(() => menuConfig.DisplayMode = displayMode));
            mode.Checked = menuConfig.DisplayMode == displayMode;
        }

        private void ChangeSetting(Action change)
        {
            // The change is saved and the tree rebuilt, and the rebuild reapplies open groups and,
            // through the new selection, the display mode.
            change();
            ResourceProvider.VB6WriteMenuMaskPresentationConfig(sessionData, menuConfig);
            BuildTree();
        }

        private void StartSelectedProgram()
        {
            if (lvItems.SelectedItems.Count > 0)
            {
                StartProgram((MenufileItem)lvItems.SelectedItems[0].Tag);
            }
        }

        /// <summary>
        /// Starts the program in a new client logged on with this session and puts it at the top of
        /// the recent programs, which are kept at once.
        /// </summary>
        private void StartProgram(MenufileItem item)
        {
            logger.DebugFormat("Das Programm {0} wird aus dem Menu gestartet...", item.Program);
            try
            {
                // The command joins program, mode and index with hyphens; for example, ABC, 1 and
                // X give "DIASPGM ABC-1-X-".
                ResourceProvider.ExecuteCommand(sessionData, "DIASPGM " + item.Program + "-" + item.ProgramMode + "-" + item.Ubidx + "-");
            }
            catch (Exception ex)
            {
                logger.DebugException(ex, "Das Programm konnte nicht gestartet werden.");
                MessageBox.Show(FindForm(), "Das Programm " + item.Beschreibung + " konnte nicht gestartet werden." + Environment.NewLine + ex.Message, "ELVAZO Network Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A failed start leaves the recent programs unchanged.
                return;
            }
            // The recent items read back from the registry hold the index padded to 28 characters.
            var padded = new MenufileItem { Program = item.Program, ProgramMode = item.ProgramMode, Ubidx = item.Ubidx?.PadExactRight(28) };
            // Drops earlier copies, whether stored as is or padded, then puts this item first.
            var recents = presentationConfig.MenuRecents.Where(x => !x.Equals(item) && !x.Equals(padded)).ToList();
            recents.Insert(0, item);
            presentationConfig.MenuRecents = recents.ToArray();
            ResourceProvider.VB6WriteMenuMaskPresentationConfig(sessionData, menuConfig);
            BuildTree();
            if (menuConfig.AutoHide)
            {
                // Minimizes the window holding the menu once the program has started.
                FindForm().WindowState = FormWindowState.Minimized;
            }
        }

        /// <summary>
        /// A program dragged out of the menu becomes a shell link that starts it.
        /// </summary>
        private void DragShellLink(MenufileItem item)
        {
            var link = ResourceProvider.CreateShellLinkFromMenufileItemInTemp(sessionData, item);
            // DoDragDrop blocks until the drop ends; the link file is offered as a file to copy.
            DoDragDrop(new DataObject(DataFormats.FileDrop, new[] { link }), DragDropEffects.Copy);
        }
    }
}

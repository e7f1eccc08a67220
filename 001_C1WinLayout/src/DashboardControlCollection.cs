/*
 * Keeps a dashboard's item list in step with the child panels of a WinForms control, and supplies
 * the panel helpers used around it. DashboardControlCollection rebuilds its items from the host
 * control's Controls in Populate, which clears Dirty, and writes Add, Insert, Remove and Clear
 * straight back to those Controls, setting Dirty after each change and reporting removals to the
 * helper. DashboardLayoutControlCollection places any non-panel control added to the flow layout
 * control inside a new item container and raises designer change notifications. ToolIconBox and
 * CaptionPanel give an item container either a lone tool-icon button or a caption strip with
 * maximize/restore and tool buttons; CaptionPanel moves sibling controls down by its height and
 * back up when removed. DashboardControlItem reads and writes its caption through the helper's
 * item properties.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace C1.Win.Layout
{
    /// <summary>
    /// Because Control.Controls collection is live, we need to snapshot it when reading layout for persisting and doing theme changing
    /// </summary>
    internal class DashboardControlCollection : DashboardCollection
    {
        /// <summary>
        /// All three come from the helper once, at construction: the helper supplies ids, the
        /// layout creates containers, and the control's Controls hold one Panel per item.
        /// </summary>
        protected ControlLayoutHelper _helper;
        protected ILayout _layout;
        protected Control _control;

        internal DashboardControlCollection(ControlLayoutHelper helper)
        {
            _helper = helper;
            _layout = helper.Layout;
            _control = helper.Control;
        }

        /// <summary>
        /// Rebuilds the item list from the host control's children in their current order. Every
        /// child must be a Panel and every id must be unique; either violation throws from inside
        /// the loop.
        /// </summary>
        internal override void Populate()
        {
            Dirty = false;
            _items.Clear();
            foreach (Control child in _control.Controls)
            {
                var childPanel = child as Panel;
                if (childPanel == null)
                {
                    throw new NotChildContainerException();
                }
                var name = _helper.GetId(childPanel);

                if (this[name] != null)
                {
                    throw new DuplicateNameException();
                }

                // Each item uses the panel as its container and the panel's own Controls as its
                // items.
                DashboardItem item = new DashboardControlItem(_helper, child, name, child.Controls);
                _items.Add(item);
            }
        }

        /// <summary>
        /// Builds a panel holding the given controls and appends it to the host; the return value
        /// is whatever the id lookup yields after the panel has been added.
        /// </summary>
        public override DashboardItem Add(string id, IList items)
        {
            var child = CreatePanel(id, items);
            _control.Controls.Add(child);
            Dirty = true;
            return this[id];
        }

        public override void Clear()
        {
            // Ids are collected before the host is emptied, then handed to the helper once the
            // removal is done.
            string[] ids = this.Select(item => item.Id).ToArray();
            ControlLayoutHelper.Clear(_control);
            Dirty = true;
            _helper.ItemsRemoved(ids);
        }

        /// <summary>
        /// Adding appends the panel at the end, then SetChildIndex moves it to the index of the
        /// existing item's panel, pushing that panel one place later. Example: with the existing
        /// panel at index 2 of five, the new panel is added at 5 and moved to 2, and the existing
        /// one becomes 3.
        /// </summary>
        public override void InsertBefore(string id, DashboardItem newItem)
        {
            DashboardItem existingItem = this[id];
            if (existingItem == null)
            {
                throw new NameNotFoundException();
            }
            var panel = GetPanel(newItem);
            _control.Controls.Add(panel);
            _control.Controls.SetChildIndex(panel, _control.Controls.GetChildIndex(existingItem.ItemContainer as Control));
            Dirty = true;
        }

        /// <summary>
        /// Same steps as InsertBefore but aiming one index past the existing panel: with the
        /// existing panel at 2, the new one lands at 3.
        /// </summary>
        public override void InsertAfter(string id, DashboardItem newItem)
        {
            DashboardItem existingItem = this[id];
            if (existingItem == null)
            {
                throw new NameNotFoundException();
            }
            var panel = GetPanel(newItem);
            _control.Controls.Add(panel);
            _control.Controls.SetChildIndex(panel, _control.Controls.GetChildIndex(existingItem.ItemContainer as Control) + 1);
            Dirty = true;
        }

        /// <summary>
        /// Returns false without touching the host when the id is unknown; otherwise detaches the
        /// panel and notifies the helper with that single id.
        /// </summary>
        public override bool Remove(string id)
        {
            DashboardItem existingItem = this[id];
            if (existingItem != null)
            {
                _control.Controls.Remove(existingItem.ItemContainer as Control);
                Dirty = true;
                _helper.ItemsRemoved(id);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks the layout for a container for the id, empties it, then moves the given items into
        /// it; each item must be a Control, since Cast throws on anything else.
        /// </summary>
        private Control CreatePanel(string id, IList items)
        {
            var panel = _layout.CreateItemContainer(id) as Panel;
            ControlLayoutHelper.Clear(panel);
            panel.Controls.AddRange(items.Cast<Control>().ToArray());
            return panel;
        }

        /// <summary>
        /// Reuses the panel of an item already in the list, such as one returned by Add, so
        /// inserting it moves that panel rather than building another. An unlisted item whose id
        /// matches a listed one throws; any other item gets a new panel built from its Items.
        /// </summary>
        private Control GetPanel(DashboardItem newItem)
        {
            Control panel = null;
            if (_items.Contains(newItem))
            {
                // if dbi was created before, like with Add(), just move it
                panel = newItem.ItemContainer as Control;
            }
            else if (this[newItem.Id] != null)
            {
                throw new DuplicateNameException();
            }
            if (panel == null)
            {
                panel = CreatePanel(newItem.Id, newItem.Items);
            }
            return panel;
        }

    }

    /// <summary>
    /// Controls collection for the flow layout control. Panels are added directly; any other
    /// control is placed inside an item container the layout creates for a new GUID id.
    /// </summary>
    internal class DashboardLayoutControlCollection : Control.ControlCollection
    {
        internal DashboardLayoutControlCollection(DashboardFlowLayoutControl owner) : base(owner) 
        {
        }

        /// <summary>
        /// Layout that owns the flow control; it creates the wrapping containers.
        /// </summary>
        private ILayout Layout
        {
            get { return ((DashboardFlowLayoutControl)Owner).OwnerLayout; }
        }

        public override void Add(Control value)
        {
            var site = Owner.Site;
            // The change service exists only when the owner is sited, as in a designer; elsewhere
            // every notification below is skipped.
            IComponentChangeService changeService = (site != null) ? (IComponentChangeService)site.GetService(typeof(IComponentChangeService)) : null;
            if (value is Panel)
            {
                if (changeService != null)
                    changeService.OnComponentChanging(value, null);
                base.Add(value);
            }
            else
            {
                // auto wrap control in panel if not a panel
                var child = (Control)Layout.CreateItemContainer(Guid.NewGuid().ToString());
                if (changeService != null)
                    changeService.OnComponentChanging(value, null);
                child.Controls.Add(value);
                // The first LocationChanged after wrapping puts the control at (10, 10) inside its
                // container and unsubscribes the handler, so later moves are left alone.
                value.LocationChanged += Value_LocationChanged;

                // Under a designer, control types listed in DockFillTypes fill the container;
                // otherwise the container grows to fit the control plus padding. Example: a 100x40
                // control with padding 3 on each side needs 106x46, so a smaller container is
                // enlarged to that and a larger one keeps its size.
                if (site != null && ControlLayoutHelper.DockFillTypes.Contains(value.GetType()))
                {
                    value.Dock = DockStyle.Fill;
                }
                else
                {
                    var itemWidth = value.Width + child.Padding.Horizontal;
                    var itemHeight = value.Height + child.Padding.Vertical;

                    if (child.Width < itemWidth)
                        child.Width = itemWidth;
                    if (child.Height < itemHeight)
                        child.Height = itemHeight;
                }
            }

            // Pairs with the OnComponentChanging raised in whichever branch ran.
            if (changeService != null)
                changeService.OnComponentChanged(value, null, null, null);
        }

        private void Value_LocationChanged(object sender, EventArgs e)
        {
            (sender as Control).LocationChanged -= Value_LocationChanged;
            (sender as Control).Location = new Point(10, 10);
        }
    }

    /// <summary>
    /// Borderless 16x16 button showing the theme's tool icon; clicking it opens the helper's
    /// tool-icon menu at the button's top-left corner.
    /// </summary>
    internal class ToolIconBox : Button
    {
        /// <summary>
        /// Gap in pixels between the icon and the edges of the parent's display rectangle.
        /// </summary>
        const int Offset = 5;

        /// <summary>
        /// Parents the button but leaves location and anchor to the caller. The menu is fetched
        /// anew on each click, and nothing is shown when the helper returns null.
        /// </summary>
        internal static Control CreateBox(Control parent, ControlLayoutHelper helper)
        {
            var iconBox = new ToolIconBox
            {
                BackgroundImage = helper.Theme.ItemContainer.ToolIcon,
                Parent = parent,
                Size = new Size(16, 16),
                BackgroundImageLayout = ImageLayout.Zoom
            };
            iconBox.FlatStyle = FlatStyle.Flat;
            iconBox.FlatAppearance.BorderSize = 0;
            iconBox.Click += (s,e) =>
            {
                helper.GetContextMenuForToolIcon()?.Show(iconBox, new Point(0, 0));
            };
            return iconBox;
        }

        /// <summary>
        /// Containers with a caption return at once, as CaptionPanel carries its own tool icon.
        /// When the theme has no icon or the option is None, nothing is added and any existing icon
        /// is left in place.
        /// </summary>
        internal static void Create(Control parent, ControlLayoutHelper helper)
        {
            if (helper.HasCaption(parent))
            {
                return;
            }
            var itemContainerStyle = helper.Theme.ItemContainer;
            var options = helper.Options;

            if (itemContainerStyle.ToolIcon != null && options.ToolIconAppearance != ToolIconAppearance.None)
            {
                Control toolIconBox = null;
                // Keeps the first ToolIconBox found and disposes any further ones.
                foreach (Control child in parent.Controls)
                {
                    if (child is ToolIconBox)
                    {
                        if (toolIconBox == null)
                        {
                            toolIconBox = child;
                        }
                        else // remove dup
                        {
                            child.Parent = null;
                            child.Dispose();
                        }
                    }
                }
                
                if (toolIconBox == null)
                {
                    toolIconBox = CreateBox(parent, helper);
                    // Corners come from the display rectangle inset by Offset; right and bottom
                    // also subtract the icon size. Example: a 200x100 display rectangle at the
                    // origin gives right 200 - 16 - 5 = 179 and bottom 100 - 16 - 5 = 79.
                    var top = parent.DisplayRectangle.Top + Offset;
                    var left = parent.DisplayRectangle.Left + Offset;
                    var bottom = parent.DisplayRectangle.Bottom - toolIconBox.Height - Offset;
                    var right = parent.DisplayRectangle.Right - toolIconBox.Width - Offset;

                    // The anchor matches the chosen corner so the icon stays there when the parent
                    // resizes. An icon that already existed keeps its old position even if the
                    // option has changed.
                    switch (options.ToolIconAppearance)
                    {
                        case ToolIconAppearance.UpperLeft:
                            toolIconBox.Location = new Point(left, top);
                            toolIconBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                            break;
                        case ToolIconAppearance.UpperRight:
                            toolIconBox.Location = new Point(right, top);
                            toolIconBox.Anchor = AnchorStyles.Top| AnchorStyles.Right;
                            break;
                        case ToolIconAppearance.LowerLeft:
                            toolIconBox.Location = new Point(left, bottom);
                            toolIconBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                            break;
                        case ToolIconAppearance.LowerRight:
                            toolIconBox.Location = new Point(right, bottom);
                            toolIconBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                            break;
                    }
                }
                // Puts the icon on top of the container's other children in z-order.
                toolIconBox.BringToFront();
            }
        }

        /// <summary>
        /// Looks only at direct children and returns the first ToolIconBox, or null.
        /// </summary>
        internal static Control GetToolIcon(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (child is ToolIconBox)
                {
                    return child;
                }
            }
            return null;
        }
        /// <summary>
        /// Removes and disposes the first icon found; duplicates are cleared by Create.
        /// </summary>
        internal static void Remove(Control parent)
        {
            var child = GetToolIcon(parent);
            if (child != null)
            {
                child.Parent = null;
                child.Dispose();
            }
        }
    }

    /// <summary>
    /// Top-docked strip that draws the item's caption, with a maximize/restore button and a tool
    /// icon at its right edge that appear only after ShowIcons. It moves sibling controls down by
    /// its height and tracks the total shift so Remove can undo it.
    /// </summary>
    internal class CaptionPanel : Panel
    {
        internal Styles.DashboardTheme Theme { get; set; }
        /// <summary>
        /// Last measured caption size; empty until OnLayout runs with a parent, and used by
        /// OnPaintBackground to centre the text vertically.
        /// </summary>
        private SizeF _textSize = SizeF.Empty;
        /// <summary>
        /// Set while Height changes or the panel leaves its parent, so the layout passes those
        /// trigger do not shift siblings again.
        /// </summary>
        private bool _suppressMoving;
        /// <summary>
        /// Total pixels the siblings have been moved down by this panel.
        /// </summary>
        private int _moved;
        private Button _maxRestButton;
        private Control _toolIcon;
        private ControlLayoutHelper _helper;

        /// <summary>
        /// Both buttons sit at the top padding and are anchored top-right; MakeMaximized(false)
        /// then sets the maximize image and handler and hides both buttons.
        /// </summary>
        internal CaptionPanel(ControlLayoutHelper helper)
        {
            _helper = helper;
            Padding = new Padding(3);
            _toolIcon = ToolIconBox.CreateBox(this, helper);
            _toolIcon.Visible = false;
            _toolIcon.Anchor = AnchorStyles.Top| AnchorStyles.Right;

            _maxRestButton = new Button();
            _maxRestButton.FlatStyle = FlatStyle.Flat;
            _maxRestButton.FlatAppearance.BorderSize = 0;
            _maxRestButton.Visible = false;
            _maxRestButton.Size = new Size(16, 16);
            _maxRestButton.BackgroundImageLayout = ImageLayout.Zoom;
            _maxRestButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _maxRestButton.Parent = this;

            _maxRestButton.Top = Padding.Top;
            _toolIcon.Top = Padding.Top;

            _toolIcon.Left = Width - _toolIcon.Width - Padding.Right;
            MakeMaximized(false);
        }

        /// <summary>
        /// Returns null for sited containers, so no caption is added at design time, and for
        /// containers without a caption, whose caption panels are removed. Otherwise keeps one
        /// CaptionPanel, removing extras, or creates one.
        /// </summary>
        internal static Control Create(Control itemContainer, ControlLayoutHelper helper)
        {
            if (itemContainer.Site != null)
            {
                return null;
            }
            if (!helper.HasCaption(itemContainer))
            {
                RemoveCaptionPanel(itemContainer);
                return null;
            }
            CaptionPanel panel = null;
            // Walks a copy, as Remove detaches children from the collection.
            foreach (Control child in itemContainer.Controls.Cast<Control>().ToArray())
            {
                if (child is CaptionPanel)
                {
                    if (panel == null)
                    {
                        panel = child as CaptionPanel;
                    }
                    else // remove dup
                    {
                        (child as CaptionPanel).Remove();
                    }
                }
            }
            if (panel == null)
            {
                // Starting at height 0 makes the first OnLayout see a height change and shift the
                // siblings by the full caption height.
                panel = new CaptionPanel(helper) { Dock = DockStyle.Top, Height = 0, Theme = helper.Theme };
                panel.Parent = itemContainer;
                // WinForms docks controls from the back of the z-order first, so sending it back
                // lets it claim the top edge ahead of other docked siblings.
                panel.SendToBack();
                panel.OnLayout(new LayoutEventArgs(panel, null)); // call OnLayout to make sure it gets last control/size update
                panel.Invalidate(true); // need to have paint redone if one is disposed
            }
            return panel;
        }

        internal static CaptionPanel GetCaptionPanel(Control control)
        {
            if (control == null) // seems to be needed, even for root control being passed;  root of split area, etc
            {
                return null;
            }
            foreach (Control child in control.Controls)
            {
                if (child is CaptionPanel)
                {
                    return child as CaptionPanel;
                }
            }
            return null;
        }
        /// <summary>
        /// Both handlers are detached first, so exactly one is attached after any number of calls.
        /// Normally maximize sits left of the tool icon's slot; when maximized the restore button
        /// takes the rightmost slot and the tool icon is hidden. Example: width 200, padding 3 and
        /// 16px buttons give restore at 181 and maximize at 165.
        /// </summary>
        internal void MakeMaximized(bool maximized)
        {
            _maxRestButton.Click -= this.Maximize_Click;
            _maxRestButton.Click -= this.Restore_Click;
            // Mono drops the anchoring of buttons whose handles are created while they are hidden,
            // so the tool icon is put against the right padding edge anew.
            _toolIcon.Left = Width - _toolIcon.Width - Padding.Right;
            if (maximized)
            {
                _maxRestButton.BackgroundImage = Properties.Resources.Restore;
                _maxRestButton.Left = Width - _maxRestButton.Width - Padding.Right;
                _maxRestButton.Click += this.Restore_Click;
                _toolIcon.Visible = false;
            }
            else
            {
                _maxRestButton.BackgroundImage = Properties.Resources.Maximize;
                _maxRestButton.Left = Width - _maxRestButton.Width - _toolIcon.Width - Padding.Right;
                _maxRestButton.Click += this.Maximize_Click;
                HideIcons();
            }
        }

        internal void ShowIcons()
        {
            _maxRestButton.Visible = true;
            _toolIcon.Visible = true;
        }

        internal void HideIcons()
        {
            _maxRestButton.Visible = false;
            _toolIcon.Visible = false;
        }

        private void Maximize_Click(object sender, EventArgs e)
        {
            // Maximizes the item container that hosts this caption.
            _helper.Maximize(this.Parent);
        }

        private void Restore_Click(object sender, EventArgs e)
        {
            _helper.Restore();
        }

        private void Remove()
        {
            // Undoes the shift OnLayout applied, moving siblings back up by as much as they were
            // moved down before the panel leaves the parent.
            MoveControls(this.Parent, -_moved);
            // The detach below raises layout, and the flag keeps that pass from shifting siblings
            // again.
            _suppressMoving = true;
            Parent = null;
            _suppressMoving = false;
            Dispose();
        }

        /// <summary>
        /// Adds diff to _moved and to the Top of every sibling except this panel and tool icons;
        /// layout is suspended so all moves apply in one pass. A zero diff returns before touching
        /// anything.
        /// </summary>
        private void MoveControls(Control parent, int diff)
        {
            if (diff == 0)
            {
                return;
            }
            _moved += diff;
            parent.SuspendLayout();
            foreach (Control control in parent.Controls)
            {
                if (control != this && !(control is ToolIconBox))
                {
                    control.Top += diff;
                }
            }
            parent.ResumeLayout();
        }

        internal static void RemoveCaptionPanel(Control control)
        {
            // Copies the children first, since each Remove detaches a panel from the collection
            // being walked.
            foreach (Control child in control.Controls.Cast<Control>().ToArray())
            {
                if (child is CaptionPanel)
                {
                    (child as CaptionPanel).Remove();
                }
            }
        }

        /// <summary>
        /// Measures the caption in the parent's font and takes the taller of text plus padding and
        /// button plus padding. Example: 13px-high text with padding 3 gives 19, but a 16px button
        /// gives 22, so 22 is used.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Parent == null)
            {
                return;
            }
            using (var gfx = this.CreateGraphics())
            {
                _textSize = gfx.MeasureString(_helper.GetItemProperties(this.Parent)?.Caption, Parent.Font);
            }
            var requestedHeight = (int)_textSize.Height + Padding.Top + Padding.Bottom;
            var buttonHeight = _maxRestButton.Height + Padding.Top + Padding.Bottom;
            if (requestedHeight < buttonHeight)
            {
                requestedHeight = buttonHeight;
            }
            // Mono lays the panel out as soon as it gets a parent, before docking has placed it, so
            // a later change of Top also moves the siblings.
            if (Height != requestedHeight || requestedHeight + Top != _moved)
            {
                // Setting Height re-enters OnLayout; the flag makes that nested pass skip the
                // shift.
                if (!_suppressMoving)
                {
                    _suppressMoving = true;
                    // MoveControls shifts every sibling except this panel and the tool icon so that
                    // they are moved down by the new height plus this panel's top in all. For
                    // example, growing to 22 at Top 0 pushes the other children down by 22, so
                    // content stays below the caption.
                    MoveControls(Parent, requestedHeight + Top - _moved);
                    Height = requestedHeight;
                    _suppressMoving = false;
                }
            }
        }

        /// <summary>
        /// Fills the whole panel with BackColor and draws the caption at the left padding, centred
        /// vertically once measured and at the top padding before that. Example: height 22 and text
        /// height 13 give y = (22 - 13) / 2 = 4.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (Parent != null)
            {
                var yPos = _textSize.IsEmpty ? Padding.Top : (Height - (int)_textSize.Height) / 2;
                using (var backbrush = new SolidBrush(BackColor))
                {
                    e.Graphics.FillRectangle(backbrush, new Rectangle(0, 0, Width, Height));
                }
                using (var brush = new SolidBrush(ForeColor))
                {
                    e.Graphics.DrawString(_helper.GetItemProperties(Parent)?.Caption, Font, brush, new Point(Padding.Left, yPos));
                }
            }

        }
    }

    // ItemContainerProperties contains itemcontainer properties; here we get additional support for dashboard specific stuff
    internal class DashboardControlItem : DashboardItem
    {
        private ControlLayoutHelper _helper;

        /// <summary>
        /// The base item gets the helper's layout; the helper is kept for caption access.
        /// </summary>
        public DashboardControlItem(ControlLayoutHelper helper, object itemContainer, string id, IList items) : base(helper.Layout, itemContainer, id, items)
        {
            _helper = helper;
        }

        /// <summary>
        /// Caption is not stored on the item: reading asks the helper for the container's
        /// properties and yields null when there are none. Setting writes a new
        /// ItemContainerProperties carrying only the caption, and is dropped when there is no
        /// container.
        /// </summary>
        public override string Caption
        {
            get { return _helper.GetItemProperties(ItemContainer)?.Caption; }
            set
            {
                if (ItemContainer != null)
                {
                    _helper.SetItemProperties(ItemContainer, new ItemContainerProperties { Caption = value });
                }
            }
        }
    }
}

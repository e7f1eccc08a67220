using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using C1.Win.C1Themes.Shared;
using C1.Win.Layout.Localization;
using C1.Win.Layout.Styles;
using C1.Win.Layout.Utils;

namespace C1.Win.Layout
{
    /// <summary>
    /// The ProvideProperty attributes add Id and Caption as extender properties on other
    /// components; GetId/SetId and GetCaption/SetCaption serve their values, and they are offered
    /// only where CanExtend returns true.
    /// </summary>
    [C1.Util.Licensing.C1AboutName("C1.Win.Layout.C1DashboardLayout")]
    [LicenseProvider(typeof(LicenseProvider))]
    [C1Description("C1DashboardLayout", "The C1DashboardLayout is a layout control that lets you design dynamic screens and dashboards.")]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(C1DashboardLayout), "DashboardLayout.png")]
    [Designer("C1.Win.Layout.Design.DashboardParentControlDesigner, C1.Win.DashboardLayout.4.Design, Version=4.0.20182.314, Culture=neutral, PublicKeyToken=79882d576c6336da")]
    [ProvideProperty("Id", typeof(object))]
    [ProvideProperty("Caption", typeof(object))]
    public class C1DashboardLayout : Control, IExtenderProvider, ISupportInitialize, IC1ThemeControl
    {
        /// <summary>
        /// Window message codes compared with Message.Msg in PreFilterMessage; only these four
        /// mouse messages drive hover, drag and resize handling, and every other message passes
        /// through untouched.
        /// </summary>
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_MOUSELEAVE = 0x02A3;

        private LayoutType _layoutType;
        /// <summary>
        /// The active layout; Items, Maximize, Restore and all mouse handling go through it, and it
        /// is null when CreateLayoutControl gets a layout type with no built-in layout.
        /// </summary>
        private ILayout _layout;
        /// <summary>
        /// One instance of each built-in layout lives as long as the control; switching LayoutType
        /// moves items between these instances rather than creating new layouts.
        /// </summary>
        private ILayout _flowLayout;
        private ILayout _gridLayout;
        private ILayout _splitLayout;
        /// <summary>
        /// The built-in layouts in flow, grid, split order; Add, Remove, Synchronize, GetId, SetId
        /// and CanExtend walk this list, so a container is looked up in every built-in layout, not
        /// just the active one.
        /// </summary>
        private List<ILayout> _layouts;
        private MessageFilter _messageFilter;
        /// <summary>
        /// Container the pointer was over at the previous processed message; comparing it with the
        /// current one decides when to deselect the old container and select the new one.
        /// </summary>
        private object _lastItemContainer;
        private bool _leftButtonDown;
        /// <summary>
        /// Bounds of the pressed container taken at button-down; drag and resize offsets are
        /// applied to this snapshot rather than to the live bounds, so movement is not added twice.
        /// </summary>
        private Rectangle _lastRect;
        /// <summary>
        /// Kind of gesture allowed at the press point (move, one or more resize edges, or none),
        /// fixed at button-down and read on each later move until release.
        /// </summary>
        private DragType _dragType;
        /// <summary>
        /// _lastMouse is the client point at button-down and is the origin for drag offsets;
        /// _prevMouse is the last screen position seen and is used to drop WM_MOUSEMOVE messages
        /// that carry no movement.
        /// </summary>
        private Point _lastMouse;
        private Point _prevMouse;
        /// <summary>
        /// Container being moved while the drag image is shown; PreFilterMessage also accepts
        /// messages aimed at it, and the release path uses it for the final placeholder call.
        /// </summary>
        private object _draggedItemContainer;
        /// <summary>
        /// _initializing and _updating both make Add, Remove and Synchronize do nothing; _updating
        /// also stops re-entry when a layout raises a callback while another layout is being
        /// changed.
        /// </summary>
        private bool _initializing;
        private bool _updating;
        /// <summary>
        /// Container under the pointer at the last filtered mouse message; GetSelectedItem reads
        /// it.
        /// </summary>
        private object _itemContainer;
        private ThemeProvider _themeProvider;
        private DashboardXmlSaveService _saveService;
        private DashboardXmlLoadService _loadService;
        /// <summary>
        /// Floating semi-transparent form that shows a snapshot of the dragged container while the
        /// mouse moves.
        /// </summary>
        private DragPanel _dragPanel = new DragPanel();
        private List<object> _itemContainers = new List<object>();
        /// <summary>
        /// True only until the constructor finishes, so DisplayRectangle applies its 10-pixel inset
        /// while the layouts are first attached.
        /// </summary>
        private bool _creating = true;

        /// <summary>
        /// When true, Add, Remove and Synchronize return at once, so layout changes are not
        /// mirrored into the other layouts.
        /// </summary>
        internal bool Undoing { get; set; }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1Description("C1DashboardLayout.Options", "Gets or sets DashboardLayout options.")]
        [C1Category("Layout")]
        public DashboardOptions Options { get; } = new DashboardOptions();

        /// <summary>
        /// Builds the three built-in layouts and gives each the same callbacks, options and theme,
        /// so a change in one layout can be mirrored into the others. LayoutType is assigned only
        /// after this wiring, because CreateLayoutControl attaches and parents one of the layouts.
        /// _creating is cleared last, so DisplayRectangle keeps its inset throughout construction.
        /// </summary>
        public C1DashboardLayout()
        {
            Width = 500;
            Height = 300;
            _saveService = new DashboardXmlSaveService(this);
            _loadService = new DashboardXmlLoadService(this);
            _themeProvider = new ThemeProvider();
            _themeProvider.PropertyChanged += _themeProvider_PropertyChanged;
            _flowLayout = new FlowLayout();
            _gridLayout = new GridLayout();
            _splitLayout = new SplitLayout();
            _layouts = new List<ILayout>() { _flowLayout, _gridLayout, _splitLayout };
            foreach (ILayout layout in _layouts)
            {
                // Each callback receives the layout that raised it, which lets Add, Remove and
                // Synchronize skip the sender.
                layout.SetDelegates(new AddRemoveItemContainerDelegate(Add), new AddRemoveItemContainerDelegate(Remove), new SynchronizeItemContainerDelegate(Synchronize));
                layout.UseOptions(Options);
                layout.UseTheme(Styles);
            }
            LayoutType = LayoutType.Split;
            UpdateStyle();
            _creating = false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FlowLayoutPanel FlowLayoutControl
        {
            get
            {
                return _flowLayout.Container as FlowLayoutPanel;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TableLayoutPanel GridLayoutControl
        {
            get
            {
                return _gridLayout.Container as TableLayoutPanel;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1.Win.C1SplitContainer.C1SplitContainer SplitLayoutControl
        {
            get
            {
                return _splitLayout.Container as C1.Win.C1SplitContainer.C1SplitContainer;
            }
        }

        [Browsable(false)]
        public DashboardCollection Items
        {
            get
            {
                return _layout.Items;
            }
        }

        [C1Description("C1DashboardLayout.LayoutType", "Gets or sets current LayoutType.")]
        [C1Category("Layout")]
        public LayoutType LayoutType
        {
            get
            {
                return _layoutType;
            }
            // Custom cannot be assigned directly, and once AttachToLayout has set Custom every
            // later assignment is ignored. For a real change the hosted control is rebuilt first
            // and the field is updated only afterwards.
            set
            {
                if (value == LayoutType.Custom || _layoutType == LayoutType.Custom)
                    return;
                if (_layoutType != value)
                {
                    CreateLayoutControl(value);
                    _layoutType = value;
                }
            }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [C1Description("C1DashboardLayout.Styles", "Gets or sets  DashboardLayout styles.")]
        [C1Category("Appearance")]
        public DashboardTheme Styles
        {
            get
            {
                return _themeProvider.CurrentTheme as DashboardTheme;
            }
        }

        /// <summary>
        /// The designer writes Styles only when the current theme differs from its default;
        /// ResetStyles restores that default.
        /// </summary>
        protected bool ShouldSerializeStyles()
        {
            return !_themeProvider.CurrentTheme.IsDefault;
        }

        protected void ResetStyles()
        {
            _themeProvider.CurrentTheme.Reset();
        }

        /// <summary>
        /// Replaces the active layout with a caller-supplied one and sets LayoutType to Custom,
        /// after which the LayoutType setter ignores changes. Options and theme are applied between
        /// BeginInit and EndInit, existing child controls are removed, and the callbacks are wired.
        /// The layout is not added to the list of built-in layouts, so GetId, SetId and
        /// synchronization still walk only those.
        /// </summary>
        public void AttachToLayout(ILayout layout)
        {
            if (_layout != layout)
            {
                _layout = layout;
                _layout.BeginInit();
                _layout.UseOptions(Options);
                _layout.UseTheme(Styles);
                _layoutType = LayoutType.Custom;
                Controls.Clear();
                _layout.SetParent(this, true);
                _layout.SetDelegates(new AddRemoveItemContainerDelegate(Add), new AddRemoveItemContainerDelegate(Remove), new SynchronizeItemContainerDelegate(Synchronize));
                _layout.EndInit();
            }
        }

        /// <summary>
        /// File.Create overwrites any existing file, and the using block closes the stream even if
        /// saving throws.
        /// </summary>
        public void SaveLayout(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            {
                SaveLayout(stream);
            }
        }

        public void SaveLayout(Stream stream)
        {
            _saveService.SaveLayout(stream);
        }

        /// <summary>
        /// A missing file throws from File.OpenRead before the load service runs; the stream is
        /// closed after loading either way.
        /// </summary>
        public void LoadLayout(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                LoadLayout(stream);
            }
        }

        public void LoadLayout(Stream stream)
        {
            _loadService.LoadLayout(stream);
        }

        /// <summary>
        /// Finds, in the active layout's Items, the item whose id matches the container found under
        /// the pointer at the last filtered mouse message.
        /// </summary>
        public DashboardItem GetSelectedItem()
        {
            return Items[GetId(_itemContainer)];
        }

        /// <summary>
        /// A null item is ignored; otherwise the active layout maximizes the item's container, and
        /// Restore reverses it.
        /// </summary>
        public void Maximize(DashboardItem item)
        {
            if (item == null)
                return;
            _layout.Maximize(item.ItemContainer);
        }

        public void Restore()
        {
            _layout.Restore();
        }

        [C1Description("C1DashboardLayout.Id", "Gets or sets Id for ItemContainer instance.")]
        [C1Category("C1DashboardLayout")]
        public string GetId(object itemContainer)
        {
            foreach (ILayout layout in _layouts)
            {
                string id = layout.GetId(itemContainer);
                if (id != null)
                    return id;
            }
            return null;
        }

        /// <summary>
        /// Only layouts that recognize the object as one of their item containers receive the new
        /// id.
        /// </summary>
        public void SetId(object itemContainer, string id)
        {
            foreach (ILayout layout in _layouts)
            {
                if (layout.IsItemContainer(itemContainer))
                    layout.SetId(itemContainer, id);
            }
        }

        [C1Description("C1DashboardLayout.Caption", "Gets or sets Caption for ItemContainer instance.")]
        [C1Category("C1DashboardLayout")]
        public string GetCaption(object itemContainer)
        {
            foreach (ILayout layout in _layouts)
            {
                ItemContainerProperties properties = layout.GetItemProperties(itemContainer);
                if (properties != null)
                    return properties.Caption;
            }
            return null;
        }

        /// <summary>
        /// Every built-in layout is handed a fresh properties object that holds only the caption.
        /// </summary>
        public void SetCaption(object itemContainer, string caption)
        {
            foreach (ILayout layout in _layouts)
            {
                layout.SetItemProperties(itemContainer, new ItemContainerProperties() { Caption = caption });
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ShowAboutBox()
        {
            C1.Util.Licensing.ProviderInfo.ShowAboutBox(this);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Color BackColor
        {
            // The getter reports the theme color that UpdateStyle writes through base.BackColor;
            // the setter discards every value, so the theme stays the only source of the
            // background.
            get
            {
                return base.BackColor;
            }
            set
            {
            }
        }

        /// <summary>
        /// While constructing, or when sited on a design surface, children are laid out inside a
        /// 10-pixel inset on each side, which leaves room for the hatched border drawn in
        /// OnPaintBackground. For example, a 500 by 300 area yields a rectangle at (10,10) sized
        /// 480 by 280. Otherwise the whole client rectangle is used.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                if (_creating || Site != null)
                {
                    Rectangle rect = base.DisplayRectangle;
                    return new Rectangle(10, 10, rect.Width - 20, rect.Height - 20);
                }
                return ClientRectangle;
            }
        }

        /// <summary>
        /// On a design surface only, a 15-pixel hatched pen is drawn along the client rectangle;
        /// the pen is centred on the edge, so roughly half its width lands inside the 10-pixel
        /// inset.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
            if (Site != null)
            {
                using (Brush brush = new HatchBrush(HatchStyle.ForwardDiagonal, ForeColor, BackColor))
                using (Pen pen = new Pen(brush, 15f))
                {
                    pevent.Graphics.DrawRectangle(pen, ClientRectangle);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Installs an application-wide message filter once the handle exists, so mouse messages
        /// aimed at child controls inside item containers reach PreFilterMessage before those
        /// children process them; OnHandleDestroyed removes it.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _messageFilter = new MessageFilter(new MessageFilter.PreFilterMessageDelegate(PreFilterMessage));
            Application.AddMessageFilter(_messageFilter);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            Application.RemoveMessageFilter(_messageFilter);
        }

        private void _themeProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateStyle();
        }

        /// <summary>
        /// Copies the theme's common padding, margins and back color onto the control, then lets
        /// each built-in layout restyle itself; it runs from the constructor and on every theme
        /// property change.
        /// </summary>
        private void UpdateStyle()
        {
            CommonStyle common = (_themeProvider.CurrentTheme as DashboardTheme).Common;
            Padding = new Padding(common.Padding.Left, common.Padding.Top, common.Padding.Right, common.Padding.Bottom);
            Margin = new Padding(common.Margins.Left, common.Margins.Top, common.Margins.Right, common.Margins.Bottom);
            base.BackColor = common.BackColor;
            foreach (ILayout layout in _layouts)
            {
                layout.UpdateStyle();
            }
        }

        /// <summary>
        /// Runs for messages in the application's message loop. It ignores all but the four mouse
        /// messages, does nothing in design mode, then climbs the parent chain from the target
        /// window and handles the message only if it belongs to this control, the dragged container
        /// or the drag panel. Every path returns false, so the target window still receives the
        /// message.
        /// </summary>
        internal bool PreFilterMessage(ref Message m)
        {
            if (!new int[] { WM_MOUSEMOVE, WM_LBUTTONDOWN, WM_LBUTTONUP, WM_MOUSELEAVE }.Contains(m.Msg))
                return false;
            if (DesignMode)
                return false;

            Control control = Control.FromHandle(m.HWnd);
            // The dragged container and the drag panel are checked too, because during a drag the
            // pointer sits over the floating panel form, which is not a child of this control.
            while (control != null && control != this && control != _draggedItemContainer && control != _dragPanel)
            {
                control = control.Parent;
            }
            if (control == null)
                return false;

            // The point comes from the current screen mouse position rather than from the message
            // parameters, so it is in this control's client space whichever child window received
            // the message.
            Point pt = PointToClient(MousePosition);
            _itemContainer = CurrentLayout.GetItemContainerOnPoint(pt);

            if (m.Msg == WM_MOUSEMOVE)
            {
                // Repeated WM_MOUSEMOVE at an unchanged screen position is dropped before any
                // layout work.
                if (_prevMouse == MousePosition)
                    return false;
                _prevMouse = MousePosition;
                return ProcessItemContainerAtPoint(_itemContainer, pt);
            }

            // Button-down only records the gesture the layout allows here, a snapshot of the
            // container's bounds when any gesture is possible, and the start point; the move or
            // resize itself happens on later mouse moves.
            if (m.Msg == WM_LBUTTONDOWN)
            {
                _leftButtonDown = true;
                _dragType = CurrentLayout.CanDrag(_itemContainer, pt);
                _lastRect = _dragType != default(DragType) ? CurrentLayout.GetBounds(_itemContainer) : Rectangle.Empty;
                _lastMouse = pt;
            }
            else if (m.Msg == WM_LBUTTONUP)
            {
                // Button-up ends the gesture: the snapshot image is disposed and the panel hidden,
                // then the point is processed once more with the button released, so the drop
                // placeholder and hover state are updated.
                _leftButtonDown = false;
                if (_dragPanel.Image != null)
                    _dragPanel.Image.Dispose();
                _dragPanel.Image = null;
                _dragPanel.Parent = null;
                _dragPanel.Hide();
                ProcessItemContainerAtPoint(_itemContainer, pt);
            }
            return false;
        }

        /// <summary>
        /// Handles one pointer position. With the button held and a drag or resize in progress it
        /// moves the panel or resizes and returns early; with the button released it finishes any
        /// drag and picks a cursor. Otherwise it then updates which container is highlighted.
        /// _updating is set for the whole call, so callbacks raised by these layout changes are not
        /// mirrored into other layouts, and the result is always false.
        /// </summary>
        internal bool ProcessItemContainerAtPoint(object itemContainer, Point pt)
        {
            _updating = true;
            try
            {
                if (_leftButtonDown)
                {
                    if (_dragType == DragType.Drag)
                    {
                        Cursor = Cursors.Hand;
                        // The snapshot's top-left shifted by the mouse offset since the press,
                        // converted to screen coordinates for the floating panel. For example,
                        // bounds at (40,60), a press at (50,70) and the pointer now at (80,75)
                        // give client point (70,65).
                        Point location = PointToScreen(new Point(_lastRect.X + pt.X - _lastMouse.X, _lastRect.Y + pt.Y - _lastMouse.Y));
                        // The first move after the press starts the drag: it remembers the
                        // container, removes its highlight, captures its image, shows the panel
                        // owned by this control at the snapshot size and asks the layout for a
                        // placeholder. Later moves only reposition the panel.
                        if (_dragPanel.Image == null)
                        {
                            _draggedItemContainer = itemContainer;
                            CurrentLayout.DeselectItemContainer(itemContainer);
                            _dragPanel.Image = CurrentLayout.GetFace(itemContainer);
                            _dragPanel.Location = location;
                            _dragPanel.Size = _lastRect.Size;
                            _dragPanel.Show(this);
                            CurrentLayout.SetPlaceholderAt(itemContainer, pt);
                            _lastItemContainer = itemContainer;
                        }
                        else
                        {
                            _dragPanel.Location = location;
                        }
                        // The placeholder is moved again only while the pointer is over a
                        // container other than the dragged one.
                        if (itemContainer != _draggedItemContainer)
                            CurrentLayout.SetPlaceholderAt(itemContainer, pt);
                        _lastItemContainer = itemContainer;
                        return false;
                    }

                    // Each edge flag adjusts the snapshot size by the mouse offset since the
                    // press: top and left grow when the pointer moves up or left, bottom and right
                    // when it moves down or right. For example, a 200 by 100 container pressed on
                    // its bottom-right corner at (300,160) and dragged to (320,150) becomes 220 by
                    // 90; the flags are passed along with the new bounds.
                    if (_dragType != default(DragType))
                    {
                        Rectangle bounds = _lastRect;
                        if ((_dragType & DragType.ResizeTop) == DragType.ResizeTop)
                            bounds.Height += _lastMouse.Y - pt.Y;
                        if ((_dragType & DragType.ResizeBottom) == DragType.ResizeBottom)
                            bounds.Height += pt.Y - _lastMouse.Y;
                        if ((_dragType & DragType.ResizeLeft) == DragType.ResizeLeft)
                            bounds.Width += _lastMouse.X - pt.X;
                        if ((_dragType & DragType.ResizeRight) == DragType.ResizeRight)
                            bounds.Width += pt.X - _lastMouse.X;
                        CurrentLayout.SetBounds(_lastItemContainer, bounds, _dragType);
                        return false;
                    }
                }
                else
                {
                    // After a release that ended a drag, the layout gets one last placeholder call
                    // for the dragged container at the release point, and the drag state is
                    // cleared.
                    if (_draggedItemContainer != null)
                    {
                        CurrentLayout.SetPlaceholderAt(_draggedItemContainer, pt);
                        _draggedItemContainer = null;
                    }

                    // Chooses the hover cursor: Drag gives the hand, both corner pairs give the
                    // diagonal cursors, a single vertical or horizontal edge gives the straight
                    // ones, and anything else gives the arrow. The masks match corners even when
                    // extra bits are set, and Cursor is assigned only when it changes.
                    DragType dragType = CurrentLayout.CanDrag(itemContainer, pt);
                    DragType topLeft = DragType.ResizeTop | DragType.ResizeLeft;
                    DragType bottomRight = DragType.ResizeBottom | DragType.ResizeRight;
                    DragType bottomLeft = DragType.ResizeBottom | DragType.ResizeLeft;
                    DragType topRight = DragType.ResizeTop | DragType.ResizeRight;
                    Cursor cursor;
                    if (dragType == DragType.Drag)
                        cursor = Cursors.Hand;
                    else if ((dragType & topLeft) == topLeft || (dragType & bottomRight) == bottomRight)
                        cursor = Cursors.SizeNWSE;
                    else if ((dragType & bottomLeft) == bottomLeft || (dragType & topRight) == topRight)
                        cursor = Cursors.SizeNESW;
                    else if (dragType == DragType.ResizeBottom || dragType == DragType.ResizeTop)
                        cursor = Cursors.SizeNS;
                    else if (dragType == DragType.ResizeRight || dragType == DragType.ResizeLeft)
                        cursor = Cursors.SizeWE;
                    else
                        cursor = Cursors.Default;
                    if (Cursor != cursor)
                        Cursor = cursor;
                }

                // Moving onto another container, or off all containers, clears the highlight on
                // the previous one; the new container is highlighted only on the next message that
                // still finds the pointer over it with the button released.
                if (itemContainer == null || itemContainer != _lastItemContainer)
                {
                    if (_lastItemContainer != null)
                        CurrentLayout.DeselectItemContainer(_lastItemContainer);
                    _lastItemContainer = itemContainer;
                    return false;
                }
                if (!_leftButtonDown)
                    CurrentLayout.SelectItemContainer(itemContainer);
                _lastItemContainer = itemContainer;
                return false;
            }
            finally
            {
                _updating = false;
            }
        }

        /// <summary>
        /// Restores any maximized item and detaches the current layout, taking its contents as a
        /// dictionary, then gives that dictionary to the new layout so items carry over between
        /// layout types. On the first call there is no current layout and Attach receives null. A
        /// type with no built-in layout leaves no active layout. Controls is cleared again after
        /// Attach, before the new layout's container is parented.
        /// </summary>
        private void CreateLayoutControl(LayoutType layoutType)
        {
            Dictionary<string, ICollection> items = null;
            if (CurrentLayout != null)
            {
                CurrentLayout.Restore();
                items = CurrentLayout.Detach();
            }
            Controls.Clear();
            switch (layoutType)
            {
                case LayoutType.Split:
                    _layout = _splitLayout;
                    break;
                case LayoutType.Grid:
                    _layout = _gridLayout;
                    break;
                case LayoutType.Flow:
                    _layout = _flowLayout;
                    break;
                default:
                    _layout = null;
                    break;
            }
            if (_layout == null)
                return;
            _layout.Attach(items);
            Controls.Clear();
            _layout.SetParent(this, false);
        }

        /// <summary>
        /// Raised by a layout when it creates a container with the given id; every other built-in
        /// layout creates a matching one. It is skipped during undo, initialization or another
        /// update, and _updating keeps those layouts' own Add callbacks from echoing back.
        /// </summary>
        private void Add(ILayout sender, string id)
        {
            if (Undoing || _initializing || _updating)
                return;
            _updating = true;
            foreach (ILayout layout in _layouts)
            {
                if (layout != sender)
                    layout.CreateItemContainer(id);
            }
            _updating = false;
        }

        private void Remove(ILayout sender, string id)
        {
            // Like Add: an item taken out of one layout is taken out of every other layout that
            // holds a container with its id.
            if (Undoing || _initializing || _updating)
                return;
            _updating = true;
            foreach (ILayout layout in _layouts)
            {
                // The FindItemContainer check means a layout without that id is left alone rather
                // than asked to remove something it does not hold.
                if (layout != sender && layout.FindItemContainer(id) != null)
                    layout.RemoveItemContainer(id);
            }
            _updating = false;
        }

        /// <summary>
        /// Mirrors an edited container: reads the properties of the sender's container found under
        /// oldId, then in each other layout that holds oldId it applies newId when that differs and
        /// copies the properties. With newId null, only the properties are copied.
        /// </summary>
        private void Synchronize(ILayout sender, string oldId, string newId = null)
        {
            if (Undoing || _initializing || _updating)
                return;
            _updating = true;
            ItemContainerProperties properties = sender.GetItemProperties(sender.FindItemContainer(oldId));
            foreach (ILayout layout in _layouts)
            {
                if (layout != sender)
                {
                    object itemContainer = layout.FindItemContainer(oldId);
                    if (itemContainer != null)
                    {
                        if (newId != null && oldId != newId)
                            layout.SetId(itemContainer, newId);
                        layout.SetItemProperties(itemContainer, properties);
                    }
                }
            }
            _updating = false;
        }

        /// <summary>
        /// The designer writes Options only when at least one option differs from its default.
        /// </summary>
        private bool ShouldSerializeOptions()
        {
            return Options.ShouldSerialize();
        }

        internal ILayout CurrentLayout
        {
            get
            {
                return _layout;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers work on the same layouts that
        /// synchronization walks.
        /// </summary>
        internal List<ILayout> GetLayouts()
        {
            return _layouts;
        }

        /// <summary>
        /// The Id and Caption extender properties appear only on objects that some built-in layout
        /// recognizes as its item container.
        /// </summary>
        bool IExtenderProvider.CanExtend(object extendee)
        {
            foreach (ILayout layout in _layouts)
            {
                if (layout.IsItemContainer(extendee))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Sets _initializing so that containers added while designer code runs are not mirrored
        /// between layouts; EndInit finishes each layout, reapplies the shared options and theme,
        /// and only then clears the flag.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
            _initializing = true;
            foreach (ILayout layout in _layouts)
            {
                layout.BeginInit();
            }
        }

        void ISupportInitialize.EndInit()
        {
            foreach (ILayout layout in _layouts)
            {
                layout.EndInit();
                layout.UseOptions(Options);
                layout.UseTheme(Styles);
            }
            _initializing = false;
        }

        /// <summary>
        /// The null check on _themeProvider makes the unhooking and disposal of the theme provider
        /// and drag panel run only once, even if Dispose is called again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _themeProvider != null)
            {
                _themeProvider.PropertyChanged -= _themeProvider_PropertyChanged;
                _themeProvider.Dispose();
                _themeProvider = null;
                _dragPanel.Dispose();
            }
            base.Dispose(disposing);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ThemeChanged(object newTheme)
        {
            ((SplitLayout)_splitLayout).ThemeChanged(newTheme);
            _themeProvider.ApplyTheme(newTheme);
        }

        /// <summary>
        /// Wraps a delegate so the control's internal PreFilterMessage can be registered as an
        /// IMessageFilter; a true result from it would stop the message from being dispatched.
        /// </summary>
        private class MessageFilter : IMessageFilter
        {
            private PreFilterMessageDelegate _preFilterMessage;

            public MessageFilter(PreFilterMessageDelegate preFilterMessage)
            {
                _preFilterMessage = preFilterMessage;
            }

            public bool PreFilterMessage(ref Message m)
            {
                return _preFilterMessage(ref m);
            }

            public delegate bool PreFilterMessageDelegate(ref Message m);
        }
    }

    /// <summary>
    /// Links an id to a container in one layout. Id is read live from the layout when one is set
    /// and falls back to the stored field otherwise; setting Id always stores the value and also
    /// renames the container when a layout exists.
    /// </summary>
    public class DashboardItem
    {
        private string _id;

        protected internal DashboardItem(ILayout layout, object itemContainer, string id, IList items)
        {
            Layout = layout;
            ItemContainer = itemContainer;
            Id = id;
            Items = items;
        }

        internal ILayout Layout { get; private set; }

        /// <summary>
        /// Leaves Layout and ItemContainer null, so Id works only from the stored field.
        /// </summary>
        internal DashboardItem()
        {
        }

        public string Id
        {
            get
            {
                if (Layout == null)
                    return _id;
                return Layout.GetId(ItemContainer);
            }
            set
            {
                _id = value;
                Layout?.SetId(ItemContainer, value);
            }
        }

        public virtual object ItemContainer { get; private set; }

        public virtual IList Items { get; internal set; }

        public virtual string Caption { get; set; }
    }

    /// <summary>
    /// Per-container settings that Synchronize and SetCaption copy between layouts, holding just
    /// the caption.
    /// </summary>
    public class ItemContainerProperties
    {
        public string Caption { get; set; }

        public ItemContainerProperties()
        {
        }
    }

    /// <summary>
    /// The size properties use Size.Empty to mean not set: each getter swaps an empty value for its
    /// default on first read, so assigning Size.Empty brings the default back. For example, setting
    /// Span to 0 by 0 makes the next read return 1 by 1.
    /// </summary>
    public class DashboardOptions
    {
        private readonly Size DefMinimumItemContainerSize = new Size(50, 50);
        private readonly Size DefMaximumItemContainerSize = new Size(600, 400);
        private readonly Size DefSpan = new Size(1, 1);
        private Size _minimumItemContainerSize = Size.Empty;
        private Size _maximumItemContainerSize = Size.Empty;
        private Size _span = Size.Empty;

        public DashboardOptions()
        {
        }

        [C1Description("DashboardOptions.ToolIconAppearance", "Gets or sets location of tool icon if Caption property is not defined for ItemContainer.")]
        [DefaultValue(ToolIconAppearance.None)]
        public ToolIconAppearance ToolIconAppearance { get; set; }

        [C1Description("DashboardOptions.MinimumItemContainerSize", "Minimum ItemContainer instance size. When the size of parent container decreases the child ItemContainer instances decrease accordingly proportionally till the ItemContainer instance size reaches MinimumSize. In discrete system MinimumSize is a minimal size of child grid cell.")]
        public Size MinimumItemContainerSize
        {
            get
            {
                if (_minimumItemContainerSize.IsEmpty)
                    _minimumItemContainerSize = DefMinimumItemContainerSize;
                return _minimumItemContainerSize;
            }
            set
            {
                _minimumItemContainerSize = value;
            }
        }

        [C1Description("DashboardOptions.MaximumItemContainerSize", "Maximum ItemContainer instance size. When the size of parent container increases the child ItemContainer instances increase accordingly proportionally till the ItemContainer instance size reaches MamimumSize.In discrete system MaximumSize is a maximal size of child grid cell.")]
        public Size MaximumItemContainerSize
        {
            get
            {
                if (_maximumItemContainerSize.IsEmpty)
                    _maximumItemContainerSize = DefMaximumItemContainerSize;
                return _maximumItemContainerSize;
            }
            set
            {
                _maximumItemContainerSize = value;
            }
        }

        [C1Description("DashboardOptions.ContextMenuStrip", "ContextMenuStrip to use on ItemContainer instances.")]
        [DefaultValue(null)]
        public ContextMenuStrip ContextMenuStrip { get; set; }

        [C1Description("DashboardOptions.Span", "Discrete size multiplier. This can be used for discrete resizing of ItemContainer.")]
        public Size Span
        {
            get
            {
                if (_span.IsEmpty)
                    _span = DefSpan;
                return _span;
            }
            set
            {
                _span = value;
            }
        }

        /// <summary>
        /// These compare the effective value with the default, so a property set explicitly to its
        /// default value is not serialized.
        /// </summary>
        internal bool ShouldSerializeMinimumItemContainerSize()
        {
            return !MinimumItemContainerSize.Equals(DefMinimumItemContainerSize);
        }

        internal bool ShouldSerializeMaximumItemContainerSize()
        {
            return !MaximumItemContainerSize.Equals(DefMaximumItemContainerSize);
        }

        internal bool ShouldSerializeSpan()
        {
            return !Span.Equals(DefSpan);
        }

        /// <summary>
        /// True when any option differs from its default, including a non-null menu or a
        /// non-default tool icon appearance; the control's ShouldSerializeOptions relies on it.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return ShouldSerializeMaximumItemContainerSize()
                || ShouldSerializeMinimumItemContainerSize()
                || ShouldSerializeSpan()
                || ContextMenuStrip != null
                || ToolIconAppearance != default(ToolIconAppearance);
        }
    }

    /// <summary>
    /// Borderless top-level form, 60 percent opaque and kept out of the taskbar, whose docked
    /// picture box shows the image captured at the start of a drag.
    /// </summary>
    internal class DragPanel : Form
    {
        private PictureBox _box = new PictureBox();

        public DragPanel()
        {
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.None;
            Opacity = 0.6;
            TopLevel = true;
            _box.Parent = this;
            _box.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Assigning a new image does not dispose the old one, so the caller disposes it first, as
        /// the button-up handling does.
        /// </summary>
        public Image Image
        {
            get
            {
                return _box.Image;
            }
            set
            {
                _box.Image = value;
            }
        }
    }

    /// <summary>
    /// Exception types told apart by type alone; each is built without a message or parameter name.
    /// </summary>
    internal class DuplicateNameException : ArgumentException
    {
        public DuplicateNameException()
        {
        }
    }

    internal class NameNotFoundException : ArgumentException
    {
        public NameNotFoundException()
        {
        }
    }

    internal class NotChildContainerException : Exception
    {
        public NotChildContainerException()
        {
        }
    }
}

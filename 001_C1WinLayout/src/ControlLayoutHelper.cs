using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Win.Layout.Localization;
using C1.Win.Layout.Styles;

namespace C1.Win.Layout
{
	/// <summary>
	/// Does the work the three layouts share on their container control: item container ids and
	/// properties, caption bars and tool icons, styles, moving items between layouts, hit testing,
	/// bounds, maximize and restore. Item containers are the panels of the placeholder's type in the
	/// layout's container, or anywhere below it for a nested layout such as the split layout.
	/// </summary>
	internal class ControlLayoutHelper
	{
		#region ** fields

		/// <summary>
		/// Controls that fill their whole item container when they are dropped into a layout in the
		/// designer.
		/// </summary>
		internal static readonly Type[] DockFillTypes = new Type[] { typeof(DataGridView), typeof(ListView), typeof(TreeView), typeof(ListBox), typeof(RichTextBox), typeof(PictureBox) };

		/// <summary>
		/// Width of the band along each edge of an item container that starts a resize.
		/// </summary>
		private const int ResizeBorder = 4;

		private static readonly Type[] DecorationTypes = new Type[] { typeof(CaptionPanel), typeof(ToolIconBox) };

		private Control _placeHolder;
		private bool _nested;
		private DashboardTheme _theme;
		private DashboardOptions _options;
		private DashboardControlCollection _items;
		private AddRemoveItemContainerDelegate _add;
		private AddRemoveItemContainerDelegate _remove;
		private SynchronizeItemContainerDelegate _sync;
		private Dictionary<Control, ItemContainerProperties> _properties = new Dictionary<Control, ItemContainerProperties>();
		private bool _initializing;
		private Control _maximized;
		private Size _maximizedSize;
		private TableLayoutPanelCellPosition _maximizedCell;
		private Size _maximizedSpan;
		private int _maximizedIndex;
		private List<Control> _hidden = new List<Control>();
		private Control[] _initItemContainers = new Control[0];
		private ContextMenuStrip _contextMenu;
		private Control _selected;

		#endregion

		#region ** ctor

		/// <param name="layout">The layout whose container control this helper works on.</param>
		/// <param name="placeHolder">The control that stands in for a dragged item container.</param>
		/// <param name="nested">Whether item containers are also looked for inside other item containers.</param>
		internal ControlLayoutHelper(ILayout layout, Control placeHolder, bool nested)
		{
			Layout = layout;
			_placeHolder = placeHolder;
			_nested = nested;
			Control.ControlAdded += Control_ControlAdded;
			Control.ControlRemoved += Control_ControlRemoved;
		}

		#endregion

		#region ** properties

		internal ILayout Layout { get; private set; }

		/// <summary>
		/// The layout's container control.
		/// </summary>
		internal Control Control
		{
			get { return (Control)Layout.Container; }
		}

		internal DashboardTheme Theme
		{
			get { return _theme; }
			set
			{
				_theme = value;
				UpdateStyle();
			}
		}

		internal DashboardOptions Options
		{
			get { return _options; }
			set
			{
				_options = value;
				foreach (Control itemContainer in GetItemContainers())
					PlaceDecorations(itemContainer);
			}
		}

		/// <summary>
		/// The items of a layout whose item containers are the container's children. The list is
		/// rebuilt on every read, because children can be reordered without any event.
		/// </summary>
		internal DashboardCollection Items
		{
			get
			{
				if (_items == null)
					_items = new DashboardControlCollection(this);
				_items.Dirty = true;
				return _items;
			}
		}

		#endregion

		#region ** item containers

		/// <summary>
		/// Removes the children of the control, except the caption bar and tool icon an item
		/// container keeps.
		/// </summary>
		internal static void Clear(Control control)
		{
			foreach (Control child in GetChildrenExcept(control, DecorationTypes))
				control.Controls.Remove(child);
		}

		internal bool IsItemContainer(object itemContainer)
		{
			Control control = itemContainer as Control;
			if (control == null || control == _placeHolder || !_placeHolder.GetType().IsInstanceOfType(control))
				return false;
			return _nested ? IsChild(control, null) : control.Parent == Control;
		}

		/// <summary>
		/// Whether the child lies somewhere inside the parent; a null parent stands for the layout's
		/// container.
		/// </summary>
		internal bool IsChild(Control child, Control parent)
		{
			if (child == null)
				return false;
			parent = parent ?? Control;
			for (Control control = child.Parent; control != null; control = control.Parent)
			{
				if (control == parent)
					return true;
			}
			return false;
		}

		private IEnumerable<Control> GetItemContainers()
		{
			return Layout.LayoutItemContainers.Cast<Control>().Where(IsItemContainer).ToArray();
		}

		internal string GetId(object itemContainer)
		{
			return IsItemContainer(itemContainer) ? ((Control)itemContainer).Name : null;
		}

		/// <summary>
		/// The change is reported before the container is renamed, so the other layouts can still
		/// find their containers and the properties under the old id.
		/// </summary>
		internal void SetId(object itemContainer, string id)
		{
			Control control = itemContainer as Control;
			if (control == null)
				return;
			if (!string.IsNullOrEmpty(control.Name) && control.Name != id && IsItemContainer(control))
				_sync?.Invoke(Layout, control.Name, id);
			control.Name = id;
		}

		/// <summary>
		/// Between BeginInit and EndInit the item containers of the layout at BeginInit are found too,
		/// so a layout being loaded can take its containers out and put them back by id.
		/// </summary>
		/// <param name="parent">The control searched; null searches the whole layout.</param>
		internal object FindById(string id, Control parent)
		{
			return GetItemContainers().Concat(_initItemContainers).FirstOrDefault(x => x.Name == id && (parent == null || IsChild(x, parent)));
		}

		/// <summary>
		/// Returns the item container with this id, creating it in the layout's container when it is
		/// missing. In a table a new container gets the first free cell, row by row, and fills it, so
		/// that its size follows the cells it spans.
		/// </summary>
		internal Control CreateItemContainer(string id)
		{
			Control itemContainer = (Control)FindById(id, null);
			if (itemContainer == null)
			{
				itemContainer = new Panel();
				SetId(itemContainer, id);
				TableLayoutPanel table = Control as TableLayoutPanel;
				if (table != null)
				{
					table.SetCellPosition(itemContainer, FirstFreeCell(table, itemContainer));
					itemContainer.Dock = DockStyle.Fill;
				}
				Control.Controls.Add(itemContainer);
			}
			return itemContainer;
		}

		/// <summary>
		/// The first cell, row by row, from which the control with its spans covers no cell of
		/// another control of the table.
		/// </summary>
		internal static TableLayoutPanelCellPosition FirstFreeCell(TableLayoutPanel table, Control control)
		{
			int columns = Math.Max(1, table.ColumnCount);
			Size span = new Size(Math.Min(table.GetColumnSpan(control), columns), table.GetRowSpan(control));
			Rectangle[] taken = table.Controls.Cast<Control>().Where(c => c != control && table.GetColumn(c) >= 0 && table.GetRow(c) >= 0)
				.Select(c => new Rectangle(table.GetColumn(c), table.GetRow(c), table.GetColumnSpan(c), table.GetRowSpan(c))).ToArray();
			for (int cell = 0; ; cell++)
			{
				Rectangle area = new Rectangle(new Point(cell % columns, cell / columns), span);
				if (area.Right <= columns && !taken.Any(r => r.IntersectsWith(area)))
					return new TableLayoutPanelCellPosition(area.X, area.Y);
			}
		}

		internal void RemoveItemContainer(string id)
		{
			Control itemContainer = (Control)FindById(id, null);
			if (itemContainer == null)
				return;
			itemContainer.Parent.Controls.Remove(itemContainer);
			ItemsRemoved(id);
		}

		/// <summary>
		/// Reports items taken out of the dashboard so the other layouts drop their containers.
		/// </summary>
		internal void ItemsRemoved(params string[] ids)
		{
			foreach (string id in ids)
				_remove?.Invoke(Layout, id);
		}

		internal void SetDelegates(AddRemoveItemContainerDelegate add, AddRemoveItemContainerDelegate remove, SynchronizeItemContainerDelegate sync)
		{
			_add = add;
			_remove = remove;
			_sync = sync;
		}

		/// <summary>
		/// A new item container gets the theme and its decorations, and is reported so the other
		/// layouts get one with the same id.
		/// </summary>
		private void Control_ControlAdded(object sender, ControlEventArgs e)
		{
			Layout.Items.Dirty = true;
			if (!IsItemContainer(e.Control))
				return;
			ApplyStyle(e.Control, false);
			PlaceDecorations(e.Control);
			if (!_initializing)
				_add?.Invoke(Layout, GetId(e.Control));
		}

		private void Control_ControlRemoved(object sender, ControlEventArgs e)
		{
			Layout.Items.Dirty = true;
		}

		internal ItemContainerProperties GetItemProperties(object itemContainer)
		{
			ItemContainerProperties properties;
			Control control = itemContainer as Control;
			if (control != null && IsItemContainer(control) && _properties.TryGetValue(control, out properties))
				return properties;
			return null;
		}

		internal void SetItemProperties(object itemContainer, ItemContainerProperties properties)
		{
			Control control = itemContainer as Control;
			if (!IsItemContainer(control))
				return;
			_properties[control] = properties;
			PlaceDecorations(control);
			ApplyStyle(control, false);
			_sync?.Invoke(Layout, control.Name, control.Name);
		}

		internal bool HasCaption(Control itemContainer)
		{
			return !string.IsNullOrEmpty(GetItemProperties(itemContainer)?.Caption);
		}

		#endregion

		#region ** parent, attach and detach

		internal void SetParent(Control parent, bool attaching)
		{
			Control.Parent = parent;
			Control.Dock = DockStyle.Fill;
			// An attached container may already hold item containers that have not been styled yet.
			if (attaching)
				UpdateStyle();
		}

		/// <summary>
		/// Takes the user controls out of every item container, keyed by the container's id.
		/// </summary>
		internal Dictionary<string, ICollection> Detach()
		{
			var itemContainers = new Dictionary<string, ICollection>();
			foreach (Control itemContainer in GetItemContainers())
			{
				Control[] controls = GetDetachingControls(itemContainer, DecorationTypes);
				if (controls.Length > 0)
					itemContainers.Add(GetId(itemContainer), controls);
				foreach (Control control in controls)
					itemContainer.Controls.Remove(control);
			}
			return itemContainers;
		}

		/// <summary>
		/// Puts detached controls into the item containers with their ids, creating the containers
		/// that are missing.
		/// </summary>
		/// <param name="parent">The control searched for the containers; null searches the whole layout.</param>
		internal void Attach(Dictionary<string, ICollection> itemContainers, Control parent)
		{
			if (itemContainers == null)
				return;
			foreach (KeyValuePair<string, ICollection> pair in itemContainers)
			{
				Control itemContainer = (Control)(FindById(pair.Key, parent) ?? Layout.CreateItemContainer(pair.Key));
				itemContainer.Controls.AddRange(pair.Value.Cast<Control>().ToArray());
				PlaceDecorations(itemContainer);
			}
		}

		internal Control[] GetDetachingControls(Control itemContainer, Type[] excludedTypes)
		{
			return GetChildrenExcept(itemContainer, excludedTypes);
		}

		private static Control[] GetChildrenExcept(Control control, Type[] excludedTypes)
		{
			return control.Controls.Cast<Control>().Where(x => !excludedTypes.Any(t => t.IsInstanceOfType(x))).ToArray();
		}

		#endregion

		#region ** styles and decorations

		internal void UpdateStyle()
		{
			if (_theme == null)
				return;
			_placeHolder.BackColor = _theme.ItemContainer.PlaceHolderColor;
			foreach (Control itemContainer in GetItemContainers())
			{
				ApplyStyle(itemContainer, false);
				PlaceDecorations(itemContainer);
			}
		}

		/// <summary>
		/// Gives the item container and its caption bar the normal or the hot look of the theme.
		/// </summary>
		private void ApplyStyle(Control itemContainer, bool hot)
		{
			if (_theme == null)
				return;
			itemContainer.Padding = _theme.ItemContainer.Padding;
			itemContainer.Margin = _theme.ItemContainer.Margins;
			itemContainer.BackColor = hot ? _theme.ItemContainer.Hot.BackColor : _theme.ItemContainer.BackColor;
			CaptionPanel caption = CaptionPanel.GetCaptionPanel(itemContainer);
			if (caption == null)
				return;
			BaseContainerHeaderStyle header = hot ? _theme.ContainerHeader.Hot : _theme.ContainerHeader;
			caption.BackColor = header.BackColor;
			caption.ForeColor = header.ForeColor;
			if (!hot)
			{
				caption.HideIcons();
				return;
			}
			// The buttons are placed for the caption's present width; the maximized item shows its
			// restore button in place of the tool icon.
			bool maximized = itemContainer == _maximized;
			caption.MakeMaximized(maximized);
			caption.ShowIcons();
			if (maximized)
				caption.MakeMaximized(true);
		}

		/// <summary>
		/// Adds or removes the caption bar, and puts the tool icon anew, so both follow the item's
		/// properties, the options and the theme's icon.
		/// </summary>
		private void PlaceDecorations(Control itemContainer)
		{
			if (_theme == null || _options == null)
				return;
			CaptionPanel.Create(itemContainer, this);
			ToolIconBox.Remove(itemContainer);
			ToolIconBox.Create(itemContainer, this);
			CaptionPanel caption = CaptionPanel.GetCaptionPanel(itemContainer);
			if (caption != null)
				ToolIconBox.GetToolIcon(caption).BackgroundImage = _theme.ItemContainer.ToolIcon;
		}

		internal void SelectItemContainer(object itemContainer)
		{
			if (!IsItemContainer(itemContainer))
				return;
			_selected = (Control)itemContainer;
			ApplyStyle(_selected, true);
		}

		internal void DeselectItemContainer(object itemContainer)
		{
			if (IsItemContainer(itemContainer))
				ApplyStyle((Control)itemContainer, false);
		}

		/// <summary>
		/// Returns <see cref="DashboardOptions.ContextMenuStrip"/>, or where none is set a menu that
		/// acts on the item container whose tool icon opened it: the one under the pointer, since a
		/// tool icon shows or is reached only there.
		/// </summary>
		internal ContextMenuStrip GetContextMenuForToolIcon()
		{
			if (_options?.ContextMenuStrip != null)
				return _options.ContextMenuStrip;
			if (_contextMenu == null)
				_contextMenu = new ContextMenuStrip();
			_contextMenu.Items.Clear();
			Control itemContainer = _selected;
			if (_maximized == null)
				_contextMenu.Items.Add(Strings.ContextMenu.Maximize, null, (s, e) => Maximize(itemContainer));
			else
				_contextMenu.Items.Add(Strings.ContextMenu.Restore, null, (s, e) => Restore());
			_contextMenu.Items.Add(Strings.ContextMenu.Hide, null, (s, e) => itemContainer.Visible = false);
			_contextMenu.Items.Add(Strings.ContextMenu.ShowAll, null, (s, e) =>
			{
				foreach (Control control in GetItemContainers())
					control.Visible = true;
			});
			return _contextMenu;
		}

		#endregion

		#region ** maximize and restore

		/// <summary>
		/// Hides every other item container and lets this one take the whole layout.
		/// </summary>
		internal void Maximize(object itemContainer)
		{
			Control control = itemContainer as Control;
			if (!IsItemContainer(control) || control == _maximized)
				return;
			Restore();
			_maximized = control;
			_maximizedSize = control.Size;
			Control.SuspendLayout();
			foreach (Control other in GetItemContainers())
			{
				if (other != control && other.Visible && !IsChild(control, other) && !IsChild(other, control))
				{
					other.Visible = false;
					_hidden.Add(other);
				}
			}
			TableLayoutPanel table = Control as TableLayoutPanel;
			if (table != null)
			{
				_maximizedCell = table.GetCellPosition(control);
				_maximizedSpan = new Size(table.GetColumnSpan(control), table.GetRowSpan(control));
				// Mono's table gives a cell to the first control set there, hidden or not.
				_maximizedIndex = table.Controls.GetChildIndex(control);
				table.Controls.SetChildIndex(control, 0);
				table.SetCellPosition(control, new TableLayoutPanelCellPosition(0, 0));
				table.SetColumnSpan(control, Math.Max(table.ColumnCount, table.GetColumnWidths().Length));
				table.SetRowSpan(control, Math.Max(table.RowCount, table.GetRowHeights().Length));
			}
			control.Size = Control.DisplayRectangle.Size - control.Margin.Size;
			Control.ResumeLayout();
			CaptionPanel.GetCaptionPanel(control)?.MakeMaximized(true);
		}

		internal void Restore()
		{
			if (_maximized == null)
				return;
			Control control = _maximized;
			_maximized = null;
			Control.SuspendLayout();
			TableLayoutPanel table = Control as TableLayoutPanel;
			if (table != null)
			{
				table.SetColumnSpan(control, _maximizedSpan.Width);
				table.SetRowSpan(control, _maximizedSpan.Height);
				table.SetCellPosition(control, _maximizedCell);
				table.Controls.SetChildIndex(control, _maximizedIndex);
			}
			control.Size = _maximizedSize;
			foreach (Control other in _hidden)
				other.Visible = true;
			_hidden.Clear();
			Control.ResumeLayout();
			CaptionPanel.GetCaptionPanel(control)?.MakeMaximized(false);
		}

		#endregion

		#region ** hit testing, drag and bounds

		internal object GetItemContainerOnPoint(Point pt)
		{
			Control control = Control.GetChildAtPoint(pt, GetChildAtPointSkip.Invisible);
			return control == _placeHolder || IsItemContainer(control) ? control : null;
		}

		/// <summary>
		/// Returns the innermost control of the item type under the point, looking into item
		/// containers and into controls of the container type.
		/// </summary>
		internal object GetTopChildAtPoint(Control container, Point pt, Type itemType, Type containerType)
		{
			Control result = null;
			Control child;
			while ((child = container.GetChildAtPoint(pt, GetChildAtPointSkip.Invisible)) != null)
			{
				if (itemType.IsInstanceOfType(child))
					result = child;
				else if (!containerType.IsInstanceOfType(child))
					break;
				pt.Offset(-child.Left, -child.Top);
				container = child;
			}
			return result;
		}

		/// <summary>
		/// Bounds of the item container in the coordinates of the layout's container.
		/// </summary>
		internal Rectangle GetBounds(object itemContainer)
		{
			Control control = itemContainer as Control;
			if (control == null)
				return Rectangle.Empty;
			Rectangle bounds = control.Bounds;
			for (Control parent = control.Parent; parent != null && parent != Control; parent = parent.Parent)
				bounds.Offset(parent.Location);
			return bounds;
		}

		/// <summary>
		/// Sets the bounds, given in the coordinates of the layout's container, with the size kept
		/// within the options' minimum and maximum and cut down to whole steps of the options' span.
		/// </summary>
		internal bool SetBounds(object itemContainer, Rectangle bounds)
		{
			Control control = itemContainer as Control;
			if (control == null)
				return false;
			Size min = _options.MinimumItemContainerSize;
			Size max = _options.MaximumItemContainerSize;
			Size span = _options.Span;
			bounds.Width = Math.Min(max.Width, Math.Max(min.Width, bounds.Width / span.Width * span.Width));
			bounds.Height = Math.Min(max.Height, Math.Max(min.Height, bounds.Height / span.Height * span.Height));
			Rectangle current = GetBounds(control);
			bounds.Offset(control.Left - current.Left, control.Top - current.Top);
			if (control.Bounds == bounds)
				return false;
			control.Bounds = bounds;
			return true;
		}

		/// <summary>
		/// An edge band of the item container resizes it; its caption bar and its free area
		/// (padding included) drag it; its own controls get the mouse as usual.
		/// </summary>
		internal DragType CanDrag(object itemContainer, Point pt)
		{
			Control control = itemContainer as Control;
			if (_maximized != null || !IsItemContainer(control))
				return default(DragType);
			Rectangle bounds = GetBounds(control);
			if (!bounds.Contains(pt))
				return default(DragType);
			DragType dragType = default(DragType);
			if (pt.Y - bounds.Top < ResizeBorder)
				dragType |= DragType.ResizeTop;
			if (bounds.Bottom - pt.Y <= ResizeBorder)
				dragType |= DragType.ResizeBottom;
			if (pt.X - bounds.Left < ResizeBorder)
				dragType |= DragType.ResizeLeft;
			if (bounds.Right - pt.X <= ResizeBorder)
				dragType |= DragType.ResizeRight;
			if (dragType != default(DragType))
				return dragType;
			Control child = control.GetChildAtPoint(new Point(pt.X - bounds.X, pt.Y - bounds.Y), GetChildAtPointSkip.Invisible);
			return child == null || child is CaptionPanel ? DragType.Drag : default(DragType);
		}

		/// <summary>
		/// A picture of the item container for the floating drag panel.
		/// </summary>
		internal Image GetFace(object itemContainer)
		{
			Control control = itemContainer as Control;
			if (control == null || control.Width <= 0 || control.Height <= 0)
				return null;
			Bitmap face = new Bitmap(control.Width, control.Height);
			control.DrawToBitmap(face, new Rectangle(Point.Empty, control.Size));
			return face;
		}

		#endregion

		#region ** ISupportInitialize

		internal void BeginInit()
		{
			_initializing = true;
			_initItemContainers = GetItemContainers().ToArray();
			Control.SuspendLayout();
		}

		internal void EndInit()
		{
			_initializing = false;
			_initItemContainers = new Control[0];
			Control.ResumeLayout();
		}

		#endregion
	}
}

/*
 * Implements the dashboard layout contract on top of a TableLayoutPanel, passing most operations
 * to a ControlLayoutHelper that shares this class's placeholder panel. Resizing an item turns the
 * requested pixel size into row and column spans, then moves any overlapped items to free cells.
 * During a drag the item is swapped for a placeholder that takes over its cell and spans. The
 * placeholder then moves cell by cell, and displaced items are shifted into the cells it leaves.
 * If any step throws, every child is put back in its saved cell. Saving and loading keep each
 * item's id, bounds, cell, spans and child index.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.Globalization;
using System.ComponentModel;
using System.Collections;

namespace C1.Win.Layout
{
	/// <summary>
	/// Provides a grid layout for the Dashboard which organizes window item containers
	/// in rows and columns.
	/// </summary>
	public class GridLayout : ILayout, ISupportInitialize
	{
		/// <summary>
		/// During a drag this panel holds the dragged item's cell, spans, dock style and child
		/// index. It is shared with the helper.
		/// </summary>
		private Panel _placeHolder = new Panel();

		private TableLayoutPanel _container;
		private ControlLayoutHelper _helper;
		/// <summary>
		/// Cell offset between the dragged item's cell and the cell under the pointer when the drag
		/// started, so the item keeps its grab offset. For example, an item at column 1, row 0
		/// grabbed in column 2 gives (-1,0).
		/// </summary>
		private Point _delta = Point.Empty;

		#region ** ctor

		/// <summary>
		/// By default the grid has three columns at 33 percent each and two rows at 50 percent
		/// each.
		/// </summary>
		internal GridLayout()
		{
			_container = new DashboardTableLayoutControl(this);
			_container.ColumnCount = 3;
			_container.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33));
			_container.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33));
			_container.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33));
			_container.RowCount = 2;
			_container.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
			_container.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
			
			_helper = new ControlLayoutHelper(this, _placeHolder, false);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GridLayout"/> class
		/// using the specified <see cref="TableLayoutPanel"/>.
		/// </summary>
		/// <param name="container">
		/// The <see cref="TableLayoutPanel"/> that is to be used.
		/// </param>
		public GridLayout(TableLayoutPanel container)
		{
			_container = container;
			_helper = new ControlLayoutHelper(this, _placeHolder, false);
		}
		#endregion

		void ILayout.SetParent(Control parent, bool attaching)
		{
			_helper.SetParent(parent, attaching);
		}

		void ILayout.SetDelegates(AddRemoveItemContainerDelegate add, AddRemoveItemContainerDelegate remove, SynchronizeItemContainerDelegate sync)
		{
			_helper.SetDelegates(add, remove, sync);
		}

		object ILayout.Container
		{
			get { return _container; }
		}

		IList ILayout.LayoutItemContainers
		{
			get { return _container.Controls; }
		}

		DashboardCollection ILayout.Items
		{
			get { return _helper.Items; }
		}

		object ILayout.GetItemContainerOnPoint(Point pt)
		{
			return _helper.GetItemContainerOnPoint(pt);
		}

		void ILayout.SelectItemContainer(object itemContainer)
		{
			_helper.SelectItemContainer(itemContainer);
		}

		void ILayout.DeselectItemContainer(object itemContainer)
		{
			_helper.DeselectItemContainer(itemContainer);
		}

		/// <summary>
		/// Allows expansion right and down, or left and down when RightToLeft is Yes, intersected
		/// with what the helper allows.
		/// </summary>
		DragType ILayout.CanDrag(object itemContainer, Point pt)
		{
			DragType res = DragType.Drag;

			res |= _container.RightToLeft == RightToLeft.Yes ? DragType.ExpandLeft | DragType.ExpandDown : DragType.ExpandRight | DragType.ExpandDown;

			return _helper.CanDrag(itemContainer, pt) & res;
		}

		Rectangle ILayout.GetBounds(object itemContainer)
		{
			return _helper.GetBounds(itemContainer);
		}

		/// <summary>
		/// Only the width and height of bounds decide the new spans. A control that is not in a
		/// cell reports success with no change.
		/// </summary>
		bool ILayout.SetBounds(object itemContainer, Rectangle bounds, DragType dragType)
		{
			if (itemContainer == null || !(itemContainer is Control))
				return false;

			Control item = itemContainer as Control;
			var currbounds = _helper.GetBounds(item); // old bounds, as it can't be even the same when container layout has large margin and paddings
			TableLayoutPanelCellPosition cellPos = _container.GetPositionFromControl(item);
			int column = cellPos.Column;
			int row = cellPos.Row;
			if (column == -1 || row == -1)
			{
				return true;
			}

			int yChange = bounds.Height;
			int xChange = bounds.Width;

			int[] rowHeights = _container.GetRowHeights();
			int[] colWidths = _container.GetColumnWidths();

			// In a fixed-size grid, a request as large as the current row height or column width
			// is rejected.
			if (_container.GrowStyle == TableLayoutPanelGrowStyle.FixedSize)
			{
				if (yChange >= rowHeights[row] || xChange >= colWidths[column])
					return false;
			}

			// Adds rows from the item's row until their summed height reaches the requested
			// height. For example, with row heights 100, 100 and 100, starting at row 0 with a
			// height of 150, the sum is 100 after one row and 200 after two, so the span is 2.
			int spannedHeight = 0;
			int rowSpan = 1;
			for (int t = row; t < rowHeights.Length; t++)
			{
				spannedHeight += rowHeights[t];
				if (spannedHeight >= yChange) break;
				rowSpan++;
			}
			_container.SetRowSpan(item, rowSpan);

			int spannedWidth = 0;
			int colSpan = 1;
			for (int l = column; l < colWidths.Length; l++)
			{
				spannedWidth += colWidths[l];
				if (spannedWidth >= xChange) break;
				colSpan++;
			}
			_container.SetColumnSpan(item, colSpan);
			// An item whose cells the new spans cover moves to the first free cell.
			Rectangle area = new Rectangle(column, row, colSpan, rowSpan);
			// ToArray takes a snapshot of the matching controls before SetCellPosition moves any
			// of them. Each test compares the new area with the other control's own cell and
			// spans.
			foreach (Control other in _container.Controls.Cast<Control>().Where(c => c != item && area.IntersectsWith(
				new Rectangle(_container.GetColumn(c), _container.GetRow(c), _container.GetColumnSpan(c), _container.GetRowSpan(c)))).ToArray())
				_container.SetCellPosition(other, ControlLayoutHelper.FirstFreeCell(_container, other));
			// A control docked Fill takes its size from its cells, so pixel bounds are applied
			// only to controls that are not.
			if (item.Dock != DockStyle.Fill)
				_helper.SetBounds(item, bounds);

			// The item is repainted only when its effective bounds differ from those read before
			// the change.
			if (currbounds != _helper.GetBounds(item))
			{
				item.Invalidate();
			}

			return true;
		}

		System.Drawing.Image ILayout.GetFace(object itemContainer)
		{
			return _helper.GetFace(itemContainer);
		}

		void ILayout.SetPlaceholderAt(object itemContainer, Point pt)
		{
			// Layout is suspended so the many cell changes are applied in one pass. orig saves
			// every child's cell, which RestoreLayout uses if something fails.
			_container.SuspendLayout();

			#region - saving of the orig layout
			var orig = new Dictionary<Control, Point>();
			foreach (Control item in _container.Controls)
			{
				TableLayoutPanelCellPosition cellPos = _container.GetPositionFromControl(item);
				orig.Add(item, new Point(cellPos.Column, cellPos.Row));
			}
			#endregion

			try
			{
				Control ic = itemContainer as Control;
                if (pt.IsEmpty)
                    return;

				// No placeholder in the grid means the drag is starting. The placeholder copies
				// the item's child index, bounds, dock style, spans and cell, then the item is
				// removed.
				if (_placeHolder.Parent == null)
				{
					if (ic != null)
					{
						TableLayoutPanelCellPosition cellPos = _container.GetPositionFromControl(ic);
						int colSpan = _container.GetColumnSpan(ic);
						int rowSpan = _container.GetRowSpan(ic);
						int childIndex = _container.Controls.GetChildIndex(ic);

						ic.Parent = null;
						_placeHolder.Parent = _container;
						_container.Controls.SetChildIndex(_placeHolder, childIndex);
						_placeHolder.Bounds = ic.Bounds;
						_placeHolder.Dock = ic.Dock;
						_container.SetColumnSpan(_placeHolder, colSpan);
						_container.SetRowSpan(_placeHolder, rowSpan);

						_container.SetColumn(_placeHolder, cellPos.Column);
						_container.SetRow(_placeHolder, cellPos.Row);

						_delta = Point.Empty;
						var newCell = GetPosFromPoint(pt);
						// GetPosFromPoint does not use _delta, so the offset is computed from the
						// raw pointer cell.
						_delta = new Point(cellPos.Column - newCell.X, cellPos.Row - newCell.Y);
					}
					return;
				}

				// The item has no parent, so this is the drop. The item takes the placeholder's
				// child index and cell, and the placeholder leaves the grid.
				if (ic != null && ic.Parent == null)
				{
					int childIndex = _container.Controls.GetChildIndex(_placeHolder);
					TableLayoutPanelCellPosition cellPos = _container.GetPositionFromControl(_placeHolder);

					_placeHolder.Parent = null;
					ic.Parent = _container;
					_container.Controls.SetChildIndex(ic, childIndex);
					_container.SetCellPosition(ic, cellPos);
					return;
				}
				// try to move:
				var cell = GetPosFromPoint(pt);
				cell.Offset(_delta);
				if (cell.X < 0 || cell.Y < 0)
					return;

				// filtering
				TableLayoutPanelCellPosition pos = _container.GetPositionFromControl(_placeHolder);
				if (ic == null)
				{
					// With no item given, the control already at the target cell becomes the
					// partner whose child index the placeholder takes.
					ic = _container.GetControlFromPosition(cell.X, cell.Y);
				}
				// Both areas are in cell units and use the placeholder's spans. rest collects the
				// cells of the old area that the new area does not cover, which are the cells the
				// move frees.
				Rectangle oldArea = new Rectangle(pos.Column, pos.Row, _container.GetColumnSpan(_placeHolder), _container.GetRowSpan(_placeHolder));
				Rectangle newArea = new Rectangle(cell, new Size(_container.GetColumnSpan(_placeHolder), _container.GetRowSpan(_placeHolder)));
				var overlap = Rectangle.Intersect(oldArea, newArea);
				List<Point> rest = new List<Point>();
				for (int x = oldArea.Left; x < oldArea.Right; x++)
				{
					for (int y = oldArea.Top; y < oldArea.Bottom; y++)
					{
						Point p = new Point(x, y);
						if (!overlap.Contains(p))
							rest.Add(p);
					}
				}
				// Collects each distinct control, other than the placeholder, that occupies the
				// target area, along with its spans.
				List<Control> newItemsAtPos = new List<Control>();
				Dictionary<Control, Size> itemSpanPairs = new Dictionary<Control, Size>();
				for (int x = newArea.Left; x < newArea.Right; x++)
				{
					for (int y = newArea.Top; y < newArea.Bottom; y++)
					{
						Control ctrl = _container.GetControlFromPosition(x, y);
						if (ctrl != null && ctrl != _placeHolder)
						{
							if (!newItemsAtPos.Contains(ctrl))
							{
								newItemsAtPos.Add(ctrl);
								itemSpanPairs[ctrl] = new Size(_container.GetColumnSpan(ctrl), _container.GetRowSpan(ctrl));
							}
						}
					}
				}
				List<Control> movedItems = new List<Control>();
				List<Point> movedCells = new List<Point>();
				// calc check and move
				foreach (var ctrl in newItemsAtPos)
				{
					var ctrlSpan = itemSpanPairs[ctrl];
					for (int i = 0; i < rest.Count; i++)
					{
						var point = rest[i];
						Rectangle r = new Rectangle(point, ctrlSpan);
						bool containsAll = true;
						for (int x = r.Left; x < r.Right; x++)
						{
							for (int y = r.Top; y < r.Bottom; y++)
							{
								if (!rest.Contains(new Point(x, y)))
									containsAll = false;
							}
						}

						if (containsAll)
						{
							movedItems.Add(ctrl);
							movedCells.Add(point);
							for (int x = r.Left; x < r.Right; x++)
							{
								for (int y = r.Top; y < r.Bottom; y++)
								{
									rest.Remove(new Point(x, y));
								}
							}
							break;
						}
					}
				}

				// The move happens only if every displaced control found room. Otherwise the
				// placeholder stays where it is.
				if (movedItems.Count == newItemsAtPos.Count)
				{
					var childIndex = _container.Controls.GetChildIndex(_placeHolder);
					// move:
					for (int i = 0; i < movedItems.Count; i++)
					{
						// Displaced controls take consecutive child indices starting at the
						// placeholder's index.
						_container.Controls.SetChildIndex(movedItems[i], childIndex + i);
						_container.SetCellPosition(movedItems[i], new TableLayoutPanelCellPosition(movedCells[i].X, movedCells[i].Y));
					}

					if (ic != null)
					{
						var childInd = _container.Controls.GetChildIndex(ic);
						_container.Controls.SetChildIndex(_placeHolder, childInd); // swap
					}
					_container.SetCellPosition(_placeHolder, new TableLayoutPanelCellPosition(cell.X, cell.Y));

					_placeHolder.Invalidate();
				}
			}
			catch {
				// If any step throws, every child returns to the cell saved in orig.
				RestoreLayout(orig);
			}
			finally
			{
				try {
					// ResumeLayout runs the deferred table layout and can also throw, in which
					// case the saved cells are restored as well.
					_container.ResumeLayout();
				} catch {
					RestoreLayout(orig);
				}
			}
		}

		// restore orig. container collection
		private void RestoreLayout(Dictionary<Control, Point> orig)
		{
			_container.SuspendLayout();

			_container.Controls.Clear();

			foreach (var ctrlPos in orig)
			{
				_container.SetCellPosition(ctrlPos.Key, new TableLayoutPanelCellPosition(ctrlPos.Value.X, ctrlPos.Value.Y));
				_container.Controls.Add(ctrlPos.Key);
			}

			_container.ResumeLayout();
		}

		void ILayout.Attach(Dictionary<string, ICollection> itemContainers)
		{
			_helper.Attach(itemContainers, null);
		}

		Dictionary<string, ICollection> ILayout.Detach()
		{
			return _helper.Detach();
		}

		string ILayout.GetId(object itemContainer)
		{
			return _helper.GetId(itemContainer);
		}

		void ILayout.SetId(object itemContainer, string id)
		{
			_helper.SetId(itemContainer, id);
		}

		void ISupportInitialize.BeginInit()
		{
			_helper.BeginInit();
		}

		void ISupportInitialize.EndInit()
		{
			_helper.EndInit();
		}

		/// <summary>
		/// The helper places the new container at some cell. AutoSize styles are then added until
		/// that row and column have styles; for example, row 3 with two row styles adds two more.
		/// </summary>
		object ILayout.CreateItemContainer(string id)
		{
			var ic = _helper.CreateItemContainer(id);
			var row = _container.GetRow(ic);
			while (row >= _container.RowStyles.Count)
			{
				_container.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}
			var col = _container.GetColumn(ic);
			while (col >= _container.ColumnStyles.Count)
			{
				_container.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}

			return ic;
		}

		void ILayout.RemoveItemContainer(string id)
		{
			_helper.RemoveItemContainer(id);
		}

		bool ILayout.IsItemContainer(object itemContainer)
		{
			return _helper.IsItemContainer(itemContainer as Control);
		}

		object ILayout.FindItemContainer(string id)
		{
			return _helper.FindById(id, null);
		}

		void ILayout.UseOptions(DashboardOptions options)
		{
			_helper.Options = options;
		}

		void ILayout.Maximize(object itemContainer)
		{
			_helper.Maximize(itemContainer);
		}

		void ILayout.Restore()
		{
			_helper.Restore();
		}

		void ILayout.UseTheme(C1.Win.Layout.Styles.DashboardTheme theme)
		{
			_helper.Theme = theme;
			_container.BackColor = theme.Common.BackColor;
		}

		void ILayout.UpdateStyle()
		{
			_helper.UpdateStyle();
			_container.BackColor = _helper.Theme.Common.BackColor;
		}

		void ILayout.SaveLayout(XmlNode node)
		{
			ILayout layout = this;
			XmlDocument doc = node.OwnerDocument;
			// Writes a GridLayout element holding DashboardItems, with one Item per dashboard
			// item. Each Item stores Id, Bounds, CellPositionCol, CellPositionRow, ColumnSpan,
			// RowSpan and ChildIndex, with numbers in the invariant culture.
			XmlElement ndLayout = doc.CreateElement("GridLayout");
			XmlElement ndItems = doc.CreateElement("DashboardItems");

			foreach (DashboardItem item in layout.Items)
			{
				Control itemContainer = (Control)item.ItemContainer;
				XmlElement ndItem = doc.CreateElement("Item");
				ndItem.SetAttribute("Id", item.Id);
				ndItem.SetAttribute("Bounds", new RectangleConverter().ConvertToString(layout.GetBounds(itemContainer)));

				TableLayoutPanelCellPosition cellPosition = _container.GetPositionFromControl(itemContainer);
				ndItem.SetAttribute("CellPositionCol", cellPosition.Column.ToString(CultureInfo.InvariantCulture));
				ndItem.SetAttribute("CellPositionRow", cellPosition.Row.ToString(CultureInfo.InvariantCulture));

				int colSpan = _container.GetColumnSpan(itemContainer);
				ndItem.SetAttribute("ColumnSpan", colSpan.ToString(CultureInfo.InvariantCulture));

				int rowSpan = _container.GetRowSpan(itemContainer);
				ndItem.SetAttribute("RowSpan", rowSpan.ToString(CultureInfo.InvariantCulture));

				int childIndex = _container.Controls.GetChildIndex(itemContainer);
				ndItem.SetAttribute("ChildIndex", childIndex.ToString(CultureInfo.InvariantCulture));

				ndItems.AppendChild(ndItem);
			}

			ndLayout.AppendChild(ndItems);
			node.AppendChild(ndLayout);
		}

		/// <summary>
		/// Reads the structure written by SaveLayout. For each item it applies, in order, the child
		/// index, bounds, spans, and then column and row. A missing attribute or an unknown id
		/// makes the call throw.
		/// </summary>
		void ILayout.LoadLayout(XmlNode node)
		{
			(this as ISupportInitialize).BeginInit();
			
			ILayout layout = this;
			XmlNode itemsNode = node.SelectSingleNode("DashboardItems");

			foreach (XmlNode item in itemsNode.ChildNodes)
			{
				string id = item.Attributes["Id"].Value;
				Control itemContainer = (Control)layout.FindItemContainer(id);

				int childIndex = int.Parse(item.Attributes["ChildIndex"].Value, CultureInfo.InvariantCulture);
				_container.Controls.SetChildIndex(itemContainer, childIndex);

				Rectangle bounds = (Rectangle)new RectangleConverter().ConvertFrom(item.Attributes["Bounds"].Value);
				itemContainer.Bounds = bounds;

				int colSpan = int.Parse(item.Attributes["ColumnSpan"].Value, CultureInfo.InvariantCulture);
				_container.SetColumnSpan(itemContainer, colSpan);

				int rowSpan = int.Parse(item.Attributes["RowSpan"].Value, CultureInfo.InvariantCulture);
				_container.SetRowSpan(itemContainer, rowSpan);

				int col = int.Parse(item.Attributes["CellPositionCol"].Value, CultureInfo.InvariantCulture);
				int row = int.Parse(item.Attributes["CellPositionRow"].Value, CultureInfo.InvariantCulture);
				_container.SetColumn(itemContainer, col);
				_container.SetRow(itemContainer, row);
			}

			(this as ISupportInitialize).EndInit();
		}

		void ILayout.SetItemProperties(object itemContainer, ItemContainerProperties options)
		{
			_helper.SetItemProperties(itemContainer, options);
		}

		ItemContainerProperties ILayout.GetItemProperties(object itemContainer)
		{
			return _helper.GetItemProperties(itemContainer);
		}

		/// <summary>
		/// Finds the first column and row whose running total passes the point. For example, column
		/// widths 100, 100 and 100 with x = 150 give column 1. Points beyond the totals give -1.
		/// </summary>
		private Point GetPosFromPoint(Point point)
		{
			int width = 0, height = 0;
			var colWidths = _container.GetColumnWidths();
			var rowHeights = _container.GetRowHeights();
			int y = -1, x = -1;
			for (int i = 0; i < colWidths.Length; i++)
			{
				width += colWidths[i];
				if (point.X < width)
				{
					x = i;
					break;
				}
			}
			for (int i = 0; i < rowHeights.Length; i++)
			{
				height += rowHeights[i];
				if (point.Y < height)
				{
					y = i;
					break;
				}
			}
			return new Point(x, y);
		}
	}

	#region -- internal classes

	/// <summary>
	/// The table panel created by GridLayout's internal constructor. It keeps a reference to the
	/// layout that owns it.
	/// </summary>
	internal class DashboardTableLayoutControl : TableLayoutPanel
	{
		private ILayout _layout;

		public DashboardTableLayoutControl(ILayout layout)
		{
			_layout = layout;
		}

		/// <summary>
		/// Mono creates the control collection in the base constructor, before the layout is set,
		/// so the collection reads the layout from its owner when it needs it.
		/// </summary>
		internal ILayout OwnerLayout
		{
			get { return _layout; }
		}

		/// <summary>
		/// Supplies a DashboardTableLayoutControlCollection in place of the default collection,
		/// passing this panel as the owner.
		/// </summary>
		protected override Control.ControlCollection CreateControlsInstance()
		{
			return new DashboardTableLayoutControlCollection(this);
		}

		/// <summary>
		///     <para>This member overrides <see cref="Control.Dock"/>. </para>
		/// </summary>
		/// <value><para>The value which determines how a control is docked within its parent control. </para></value>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override DockStyle Dock
		{
			get
			{
				return base.Dock;
			}
			set
			{
				// ignore any attempts to set the Dock property
				base.Dock = DockStyle.Fill;
			}
		}
	}

	#endregion // -- end of internal classes
}

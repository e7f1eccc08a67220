/*
 * Implements the dashboard layout contract on top of a FlowLayoutPanel. Most work, such as
 * selection, bounds, ids, themes, maximizing and attaching item containers, is passed to a
 * ControlLayoutHelper that shares this class's placeholder panel. During a drag, the dragged item
 * container is swapped out for the placeholder. The placeholder's child index then moves as the
 * pointer crosses other controls, and at the drop the item is swapped back into the placeholder's
 * slot. Saving and loading store each item's id, bounds and child index in XML, and loading
 * reapplies them between the helper's BeginInit and EndInit.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace C1.Win.Layout
{
	/// <summary>
	/// Provides a flow layout for the Dashboard which organizes window item containers
	/// in a sequential order by adding them either vertically or horizontally in either direction.
	/// </summary>
	public class FlowLayout : ILayout, ISupportInitialize
	{
		/// <summary>
		/// Stands in for the dragged item container inside _container. The same panel is also given
		/// to the helper, so both of them recognise it.
		/// </summary>
		private Panel _placeHolder = new Panel();

		private FlowLayoutPanel _container;
		private ControlLayoutHelper _helper;
		/// <summary>
		/// Distance along the flow axis from the pointer to the placeholder, recorded on each
		/// SetPlaceholderAt call that moves or creates the placeholder; later calls compare against
		/// it.
		/// </summary>
		private int _distance;
		/// <summary>
		/// The control the placeholder last traded child index with, so hovering over it again does
		/// not trigger another trade by itself.
		/// </summary>
		private Control _lastExchanged;

		#region ** ctor

		/// <summary>
		/// Builds its own DashboardFlowLayoutControl, which fills its parent and carries a back
		/// reference to this layout.
		/// </summary>
		internal FlowLayout()
		{
			_container = new DashboardFlowLayoutControl(this);
			_helper = new ControlLayoutHelper(this, _placeHolder, false);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FlowLayout"/> class
		/// using the specified <see cref="FlowLayoutPanel"/>.
		/// </summary>
		/// <param name="container">
		/// The <see cref="System.Windows.Forms.FlowLayoutPanel"/> that is to be used.
		/// </param>
		public FlowLayout(FlowLayoutPanel container)
		{
			_container = container;
			_helper = new ControlLayoutHelper(this, _placeHolder, false);
		}
		#endregion

		/// <summary>
		/// Measures only along the flow axis. For example, points (10,5) and (40,90) give 30 when
		/// the flow is horizontal and 85 when it is vertical.
		/// </summary>
		private int GetDistance(Point point1, Point point2)
		{
			int width = Math.Abs(point2.X - point1.X);
			int height = Math.Abs(point2.Y - point1.Y);

			if (_container.FlowDirection == FlowDirection.LeftToRight || _container.FlowDirection == FlowDirection.RightToLeft)
				return width;
			return height;
		}

		void ILayout.SetParent(Control parent, bool attaching)
		{
			_helper.SetParent(parent, attaching);
		}

		void ILayout.SetDelegates(AddRemoveItemContainerDelegate add, AddRemoveItemContainerDelegate remove, SynchronizeItemContainerDelegate sync)
		{
			_helper.SetDelegates(add, remove, sync);
		}

		IList ILayout.LayoutItemContainers
		{
			get { return _container.Controls; }
		}

		DashboardCollection ILayout.Items
		{
			get { return _helper.Items; }
		}

		object ILayout.Container
		{
			get { return _container; }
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

		Image ILayout.GetFace(object itemContainer)
		{
			return _helper.GetFace(itemContainer);
		}

		/// <summary>
		/// Handles three cases: starting a drag from an item container, moving the placeholder
		/// among its siblings, and dropping a control that is outside the container back into the
		/// placeholder's slot.
		/// </summary>
		void ILayout.SetPlaceholderAt(object element, Point pt)
		{
			Control ctl = element as Control;
			if (ctl == _placeHolder)
				return;
			
			// moving relative to layout, I have to find the control under the point first

			if (ctl == null)
			{
				// With no control and an empty point there is nothing to locate, so the call does
				// nothing.
				if (pt.IsEmpty)
					return;

				bool flag = true;
				// When the point falls in a gap, it steps back one pixel at a time against the
				// flow direction until a visible child is hit or the edge is passed. For example,
				// a point right of the last item in a left-to-right row walks left until it
				// reaches that item.
				while (flag && (ctl = _container.GetChildAtPoint(pt, GetChildAtPointSkip.Invisible)) == null)
				{
					switch (_container.FlowDirection)
					{
						case FlowDirection.LeftToRight:
							pt.X -= 1;
							flag = pt.X > 0;
							break;
						case FlowDirection.RightToLeft:
							pt.X += 1;
							flag = pt.X < _container.Width;
							break;
						case FlowDirection.TopDown:
							pt.Y -= 1;
							flag = pt.Y > 0;
							break;
						case FlowDirection.BottomUp:
							pt.Y += 1;
							flag = pt.Y < _container.Height;
							break;
					}
				}
			}

			if (ctl == null)
				return;

			if (ctl.Parent == _container)
			{
				int index = _container.Controls.IndexOf(ctl);

				// This is the first call of a drag: the hovered control leaves the container, and
				// the placeholder takes its child index and bounds.
				if (_placeHolder.Parent != _container)
				{
					ctl.Parent = null;
					_placeHolder.Parent = _container;
					_placeHolder.Bounds = ctl.Bounds;
					_container.Controls.SetChildIndex(_placeHolder, index);
					_distance = GetDistance(pt, _placeHolder.Location);
					return;
				}

				// if we are over our placeholder - just return: nothing to do here
				if (_container.Controls.IndexOf(_placeHolder) == index)
					return;

				// Trades places only when the pointer has moved farther from the placeholder than
				// at the last call, or when it is over a control other than the last one traded
				// with.
				if (GetDistance(pt, _placeHolder.Location) > _distance || ctl != _lastExchanged)
				{
					_container.Controls.SetChildIndex(_placeHolder, index);
					_lastExchanged = ctl;
				}
				_distance = GetDistance(pt, _placeHolder.Location);
				return;
			}

			// The control is not a child of the container, as happens with the item removed at
			// drag start. It takes the placeholder's child index and the placeholder is removed.
			int childIndex = _container.Controls.IndexOf(_placeHolder);
			_placeHolder.Parent = null;
			ctl.Parent = _container;
			_container.Controls.SetChildIndex(ctl, childIndex);
		}

		/// <summary>
		/// The flags allowed are Drag plus two expansion directions chosen by FlowDirection.
		/// AND-ing with the helper's answer means this method can only take flags away from it.
		/// </summary>
		DragType ILayout.CanDrag(object itemContainer, Point pt)
		{
			DragType res = DragType.Drag;
			res |= _container.FlowDirection == FlowDirection.BottomUp ? DragType.ExpandUp | DragType.ExpandRight :
				_container.FlowDirection == FlowDirection.RightToLeft ? DragType.ExpandLeft | DragType.ExpandDown : DragType.ExpandRight | DragType.ExpandDown;
			return _helper.CanDrag(itemContainer, pt) & res;
		}

		Rectangle ILayout.GetBounds(object itemContainer)
		{
			return _helper.GetBounds(itemContainer);
		}

		bool ILayout.SetBounds(object itemContainer, Rectangle bounds, DragType dragType)
		{
			return _helper.SetBounds(itemContainer, bounds);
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

		bool ILayout.IsItemContainer(object itemContainer)
		{
			return _helper.IsItemContainer(itemContainer as Control);
		}

		object ILayout.FindItemContainer(string id)
		{
			return _helper.FindById(id, null);
		}

		object ILayout.CreateItemContainer(string id)
		{
			return _helper.CreateItemContainer(id);
		}

		void ILayout.RemoveItemContainer(string id)
		{
			_helper.RemoveItemContainer(id);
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
			// The container's background follows the theme's common back color, and UpdateStyle
			// reapplies it.
			_container.BackColor = _helper.Theme.Common.BackColor;
		}

		void ILayout.UpdateStyle()
		{
			_helper.UpdateStyle();
			_container.BackColor = _helper.Theme.Common.BackColor;
		}

		/// <summary>
		/// Writes a FlowLayout element holding DashboardItems, with one Item per dashboard item.
		/// Bounds go through RectangleConverter and the child index is written in the invariant
		/// culture, which is the format LoadLayout parses.
		/// </summary>
		void ILayout.SaveLayout(XmlNode node)
		{
			ILayout layout = this;
			XmlDocument doc = node.OwnerDocument;
			XmlElement ndLayout = doc.CreateElement("FlowLayout");
			XmlElement ndItems = doc.CreateElement("DashboardItems");

			foreach (DashboardItem item in layout.Items)
			{
				Control itemContainer = (Control)item.ItemContainer;
				XmlElement ndItem = doc.CreateElement("Item");
				ndItem.SetAttribute("Id", item.Id);
				ndItem.SetAttribute("Bounds", new RectangleConverter().ConvertToString(layout.GetBounds(itemContainer)));

				int childIndex = _container.Controls.GetChildIndex(itemContainer);
				ndItem.SetAttribute("ChildIndex", childIndex.ToString(CultureInfo.InvariantCulture));

				ndItems.AppendChild(ndItem);
			}

			ndLayout.AppendChild(ndItems);
			node.AppendChild(ndLayout);
		}

		/// <summary>
		/// Expects the structure written by SaveLayout. Each Item is found by Id, and its child
		/// index is set before its bounds. A missing node, a missing attribute or an unknown id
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

		void ISupportInitialize.BeginInit()
		{
			_helper.BeginInit();
		}

		void ISupportInitialize.EndInit()
		{
			_helper.EndInit();
		}
	}

	#region -- internal classes

	/// <summary>
	/// The panel created by FlowLayout's internal constructor. It keeps a reference to the layout
	/// that owns it.
	/// </summary>
	internal class DashboardFlowLayoutControl : FlowLayoutPanel
	{
		private ILayout _layout;

		public DashboardFlowLayoutControl(ILayout layout)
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
		/// Supplies a DashboardLayoutControlCollection in place of the default collection, passing
		/// this panel as the owner.
		/// </summary>
		protected override Control.ControlCollection CreateControlsInstance()
		{
			return new DashboardLayoutControlCollection(this);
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

/*
 * Arranges dashboard items as C1SplitterPanel instances inside a C1SplitContainer, including
 * panels inside nested split containers that sit in other panels. Most ILayout calls are passed to
 * a shared ControlLayoutHelper, which is built around a spare placeholder panel. During a drag,
 * SetPlaceholderAt moves that placeholder among the panels. SaveLayout writes each item's position
 * and sizing to XML, and LoadLayout detaches all panels and reinserts them from those records
 * between BeginInit and EndInit. DashboardSplitCollection exposes the panels as dashboard items
 * and rebuilds its list after edits set Dirty, while DashboardSplitContainer keeps its Dock at
 * Fill.
 */
using System;
using System.Xml;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using C1.Win.C1SplitContainer;
using C1.Win.Layout.Styles;

namespace C1.Win.Layout
{
	using C1SplitContainer = global::C1.Win.C1SplitContainer.C1SplitContainer;
	/// <summary>
	/// Encapsulates a split area layout
	/// NOTE: not to be used directly
	/// </summary>
	public class SplitLayout : ILayout, ISupportInitialize
	{
		/// <summary>
		/// Receives this layout and the placeholder panel; the item collection created in Items is
		/// built on the same helper.
		/// </summary>
		private ControlLayoutHelper _helper;
		private C1SplitContainer _container;
		/// <summary>
		/// Created on the first read of ILayout.Items and reused after that.
		/// </summary>
		private DashboardSplitCollection _items;

		/// <summary>
		/// Uses DashboardSplitContainer, so the root container ignores Dock assignments and stays
		/// filled.
		/// </summary>
		internal SplitLayout()
			: this(new DashboardSplitContainer())
		{
		}

		/// <summary>
		/// Stands in for a panel during SetPlaceholderAt; while its Parent is null it is not part
		/// of the layout.
		/// </summary>
		private C1SplitterPanel _placeHolder = new C1SplitterPanel();

		/// <summary>
		/// Creates a new <see cref="SplitLayout"/> instance
		/// </summary>
		/// <param name="container">The <see cref="C1.Win.C1SplitContainer.C1SplitContainer"/> to use for layout</param>
		public SplitLayout(C1SplitContainer container)
		{
			_container = container;
			_helper = new ControlLayoutHelper(this, _placeHolder, true);
		}

		#region ILayout Members

		object ILayout.Container
		{
			get { return _container; }
		}

		void ILayout.SetParent(Control parent, bool attaching)
		{
			_helper.SetParent(parent, attaching);
		}

		IList ILayout.LayoutItemContainers
		{
			get
			{
				// Searches recursively, so panels inside nested split containers are included too.
				return GetItemContainers(_container, typeof(C1SplitterPanel));
			}
		}

		DashboardCollection ILayout.Items
		{
			get
			{
				if (_items == null)
				{
					_items = new DashboardSplitCollection(_helper);
				}
				return _items;
			}
		}

		object ILayout.GetItemContainerOnPoint(Point pt)
		{
			return _helper.GetTopChildAtPoint(_container, pt, typeof(C1SplitterPanel), typeof(C1SplitContainer));
		}

		void ILayout.SelectItemContainer(object itemContainer)
		{
			_helper.SelectItemContainer(itemContainer);
		}

		void ILayout.DeselectItemContainer(object itemContainer)
		{
			_helper.DeselectItemContainer(itemContainer);
		}

		DragType ILayout.CanDrag(object itemContainer, Point pt)
		{
			// The bitwise AND keeps only the Drag flag from the helper's answer, so this layout
			// never reports any other drag kind.
			return _helper.CanDrag(itemContainer, pt) & DragType.Drag;
		}

		Rectangle ILayout.GetBounds(object itemContainer)
		{
			return _helper.GetBounds(itemContainer);
		}

		bool ILayout.SetBounds(object itemContainer, Rectangle bounds, DragType dragType)
		{
			// dragType is not passed on; the helper applies the bounds the same way for every drag
			// kind.
			return _helper.SetBounds(itemContainer, bounds);
		}

		Image ILayout.GetFace(object itemContainer)
		{
			return _helper.GetFace(itemContainer);
		}

		void ILayout.SetPlaceholderAt(object itemContainer, Point pt)
		{
			// Layout stays suspended across all the panel moves below; the finally block resumes
			// it on every return path.
			_container.SuspendLayout();
			try
			{
				C1SplitterPanel panel = itemContainer as C1SplitterPanel;

				if (panel == _placeHolder)
				{
					return;
				}

				if (panel == null)
				{
					return;
				}

				C1SplitContainer parent = panel.Parent as C1SplitContainer;
				if (parent != null)
				{
					int index = parent.Panels.IndexOf(panel);
					// First call: the given panel is taken out and the placeholder fills its slot
					// with the same bounds, MinHeight, Dock and SizeRatio.
					if (_placeHolder.Parent == null)
					{
						parent.Panels.Remove(panel);
						_placeHolder.Bounds = panel.Bounds;
						_placeHolder.MinHeight = panel.MinHeight;
						_placeHolder.Dock = panel.Dock;
						_placeHolder.SizeRatio = panel.SizeRatio;
						parent.Panels.Insert(index, _placeHolder);
					}
					else
					{
						// A result of -1 means the placeholder currently sits in a different split
						// container from the panel.
						int phIdx = parent.Panels.IndexOf(_placeHolder);

						if (phIdx == index)
						{
							return;
						}

						C1SplitContainer phParentOld = _placeHolder.Parent as C1SplitContainer;
						double phSize = 0;
						// When the containers differ, the placeholder and panel swap places.
						// Within one container, only the placeholder moves.
						bool phInsert = phIdx == -1;
						// Saved before the placeholder takes the panel's Dock, so the panel can
						// receive the placeholder's old Dock afterwards.
						PanelDockStyle panelDock = _placeHolder.Dock;
						if (phInsert)
						{
							if (_helper.IsChild(phParentOld, panel))
							{
								return;
							}
							parent = panel.Parent as C1SplitContainer;
							if (parent == null)
							{
								return;
							}
							phIdx = phParentOld.Panels.IndexOf(_placeHolder);
							// Saved before the placeholder's SizeRatio is overwritten, so the
							// panel can take it over in the old container.
							phSize = _placeHolder.SizeRatio;
						}
						// Same-container example: panels A, P, C with the pointer over C (index
						// 2). P is removed, giving A, C, and is then inserted at 2, giving A, C,
						// P.
						phParentOld.Panels.Remove(_placeHolder);
						parent.Panels.Insert(index, _placeHolder);
						_placeHolder.SizeRatio = panel.SizeRatio;
						_placeHolder.Dock = panel.Dock;
						if (phInsert)
						{
							parent.Panels.Remove(panel);
							phParentOld.Panels.Insert(phIdx, panel);
							panel.SizeRatio = phSize;
						}
						panel.Dock = panelDock;
						return;
					}
					return;
				}

				// Reached when the panel has no split container parent. It is put back where the
				// placeholder is and takes its SizeRatio and Dock. This assumes the placeholder is
				// attached. Example: A, P, C becomes A, B, C for panel B.
				parent = _placeHolder.Parent as C1SplitContainer;
				int phIndex = parent.Panels.IndexOf(_placeHolder);
				_placeHolder.Parent = null;
				parent.Panels.Remove(_placeHolder);
				parent.Panels.Insert(phIndex, panel);

				panel.SizeRatio = _placeHolder.SizeRatio;
				panel.Dock = _placeHolder.Dock;
			}
			finally
			{
				_container.ResumeLayout();
			}
		}

		void ILayout.Attach(Dictionary<string, ICollection> itemContainers)
		{
			_helper.Attach(itemContainers, null);
		}

		Dictionary<string, ICollection> ILayout.Detach()
		{
			// Keys are panel ids, so two panels with the same id would make Add throw.
			Dictionary<string, ICollection> itemContainers = new Dictionary<string, ICollection>();

			ISite site = _container.Site;
			IComponentChangeService changeService = (site != null) ? (IComponentChangeService)site.GetService(typeof(IComponentChangeService)) : null;

			foreach (C1SplitterPanel ic in ((ILayout)this).LayoutItemContainers)
			{
				// Panels with no detaching controls get no dictionary entry, but they still get
				// the change notifications.
				Control[] controls = _helper.GetDetachingControls(ic, new Type[] { typeof(CaptionPanel), typeof(ToolIconBox), typeof(C1SplitContainer) });
				if (controls.Length > 0)
				{
					itemContainers.Add(_helper.GetId(ic), controls);
				}

				// The changing and changed notifications bracket the removals so a designer host
				// records the edit on each panel.
				if (changeService != null)
				{
					changeService.OnComponentChanging(ic, null);
				}
				foreach (Control ctrl in controls)
				{
					// Nested split containers stay inside their panel so the nested layout
					// survives detaching.
					if (ctrl is C1SplitContainer)
					{
						continue;
					}
					ic.Controls.Remove(ctrl);
				}
				if (changeService != null)
				{
					changeService.OnComponentChanged(ic, null, null, null);
				}

			}

			return itemContainers;
		}

		void ILayout.SetDelegates(AddRemoveItemContainerDelegate add, AddRemoveItemContainerDelegate remove, SynchronizeItemContainerDelegate sync)
		{
			_helper.SetDelegates(add, remove, sync);
		}

		string ILayout.GetId(object itemContainer)
		{
			return _helper.GetId(itemContainer);
		}

		void ILayout.SetId(object itemContainer, string id)
		{
			_helper.SetId(itemContainer, id);
		}

		object ILayout.CreateItemContainer(string id)
		{
			// An existing panel with this id is reused. Otherwise a new one is created and added
			// to the root container.
			C1SplitterPanel container = _helper.FindById(id, null) as C1SplitterPanel;

			if (container == null)
			{
				_container.Panels.BeginUpdate();
				ISite site = _container.Site;
				IDesignerHost host = (site != null) ? (IDesignerHost)site.GetService(typeof(IDesignerHost)) : null;
				IComponentChangeService componentChanger = (site != null) ? (IComponentChangeService)site.GetService(typeof(IComponentChangeService)) : null;

				// When hosted in a designer, the panel is created as a designer component;
				// otherwise it is a plain instance.
				container = (host != null) ? host.CreateComponent(typeof(C1SplitterPanel)) as C1SplitterPanel : new C1SplitterPanel();
				if (componentChanger != null)
				{
					componentChanger.OnComponentChanging(container, null);
				}
				_helper.SetId(container, id);
				if (componentChanger != null)
				{
					componentChanger.OnComponentChanged(container, null, null, null);
				}
				_helper.SetId(container, id);
				_container.Panels.Add(container);
				_container.Panels.EndUpdate();
			}

			// Theme padding is applied to reused panels as well as new ones.
			container.Padding = _helper.Theme.ItemContainer.Padding;

			return container;
		}

		void ILayout.RemoveItemContainer(string id)
		{
			C1SplitterPanel panel = _helper.FindById(id, null) as C1SplitterPanel;

			// A panel that hosts a nested split container is left in place.
			foreach (Control ctrl in panel.Controls)
			{
				if (ctrl is C1SplitContainer)
				{
					return;
				}
			}

			C1SplitContainer container = panel.SplitContainer;

			if (container == null)
			{
				return;
			}

			ISite site = _container.Site;
			IDesignerHost designerHost = (site != null) ? (IDesignerHost)site.GetService(typeof(IDesignerHost)) : null;

			container.Panels.BeginUpdate();
			container.Panels.Remove(panel);
			if (designerHost != null)
			{
				designerHost.DestroyComponent(panel);
			}
			container.Panels.EndUpdate();
			//if empty destroy
			if (container.Panels.Count == 0 && container != _container)
			{
				if (designerHost != null)
				{
					designerHost.DestroyComponent(container);
				}
				else
				{
					container.Parent = null;
				}
			}
			// The helper is told about the removal only on the path that actually removed the
			// panel.
			_helper.ItemsRemoved(id);
		}

		bool ILayout.IsItemContainer(object itemContainer)
		{
			return _helper.IsChild(itemContainer as C1SplitterPanel, null);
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

		void ILayout.UseTheme(DashboardTheme theme)
		{
			_helper.Theme = theme;
			// The root container's back color follows the theme's common back color.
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
			// Output shape: SplitLayout/DashboardItems/Item, with one Item element per dashboard
			// item.
			XmlElement splitLayoutElement = doc.CreateElement("SplitLayout");
			XmlElement itemsElement = doc.CreateElement("DashboardItems");
			foreach (DashboardItem item in layout.Items)
			{
				XmlElement itemElement = doc.CreateElement("Item");
				itemElement.SetAttribute("Id", item.Id);
				C1SplitterPanel panel = (C1SplitterPanel)item.ItemContainer;
				C1SplitContainer parent = (C1SplitContainer)panel.Parent;
				// Index is the panel's position within its own split container, not within the
				// whole layout.
				int idx = parent.Panels.IndexOf(panel);
				itemElement.SetAttribute("Index", idx.ToString());
				// ParentId is written only when the panel's container sits inside another item
				// panel, which marks it as nested.
				if (layout.IsItemContainer(parent.Parent))
				{
					itemElement.SetAttribute("ParentId", layout.GetId(parent.Parent));
				}

				itemElement.SetAttribute("Bounds", new RectangleConverter().ConvertToString(layout.GetBounds(panel)));
				itemElement.SetAttribute("MinHeight", panel.MinHeight.ToString());
				itemElement.SetAttribute("Dock", panel.Dock.ToString());
				itemElement.SetAttribute("SizeRatio", panel.SizeRatio.ToString());
				itemsElement.AppendChild(itemElement);
			}
			splitLayoutElement.AppendChild(itemsElement);
			node.AppendChild(splitLayoutElement);
		}

		void ILayout.LoadLayout(XmlNode node)
		{
			((ISupportInitialize)this).BeginInit();
			ILayout layout = this;
			XmlNode itemsNode = node.SelectSingleNode("DashboardItems");

			// Every panel is detached first, so the records below rebuild the arrangement from an
			// empty tree.
			foreach (C1SplitterPanel panel in layout.LayoutItemContainers)
			{
				C1SplitContainer parent = panel.Parent as C1SplitContainer;
				if (parent != null)
				{
					parent.Panels.Remove(panel);
				}
				//reset
				panel.Parent = null;
			}
			// Records are applied in saved order. An Index past the current count appends, so a
			// record with index 3 in a container holding one panel lands at index 1.
			foreach (XmlNode itemNode in itemsNode.ChildNodes)
			{
				C1SplitterPanel panel = (C1SplitterPanel)layout.FindItemContainer(itemNode.Attributes["Id"].Value);
				C1SplitContainer parent = (C1SplitContainer)layout.Container;
				if (itemNode.Attributes["ParentId"] != null)
				{
					// Assumes the nested split container is the first control of the parent panel,
					// which Detach and RemoveItemContainer leave in place.
					parent = (C1SplitContainer)((C1SplitterPanel)layout.FindItemContainer(itemNode.Attributes["ParentId"].Value)).Controls[0];
				}

				panel.MinHeight = int.Parse(itemNode.Attributes["MinHeight"].Value);
				panel.Dock = (PanelDockStyle)Enum.Parse(typeof(PanelDockStyle), itemNode.Attributes["Dock"].Value);
				panel.SizeRatio = double.Parse(itemNode.Attributes["SizeRatio"].Value);

				int idx = int.Parse(itemNode.Attributes["Index"].Value);

				// Insert is used only when the saved index already exists in the container.
				if (idx < parent.Panels.Count)
				{
					parent.Panels.Insert(idx, panel);
					panel.Parent = parent;
				}
				else
				{
					parent.Panels.Add(panel);
					panel.Parent = parent;
				}
			}
			((ISupportInitialize)this).EndInit();
		}

		void ILayout.SetItemProperties(object itemContainer, ItemContainerProperties options)
		{
			_helper.SetItemProperties(itemContainer, options);
		}

		ItemContainerProperties ILayout.GetItemProperties(object itemContainer)
		{
			return _helper.GetItemProperties(itemContainer);
		}

		#endregion //ILayout

		#region ISupportInitialize Members

		void ISupportInitialize.BeginInit()
		{
			_helper.BeginInit();
		}

		void ISupportInitialize.EndInit()
		{
			_helper.EndInit();
		}

		#endregion //ISupportInitialize

		internal IList GetItemContainers(Control container, Type type)
		{
			ArrayList itemContainers = new ArrayList();
			foreach (Control child in container.Controls)
			{
				if (type.IsAssignableFrom(child.GetType()))
				{
					itemContainers.Add(child);
				}
				itemContainers.AddRange(GetItemContainers(child, type));
			}
			return itemContainers;
		}

		internal void ThemeChanged(object newTheme)
		{
			_container.ThemeChanged(newTheme);
		}
	}

	internal class DashboardSplitContainer : C1SplitContainer
	{
		/// <summary>
		/// Prevents manual docking values changes.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override DockStyle Dock
		{
			get
			{
				return base.Dock;
			}
			// Any assigned value is ignored and Fill is set instead.
			set
			{
				base.Dock = DockStyle.Fill;
			}
		}
	}

	internal class DashboardSplitCollection : DashboardControlCollection
	{
		private C1SplitContainer _container;

		internal DashboardSplitCollection(ControlLayoutHelper helper)
			: base(helper)
		{
			_container = _control as C1SplitContainer;
			// Starts out dirty; Populate clears the flag, and each edit below sets it again.
			Dirty = true;
		}

		internal override void Populate()
		{
			Dirty = false;
			_items.Clear();
			// Items follow the layout's depth-first panel order. A repeated id throws
			// DuplicateNameException while the list is being built.
			foreach (C1SplitterPanel itemContainer in _layout.LayoutItemContainers)
			{
				string id = _helper.GetId(itemContainer);
				if (this[id] != null)
				{
					throw new DuplicateNameException();
				}
				DashboardItem item = new DashboardControlItem(_helper, itemContainer, id,itemContainer.Controls);
				_items.Add(item);
			}
		}

		private C1SplitterPanel CreatePanel(string id, C1SplitterPanel origin)
		{
			C1SplitterPanel panel = _layout.CreateItemContainer(id) as C1SplitterPanel;
			if (origin != null)
			{
				panel.Dock = origin.Dock;
			}

			return panel;
		}

		/// <summary>
		/// An item already in the collection keeps its panel. A new item whose id is taken throws,
		/// and any other item gets a new panel that copies origin's Dock.
		/// </summary>
		private C1SplitterPanel GetPanel(DashboardItem newItem, C1SplitterPanel origin)
		{
			C1SplitterPanel panel = null;
			if (_items.Contains(newItem))
			{
				panel = newItem.ItemContainer as C1SplitterPanel;
			}
			else if (this[newItem.Id] != null)
			{
				throw new DuplicateNameException();
			}

			if (panel == null)
			{
				panel = CreatePanel(newItem.Id, origin);
			}

			return panel;
		}

		private void Insert(bool after, string id, DashboardItem newItem)
		{
			DashboardItem item = this[id];
			if (item == null)
			{
				throw new NameNotFoundException();
			}
			C1SplitterPanel itemPanel = item.ItemContainer as C1SplitterPanel;
			C1SplitterPanel newPanel = GetPanel(newItem, itemPanel);

			// A panel from CreatePanel has already been added to the root container, so it is
			// taken out here before insertion.
			C1SplitContainer oldOwner = newPanel.SplitContainer;

			//move existing C1SplitterPanel from the old C1SplitContainer            
			if (oldOwner.Panels.Contains(newPanel))
			{
				oldOwner.Panels.BeginUpdate();
				oldOwner.Panels.Remove(newPanel);
				oldOwner.Panels.EndUpdate();
			}
			// The index is read after the move, so it holds when both panels share one container.
			int itemIndex = itemPanel.SplitContainer.Panels.IndexOf(itemPanel);

			itemPanel.SplitContainer.Panels.BeginUpdate();
			// Example: with the target at index 2, the new panel is inserted at 3 when after is
			// true and at 2 when it is false.
			itemPanel.SplitContainer.Panels.Insert(after ? itemIndex + 1 : itemIndex, newPanel);
			newPanel.Dock = itemPanel.Dock;
			itemPanel.SplitContainer.Panels.EndUpdate();

			Dirty = true;
		}

		public override void Clear()
		{
			// The ids are captured before clearing so the helper can be told which items went
			// away.
			string[] ids = this.Select(item => item.Id).ToArray();
			_container.Panels.BeginUpdate();
			_container.Panels.Clear();
			// Only the root container is cleared. Nested containers go with the panels that held
			// them.
			_container.Controls.Clear();
			_container.Panels.EndUpdate();
			Dirty = true;
			_helper.ItemsRemoved(ids);
		}

		public override void InsertBefore(string id, DashboardItem newItem)
		{
			Insert(false, id, newItem);
		}

		public override void InsertAfter(string id, DashboardItem newItem)
		{
			Insert(true, id, newItem);
		}

		public override DashboardItem Add(string id, IList items)
		{
			// The new panel copies the Dock of the current last item, or keeps its own Dock when
			// the collection is empty.
			C1SplitterPanel last = Count > 0 ? (C1SplitterPanel)this[Count - 1].ItemContainer : null;
			C1SplitterPanel panel = CreatePanel(id, last);

			panel.Controls.AddRange(items.Cast<Control>().ToArray());

			Dirty = true;
			// The item is looked up by id after the collection has been marked dirty.
			return this[id];
		}

		public override bool Remove(string id)
		{
			DashboardItem item = this[id];
			if (item != null)
			{
				C1SplitterPanel panel = item.ItemContainer as C1SplitterPanel;

				// Unlike RemoveItemContainer, this removal does not destroy the designer component
				// or an emptied nested container.
				panel.SplitContainer.Panels.Remove(panel);

				Dirty = true;
				_helper.ItemsRemoved(id);
				return true;
			}
			// An unknown id leaves the layout unchanged and returns false.
			return false;
		}
	}
}

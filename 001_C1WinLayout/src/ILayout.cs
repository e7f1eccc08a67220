using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace C1.Win.Layout
{
	/// <summary>
	/// Reports that an item container with the given id was added to or removed from a layout.
	/// </summary>
	public delegate void AddRemoveItemContainerDelegate(ILayout sender, string id);

	/// <summary>
	/// Reports that the id or the properties of an item container changed in a layout.
	/// </summary>
	public delegate void SynchronizeItemContainerDelegate(ILayout sender, string oldId, string newId);

	/// <summary>
	/// Arrangement of item containers that a <see cref="C1DashboardLayout"/> shows.
	/// </summary>
	public interface ILayout : ISupportInitialize
	{
		void SetParent(Control parent, bool attaching);
		void SetDelegates(AddRemoveItemContainerDelegate add, AddRemoveItemContainerDelegate remove, SynchronizeItemContainerDelegate sync);
		IList LayoutItemContainers { get; }
		DashboardCollection Items { get; }
		object Container { get; }
		object GetItemContainerOnPoint(Point pt);
		void SelectItemContainer(object itemContainer);
		void DeselectItemContainer(object itemContainer);
		Image GetFace(object itemContainer);
		void SetPlaceholderAt(object itemContainer, Point pt);
		DragType CanDrag(object itemContainer, Point pt);
		Rectangle GetBounds(object itemContainer);
		bool SetBounds(object itemContainer, Rectangle bounds, DragType dragType);
		void Attach(Dictionary<string, ICollection> itemContainers);
		Dictionary<string, ICollection> Detach();
		string GetId(object itemContainer);
		void SetId(object itemContainer, string id);
		bool IsItemContainer(object itemContainer);
		object FindItemContainer(string id);
		object CreateItemContainer(string id);
		void RemoveItemContainer(string id);
		void UseOptions(DashboardOptions options);
		void Maximize(object itemContainer);
		void Restore();
		void UseTheme(Styles.DashboardTheme theme);
		void UpdateStyle();
		void SaveLayout(XmlNode node);
		void LoadLayout(XmlNode node);
		void SetItemProperties(object itemContainer, ItemContainerProperties options);
		ItemContainerProperties GetItemProperties(object itemContainer);
	}
}

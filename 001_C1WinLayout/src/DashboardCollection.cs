using System.Collections;
using System.Collections.Generic;
using C1.Win.C1SplitContainer;

namespace C1.Win.Layout
{
	/// <summary>
	/// Class that represents an enumerable collection of dashboard items that
	/// can be modified and checked for containment.
	/// </summary>
	public abstract class DashboardCollection : IEnumerable<DashboardItem>
	{
		/// <summary>
		/// Reading this field directly skips the Dirty rebuild that Items performs.
		/// </summary>
		internal List<DashboardItem> _items = new List<DashboardItem>();

		protected List<DashboardItem> Items
		{
			get
			{
				// This getter never clears Dirty, so unless Populate does, every access rebuilds
				// the list.
				if (Dirty)
				{
					Populate();
				}

				return _items;
			}
		}

		internal bool Dirty { get; set; }
		internal abstract void Populate();

		/// <summary>
		/// Removes all the dashboard items in the collection.
		/// </summary>
		public abstract void Clear();

		/// <summary>
		/// Inserts a dashboard item before the specified dashboard item in the collection.
		/// </summary>
		/// <param name="id">The ID of the dashboard item corresponds to the insertion point. The insertion point is immediately before the dashboard item corresponding to this ID.</param>
		/// <param name="item">The dashboard item to insert.</param>
		public abstract void InsertBefore(string id, DashboardItem item);

		/// <summary>
		/// Inserts a dashboard item after the specified dashboard item in the collection.
		/// </summary>
		/// <param name="id">The ID of the dashboard item corresponds to the insertion point. The insertion point is immediately after the dashboard item corresponding to this ID.</param>
		/// <param name="item">The dashboard item to insert.</param>
		public abstract void InsertAfter(string id, DashboardItem item);

		/// <summary>
		/// Adds a dashboard item to the end of the collection.
		/// </summary>
		/// <param name="id">The ID for the new dashboard item.</param>
		/// <param name="items">Inner dashboard items that should be in the new item.</param>
		public abstract DashboardItem Add(string id, IList items);

		/// <summary>
		/// Adds a dashboard item to the end of the collection.
		/// </summary>
		/// <param name="item">The dashboard item to add.</param>
		internal DashboardItem Add(DashboardItem item)
		{
			// Returns whatever the abstract overload creates from the Id and Items, which need not
			// be this same instance.
			return Add(item.Id, item.Items);
		}

		/// <summary>
		/// Removes the dashboard item with the specified ID from the collection if found.
		/// </summary>
		/// <param name="id">The ID of the dashboard item to remove.</param>
		public abstract bool Remove(string id);

		/// <summary>
		/// Gets the number of elements in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return Items.Count;
			}
		}

		/// <summary>
		/// Gets the dashboard item at the specified index.
		/// </summary>
		public DashboardItem this[int index]
		{
			get
			{
				// An index outside 0 to Count - 1 throws ArgumentOutOfRangeException.
				return Items[index];
			}
		}


		/// <summary>
		/// Gets the dashboard item corresponding to the specified ID.
		/// </summary>
		public DashboardItem this[string id]
		{
			get
			{
				// Linear search; with duplicate IDs the first match wins, and no match returns
				// null. The comparison is ordinal and case-sensitive, and a null id matches an
				// item whose Id is null.
				foreach (var di in Items)
				{
					if (di.Id == id)
					{
						return di;
					}
				}
				return null;
			}
		}

		IEnumerator<DashboardItem> IEnumerable<DashboardItem>.GetEnumerator()
		{
			// Like Count and the indexers, enumerating may first run Populate.
			return Items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}
}

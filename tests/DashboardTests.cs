/*
 * Tests the dashboard as it runs on a real, shown form. Each test class derives from a fixture
 * that creates the form and dashboard and disposes them after every test. Small helpers add items
 * holding named text boxes and read back ids, containers and boxes. The tests check that ordering,
 * layout-type switches, an attached custom layout and a saved and reloaded layout all keep the
 * items and their placement.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1SplitContainer;
using C1.Win.Layout;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// A dashboard on a shown form, used as a program uses it.
	/// </summary>
	public abstract class DashboardFixture : IDisposable
	{
		protected Form _form = new Form() { Size = new Size(640, 480) };
		protected C1DashboardLayout _dashboard = new C1DashboardLayout() { Dock = DockStyle.Fill };

		protected DashboardFixture()
		{
			_form.Controls.Add(_dashboard);
			// Showing the form creates the window handles and runs layout, so bounds, visibility
			// and Handle have real values in the tests.
			_form.Show();
		}

		public void Dispose()
		{
			_form.Dispose();
		}

		/// <summary>
		/// Adds an item holding a text box named after it and returns its container.
		/// </summary>
		protected Control Add(string id)
		{
			return (Control)_dashboard.Items.Add(id, new Control[] { new TextBox() { Name = id + "Box" } }).ItemContainer;
		}

		protected Control Container(string id)
		{
			return (Control)_dashboard.Items[id].ItemContainer;
		}

		protected string[] Ids()
		{
			return _dashboard.Items.Select(x => x.Id).ToArray();
		}

		protected Control Box(string id)
		{
			// The search is recursive and Single throws if the box is missing or present twice, so
			// each id must name exactly one box across the dashboard.
			return _dashboard.Controls.Find(id + "Box", true).Single();
		}

		/// <summary>
		/// Puts the pointer at a point of the control and hands the dashboard's message filter the message.
		/// </summary>
		protected void Mouse(int message, Control control, int x, int y)
		{
			Cursor.Position = control.PointToScreen(new Point(x, y));
			// The message carries no coordinates, since both parameters are zero. The cursor
			// position set just before is the only place the pointer's location is recorded.
			Message m = Message.Create(control.Handle, message, IntPtr.Zero, IntPtr.Zero);
			_dashboard.PreFilterMessage(ref m);
			// DoEvents lets the work queued by the filter run before the caller checks the result.
			Application.DoEvents();
		}

		/// <summary>
		/// These are the Windows codes for mouse move, left button down and left button up.
		/// </summary>
		protected const int Move = 0x200, Down = 0x201, Up = 0x202;
	}

	/// <summary>
	/// Filling the dashboard, switching its layout type, a custom layout, saving and loading.
	/// </summary>
	public class DashboardTests : DashboardFixture
	{
		private class NewItem : DashboardItem
		{
			/// <summary>
			/// The item is built directly rather than through Items.Add, to check that the insert
			/// methods accept a new item.
			/// </summary>
			public NewItem(string id) : base(null, null, id, new Control[] { new TextBox() { Name = id + "Box" } })
			{
			}
		}

		[Fact]
		public void ItemsFillTheSplitLayout()
		{
			Add("a");
			Add("b");
			Add("c");
			Assert.Equal(new[] { "a", "b", "c" }, Ids());
			Assert.Equal("b", _dashboard.Items[1].Id);
			Assert.Same(Container("b"), Box("b").Parent);
			Assert.Equal(3, _dashboard.SplitLayoutControl.Panels.Count);

			// InsertBefore moves an existing item: a,b,c becomes c,a,b. InsertAfter then gives
			// a,c,b, and inserting the new d after c gives a,c,d,b.
			_dashboard.Items.InsertBefore("a", _dashboard.Items["c"]);
			Assert.Equal(new[] { "c", "a", "b" }, Ids());
			_dashboard.Items.InsertAfter("a", _dashboard.Items["c"]);
			Assert.Equal(new[] { "a", "c", "b" }, Ids());
			_dashboard.Items.InsertAfter("c", new NewItem("d"));
			Assert.Equal(new[] { "a", "c", "d", "b" }, Ids());
			Assert.True(_dashboard.Items.Remove("c"));
			// Remove reports false rather than throwing once the id is gone.
			Assert.False(_dashboard.Items.Remove("c"));
			Assert.Equal(3, _dashboard.Items.Count);
			_dashboard.Items.Clear();
			Assert.Equal(0, _dashboard.Items.Count);
		}

		[Fact]
		public void FlowAndGridWrapAddedControlsAndKeepTheirOrder()
		{
			foreach (LayoutType type in new[] { LayoutType.Flow, LayoutType.Grid })
			{
				_dashboard.LayoutType = type;
				// Ids are prefixed with the type name because the Flow round's items carry over
				// into the Grid round; the order check filters on that prefix. Tracing the
				// inserts: a,b becomes b,a, then c,b,a.
				Add(type + "a");
				Add(type + "b");
				_dashboard.Items.InsertAfter(type + "b", _dashboard.Items[type + "a"]);
				_dashboard.Items.InsertBefore(type + "b", new NewItem(type + "c"));
				Assert.Equal(new[] { type + "c", type + "b", type + "a" }, Ids().Where(x => x.StartsWith(type.ToString())));
				var button = new Button();
				Control container = type == LayoutType.Flow ? (Control)_dashboard.FlowLayoutControl : _dashboard.GridLayoutControl;
				// A control placed straight into the layout control is wrapped in a new Panel,
				// which becomes an item container.
				container.Controls.Add(button);
				Assert.IsType<Panel>(button.Parent);
				Assert.Same(container, button.Parent.Parent);
				Assert.Contains(_dashboard.Items, x => x.ItemContainer == button.Parent);
			}
		}

		[Fact]
		public void ItemsCarryOverWhenTheLayoutTypeChanges()
		{
			Add("a");
			_dashboard.LayoutType = LayoutType.Grid;
			Add("b");
			Assert.Same(_dashboard.GridLayoutControl, Box("a").Parent.Parent);
			_dashboard.LayoutType = LayoutType.Flow;
			Assert.Equal(new[] { "a", "b" }, Ids());
			Assert.Same(_dashboard.FlowLayoutControl, Box("b").Parent.Parent);
			_dashboard.LayoutType = LayoutType.Split;
			Assert.Equal(new[] { "a", "b" }, Ids());
			// In the split layout the splitter panel itself is the item container, so the box's
			// parent is a C1SplitterPanel.
			Assert.IsType<C1SplitterPanel>(Box("b").Parent);
			Assert.Same(_dashboard.SplitLayoutControl, _dashboard.Controls[0]);
		}

		[Fact]
		public void AttachedLayoutBecomesCustom()
		{
			var panel = new FlowLayoutPanel();
			panel.Controls.Add(new Panel() { Name = "x" });
			_dashboard.Styles.ItemContainer.Padding = 7;
			_dashboard.AttachToLayout(new FlowLayout(panel));
			Assert.Equal(LayoutType.Custom, _dashboard.LayoutType);
			// Once a custom layout is attached, setting a built-in type leaves the type Custom.
			_dashboard.LayoutType = LayoutType.Grid;
			Assert.Equal(LayoutType.Custom, _dashboard.LayoutType);
			Assert.Same(panel, _dashboard.Controls.Cast<Control>().Single());
			Assert.Equal(DockStyle.Fill, panel.Dock);
			// The panel already inside the attached layout becomes an item, with its Name as the
			// id, and it takes the padding of 7 set in the style.
			Assert.Equal(new[] { "x" }, Ids());
			Assert.Equal(new Padding(7), panel.Controls[0].Padding);
		}

		[Fact]
		public void LoadingASavedLayoutPutsItemsBack()
		{
			Add("a");
			Add("b");
			Add("c");
			_dashboard.Items.InsertBefore("a", _dashboard.Items["c"]);
			_dashboard.LayoutType = LayoutType.Grid;
			TableLayoutPanel grid = _dashboard.GridLayoutControl;
			// State saved: order c,a,b, type Grid, a at column 2 row 1, and b spanning two
			// columns. Every part is then changed before loading, so each assertion shows that the
			// load put it back.
			grid.SetCellPosition(Container("a"), new TableLayoutPanelCellPosition(2, 1));
			grid.SetColumnSpan(Container("b"), 2);
			var stream = new MemoryStream();
			_dashboard.SaveLayout(stream);

			grid.SetCellPosition(Container("a"), new TableLayoutPanelCellPosition(0, 0));
			grid.SetColumnSpan(Container("b"), 1);
			_dashboard.LayoutType = LayoutType.Split;
			_dashboard.Items.InsertAfter("b", _dashboard.Items["c"]);
			// SaveLayout leaves the stream at its end, so it is rewound before reading.
			stream.Position = 0;
			_dashboard.LoadLayout(stream);

			Assert.Equal(LayoutType.Grid, _dashboard.LayoutType);
			Assert.Equal(new TableLayoutPanelCellPosition(2, 1), grid.GetCellPosition(Container("a")));
			Assert.Equal(2, grid.GetColumnSpan(Container("b")));
			_dashboard.LayoutType = LayoutType.Split;
			Assert.Equal(new[] { "c", "a", "b" }, Ids());
		}
	}
}

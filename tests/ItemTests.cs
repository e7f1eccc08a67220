/*
 * Tests per-item behaviour on the fixture's dashboard: captions, ids, removal, maximize and
 * restore, the tool icon menu, and localized texts. Each test checks its result after switching
 * layout types, so the state must follow the item from one layout to the next. The icon's menu is
 * reached through the current layout's private helper, read by reflection. The last test swaps in
 * a resource manager that echoes keys, to see where each text comes from.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using C1.Win.Layout;
using C1.Win.Layout.Localization;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Captions, ids, maximize and restore, the tool icon and its menu, localized text.
	/// </summary>
	public class ItemTests : DashboardFixture
	{
		private ControlLayoutHelper Helper()
		{
			// This depends on the current layout holding a private instance field named _helper of
			// type ControlLayoutHelper; the reflection fails if that changes.
			return (ControlLayoutHelper)_dashboard.CurrentLayout.GetType().GetField("_helper", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_dashboard.CurrentLayout);
		}

		private ContextMenuStrip ToolIconMenu()
		{
			return Helper().GetContextMenuForToolIcon();
		}

		private class Resources : ResourceManager
		{
			public override string GetString(string name, CultureInfo culture)
			{
				// Echoing the key in angle brackets shows which resource key each text was looked
				// up under.
				return "<" + name + ">";
			}
		}

		[Fact]
		public void CaptionBarComesAndGoesInEveryLayout()
		{
			Control a = Add("a");
			_dashboard.SetCaption(a, "Alpha");
			CaptionPanel caption = a.Controls.OfType<CaptionPanel>().Single();
			Assert.Equal("Alpha", _dashboard.GetCaption(a));
			// The caption bar sits above the text box, so the box starts where the bar ends.
			Assert.Equal(caption.Bottom, Box("a").Top);
			// Of two caption bars in one item, the second is taken out.
			new CaptionPanel(Helper()) { Dock = DockStyle.Top, Parent = a };
			_dashboard.SetCaption(a, "Alpha");
			// The original bar survives and is not disposed; only the added second one is removed.
			Assert.Same(caption, a.Controls.OfType<CaptionPanel>().Single());
			Assert.False(caption.IsDisposed);

			_dashboard.LayoutType = LayoutType.Grid;
			Control gridA = Container("a");
			Assert.Equal("Alpha", _dashboard.Items["a"].Caption);
			Assert.Equal(caption.Bottom, Box("a").Top);
			// Setting Caption to null removes the bar, and the box moves up to 0.
			_dashboard.Items["a"].Caption = null;
			Assert.Empty(gridA.Controls.OfType<CaptionPanel>());
			Assert.Equal(0, Box("a").Top);
			_dashboard.LayoutType = LayoutType.Split;
			Assert.Null(_dashboard.GetCaption(a));
			// The null caption set in the grid carries back to the split layout.
			Assert.Empty(a.Controls.OfType<CaptionPanel>());
		}

		[Fact]
		public void RenamedItemIsRenamedInEveryLayout()
		{
			Control a = Add("a");
			_dashboard.SetCaption(a, "Alpha");
			_dashboard.SetId(a, "b");
			Assert.Equal("b", _dashboard.GetId(a));
			Assert.Same(a, _dashboard.Items["b"].ItemContainer);
			_dashboard.Items["b"].Id = "c";
			_dashboard.LayoutType = LayoutType.Flow;
			// The rename through Id carries into the flow layout, along with the caption.
			Assert.Equal(new[] { "c" }, Ids());
			Assert.Equal("Alpha", _dashboard.Items["c"].Caption);
		}

		[Fact]
		public void RemovedOrClearedItemsLeaveEveryLayout()
		{
			foreach (string id in new[] { "a", "b", "c", "d" })
				Add(id);
			_dashboard.Items.Remove("b");
			_dashboard.LayoutType = LayoutType.Grid;
			Assert.Equal(new[] { "a", "c", "d" }, Ids());
			_dashboard.Items.Remove("c");
			_dashboard.LayoutType = LayoutType.Flow;
			Assert.Equal(new[] { "a", "d" }, Ids());
			_dashboard.Items.Clear();
			_dashboard.LayoutType = LayoutType.Split;
			Assert.Empty(Ids());
			Add("e");
			// Clearing is checked again with a single item, so a one-item dashboard also empties
			// in the next layout.
			_dashboard.Items.Clear();
			_dashboard.LayoutType = LayoutType.Grid;
			Assert.Empty(Ids());
		}

		[Fact]
		public void MaximizedItemFillsTheDashboardUntilRestored()
		{
			Control a = Add("a");
			Control b = Add("b");
			_dashboard.SetCaption(a, "Alpha");
			_dashboard.Maximize(_dashboard.Items["a"]);
			// DoEvents lets the layout finish before sizes are read.
			Application.DoEvents();
			Assert.Equal(_dashboard.ClientSize, a.Size);
			Assert.False(b.Visible);
			_dashboard.Restore();
			Assert.True(b.Visible);
			Assert.True(a.Width < _dashboard.ClientSize.Width);

			// The caption bar's button maximizes; a layout switch restores first.
			Button button = a.Controls.OfType<CaptionPanel>().Single().Controls.OfType<Button>().Single(x => !(x is ToolIconBox));
			_dashboard.CurrentLayout.SelectItemContainer(a);
			button.PerformClick();
			Assert.False(b.Visible);
			_dashboard.LayoutType = LayoutType.Grid;
			// Switching away and back shows that the layout switch has restored the maximized
			// item.
			_dashboard.LayoutType = LayoutType.Split;
			Assert.True(b.Visible);
			Assert.True(a.Width < _dashboard.ClientSize.Width);
		}

		[Fact]
		public void GridItemInTheSecondRowFillsTheDashboardUntilRestored()
		{
			_dashboard.LayoutType = LayoutType.Grid;
			Control[] items = { Add("a"), Add("b"), Add("c"), Add("d") };
			TableLayoutPanel grid = _dashboard.GridLayoutControl;
			Application.DoEvents();
			Rectangle[] bounds = items.Select(x => x.Bounds).ToArray();
			_dashboard.Maximize(_dashboard.Items["d"]);
			Application.DoEvents();
			// The maximized cell fills the grid's display area less its margins. The restore check
			// then expects every item back at its exact bounds, with d still at column 0 row 1.
			Assert.Equal(grid.DisplayRectangle.Size - items[3].Margin.Size, items[3].Size);
			_dashboard.Restore();
			Application.DoEvents();
			Assert.Equal(bounds, items.Select(x => x.Bounds).ToArray());
			Assert.Equal(new TableLayoutPanelCellPosition(0, 1), grid.GetPositionFromControl(items[3]));
		}

		[Fact]
		public void ToolIconMenuActsOnItsItem()
		{
			_dashboard.Options.ToolIconAppearance = ToolIconAppearance.LowerRight;
			Control a = Add("a");
			Control b = Add("b");
			_dashboard.SetCaption(b, "Beta");
			ToolIconBox icon = a.Controls.OfType<ToolIconBox>().Single();
			// In LowerRight mode the icon sits 5 pixels inside the container's right edge. An item
			// with a caption has its icon in the caption bar instead.
			Assert.Equal(a.DisplayRectangle.Right - 5, icon.Right);
			Assert.Empty(b.Controls.OfType<ToolIconBox>());
			Assert.Single(b.Controls.OfType<CaptionPanel>().Single().Controls.OfType<ToolIconBox>());

			_dashboard.CurrentLayout.SelectItemContainer(a);
			icon.PerformClick();
			ContextMenuStrip menu = ToolIconMenu();
			Assert.Equal(new[] { "Maximize", "Hide", "Show all" }, menu.Items.Cast<ToolStripItem>().Select(x => x.Text));
			menu.Items[1].PerformClick();
			Assert.False(a.Visible);
			menu.Items[2].PerformClick();
			Assert.True(a.Visible);
			menu.Items[0].PerformClick();
			Assert.False(b.Visible);
			// Once an item is maximized, the first menu entry reads Restore.
			Assert.Equal("Restore", ToolIconMenu().Items[0].Text);

			var own = new ContextMenuStrip();
			_dashboard.Options.ContextMenuStrip = own;
			// A menu given in the options replaces the built-in one.
			Assert.Same(own, ToolIconMenu());
			_dashboard.Options.ToolIconAppearance = ToolIconAppearance.None;
			// With None, items added afterwards get no icon.
			Assert.Empty(Add("c").Controls.OfType<ToolIconBox>());
		}

		[Fact]
		public void TextsComeFromTheResourceManager()
		{
			Add("a");
			AttributeCollection layoutType = TypeDescriptor.GetProperties(_dashboard)["LayoutType"].Attributes;
			Assert.Equal("Gets or sets current LayoutType.", layoutType.OfType<DescriptionAttribute>().Single().Description);
			Strings.ResourceManager = new Resources();
			try
			{
				_dashboard.CurrentLayout.SelectItemContainer(Container("a"));
				Assert.Equal("<ContextMenu.Maximize>", ToolIconMenu().Items[0].Text);
				// The same attribute collection now gives the new text, so the texts are looked up
				// each time they are read.
				Assert.Equal("<C1DashboardLayout.LayoutType>", layoutType.OfType<DescriptionAttribute>().Single().Description);
				Assert.Equal("<Layout>", layoutType.OfType<CategoryAttribute>().Single().Category);
			}
			finally
			{
				// The manager is static, so it is reset even if an assertion fails; otherwise
				// later tests would see echoed keys.
				Strings.ResourceManager = null;
			}
		}
	}
}

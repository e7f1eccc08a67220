using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Win.Layout;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Hover, drag and drop and resize, driven through the dashboard's message filter.
	/// </summary>
	public class MouseTests : DashboardFixture
	{
		/// <summary>
		/// Presses on the item's free area (its text box sits at the top left), moves onto the target
		/// item and releases there.
		/// </summary>
		private void Drag(Control item, Control target)
		{
			Mouse(Move, item, 150, 80);
			Mouse(Down, item, 150, 80);
			Mouse(Move, item, 160, 85);
			Mouse(Move, target, 150, 80);
			Mouse(Up, target, 151, 80);
		}

		[Fact]
		public void HoveredItemLooksHot()
		{
			Control a = Add("a");
			Control b = Add("b");
			_dashboard.SetCaption(a, "Alpha");
			Mouse(Move, a, 150, 80);
			Mouse(Move, a, 151, 80);
			Assert.Equal(_dashboard.Styles.ItemContainer.Hot.BackColor, a.BackColor);
			Assert.Equal(_dashboard.Styles.ContainerHeader.Hot.BackColor, a.Controls.OfType<CaptionPanel>().Single().BackColor);
			Assert.Equal("a", _dashboard.GetSelectedItem().Id);
			Assert.Equal(Cursors.Hand, _dashboard.Cursor);
			Mouse(Move, b, 150, 80);
			Assert.Equal(_dashboard.Styles.ItemContainer.BackColor, a.BackColor);
			Assert.Equal("b", _dashboard.GetSelectedItem().Id);
			Mouse(Move, b, b.Width - 2, 80);
			Assert.Equal(Cursors.Default, _dashboard.Cursor);
		}

		[Fact]
		public void DraggedItemDropsWhereItIsReleased()
		{
			Control a = Add("a");
			Add("b");
			Control c = Add("c");
			Drag(a, c);
			Assert.Equal(new[] { "b", "c", "a" }, Ids());

			_dashboard.LayoutType = LayoutType.Flow;
			Drag(Container("a"), Container("b"));
			Assert.Equal(new[] { "b", "a", "c" }, Ids());

			// In a grid the items in the way move to the cells the dragged item leaves.
			_dashboard.LayoutType = LayoutType.Grid;
			TableLayoutPanel grid = _dashboard.GridLayoutControl;
			Drag(Container("a"), Container("c"));
			Assert.Equal(new TableLayoutPanelCellPosition(2, 0), grid.GetPositionFromControl(Container("a")));
			Assert.Equal(new TableLayoutPanelCellPosition(0, 0), grid.GetPositionFromControl(Container("c")));
			Assert.Equal(new TableLayoutPanelCellPosition(1, 0), grid.GetPositionFromControl(Container("b")));
		}

		[Fact]
		public void EdgeResizesWithinTheOptions()
		{
			_dashboard.LayoutType = LayoutType.Flow;
			Control a = Add("a");
			Mouse(Move, a, a.Width - 2, 50);
			Mouse(Move, a, a.Width - 1, 50);
			Assert.Equal(Cursors.SizeWE, _dashboard.Cursor);
			Mouse(Down, a, a.Width - 1, 50);
			Mouse(Move, a, a.Width + 61, 52);
			Mouse(Up, a, a.Width + 61, 52);
			Assert.Equal(new Size(262, 100), a.Size);

			// Sizes are cut to whole spans and kept between the minimum and the maximum.
			_dashboard.Options.Span = new Size(50, 30);
			_dashboard.Options.MaximumItemContainerSize = new Size(300, 400);
			Mouse(Move, a, a.Width - 2, a.Height - 2);
			Mouse(Down, a, a.Width - 2, a.Height - 2);
			Mouse(Move, a, a.Width + 200, a.Height - 10);
			Mouse(Up, a, a.Width + 200, a.Height - 10);
			Assert.Equal(new Size(300, 90), a.Size);
		}

		[Fact]
		public void GridItemWidenedOverAnotherMovesItToAFreeCell()
		{
			_dashboard.LayoutType = LayoutType.Grid;
			Control a = Add("a");
			Control b = Add("b");
			Add("c");
			Mouse(Move, a, a.Width - 2, 50);
			Mouse(Down, a, a.Width - 2, 50);
			Mouse(Move, a, a.Width + 100, 50);
			Mouse(Up, a, a.Width + 100, 50);
			TableLayoutPanel grid = _dashboard.GridLayoutControl;
			Assert.Equal(2, grid.GetColumnSpan(a));
			Assert.Equal(new TableLayoutPanelCellPosition(0, 1), grid.GetPositionFromControl(b));
			Assert.False(a.Bounds.IntersectsWith(b.Bounds));
		}
	}
}

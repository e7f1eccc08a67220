using System;

namespace C1.Win.Layout
{
	/// <summary>
	/// Kind of arrangement a <see cref="C1DashboardLayout"/> uses.
	/// </summary>
	public enum LayoutType
	{
		Flow,
		Grid,
		Split,
		/// <summary>A layout attached through <see cref="C1DashboardLayout.AttachToLayout"/>.</summary>
		Custom
	}

	/// <summary>
	/// What pressing the mouse over an item container does: drag it, or resize it at the given edges.
	/// Each Expand value is the resize edge a layout lets an item grow at.
	/// </summary>
	[Flags]
	public enum DragType
	{
		Drag = 1,
		ResizeTop = 2,
		ResizeBottom = 4,
		ResizeLeft = 8,
		ResizeRight = 16,
		ExpandUp = ResizeTop,
		ExpandDown = ResizeBottom,
		ExpandLeft = ResizeLeft,
		ExpandRight = ResizeRight
	}

	/// <summary>
	/// Corner of an item container that shows the tool icon when the item has no caption.
	/// </summary>
	public enum ToolIconAppearance
	{
		None,
		UpperLeft,
		UpperRight,
		LowerLeft,
		LowerRight
	}

	internal enum ItemState
	{
		Default,
		Hot
	}
}

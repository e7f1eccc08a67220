using System.Drawing;

namespace C1.Win.Layout.Properties
{
	/// <summary>
	/// Images of the caption bar's maximize and restore button.
	/// </summary>
	internal static class Resources
	{
		private static Bitmap _maximize;
		private static Bitmap _restore;

		internal static Bitmap Maximize
		{
			get { return _maximize ?? (_maximize = (Bitmap)ImageWorkerService.GetImageFromResource("Maximize.png")); }
		}

		internal static Bitmap Restore
		{
			get { return _restore ?? (_restore = (Bitmap)ImageWorkerService.GetImageFromResource("Restore.png")); }
		}
	}
}

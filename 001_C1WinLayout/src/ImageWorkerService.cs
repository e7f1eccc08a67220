using System.Drawing;
using System.Linq;
using System.Reflection;

namespace C1.Win.Layout
{
	/// <summary>
	/// Loads the images embedded in this assembly.
	/// </summary>
	internal static class ImageWorkerService
	{
		/// <summary>
		/// Returns a copy of the embedded image whose resource name ends with the given file name,
		/// so the resource stream can be closed at once.
		/// </summary>
		internal static Image GetImageFromResource(string resourceName)
		{
			Assembly assembly = typeof(ImageWorkerService).Assembly;
			string name = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith("." + resourceName));
			if (name == null)
				return null;
			using (var stream = assembly.GetManifestResourceStream(name))
			using (var image = Image.FromStream(stream))
			{
				return new Bitmap(image);
			}
		}
	}
}

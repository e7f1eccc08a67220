// Stand-in for parts of the control maker's shared framework (namespaces C1.Win and C1.Win.C1Themes.Shared),
// which cannot be had here: the style templates the default theme is built from, and the theme hook.
// Here a theme object is a plain map from paths such as "C1DashboardLayout\Common\BackColor" to values
// (an IDictionary<string, object>). Written from the library's calls; compiled into the library.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win
{
	/// <summary>
	/// Colours and thicknesses that can be applied to a style, with an optional template for the
	/// hot state.
	/// </summary>
	internal class StyleTemplate
	{
		private readonly BackgroundBrushProvider _background;
		private readonly Color _border;
		private readonly Color _fore;
		private readonly Thickness _padding;
		private readonly Thickness _margins;

		public StyleTemplate(BackgroundBrushProvider background, Color border, Color fore, Thickness padding, Thickness margins, StyleTemplate hot)
		{
			_background = background;
			_border = border;
			_fore = fore;
			_padding = padding;
			_margins = margins;
			Hot = hot;
		}

		public StyleTemplate Hot { get; }

		public void ApplyToStyle(C1.Framework.Style style, bool applyThickness)
		{
			style.BackColor = (_background != null) ? _background.BackColor : Color.Empty;
			style.BackBrush = _background;
			style.ForeColor = _fore;
			if (applyThickness)
			{
				style.Padding = _padding;
				style.Margins = _margins;
			}
		}
	}
}

namespace C1.Win.C1Themes.Shared
{
	/// <summary>
	/// A control that takes its look from a theme.
	/// </summary>
	public interface IC1ThemeControl
	{
		void ThemeChanged(object newTheme);
	}

	/// <summary>
	/// Reads typed values by path from a theme (a map from paths to values); a missing path or a
	/// value of another type gives the default passed in.
	/// </summary>
	internal class C1ThemeProxy
	{
		private readonly IDictionary<string, object> _values;

		public C1ThemeProxy(object theme)
		{
			_values = theme as IDictionary<string, object>;
		}

		public Thickness GetThickness(string path, Thickness defaultValue)
		{
			object value = Find(path);
			if (value is Thickness)
			{
				return (Thickness)value;
			}
			if (value is int)
			{
				return (int)value;
			}
			if (value is Padding)
			{
				Padding padding = (Padding)value;
				return new Thickness(padding.Left, padding.Top, padding.Right, padding.Bottom);
			}
			return defaultValue;
		}

		public Color GetColor(string path, Color defaultValue)
		{
			object value = Find(path);
			return (value is Color) ? (Color)value : defaultValue;
		}

		public Image GetImage(string path, Image defaultValue)
		{
			return (Find(path) as Image) ?? defaultValue;
		}

		private object Find(string path)
		{
			object value;
			return (_values != null && path != null && _values.TryGetValue(path, out value)) ? value : null;
		}
	}
}

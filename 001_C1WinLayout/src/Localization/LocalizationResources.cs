/*
 * Gives the layout's design-time attributes and visible texts a single lookup point. The
 * description and category attributes pass the Strings type to their localization base classes so
 * that keys resolve against it. Strings holds a settable ResourceManager and a UI culture cached
 * on first read. Its nested classes expose each text through StringsManager.GetString, passing the
 * reflected getter method and a default English text.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Resources;
using System.Globalization;

namespace C1.Win.Layout.Localization
{
	/// <summary>
	/// Binds a description key and its default text to the Strings type.
	/// </summary>
	[AttributeUsage(AttributeTargets.All), Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class C1DescriptionAttribute : C1.Win.Localization.C1DescriptionAttribute
	{
		public C1DescriptionAttribute(string key, string description) : base(typeof(Strings), key, description) { }
	}

	/// <summary>
	/// Either constructor form passes the Strings type, with or without an explicit key.
	/// </summary>
	[AttributeUsage(AttributeTargets.All), Obfuscation(Exclude = true, ApplyToMembers = true)]
	internal class C1CategoryAttribute : C1.Win.Localization.C1CategoryAttribute
	{
		public C1CategoryAttribute(string categoryName) : base(typeof(Strings), categoryName) { }
		public C1CategoryAttribute(string key, string categoryName) : base(typeof(Strings), key, categoryName) { }
	}

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public static class Strings
	{
		/// <summary>
		/// Stays null until a caller assigns ResourceManager.
		/// </summary>
		private static ResourceManager _rm;
		private static CultureInfo _ci;

		public static ResourceManager ResourceManager
		{
			get { return _rm; }
			set { _rm = value; }
		}

		/// <summary>
		/// The culture is captured on first access, so later changes to CurrentUICulture are not
		/// seen here.
		/// </summary>
		public static CultureInfo UICulture
		{
			get
			{
				if (_ci == null) _ci = CultureInfo.CurrentUICulture;
				return _ci;
			}
		}

		/// <summary>
		/// Texts for the container context menu, each resolved on every read rather than cached.
		/// </summary>
		public static class ContextMenu
		{
			/// <summary>Look up a localized string similar to Maximize.</summary>
			public static string Maximize
			{
				get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Maximize"); }
			}

			/// <summary>Look up a localized string similar to Restore.</summary>
			public static string Restore
			{
				get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Restore"); }
			}

            /// <summary>Look up a localized string similar to Hide.</summary>
            public static string Hide
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Hide"); }
            }

            /// <summary>Look up a localized string similar to Show all.</summary>
            public static string ShowAll
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Show all"); }
            }
		}

        /// <summary>
        /// Texts for designer actions.
        /// </summary>
        public static class Actions
        {
            /// <summary>Look up a localized string similar to About C1DashboardLayout.</summary>
            public static string About
            {
                get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "About C1DashboardLayout"); }
            }
        }
	}
}

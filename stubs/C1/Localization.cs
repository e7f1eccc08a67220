// Stand-in for parts of the control maker's shared framework (namespaces C1.Win.Localization and
// C1.Util.Licensing), which cannot be had here: designer texts and strings looked up through a strings
// class, and a plain about box. There is no licence key and no check of any kind.
// Written from the library's calls; compiled into the library.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace C1.Win.Localization
{
	/// <summary>
	/// A description looked up by key through a strings class, else the description given.
	/// </summary>
	public class C1DescriptionAttribute : DescriptionAttribute
	{
		private readonly Type _stringsType;
		private readonly string _key;

		public C1DescriptionAttribute(Type stringsType, string key, string description)
			: base(description)
		{
			_stringsType = stringsType;
			_key = key;
		}

		public override string Description
		{
			get { return StringsManager.Lookup(_stringsType, _key) ?? base.Description; }
		}
	}

	/// <summary>
	/// A category looked up by key (the category name unless given) through a strings class, else the
	/// category name given.
	/// </summary>
	public class C1CategoryAttribute : CategoryAttribute
	{
		private readonly Type _stringsType;
		private readonly string _key;

		public C1CategoryAttribute(Type stringsType, string categoryName)
			: this(stringsType, categoryName, categoryName)
		{
		}

		public C1CategoryAttribute(Type stringsType, string key, string categoryName)
			: base(categoryName)
		{
			_stringsType = stringsType;
			_key = key;
		}

		protected override string GetLocalizedString(string value)
		{
			return StringsManager.Lookup(_stringsType, _key) ?? base.GetLocalizedString(value);
		}
	}

	/// <summary>
	/// Strings of a strings class: a static class with static ResourceManager and UICulture
	/// properties, and nested static classes whose properties read their text through GetString.
	/// </summary>
	public static class StringsManager
	{
		/// <summary>
		/// Returns the text for a property getter such as Strings.ContextMenu.get_Maximize, found
		/// under the key "ContextMenu.Maximize" in Strings.ResourceManager, else the default value.
		/// </summary>
		public static string GetString(MethodBase method, string defaultValue)
		{
			if (method == null || method.DeclaringType == null)
			{
				return defaultValue;
			}
			string key = method.Name.StartsWith("get_", StringComparison.Ordinal) ? method.Name.Substring(4) : method.Name;
			Type type = method.DeclaringType;
			while (type.DeclaringType != null)
			{
				key = type.Name + "." + key;
				type = type.DeclaringType;
			}
			return Lookup(type, key) ?? defaultValue;
		}

		/// <summary>
		/// The text under the key in the strings type's ResourceManager for its UICulture; null when
		/// there is none.
		/// </summary>
		internal static string Lookup(Type stringsType, string key)
		{
			if (stringsType == null || key == null)
			{
				return null;
			}
			const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			ResourceManager resources = stringsType.GetProperty("ResourceManager", flags)?.GetValue(null, null) as ResourceManager;
			if (resources == null)
			{
				return null;
			}
			CultureInfo culture = stringsType.GetProperty("UICulture", flags)?.GetValue(null, null) as CultureInfo;
			try
			{
				return resources.GetString(key, culture ?? CultureInfo.CurrentUICulture);
			}
			catch (MissingManifestResourceException)
			{
				return null;
			}
		}
	}
}

namespace C1.Util.Licensing
{
	/// <summary>
	/// The product name the about box shows for a control type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	internal class C1AboutNameAttribute : Attribute
	{
		public C1AboutNameAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	internal static class ProviderInfo
	{
		/// <summary>
		/// Shows a modal box naming the control's product and the version of its assembly.
		/// </summary>
		public static void ShowAboutBox(object control)
		{
			Type type = control.GetType();
			C1AboutNameAttribute about = (C1AboutNameAttribute)Attribute.GetCustomAttribute(type, typeof(C1AboutNameAttribute), true);
			string product = about?.Name ?? type.Name;
			Version version = type.Assembly.GetName().Version;

			using (Form form = new Form())
			{
				form.Text = "About " + product;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.MinimizeBox = false;
				form.MaximizeBox = false;
				form.ShowInTaskbar = false;
				form.StartPosition = FormStartPosition.CenterParent;
				form.ClientSize = new Size(320, 110);

				Label label = new Label();
				label.Name = "Info";
				label.Text = product + Environment.NewLine + "Version " + version;
				label.SetBounds(12, 12, 296, 50);

				Button ok = new Button();
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(233, 75, 75, 23);

				form.Controls.Add(label);
				form.Controls.Add(ok);
				form.AcceptButton = ok;
				form.CancelButton = ok;

				Form owner = (control as Control)?.FindForm();
				if (owner != null)
				{
					form.ShowDialog(owner);
				}
				else
				{
					form.ShowDialog();
				}
			}
		}
	}
}

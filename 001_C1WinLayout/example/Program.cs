/*
 * Builds a window whose dashboard fills everything below a toolbar row. The dashboard starts with
 * three items, and the toolbar's list and buttons act on that one dashboard instance. The list
 * switches the layout type. One pair of buttons writes the layout to a fixed temporary file and
 * reads it back. The other pair maximizes the item at position 0 and restores it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using C1.Win.Layout;

namespace DashboardExample
{
	/// <summary>
	/// A form holding a dashboard with three items, and the controls that pick its layout type, save
	/// and load its layout, and maximize and restore its first item.
	/// </summary>
	internal class MainForm : Form
	{
		private C1DashboardLayout _dashboard = new C1DashboardLayout() { Dock = DockStyle.Fill };
		/// <summary>
		/// Save overwrites this file each time. Load reads it only when it exists, so pressing Load
		/// before any Save does nothing.
		/// </summary>
		private string _fileName = Path.Combine(Path.GetTempPath(), "dashboard-layout.xml");

		public MainForm()
		{
			Text = "Dashboard layout example";
			Size = new Size(800, 500);
			_dashboard.Options.ToolIconAppearance = ToolIconAppearance.UpperRight;
			_dashboard.Styles.ItemContainer.BackColor = Color.White;
			_dashboard.Items.Add("notes", new Control[] { new TextBox() { Multiline = true, Text = "Notes", Size = new Size(180, 60) } });
			_dashboard.Items.Add("list", new Control[] { new ListBox() { DataSource = new[] { "North", "South", "East", "West" } } });
			_dashboard.Items.Add("action", new Control[] { new Button() { Text = "Press", AutoSize = true } });
			// The caption is set both ways the dashboard offers: through the item's container
			// here, and through the item's Caption property on the next line.
			_dashboard.SetCaption(_dashboard.Items["notes"].ItemContainer, "Notes");
			_dashboard.Items["list"].Caption = "Regions";

			var bar = new FlowLayoutPanel() { Dock = DockStyle.Top, AutoSize = true };
			var layoutType = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, DataSource = new[] { LayoutType.Split, LayoutType.Grid, LayoutType.Flow } };
			layoutType.SelectedIndexChanged += (s, e) => _dashboard.LayoutType = (LayoutType)layoutType.SelectedItem;
			bar.Controls.Add(layoutType);
			AddButton(bar, "Save layout", () => _dashboard.SaveLayout(_fileName));
			AddButton(bar, "Load layout", () => { if (File.Exists(_fileName)) _dashboard.LoadLayout(_fileName); });
			AddButton(bar, "Maximize first", () => _dashboard.Maximize(_dashboard.Items[0]));
			AddButton(bar, "Restore", _dashboard.Restore);
			// The dashboard is added before the bar because WinForms docks the last added control
			// first. The bar therefore takes the top strip and the filled dashboard gets the rest,
			// whereas the reverse order would let the dashboard cover the bar.
			Controls.Add(_dashboard);
			Controls.Add(bar);
		}

		private static void AddButton(Control bar, string text, Action action)
		{
			var button = new Button() { Text = text, AutoSize = true };
			// Each button gets its own closure over the action passed in.
			button.Click += (s, e) => action();
			bar.Controls.Add(button);
		}
	}

	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}
	}
}

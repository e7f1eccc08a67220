/*
 * Checks that the dashboard's styles and themes reach the dashboard, every item container, every
 * caption panel and every layout placeholder in the split, grid and flow layouts. The fixture's
 * _dashboard is filled by the constructor, and the tests then change Styles, call ThemeChanged or
 * call ResetStyles. AssertLook compares the visible result for each container. Reflection reaches
 * the non-public ShouldSerializeStyles, ResetStyles and _placeHolder members. The about-box test
 * uses a timer to read and close the modal dialog that ShowAboutBox waits on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.Layout;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Styles, themes and the about box of the dashboard, on a shown form holding captioned and plain items.
	/// </summary>
	public class StyleTests : DashboardFixture
	{
		private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		/// <summary>
		/// Three items with two captions give 9 containers across the three layouts, 6 of them
		/// captioned, which AssertLook counts. The UpperRight tool icon appearance provides the
		/// tool icon it checks on each container.
		/// </summary>
		public StyleTests()
		{
			_dashboard.Options.ToolIconAppearance = ToolIconAppearance.UpperRight;
			foreach (string id in new[] { "a", "b", "c" })
				Add(id);
			_dashboard.Items["a"].Caption = "A";
			_dashboard.Items["b"].Caption = "B";
		}

		private object Call(string method)
		{
			// If no non-public instance method has this name, GetMethod returns null and the test
			// fails with a NullReferenceException. The boxed result is returned, so
			// ShouldSerializeStyles comes back as a bool.
			return typeof(C1DashboardLayout).GetMethod(method, Private).Invoke(_dashboard, null);
		}

		private Control PlaceHolder(string layoutField)
		{
			object layout = typeof(C1DashboardLayout).GetField(layoutField, Private).GetValue(_dashboard);
			// The placeholder field is looked up on the layout object's runtime type, because the
			// layout fields are read as plain objects.
			return (Control)layout.GetType().GetField("_placeHolder", Private).GetValue(layout);
		}

		// What the dashboard and the items of all three layouts show.
		private void AssertLook(Color back, int padding, int margins, Color item, int itemPadding, int itemMargins, Color header, Color headerFore, Color placeHolder)
		{
			Assert.Equal(back, _dashboard.BackColor);
			Assert.Equal(new Padding(padding), _dashboard.Padding);
			Assert.Equal(new Padding(margins), _dashboard.Margin);
			// Split panels plus the grid and flow layout controls' children make 3 items times 3
			// layouts, which is 9 containers. Items a and b have captions, giving 6 captioned
			// containers.
			Control[] containers = _dashboard.SplitLayoutControl.Panels.Cast<Control>()
				.Concat(_dashboard.GridLayoutControl.Controls.Cast<Control>())
				.Concat(_dashboard.FlowLayoutControl.Controls.Cast<Control>()).ToArray();
			Assert.Equal(9, containers.Length);
			Assert.Equal(6, containers.Count(x => CaptionPanel.GetCaptionPanel(x) != null));
			foreach (Control container in containers)
			{
				Assert.Equal(item, container.BackColor);
				Assert.Equal(new Padding(itemPadding), container.Padding);
				Assert.Equal(new Padding(itemMargins), container.Margin);
				CaptionPanel caption = CaptionPanel.GetCaptionPanel(container);
				if (caption != null)
				{
					Assert.Equal(header, caption.BackColor);
					Assert.Equal(headerFore, caption.ForeColor);
				}
				// A captioned container carries its tool icon on the caption panel, and a plain
				// one carries it directly. Assert.Same requires the exact bitmap instance held by
				// the styles, not an equal copy.
				Assert.Same(_dashboard.Styles.ItemContainer.ToolIcon, ToolIconBox.GetToolIcon(caption ?? container).BackgroundImage);
			}
			foreach (string layout in new[] { "_splitLayout", "_gridLayout", "_flowLayout" })
				Assert.Equal(placeHolder, PlaceHolder(layout).BackColor);
		}

		private void AssertDefaultLook()
		{
			// The empty theme gives padding 0, margins 0, item padding 10, item margins 3, and a
			// ControlDark placeholder.
			AssertLook(SystemColors.Control, 0, 0, SystemColors.Control, 10, 3, SystemColors.Control, SystemColors.ControlText, SystemColors.ControlDark);
			Assert.False((bool)Call("ShouldSerializeStyles"));
			Assert.True(_dashboard.Styles.Common.IsDefault);
		}

		[Fact]
		public void NewDashboardShowsTheEmptyTheme()
		{
			AssertDefaultLook();
		}

		[Fact]
		public void StyleChangedAtRunTimeReachesEveryLayout()
		{
			_dashboard.Styles.Common.BackColor = Color.Beige;
			_dashboard.Styles.Common.Padding = 7;
			_dashboard.Styles.Common.Margins = 2;
			_dashboard.Styles.ItemContainer.BackColor = Color.LightBlue;
			_dashboard.Styles.ItemContainer.Padding = 5;
			_dashboard.Styles.ItemContainer.Margins = 6;
			_dashboard.Styles.ItemContainer.PlaceHolderColor = Color.Red;
			_dashboard.Styles.ItemContainer.ToolIcon = new Bitmap(12, 12);
			_dashboard.Styles.ContainerHeader.BackColor = Color.Navy;
			_dashboard.Styles.ContainerHeader.ForeColor = Color.White;
			AssertLook(Color.Beige, 7, 2, Color.LightBlue, 5, 6, Color.Navy, Color.White, Color.Red);
			// Any changed style value makes the styles serializable.
			Assert.True((bool)Call("ShouldSerializeStyles"));
		}

		[Fact]
		public void ResetStylesBringsTheDefaultsBack()
		{
			_dashboard.Styles.Common.BackColor = Color.Beige;
			_dashboard.Styles.Common.Padding = 7;
			_dashboard.Styles.ItemContainer.Margins = 6;
			_dashboard.Styles.ItemContainer.ToolIcon = new Bitmap(12, 12);
			_dashboard.Styles.ContainerHeader.Hot.ForeColor = Color.Red;
			// Resetting also restores nested Hot styles, as the Hot ForeColor check below shows.
			Call("ResetStyles");
			AssertDefaultLook();
			Assert.Equal(SystemColors.ControlText, _dashboard.Styles.ContainerHeader.Hot.ForeColor);
		}

		[Fact]
		public void ThemeValuesAreReadByPath()
		{
			// Theme keys are backslash paths under C1DashboardLayout. Paths that are not given
			// fall back to defaults: Common padding 0, item margins 3, and ContainerHeader Hot
			// BackColor HotTrack. Item padding arrives as a Padding, while Common margins arrive
			// as an int.
			_dashboard.ThemeChanged(new Dictionary<string, object>
			{
				{ @"C1DashboardLayout\Common\BackColor", Color.Beige },
				{ @"C1DashboardLayout\Common\Margins", 2 },
				{ @"C1DashboardLayout\ItemContainer\BackColor", Color.LightYellow },
				{ @"C1DashboardLayout\ItemContainer\Padding", new Padding(4) },
				{ @"C1DashboardLayout\ItemContainer\PlaceHolderColor", Color.Gray },
				{ @"C1DashboardLayout\ItemContainer\Hot\BackColor", Color.Orange },
				{ @"C1DashboardLayout\ContainerHeader\BackColor", Color.DarkRed },
				{ @"C1DashboardLayout\ContainerHeader\ForeColor", Color.Yellow },
				{ @"C1DashboardLayout\ContainerHeader\Hot\ForeColor", Color.White },
			});
			AssertLook(Color.Beige, 0, 2, Color.LightYellow, 4, 3, Color.DarkRed, Color.Yellow, Color.Gray);
			Assert.Equal(Color.Orange, _dashboard.Styles.ItemContainer.Hot.BackColor);
			Assert.Equal(Color.White, _dashboard.Styles.ContainerHeader.Hot.ForeColor);
			Assert.Equal(SystemColors.HotTrack, _dashboard.Styles.ContainerHeader.Hot.BackColor);
		}

		[Fact]
		public void ThemeLackingThePathsGivesDefaultsAndReachesTheSplitContainer()
		{
			// A key outside C1DashboardLayout still styles the split container, while every
			// dashboard style keeps its default.
			_dashboard.ThemeChanged(new Dictionary<string, object> { { @"C1SplitContainer\BackColor", Color.Pink } });
			Assert.Equal(Color.Pink, _dashboard.SplitLayoutControl.BackColor);
			AssertDefaultLook();

			_dashboard.Styles.Common.Padding = 7;
			_dashboard.Styles.ItemContainer.BackColor = Color.LightBlue;
			_dashboard.Styles.ContainerHeader.Hot.BackColor = Color.Red;
			// An empty theme discards the run-time changes made above, including the Hot
			// BackColor.
			_dashboard.ThemeChanged(new Dictionary<string, object>());
			AssertDefaultLook();
			Assert.Equal(SystemColors.HotTrack, _dashboard.Styles.ContainerHeader.Hot.BackColor);
		}

		[Fact]
		public void AboutBoxNamesTheProductAndVersion()
		{
			string text = null, info = null;
			// ShowAboutBox blocks until its modal dialog closes. The Windows Forms timer ticks on
			// the dialog's message loop, so the tick finds the modal form, reads it and closes it.
			// The timer stops first so that later ticks do nothing.
			var timer = new Timer() { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
				if (box == null)
					return;
				timer.Stop();
				text = box.Text;
				info = box.Controls["Info"].Text;
				box.Close();
			};
			timer.Start();
			_dashboard.ShowAboutBox();
			timer.Dispose();
			Assert.Equal("About C1.Win.Layout.C1DashboardLayout", text);
			// The expected version is read from the assembly name of the dashboard's own assembly.
			Assert.Contains("Version " + typeof(C1DashboardLayout).Assembly.GetName().Version, info);
		}

		[Fact]
		public void DefaultRulesOfTheStyles()
		{
			var styles = _dashboard.Styles;
			styles.Common.BackColor = Color.Transparent;
			// Transparent is not kept, and the color falls back to SystemColors.Control.
			Assert.Equal(SystemColors.Control, styles.Common.BackColor);
			// Every style counts each of its values, so a change of one alone is serialized.
			styles.Common.Padding = 7;
			styles.ContainerHeader.Hot.ForeColor = Color.Red;
			Assert.False(styles.Common.IsDefault);
			Assert.False(styles.ContainerHeader.IsDefault || styles.IsDefault);
			Call("ResetStyles");
			styles.Common.BackColor = Color.Beige;
			styles.ContainerHeader.BackColor = Color.Navy;
			styles.ItemContainer.PlaceHolderColor = Color.Red;
			// A change to one value in each style makes that style non-default.
			Assert.False(styles.Common.IsDefault || styles.ContainerHeader.IsDefault || styles.ItemContainer.IsDefault);

			// A Hot style is compared with the default theme's Hot style, not with its parent.
			Call("ResetStyles");
			// The default Hot BackColor is HotTrack, so Control counts as a change even though it
			// matches the parent. Setting HotTrack back restores the default for both parents.
			styles.ContainerHeader.Hot.BackColor = SystemColors.Control;
			styles.ItemContainer.Hot.BackColor = SystemColors.Control;
			Assert.False(styles.ContainerHeader.Hot.IsDefault || styles.ItemContainer.Hot.IsDefault);
			Assert.False(styles.ContainerHeader.IsDefault || styles.ItemContainer.IsDefault);
			styles.ContainerHeader.Hot.BackColor = SystemColors.HotTrack;
			styles.ItemContainer.Hot.BackColor = SystemColors.HotTrack;
			Assert.True(styles.ContainerHeader.IsDefault && styles.ItemContainer.IsDefault);
		}
	}
}

/*
 * Builds the dashboard theme and the provider that creates its empty theme. DashboardTheme groups
 * the common, container header and item container styles as named styled properties. It reports
 * itself default only when all three are default, and it clones by building a new theme on the
 * same provider and copying into it. CreateEmptyTheme maps the base control properties onto the
 * default-state styles and the clickable hover properties onto both Hot sub-styles. It then sets
 * fixed item container margins, padding and placeholder color before publishing the result as
 * EmptyTheme.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using C1.Framework;
using C1.Win.Layout.Localization;
using C1.Win.Layout.Styles;

namespace C1.Win.Layout
{
	#region Theme class

    namespace Styles
    {
    /// <summary>
    /// The top-level theme whose three styles are reached only through the named styled properties
    /// registered in the constructor.
    /// </summary>
    public class DashboardTheme : BaseTheme
    {
        #region constructor

        /// <summary>
        /// The three StyledPropertyInfo entries declare the names that the property getters and
        /// setters below use.
        /// </summary>
        internal DashboardTheme(ThemeProvider provider)
            : base(provider, "DashboardTheme",
            new StyledPropertyInfo("Common", typeof(CommonStyle)),
            new StyledPropertyInfo("ContainerHeader", typeof(ContainerHeaderStyle)),
            new StyledPropertyInfo("ItemContainer", typeof(ItemContainerStyle)))
        {
            Common = new CommonStyle(provider);
            ContainerHeader = new ContainerHeaderStyle(provider);
            ItemContainer = new ItemContainerStyle(provider);
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets or sets CommonStyle containing display attributes that determine the general
        /// appearance of the control on the screen.
        /// </summary>
        [C1Description("DashboardTheme.Common", "Gets or sets CommonStyle containing display attributes that determine the general appearance of the control on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CommonStyle Common
        {
            get { return (CommonStyle)GetProperty("Common"); }
            private set { SetProperty("Common", value); }
        }
        /// <summary>
        /// The designer writes Common only when at least one of its values differs from the default
        /// theme.
        /// </summary>
        protected bool ShouldSerializeCommon() { return !Common.IsDefault; }
        protected void ResetCommon() { Common.Reset(); }

        /// <summary>
        /// Gets or sets ContainerHeaderStyle containing display attributes that determine the general
        /// appearance of the ItemContainer on the screen.
        /// </summary>
        [C1Description("DashboardTheme.ContainerHeader", "Gets or sets ContainerHeaderStyle containing display attributes that determine the general appearance of the ItemContainer on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ContainerHeaderStyle ContainerHeader
        {
            get { return (ContainerHeaderStyle)GetProperty("ContainerHeader"); }
            private set { SetProperty("ContainerHeader", value); }
        }
        protected bool ShouldSerializeContainerHeader() { return !ContainerHeader.IsDefault; }
        protected void ResetContainerHeader() { ContainerHeader.Reset(); }

        /// <summary>
        /// Gets or sets ItemContainerStyle containing display attributes that determine the general
        /// appearance of the ItemContainer on the screen.
        /// </summary>
        [C1Description("DashboardTheme.ItemContainer", "Gets or sets ItemContainerStyle containing display attributes that determine the general appearance of the ItemContainer on the screen.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ItemContainerStyle ItemContainer
        {
            get { return (ItemContainerStyle)GetProperty("ItemContainer"); }
            private set { SetProperty("ItemContainer", value); }
        }
        protected bool ShouldSerializeItemContainer() { return !ItemContainer.IsDefault; }
        protected void ResetItemContainer() { ItemContainer.Reset(); }
        #endregion

        #region override methods

        /// <summary>
        /// Every theme from the same provider reports the provider's default theme as its default.
        /// </summary>
        internal override BaseTheme DefaultTheme
        {
            get { return ThemeProvider.DefaultTheme; }
        }

        /// <summary>
        /// One non-default value in any of the three styles makes the whole theme non-default.
        /// </summary>
        internal override bool IsDefault
        {
            get
            {
                return Common.IsDefault
                    && ContainerHeader.IsDefault
                    && ItemContainer.IsDefault;
            }
        }

        /// <summary>
        /// The clone shares this theme's provider but gets fresh style objects, which the inherited
        /// Copy then fills.
        /// </summary>
        internal override BaseTheme Clone()
        {
            DashboardTheme clone = new DashboardTheme((Layout.ThemeProvider)ThemeProvider);
            clone.Copy(this);
            return clone;
        }
        #endregion
    }
    }
	#endregion

    #region ThemeProvider

    /// <summary>
    /// Supplies the empty theme for the dashboard layout.
    /// </summary>
    class ThemeProvider : BaseThemeProvider
    {
        internal override void CreateEmptyTheme()
        {
            DashboardTheme theme = new DashboardTheme(this);
            // Base control properties go to the three default-state styles and clickable hover
            // properties to both Hot sub-styles; Common alone is applied with true.
            BaseThemeProperties.Instance.Control.ApplyToStyle(theme.Common.GetStyle(), true);
            BaseThemeProperties.Instance.Control.ApplyToStyle(theme.ItemContainer.GetStyle(), false);
            BaseThemeProperties.Instance.Clickable.Hot.ApplyToStyle(theme.ItemContainer.Hot.GetStyle(), false);
            BaseThemeProperties.Instance.Control.ApplyToStyle(theme.ContainerHeader.GetStyle(), false);
            BaseThemeProperties.Instance.Clickable.Hot.ApplyToStyle(theme.ContainerHeader.Hot.GetStyle(), false);

            // These plain integers convert to Thickness. They are applied after the base
            // properties, so they take precedence for the item container.
            theme.ItemContainer.Margins = 3;
            theme.ItemContainer.Padding = 10;
            theme.ItemContainer.PlaceHolderColor = SystemColors.ControlDark;

            // EmptyTheme is assigned only after every value has been set.
            EmptyTheme = theme;
        }
    }
    #endregion
}

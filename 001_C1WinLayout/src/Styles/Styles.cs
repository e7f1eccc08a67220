/*
 * Defines the styles a dashboard theme is made of: a common style, a container header style and an
 * item container style. The header and item container styles each own a Hot sub-style for the
 * cursor-over state. Each property reads or writes either the wrapped framework Style or a named
 * styled property. ShouldSerialize and Reset compare against the matching style of the provider's
 * default theme, and IsDefault combines those checks. ApplyTheme reads theme values under the
 * style's Root path, passing the default theme's value as the second argument. Copy pulls values
 * from a framework Style prototype. The Default and Hot variants choose their Root path and
 * default style from the ItemState given at construction.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.Layout.Localization;
using C1.Win.C1Themes.Shared;

namespace C1.Win.Layout.Styles
{
	#region Style

    /// <summary>
    /// Contains info about padding, margins and background color of the control.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class CommonStyle : BaseStyle
    {
        #region constructor

        /// <summary>
        /// Root forms the prefix of the theme keys that ApplyTheme reads, for example
        /// C1DashboardLayout\Common\Padding.
        /// </summary>
        internal CommonStyle(ThemeProvider provider)
            : base(provider, "CommonStyle")
        {
            Root = @"C1DashboardLayout\Common";
        }

        #endregion

        #region " properties"

        /// <summary>
        /// Gets or sets the thickness of the padding between
        /// the element edges and its content.
        /// </summary>
        [C1Description("CommonStyle.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new Thickness Padding
        {
            get { return Style.Padding; }
            set { Style.Padding = value; }
        }
        /// <summary>
        /// The designer writes Padding only when it differs from the default theme's Common
        /// padding.
        /// </summary>
        protected bool ShouldSerializePadding() { return !Padding.Equals(DefaultCommonStyle.Padding); }
        protected void ResetPadding() { Padding = DefaultCommonStyle.Padding; }

        /// <summary>
        /// Gets or sets the thickness of the margins around the element.
        /// </summary>
        [C1Description("CommonStyle.Margins", "Gets or sets the thickness of the margins around the element.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Thickness Margins
        {
            get { return Style.Margins; }
            set { Style.Margins = value; }
        }
        protected bool ShouldSerializeMargins() { return !Margins.Equals(DefaultCommonStyle.Margins); }
        protected void ResetMargins() { Margins = DefaultCommonStyle.Margins; }

        /// <summary>
        /// Gets or sets the System.Drawing.Color used to paint the background.
        /// </summary>
        [C1Description("CommonStyle.BackColor", "Gets or sets the System.Drawing.Color used to paint the background.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color BackColor
        {
            get { return Style.BackColor; }
            // Transparent is never stored; it becomes SystemColors.Control. This also applies to
            // values coming from ApplyTheme and Copy.
            set { Style.BackColor = (value == Color.Transparent) ? SystemColors.Control : value; }
        }
        protected bool ShouldSerializeBackColor() { return !BackColor.Equals(DefaultCommonStyle.BackColor); }
        protected void ResetBackColor() { BackColor = DefaultCommonStyle.BackColor; }
        
        /// <summary>
        /// The as-cast yields null when the default style is not a CommonStyle; ApplyTheme checks
        /// for that case.
        /// </summary>
        private CommonStyle DefaultCommonStyle
        {
            get { return DefaultStyle as CommonStyle; }
        }
        #endregion

        #region methods
        /// <summary>
        /// This hides the base GetStyle so that ThemeProvider can apply base theme properties
        /// directly onto the wrapped framework Style.
        /// </summary>
        internal new C1.Framework.Style GetStyle()
        {
            return Style;
        }
        #endregion

        #region override methods
        /// <summary>
        /// The cast requires the provider's default theme to be a DashboardTheme.
        /// </summary>
        internal override BaseStyle DefaultStyle
        {
            get
            {
                return ((DashboardTheme)ThemeProvider.DefaultTheme).Common;
            }
        }

        /// <summary>
        /// Only the back color and back brush are taken; padding and margins are left unchanged.
        /// </summary>
        internal override void Copy(C1.Framework.Style prototype)
        {
            this.BackColor = prototype.BackColor;
            this.Style.BackBrush = prototype.BackBrush;
        }

        /// <summary>
        /// Padding, margins and background color all count, so a style with any of them changed
        /// is serialized.
        /// </summary>
        internal override bool IsDefault
        {
            get { return !ShouldSerializeBackColor() && !ShouldSerializePadding() && !ShouldSerializeMargins(); }
        }

        /// <summary>
        /// Nothing changes when the theme is null or no default style is available. Padding,
        /// margins and back color are each read under Root.
        /// </summary>
        internal override void ApplyTheme(object newTheme)
        {
            if (newTheme == null) return;
            var defaultOwnerStyle = DefaultCommonStyle;
            if (defaultOwnerStyle != null)
            {
                var theme = new C1ThemeProxy(newTheme);
                if (theme != null)
                {
                    this.Padding = theme.GetThickness(Root + "\\Padding", defaultOwnerStyle.Padding);
                    this.Margins = theme.GetThickness(Root + "\\Margins", defaultOwnerStyle.Margins);
                    this.BackColor = theme.GetColor(Root + "\\BackColor", defaultOwnerStyle.BackColor);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// The default-state header style, which registers and owns a Hot sub-style for the cursor-over
    /// header.
    /// </summary>
    public class ContainerHeaderStyle : BaseContainerHeaderStyle
    {
        #region constructor

        internal ContainerHeaderStyle(ThemeProvider provider)
            : base(provider, ItemState.Default, new StyledPropertyInfo("Hot", typeof(BaseContainerHeaderStyle)))
        {
            // Hot wraps a new framework style stored in Style.Hot. Edits to Hot therefore land
            // where Copy later reads prototype.Hot.
            Style.Hot = new C1.Framework.Style(Name + ".Hot");
            Hot = new BaseContainerHeaderStyle(provider, ItemState.Hot, Style.Hot);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets BaseContainerHeaderStyle containing display attributes that determine the general appearance
        /// of the ItemContainer Header on the screen when the cursor is over it.
        /// </summary>
        [C1Description("ContainerHeaderStyle.Hot", "Gets or sets BaseContainerHeaderStyle containing display attributes that determine the general appearance of the ItemContainer Header on the screen when the cursor is over it.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BaseContainerHeaderStyle Hot
        {
            get { return (BaseContainerHeaderStyle)GetProperty("Hot"); }
            private set { SetProperty("Hot", value); }
        }
        /// <summary>
        /// Whether Hot is written depends on all of Hot's own properties through its IsDefault.
        /// </summary>
        protected bool ShouldSerializeHot() { return !Hot.IsDefault; }
        protected void ResetHot() { Hot.Reset(); }

        private ContainerHeaderStyle DefaultContainerHeaderStyle
        {
            get { return DefaultStyle as ContainerHeaderStyle; }
        }
        #endregion

        #region override methods
        /// <summary>
        /// The base copies fore color, back color and brush, then Hot copies its own part from the
        /// prototype's Hot style.
        /// </summary>
        internal override void Copy(C1.Framework.Style prototype)
        {
            base.Copy(prototype);
            this.Hot.Copy(prototype.Hot);
        }

        internal override bool IsDefault
        {
            // The header counts as default only when both its own colors and the Hot colors match
            // the defaults.
            get { return base.IsDefault && !ShouldSerializeHot(); }
        }

        /// <summary>
        /// The base reads the ContainerHeader keys first, then Hot reads the keys under its own Hot
        /// root.
        /// </summary>
        internal override void ApplyTheme(object newTheme)
        {
            if (newTheme == null) return;
            base.ApplyTheme(newTheme);
            Hot.ApplyTheme(newTheme);
        }
        #endregion
    }

    /// <summary>
    /// The header color style used for both the default and the Hot state; _state chooses the Root
    /// path and the default style it is compared against.
    /// </summary>
    public class BaseContainerHeaderStyle : BaseStyle
    {
        #region constructor

        /// <summary>
        /// Set once by either constructor, before Init reads it.
        /// </summary>
        private ItemState _state;

        /// <summary>
        /// This overload creates its own style named ItemContainer. The next overload wraps an
        /// existing style, as the Hot sub-style does.
        /// </summary>
        internal BaseContainerHeaderStyle(ThemeProvider provider, ItemState state, params StyledPropertyInfo[] props)
            : base(provider, "ItemContainer", props)
        {
            _state = state;
            Init();
        }

        internal BaseContainerHeaderStyle(ThemeProvider provider, ItemState state, C1.Framework.Style style, params StyledPropertyInfo[] props)
            : base(provider, style, props)
        {
            _state = state;
            Init();
        }

        #endregion

        #region " properties"

        /// <summary>
        /// Gets or sets the System.Drawing.Color used to paint the background.
        /// </summary>
        [C1Description("BaseContainerHeaderStyle.BackColor", "Gets or sets the System.Drawing.Color used to paint the background.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color BackColor
        {
            get { return Style.BackColor; }
            set { Style.BackColor = value; }
        }
        protected bool ShouldSerializeBackColor() { return !BackColor.Equals(DefaultBaseHeaderStyle.BackColor); }
        protected void ResetBackColor() { BackColor = DefaultBaseHeaderStyle.BackColor; }

        /// <summary>
        /// Gets or sets the System.Drawing.Color used to paint the text.
        /// </summary>
        [C1Description("BaseContainerHeaderStyle.ForeColor", "Gets or sets the System.Drawing.Color used to paint the text.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ForeColor
        {
            get { return Style.ForeColor; }
            set { Style.ForeColor = value; }
        }
        protected bool ShouldSerializeForeColor() { return !ForeColor.Equals(DefaultBaseHeaderStyle.ForeColor); }
        protected void ResetForeColor() { ForeColor = DefaultBaseHeaderStyle.ForeColor; }

        /// <summary>
        /// The Hot state appends \Hot to the base-assigned Name and switches Root to the Hot path.
        /// Any other state leaves Root as the base set it.
        /// </summary>
        private void Init()
        {
            switch (_state)
            {
                case ItemState.Default:
                    Root = @"C1DashboardLayout\ContainerHeader";
                    break;
                case ItemState.Hot:
                    Name += @"\Hot";
                    Root = @"C1DashboardLayout\ContainerHeader\Hot";
                    break;
            }
        }

        private BaseContainerHeaderStyle DefaultBaseHeaderStyle
        {
            get { return DefaultStyle as BaseContainerHeaderStyle; }
        }
        #endregion

        #region methods
        internal new C1.Framework.Style GetStyle()
        {
            return Style;
        }
        #endregion

        #region override methods
        /// <summary>
        /// A Hot style is compared with the default theme's ContainerHeader.Hot; any state other
        /// than Hot uses the default header.
        /// </summary>
        internal override BaseStyle DefaultStyle
        {
            get
            {
                switch (_state)
                {
                    case ItemState.Default:
                        return ((DashboardTheme)ThemeProvider.DefaultTheme).ContainerHeader;
                    case ItemState.Hot:
                        return ((DashboardTheme)ThemeProvider.DefaultTheme).ContainerHeader.Hot;
                    default:
                        return ((DashboardTheme)ThemeProvider.DefaultTheme).ContainerHeader;
                }
            }
        }

        /// <summary>
        /// Copies fore color, back color and back brush from the framework style.
        /// </summary>
        internal override void Copy(C1.Framework.Style prototype)
        {
            this.ForeColor = prototype.ForeColor;
            this.BackColor = prototype.BackColor;
            this.Style.BackBrush = prototype.BackBrush;
        }

        /// <summary>
        /// BackColor and ForeColor both count, so a header whose only change is ForeColor is
        /// serialized.
        /// </summary>
        internal override bool IsDefault
        {
            get { return !ShouldSerializeBackColor() && !ShouldSerializeForeColor(); }
        }

        /// <summary>
        /// For the Hot state the keys resolve to paths such as
        /// C1DashboardLayout\ContainerHeader\Hot\ForeColor.
        /// </summary>
        internal override void ApplyTheme(object newTheme)
        {
            if (newTheme == null) return;
            var defaultOwnerStyle = DefaultBaseHeaderStyle;
            if (defaultOwnerStyle != null)
            {
                var theme = new C1ThemeProxy(newTheme);
                if (theme != null)
                {
                    this.ForeColor = theme.GetColor(Root + "\\ForeColor", defaultOwnerStyle.ForeColor);
                    this.BackColor = theme.GetColor(Root + "\\BackColor", defaultOwnerStyle.BackColor);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// The default-state item container style. It adds a tool icon with its tint color, padding,
    /// margins, a placeholder color and a Hot sub-style.
    /// </summary>
    public class ItemContainerStyle : BaseItemContainerStyle
    {
        #region constructor

        internal ItemContainerStyle(ThemeProvider provider)
            : base(provider, ItemState.Default,
            new StyledPropertyInfo("Hot", typeof(BaseItemContainerStyle)),
            new StyledPropertyInfo("ToolIcon", typeof(Image)),
            new StyledPropertyInfo("ToolIconColor", typeof(Color)),
            new StyledPropertyInfo("PlaceHolderColor", typeof(Color)))
        {
            // The icon starts as the embedded ToolIcon.png resource, and both colors start as
            // Color.Empty.
            ToolIcon = ImageWorkerService.GetImageFromResource("ToolIcon.png");
            ToolIconColor = Color.Empty;
            PlaceHolderColor = Color.Empty;
            Style.Hot = new C1.Framework.Style(Name + ".Hot");
            Hot = new BaseItemContainerStyle(provider, ItemState.Hot, Style.Hot);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets ToolIcon image.
        /// </summary>
        [C1Description("ItemContainerStyle.ToolIcon", "Gets or sets ToolIcon image.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Image ToolIcon
        {
            // The getter passes ToolIconColor to GetStyledImage, while InnerToolIcon returns the
            // image as stored. ShouldSerialize, Reset, Copy and ApplyTheme all use InnerToolIcon.
            get { return GetStyledImage("ToolIcon", ToolIconColor); }
            set { SetStyledImage("ToolIcon", value); }
        }
        internal Image InnerToolIcon { get { return (Image)GetProperty("ToolIcon"); } }
        protected bool ShouldSerializeToolIcon() { return !InnerToolIcon.Equals(DefaultContainerStyle.InnerToolIcon); }
        protected void ResetToolIcon() { ToolIcon = DefaultContainerStyle.InnerToolIcon; }

        /// <summary>
        /// Gets or sets ToolIcon image color.
        /// </summary>
        [C1Description("ItemContainerStyle.ToolIconColor", "Gets or sets ToolIcon image color.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ToolIconColor
        {
            // The tint is kept in the framework style's ForeColor, which is why Copy maps
            // prototype.ForeColor onto it.
            get { return Style.ForeColor; }
            set { Style.ForeColor = value; }
        }
        protected bool ShouldSerializeToolIconColor() { return !ToolIconColor.Equals(DefaultContainerStyle.ToolIconColor); }
        protected void ResetToolIconColor() { ToolIconColor = DefaultContainerStyle.ToolIconColor; }

        /// <summary>
        /// Gets or sets the thickness of the padding between
        /// the element edges and its content.
        /// </summary>
        [C1Description("ItemContainerStyle.Padding", "Gets or sets the thickness of the padding between the element edges and its content.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new Thickness Padding
        {
            get { return Style.Padding; }
            set { Style.Padding = value; }
        }
        protected bool ShouldSerializePadding() { return !Padding.Equals(DefaultContainerStyle.Padding); }
        protected void ResetPadding() { Padding = DefaultContainerStyle.Padding; }

        /// <summary>
        /// Gets or sets the thickness of the margins around the element.
        /// </summary>
        [C1Description("ItemContainerStyle.Margins", "Gets or sets the thickness of the margins around the element.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Thickness Margins
        {
            get { return Style.Margins; }
            set { Style.Margins = value; }
        }
        protected bool ShouldSerializeMargins() { return !Margins.Equals(DefaultContainerStyle.Margins); }
        protected void ResetMargins() { Margins = DefaultContainerStyle.Margins; }

        /// <summary>
        /// Gets or sets the System.Drawing.Color used to paint the background of the place holder.
        /// </summary>
        [C1Description("ItemContainerStyle.PlaceHolderColor", "Gets or sets the System.Drawing.Color used to paint the background of the place holder.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color PlaceHolderColor
        {
            // The placeholder color is a named styled property rather than part of the framework
            // Style, so only the BaseStyle overload of Copy carries it.
            get { return (Color)GetProperty("PlaceHolderColor"); }
            set { SetProperty("PlaceHolderColor", value); }
        }
        protected bool ShouldSerializePlaceHolderColor() { return !PlaceHolderColor.Equals(DefaultContainerStyle.PlaceHolderColor); }
        protected void ResetPlaceHolderColor() { PlaceHolderColor = DefaultContainerStyle.PlaceHolderColor; }

        /// <summary>
        /// Gets or sets BaseItemContainerStyle containing display attributes that determine the general appearance
        /// of the ItemContainer on the screen when the cursor is over it.
        /// </summary>
        [C1Description("ItemContainerStyle.Hot", "Gets or sets BaseItemContainerStyle containing display attributes that determine the general appearance of the ItemContainer on the screen when the cursor is over it.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BaseItemContainerStyle Hot
        {
            get { return (BaseItemContainerStyle)GetProperty("Hot"); }
            private set { SetProperty("Hot", value); }
        }
        protected bool ShouldSerializeHot() { return !Hot.IsDefault; }
        protected void ResetHot() { Hot.Reset(); }

        private ItemContainerStyle DefaultContainerStyle
        {
            get { return DefaultStyle as ItemContainerStyle; }
        }
        #endregion

        #region override methods
        /// <summary>
        /// Tool icon and placeholder color are copied only when the prototype is an
        /// ItemContainerStyle; other prototypes contribute only what the base copies.
        /// </summary>
        internal override void Copy(BaseStyle prototype)
        {
            base.Copy(prototype);
            var containerPrototype = prototype as ItemContainerStyle;
            if (containerPrototype != null)
            {
                this.ToolIcon = containerPrototype.InnerToolIcon;
                this.PlaceHolderColor = containerPrototype.PlaceHolderColor;
            }
        }

        /// <summary>
        /// The base supplies back color and brush. Padding, margins and the tint follow, then Hot
        /// copies from the prototype's Hot style.
        /// </summary>
        internal override void Copy(C1.Framework.Style prototype)
        {
            base.Copy(prototype);
            this.Padding = prototype.Padding;
            this.Margins = prototype.Margins;
            this.ToolIconColor = prototype.ForeColor;
            this.Hot.Copy(prototype.Hot);
        }

        internal override bool IsDefault
        {
            // Seven checks must all pass, including the Hot sub-style, before the container is
            // skipped during serialization.
            get { return base.IsDefault && !ShouldSerializeToolIcon() && !ShouldSerializeToolIconColor() && !ShouldSerializePadding() && !ShouldSerializeMargins() && !ShouldSerializePlaceHolderColor() && !ShouldSerializeHot(); }
        }

        /// <summary>
        /// The base back color is applied first and the own keys come next. Hot is themed even when
        /// no default style is found.
        /// </summary>
        internal override void ApplyTheme(object newTheme)
        {
            if (newTheme == null) return;
            base.ApplyTheme(newTheme);
            var defaultOwnerStyle = DefaultContainerStyle;
            if (defaultOwnerStyle != null)
            {
                var theme = new C1ThemeProxy(newTheme);
                if (theme != null)
                {
                    this.ToolIcon = theme.GetImage(Root + "\\ToolIcon", defaultOwnerStyle.InnerToolIcon);
                    this.ToolIconColor = theme.GetColor(Root + "\\ToolIconColor", defaultOwnerStyle.ToolIconColor);
                    this.Padding = theme.GetThickness(Root + "\\Padding", defaultOwnerStyle.Padding);
                    this.Margins = theme.GetThickness(Root + "\\Margins", defaultOwnerStyle.Margins);
                    this.PlaceHolderColor = theme.GetColor(Root + "\\PlaceHolderColor", defaultOwnerStyle.PlaceHolderColor);
                }
            }
            Hot.ApplyTheme(newTheme);
        }
        #endregion
    }

    /// <summary>
    /// The back-color-only container style shared by the default and Hot states.
    /// </summary>
    public class BaseItemContainerStyle : BaseStyle
    {
        #region constructor

        private ItemState _state;

        internal BaseItemContainerStyle(ThemeProvider provider, ItemState state, params StyledPropertyInfo[] props)
            : base(provider, "ItemContainer", props)
        {
            _state = state;
            Init();
        }

        internal BaseItemContainerStyle(ThemeProvider provider, ItemState state, C1.Framework.Style style, params StyledPropertyInfo[] props)
            : base(provider, style, props)
        {
            _state = state;
            Init();
        }

        #endregion

        #region " properties"

        /// <summary>
        /// Gets or sets the System.Drawing.Color used to paint the background.
        /// </summary>
        [C1Description("BaseItemContainerStyle.BackColor", "Gets or sets the System.Drawing.Color used to paint the background.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color BackColor
        {
            get { return Style.BackColor; }
            set { Style.BackColor = value; }
        }
        protected bool ShouldSerializeBackColor() { return !BackColor.Equals(DefaultBaseContainerStyle.BackColor); }
        protected void ResetBackColor() { BackColor = DefaultBaseContainerStyle.BackColor; }

        /// <summary>
        /// As with the header style, Hot appends \Hot to Name and uses the Hot root path.
        /// </summary>
        private void Init()
        {
            switch (_state)
            {
                case ItemState.Default:
                    Root = @"C1DashboardLayout\ItemContainer";
                    break;
                case ItemState.Hot:
                    Name += @"\Hot";
                    Root = @"C1DashboardLayout\ItemContainer\Hot";
                    break;
            }
        }

        private BaseItemContainerStyle DefaultBaseContainerStyle
        {
            get { return DefaultStyle as BaseItemContainerStyle; }
        }
        #endregion

        #region methods
        internal new C1.Framework.Style GetStyle()
        {
            return Style;
        }
        #endregion

        #region override methods
        /// <summary>
        /// A Hot style is compared with the default theme's ItemContainer.Hot, and any other state
        /// with ItemContainer.
        /// </summary>
        internal override BaseStyle DefaultStyle
        {
            get
            {
                switch (_state)
                {
                    case ItemState.Default:
                        return ((DashboardTheme)ThemeProvider.DefaultTheme).ItemContainer;
                    case ItemState.Hot:
                        return ((DashboardTheme)ThemeProvider.DefaultTheme).ItemContainer.Hot;
                    default:
                        return ((DashboardTheme)ThemeProvider.DefaultTheme).ItemContainer;
                }
            }
        }

        /// <summary>
        /// Only the back color and back brush are taken from the framework style.
        /// </summary>
        internal override void Copy(C1.Framework.Style prototype)
        {
            this.BackColor = prototype.BackColor;
            this.Style.BackBrush = prototype.BackBrush;
        }

        internal override bool IsDefault
        {
            get { return !ShouldSerializeBackColor(); }
        }

        /// <summary>
        /// For the Hot state the key becomes C1DashboardLayout\ItemContainer\Hot\BackColor.
        /// </summary>
        internal override void ApplyTheme(object newTheme)
        {
            if (newTheme == null)
                return;

            var defaultOwnerStyle = DefaultBaseContainerStyle;
            if (defaultOwnerStyle != null)
            {
                var theme = new C1ThemeProxy(newTheme);
                if (theme != null)
                {
                    this.BackColor = theme.GetColor(Root + "\\BackColor", defaultOwnerStyle.BackColor);
                }
            }
        }
        #endregion
    }
	#endregion
}

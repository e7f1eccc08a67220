/*
 * Supplies a single shared set of lazily built style templates whose background, border and text
 * colors come from the current Windows system colors. Each property builds its template on first
 * read, caches it in a field and returns that same object afterwards, so colors are taken as they
 * stand at first access. Every background goes through GetSolidBackground, which wraps one color
 * in a new brush provider. Only Clickable fills the last constructor argument with a second,
 * hot-track template.
 */
namespace C1.Win
{
    using System.Drawing;

    internal class BaseThemeProperties
    {
        #region Fields
        /// <summary>
        /// Each field stays null until its property is first read, then keeps that template for the
        /// instance's lifetime.
        /// </summary>
        private StyleTemplate _control;
        private StyleTemplate _header;
        private StyleTemplate _content;
        private StyleTemplate _highlight;
        private StyleTemplate _clickable;

        /// <summary>
        /// Created by the first read of Instance; the protected constructor leaves Instance or a
        /// subclass as the only way in.
        /// </summary>
        private static BaseThemeProperties _instance;
        #endregion

        #region ctor/dtor
        /// <summary>
        /// Creates a new instance of the <see cref="BaseThemeProperties"/> class.
        /// </summary>
        protected BaseThemeProperties()
        {
        }
        #endregion

        #region Instance
        /// <summary>
        /// Retrieves <see cref="BaseThemeProperties"/> instance
        /// </summary>
        public static BaseThemeProperties Instance
        {
            get
            {
                // The null-coalescing assignment stores the new object on the first call, so later
                // calls return that same instance.
                return _instance ?? (_instance = new BaseThemeProperties());
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Retrieves <see cref="StyleTemplate"/> for styling as Control
        /// </summary>
        public StyleTemplate Control
        {
            get
            {
                if (_control == null)
                {
                    // Control and Header share background and text colors and differ only in
                    // border, ActiveBorder here and WindowFrame in Header.
                    _control = new StyleTemplate(
                        GetSolidBackground(SystemColors.Control),
                        SystemColors.ActiveBorder,
                        SystemColors.ControlText,
                        0,
                        0,
                        null);
                }
                return _control;
            }
        }
        /// <summary>
        /// Retrieves <see cref="StyleTemplate"/> for styling as Header
        /// </summary>
        public StyleTemplate Header
        {
            get
            {
                if (_header == null)
                {
                    _header = new StyleTemplate(GetSolidBackground(SystemColors.Control), SystemColors.WindowFrame, SystemColors.ControlText, 0, 0, null);
                }
                return _header;
            }
        }
        /// <summary>
        /// Retrieves <see cref="StyleTemplate"/> for styling as content
        /// </summary>
        public StyleTemplate Content
        {
            get
            {
                if (_content == null)
                {
                    // Uses Window and WindowText, while Control and Header use the Control color
                    // pair.
                    _content = new StyleTemplate(GetSolidBackground(SystemColors.Window), SystemColors.WindowFrame, SystemColors.WindowText, 0, 0, null);
                }
                return _content;
            }
        }
        /// <summary>
        /// Retrieves <see cref="StyleTemplate"/> for styling as highlighted
        /// </summary>
        public StyleTemplate Highlight
        {
            get
            {
                if (_highlight == null)
                {
                    _highlight = new StyleTemplate(GetSolidBackground(SystemColors.Highlight), SystemColors.WindowFrame, SystemColors.HighlightText, 0, 0, null);
                }
                return _highlight;
            }
        }
        /// <summary>
        /// Retrieves <see cref="StyleTemplate"/> for styling highlighted clickable elements
        /// </summary>
        public StyleTemplate Clickable
        {
            get
            {
                if (_clickable == null)
                {
                    // Built first because it is passed as the last argument of the outer template;
                    // it has no field of its own and is reached only through _clickable.
                    StyleTemplate highLight = new StyleTemplate(
                        GetSolidBackground(SystemColors.HotTrack),
                        SystemColors.ActiveBorder,
                        SystemColors.ControlText,
                        0,
                        0,
                        null);

                    _clickable = new StyleTemplate(
                        GetSolidBackground(SystemColors.Control),
                        SystemColors.ActiveBorder,
                        SystemColors.ControlText,
                        0,
                        0,
                        highLight);
                }
                return _clickable;
            }
        }
        #endregion

        #region Private members
        /// <summary>
        /// Returns a fresh provider per call, so no two templates share one provider object.
        /// </summary>
        private C1.Framework.BackgroundBrushProvider GetSolidBackground(Color c)
        {
            return new C1.Framework.BackgroundBrushProvider() { BackColor = c };
        }
        #endregion
    }
}

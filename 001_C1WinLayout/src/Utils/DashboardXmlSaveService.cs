/*
 * Writes the dashboard layout to a stream as XML. The root carries the assembly version, and a
 * Properties section holds the layout type's text. Each layout then appends its own element under
 * Layouts. The element names match what the load service looks up.
 */
using System.Xml;
using System.IO;
using System.Reflection;

namespace C1.Win.Layout.Utils
{
    internal class DashboardXmlSaveService
    {
        readonly string _version;
        C1DashboardLayout _dashboardLayout;

        public DashboardXmlSaveService(C1DashboardLayout dashboardLayout)
        {
            _dashboardLayout = dashboardLayout;
            // The version comes from the assembly running this code and is written as the root's
            // Version attribute.
            _version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public void SaveLayout(Stream stream)
        {
            var xdoc = new XmlDocument();

            var root = xdoc.CreateElement("C1DasboardLayout");
            root.SetAttribute("Version", _version);
            xdoc.AppendChild(root);

            // The declaration is inserted before the root so it heads the document.
            var xDeclaration = xdoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xdoc.InsertBefore(xDeclaration, root);

            var properties = xdoc.CreateElement("Properties");
            var xLayoutType = xdoc.CreateElement("LayoutType");
            // LayoutType is the only property written, stored as the enum's name so that
            // Enum.Parse can read it back.
            xLayoutType.InnerText = _dashboardLayout.LayoutType.ToString();
            properties.AppendChild(xLayoutType);
            root.AppendChild(properties);

            var layouts = xdoc.CreateElement("Layouts");
            // Each layout adds its own child element, which the load service later matches by type
            // name.
            foreach (var layout in _dashboardLayout.GetLayouts())
                layout.SaveLayout(layouts);
            root.AppendChild(layouts);

            xdoc.Save(stream);
        }
    }
}

/*
 * Restores a dashboard layout from XML written by the save service. Each child of Properties is
 * matched to a public property of the layout by element name, and only enum properties are
 * assigned, through Enum.Parse of the element text. Each child of Layouts is handed to the layout
 * whose type name equals the element name.
 */
using System.Linq;
using System.Xml;
using System.IO;
using System;
using System.Reflection;

namespace C1.Win.Layout.Utils
{
    internal class DashboardXmlLoadService
    {
        C1DashboardLayout _dashboardLayout;

        public DashboardXmlLoadService(C1DashboardLayout dashboardLayout)
        {
            _dashboardLayout = dashboardLayout;
        }

        public void LoadLayout(Stream stream)
        {
            var xDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            xDoc.XmlResolver = null;
            xDoc.Load(stream);
            DeserializeLayout(xDoc);
        }

        void DeserializeLayout(XmlDocument document)
        {
            // The root element name must match the spelling used by the save service.
            var xRoot = document["C1DasboardLayout"];

            foreach (XmlNode xProperty in xRoot["Properties"].ChildNodes)
                ReadProperty(xProperty.Name, xProperty);
            
            var layouts = _dashboardLayout.GetLayouts();
            foreach (XmlNode xLayout in xRoot["Layouts"].ChildNodes)
            {
                // Elements with no matching layout are ignored, and layouts without an element
                // keep their current state.
                var layout = layouts.FirstOrDefault(x => x.GetType().Name == xLayout.Name);
                if (layout != null) layout.LoadLayout(xLayout);
            }
        }

        void ReadProperty(string name, XmlNode property)
        {
            var info = _dashboardLayout.GetType().GetProperty(property.Name);
            // Non-enum properties are skipped. The LayoutType element written by the save service
            // is the case this branch handles.
            if (info.PropertyType.IsEnum)
            { 
                var value = Enum.Parse(info.PropertyType, property.InnerXml);
                info.SetValue(_dashboardLayout, value, null);
            }
        }
    }
}

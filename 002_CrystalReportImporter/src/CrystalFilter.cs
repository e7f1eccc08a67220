using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Ras = CrystalDecisions.ReportAppServer.ReportDefModel;
using Regex = System.Text.RegularExpressions.Regex;

namespace ReportDesignerApp.Util
{
    // Converts a report read through the report engine into the report designer's XML definition.
    // Positions and sizes are in twips on both sides and copy across unchanged.
    public static class CrystalFilter
    {
        // {Table.Field} in a formula; the designer names the field alone.
        static readonly Regex TableField = new Regex(@"\{[^{}@.]+\.([^{}]+)\}");

        static readonly Dictionary<SpecialVarType, string> SpecialFields = new Dictionary<SpecialVarType, string>
        {
            { SpecialVarType.PageNumber, "Page" },
            { SpecialVarType.TotalPageCount, "Pages" },
            { SpecialVarType.PrintDate, "Date" }
        };

        static readonly Dictionary<SummaryOperation, string> Aggregates = new Dictionary<SummaryOperation, string>
        {
            { SummaryOperation.Sum, "Sum" },
            { SummaryOperation.Count, "Count" },
            { SummaryOperation.Average, "Avg" },
            { SummaryOperation.Minimum, "Min" },
            { SummaryOperation.Maximum, "Max" }
        };

        public static void DoImport(string reportFile, string xmlFile, string reportName, bool useRas)
        {
            ReportDocument doc = new ReportDocument();
            doc.Load(reportFile);

            // Tables joined into one SELECT are beyond the designer's record source here: the first table is the source.
            Table table = doc.Database.Tables[0];
            ConnectionInfo connection = table.LogOnInfo.ConnectionInfo;
            string connectionString;
            if (connection.DatabaseName.Length == 0)
                connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + connection.ServerName;
            else
                connectionString = "Provider=SQLOLEDB;Data Source=" + connection.ServerName + ";Initial Catalog=" + connection.DatabaseName
                    + (connection.IntegratedSecurity ? ";Integrated Security=SSPI" : ";User ID=" + connection.UserID);

            XElement groups = new XElement("Groups");
            foreach (Group group in doc.DataDefinition.Groups)
            {
                groups.Add(new XElement("Group",
                    new XElement("Name", group.ConditionField.Name),
                    new XElement("GroupBy", Expression(group.ConditionField)),
                    new XElement("Sort", 1)));  // ascending, the engine's group order unless a sort says otherwise
            }

            // With RAS the text objects are read again as paragraphs, which show their embedded fields.
            Dictionary<string, Ras.TextObject> paragraphs = new Dictionary<string, Ras.TextObject>();
            if (useRas)
            {
                foreach (Ras.TextObject text in doc.ReportClientDocument.ReportDefController.ReportObjectController
                    .GetReportObjectsByKind(Ras.CrReportObjectKindEnum.crReportObjectKindText))
                    paragraphs[text.Name] = text;
            }

            XElement sections = new XElement("Sections");
            XElement fields = new XElement("Fields");
            int headers = 0, footers = doc.DataDefinition.Groups.Count + 1;
            foreach (Area area in doc.ReportDefinition.Areas)
            {
                // Group headers come outermost first, group footers innermost first.
                int type, group = 0;
                switch (area.Kind)
                {
                    case AreaSectionKind.Detail: type = 0; break;
                    case AreaSectionKind.ReportHeader: type = 1; break;
                    case AreaSectionKind.ReportFooter: type = 2; break;
                    case AreaSectionKind.PageHeader: type = 3; break;
                    case AreaSectionKind.PageFooter: type = 4; break;
                    case AreaSectionKind.GroupHeader: group = ++headers; type = 3 + 2 * group; break;
                    default: group = --footers; type = 4 + 2 * group; break;
                }

                // The area's sections stack into one designer section. A suppressed section among printed ones never
                // shows and is left out; an area suppressed whole is kept, hidden.
                bool visible = area.Sections.Any(s => !s.SectionFormat.EnableSuppress);
                int height = 0;
                foreach (Section section in area.Sections)
                {
                    if (visible && section.SectionFormat.EnableSuppress)
                        continue;
                    foreach (ReportObject obj in section.ReportObjects)
                        fields.Add(ConvertObject(doc, obj, type, height, paragraphs));
                    height += section.Height;
                }
                sections.Add(new XElement("Section",
                    new XElement("Name", area.Kind.ToString() + (group > 0 ? group.ToString() : "")),
                    new XElement("Type", type),
                    new XElement("Height", height),
                    new XElement("Visible", Bool(visible))));
            }

            new XElement("Reports",
                new XElement("Report",
                    new XElement("Name", reportName),
                    new XElement("DataSource",
                        new XElement("ConnectionString", connectionString),
                        new XElement("RecordSource", table.Location)),
                    groups,
                    sections,
                    fields)).Save(xmlFile);
        }

        // A text object becomes a label, a field object a calculated field; other objects (lines, boxes, pictures)
        // have no field to become and give null, which XElement.Add skips.
        static XElement ConvertObject(ReportDocument doc, ReportObject obj, int section, int top, Dictionary<string, Ras.TextObject> paragraphs)
        {
            string text;
            bool calculated;
            Font font;
            if (obj.Kind == ReportObjectKind.FieldObject)
            {
                FieldObject field = (FieldObject)obj;
                text = Expression(field.DataSource);
                calculated = true;
                font = field.Font;
            }
            else if (obj.Kind == ReportObjectKind.TextObject)
            {
                TextObject label = (TextObject)obj;
                Ras.TextObject rasText;
                text = paragraphs.TryGetValue(label.Name, out rasText) ? ParagraphExpression(doc, rasText) : null;
                calculated = text != null;
                if (!calculated)
                    text = label.Text;
                font = label.Font;
            }
            else
                return null;

            return new XElement("Field",
                new XElement("Name", obj.Name),
                new XElement("Section", section),
                new XElement("Text", text),
                new XElement("Calculated", Bool(calculated)),
                new XElement("Left", obj.Left),
                new XElement("Top", obj.Top + top),
                new XElement("Width", obj.Width),
                new XElement("Height", obj.Height),
                new XElement("Font",
                    // Name is the family this machine substitutes when the report's font is not installed.
                    new XElement("Name", font.OriginalFontName ?? font.Name),
                    new XElement("Size", font.Size),
                    new XElement("Bold", Bool(font.Bold)),
                    new XElement("Italic", Bool(font.Italic))));
        }

        // The expression joining a text object's runs and embedded fields, such as "Total: " & Sum(Amount);
        // null when it embeds no field.
        static string ParagraphExpression(ReportDocument doc, Ras.TextObject text)
        {
            List<string> parts = new List<string>();
            bool embedsField = false;
            foreach (Ras.Paragraph paragraph in text.Paragraphs)
            {
                if (parts.Count > 0)
                    parts.Add("vbCrLf");
                foreach (Ras.ParagraphElement element in paragraph.ParagraphElements)
                {
                    Ras.ParagraphFieldElement field = element as Ras.ParagraphFieldElement;
                    if (field != null)
                    {
                        embedsField = true;
                        parts.Add(FieldExpression(doc, field.DataSource));
                    }
                    else
                        parts.Add("\"" + ((Ras.ParagraphTextElement)element).Text.Replace("\"", "\"\"") + "\"");
                }
            }
            return embedsField ? string.Join(" & ", parts) : null;
        }

        // An embedded field is named by its formula form: a formula or summary the report defines, a special field
        // such as PageNumber, else {Table.Field}.
        static string FieldExpression(ReportDocument doc, string formulaForm)
        {
            FieldDefinition field = doc.DataDefinition.FormulaFields.Cast<FieldDefinition>()
                .Concat(doc.DataDefinition.SummaryFields)
                .FirstOrDefault(f => f.FormulaName == formulaForm);
            string special = SpecialFields.FirstOrDefault(s => s.Key.ToString() == formulaForm).Value;
            return field != null ? Expression(field) : special ?? TableField.Replace(formulaForm, "$1");
        }

        static string Expression(FieldDefinition field)
        {
            if (field is DatabaseFieldDefinition)
                return field.Name;
            if (field is FormulaFieldDefinition formula)
                return TableField.Replace(formula.Text, "$1");
            if (field is SpecialVarFieldDefinition special)
                return SpecialFields[special.SpecialVarType];
            if (field is SummaryFieldDefinition summary)
                return Aggregates[summary.Operation] + "(" + Expression(summary.SummarizedField) + ")";
            throw new NotSupportedException("The designer has no counterpart for the field " + field.FormulaName);
        }

        static int Bool(bool value)
        {
            return value ? -1 : 0;
        }
    }
}

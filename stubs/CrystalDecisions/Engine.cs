// Stand-in for the report engine (CrystalDecisions.CrystalReports.Engine), which cannot be had here: only the members
// that the importer calls. ReportDocument.Load reads a small XML description of a report (format in the README)
// instead of the engine's binary .rpt file, and exposes it through the engine's object model.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using CrystalDecisions.ReportAppServer.ClientDoc;
using CrystalDecisions.ReportAppServer.Controllers;
using CrystalDecisions.Shared;
using Ras = CrystalDecisions.ReportAppServer.ReportDefModel;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument
    {
        List<FormulaFieldDefinition> formulas;
        List<SummaryFieldDefinition> summaries;
        List<Ras.ReportObject> rasObjects;

        public Database Database { get; private set; }
        public DataDefinition DataDefinition { get; private set; }
        public ReportDefinition ReportDefinition { get; private set; }
        public ISCDReportClientDocument ReportClientDocument { get; private set; }

        public void Load(string filename)
        {
            XElement report = XDocument.Load(filename, LoadOptions.PreserveWhitespace).Root;
            formulas = report.Elements("Formula").Select(f => new FormulaFieldDefinition((string)f.Attribute("Name"), f.Value)).ToList();
            summaries = new List<SummaryFieldDefinition>();
            rasObjects = new List<Ras.ReportObject>();

            Database = new Database { Tables = new Tables(report.Elements("Table").Select(t => new Table
            {
                Location = (string)t.Attribute("Location"),
                LogOnInfo = new TableLogOnInfo { ConnectionInfo = new ConnectionInfo
                {
                    ServerName = (string)t.Attribute("Server") ?? "",
                    DatabaseName = (string)t.Attribute("Database") ?? "",
                    UserID = (string)t.Attribute("User") ?? "",
                    IntegratedSecurity = (bool?)t.Attribute("IntegratedSecurity") ?? false
                } }
            }).ToList()) };
            Groups groups = new Groups(report.Elements("Group").Select(g => new Group { ConditionField = Field((string)g.Attribute("Field")) }).ToList());
            ReportDefinition = new ReportDefinition { Areas = new Areas(report.Elements("Area").Select(a => new Area
            {
                Kind = (AreaSectionKind)Enum.Parse(typeof(AreaSectionKind), (string)a.Attribute("Kind")),
                Sections = new Sections(a.Elements("Section").Select(ReadSection).ToList())
            }).ToList()) };
            DataDefinition = new DataDefinition
            {
                Groups = groups,
                FormulaFields = new FormulaFieldDefinitions(formulas),
                SummaryFields = new SummaryFieldDefinitions(summaries)
            };
            ReportClientDocument = new ReportClientDocument { ReportDefController = new ReportDefController
            {
                ReportObjectController = new ReportObjectController { Objects = rasObjects }
            } };
        }

        Section ReadSection(XElement section)
        {
            List<ReportObject> objects = new List<ReportObject>();
            foreach (XElement o in section.Elements())
            {
                FontStyle style = ((bool?)o.Attribute("Bold") == true ? FontStyle.Bold : 0) | ((bool?)o.Attribute("Italic") == true ? FontStyle.Italic : 0);
                Font font = new Font((string)o.Attribute("Font") ?? "Arial", (float?)o.Attribute("Size") ?? 10, style);
                ReportObject obj = o.Name == "Field" ? new FieldObject { DataSource = Field(o.Value), Font = font } : ReadText(o, font);
                obj.Name = (string)o.Attribute("Name");
                obj.Left = (int?)o.Attribute("Left") ?? 0;
                obj.Top = (int?)o.Attribute("Top") ?? 0;
                obj.Width = (int?)o.Attribute("Width") ?? 0;
                obj.Height = (int?)o.Attribute("Height") ?? 0;
                objects.Add(obj);
            }
            return new Section
            {
                Height = (int)section.Attribute("Height"),
                SectionFormat = new SectionFormat { EnableSuppress = (bool?)section.Attribute("Suppress") ?? false },
                ReportObjects = new ReportObjects(objects)
            };
        }

        // A text object is either plain text or paragraphs <P> of text runs and embedded fields <F>. The engine's model
        // shows it as one text, the embedded fields written in braces; the client document as paragraph elements.
        TextObject ReadText(XElement text, Font font)
        {
            List<Ras.Paragraph> paragraphs = new List<Ras.Paragraph>();
            List<string> lines = new List<string>();
            foreach (XElement p in text.Elements("P").DefaultIfEmpty(text))
            {
                List<Ras.ParagraphElement> elements = p.Nodes().Select(n => n is XElement f
                    ? (Ras.ParagraphElement)new Ras.ParagraphFieldElement { DataSource = Field(f.Value).FormulaName }
                    : new Ras.ParagraphTextElement { Text = ((XText)n).Value }).ToList();
                paragraphs.Add(new Ras.Paragraph { ParagraphElements = new Ras.ParagraphElements(elements) });
                lines.Add(string.Concat(elements.Select(e => e is Ras.ParagraphFieldElement f
                    ? (f.DataSource.StartsWith("{") ? f.DataSource : "{" + f.DataSource + "}")
                    : ((Ras.ParagraphTextElement)e).Text)));
            }
            rasObjects.Add(new Ras.TextObject
            {
                Name = (string)text.Attribute("Name"),
                Kind = Ras.CrReportObjectKindEnum.crReportObjectKindText,
                Paragraphs = new Ras.Paragraphs(paragraphs)
            });
            return new TextObject { Text = string.Join("\r\n", lines), Font = font };
        }

        // A field by its formula form: {Table.Field}, {@Formula}, Sum ({Table.Field}) and the like, or a special field
        // such as PageNumber.
        FieldDefinition Field(string formulaForm)
        {
            Match m = Regex.Match(formulaForm, @"^\{@(.+)\}$");
            if (m.Success)
                return formulas.First(f => f.Name == m.Groups[1].Value);
            m = Regex.Match(formulaForm, @"^\{(.+)\.(.+)\}$");
            if (m.Success)
                return new DatabaseFieldDefinition(m.Groups[1].Value, m.Groups[2].Value);
            m = Regex.Match(formulaForm, @"^(\w+) ?\((.+)\)$");
            if (m.Success)
            {
                SummaryFieldDefinition summary = new SummaryFieldDefinition(
                    (SummaryOperation)Enum.Parse(typeof(SummaryOperation), m.Groups[1].Value), Field(m.Groups[2].Value));
                summaries.Add(summary);
                return summary;
            }
            return new SpecialVarFieldDefinition((SpecialVarType)Enum.Parse(typeof(SpecialVarType), formulaForm));
        }
    }

    public class Database
    {
        public Tables Tables { get; internal set; }
    }

    public class Table
    {
        public string Location { get; internal set; }
        public TableLogOnInfo LogOnInfo { get; internal set; }
    }

    public class DataDefinition
    {
        public Groups Groups { get; internal set; }
        public FormulaFieldDefinitions FormulaFields { get; internal set; }
        public SummaryFieldDefinitions SummaryFields { get; internal set; }
    }

    public class Group
    {
        public FieldDefinition ConditionField { get; internal set; }
    }

    public class ReportDefinition
    {
        public Areas Areas { get; internal set; }
    }

    public class Area
    {
        public AreaSectionKind Kind { get; internal set; }
        public Sections Sections { get; internal set; }
    }

    public class Section
    {
        public int Height { get; internal set; }
        public SectionFormat SectionFormat { get; internal set; }
        public ReportObjects ReportObjects { get; internal set; }
    }

    public class SectionFormat
    {
        /// <summary>
        /// EnableSuppress can only be read here, while the engine lets a program set it to hide a
        /// section.
        /// </summary>
        public bool EnableSuppress { get; internal set; }
    }

    public abstract class ReportObject
    {
        public string Name { get; internal set; }
        public abstract ReportObjectKind Kind { get; }
        public int Left { get; internal set; }
        public int Top { get; internal set; }
        public int Width { get; internal set; }
        /// <summary>
        /// Name and the bounds are written only by Load here; in the engine a program can set Left,
        /// Top, Width and Height of a report object.
        /// </summary>
        public int Height { get; internal set; }
    }

    public class TextObject : ReportObject
    {
        public override ReportObjectKind Kind => ReportObjectKind.TextObject;
        /// <summary>
        /// Text is set only by Load here, unlike the engine's TextObject.Text, which a program can
        /// set.
        /// </summary>
        public string Text { get; internal set; }
        public Font Font { get; internal set; }
    }

    public class FieldObject : ReportObject
    {
        public override ReportObjectKind Kind => ReportObjectKind.FieldObject;
        public FieldDefinition DataSource { get; internal set; }
        public Font Font { get; internal set; }
    }

    public abstract class FieldDefinition
    {
        public string Name { get; protected set; }
        public string FormulaName { get; protected set; }
    }

    public class DatabaseFieldDefinition : FieldDefinition
    {
        internal DatabaseFieldDefinition(string table, string name)
        {
            Name = name;
            FormulaName = "{" + table + "." + name + "}";
        }
    }

    public class FormulaFieldDefinition : FieldDefinition
    {
        internal FormulaFieldDefinition(string name, string text)
        {
            Name = name;
            FormulaName = "{@" + name + "}";
            Text = text;
        }

        /// <summary>
        /// Text is read-only here, whereas in the engine a program assigns
        /// FormulaFieldDefinition.Text to change a formula.
        /// </summary>
        public string Text { get; private set; }
    }

    public class SpecialVarFieldDefinition : FieldDefinition
    {
        internal SpecialVarFieldDefinition(SpecialVarType type)
        {
            FormulaName = type.ToString();
            SpecialVarType = type;
        }

        public SpecialVarType SpecialVarType { get; private set; }
    }

    public class SummaryFieldDefinition : FieldDefinition
    {
        internal SummaryFieldDefinition(SummaryOperation operation, FieldDefinition summarizedField)
        {
            FormulaName = operation + " (" + summarizedField.FormulaName + ")";
            Operation = operation;
            SummarizedField = summarizedField;
        }

        public SummaryOperation Operation { get; private set; }
        public FieldDefinition SummarizedField { get; private set; }
    }

    /// <summary>
    /// These collections are indexed only by position here; the engine's Tables, ReportObjects,
    /// FormulaFields and the like can also be indexed by name.
    /// </summary>
    public class Tables : ReadOnlyCollection<Table>
    {
        internal Tables(IList<Table> items) : base(items) { }
    }

    public class Groups : ReadOnlyCollection<Group>
    {
        internal Groups(IList<Group> items) : base(items) { }
    }

    public class FormulaFieldDefinitions : ReadOnlyCollection<FormulaFieldDefinition>
    {
        internal FormulaFieldDefinitions(IList<FormulaFieldDefinition> items) : base(items) { }
    }

    public class SummaryFieldDefinitions : ReadOnlyCollection<SummaryFieldDefinition>
    {
        internal SummaryFieldDefinitions(IList<SummaryFieldDefinition> items) : base(items) { }
    }

    public class Areas : ReadOnlyCollection<Area>
    {
        internal Areas(IList<Area> items) : base(items) { }
    }

    public class Sections : ReadOnlyCollection<Section>
    {
        internal Sections(IList<Section> items) : base(items) { }
    }

    public class ReportObjects : ReadOnlyCollection<ReportObject>
    {
        internal ReportObjects(IList<ReportObject> items) : base(items) { }
    }
}

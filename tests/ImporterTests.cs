using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ReportDesignerApp.Util;
using Xunit;

public class ImporterTests
{
    static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Customers.rpt.xml");

    // Runs the importer's Main as the command line would and returns the exit code.
    static int Run(params string[] args)
    {
        // Main's return value is ignored; the result is taken from Environment.ExitCode.
        typeof(CrystalFilter).Assembly.EntryPoint.Invoke(null, new object[] { args });
        int code = Environment.ExitCode;
        // The code is reset to 0 so the next run, in this test or another, starts clean.
        Environment.ExitCode = 0;
        return code;
    }

    // Imports a report given in the stand-in's XML (one table, then the body) and returns the written Report element.
    static XElement Import(string body)
    {
        string report = Path.GetTempFileName(), xml = Path.GetTempFileName();
        // Every report gets one table with Location T, so its fields are written as {T.Name}.
        File.WriteAllText(report, "<Report><Table Location=\"T\" Server=\"t.mdb\" />" + body + "</Report>");
        CrystalFilter.DoImport(report, xml, "R", false);
        return XElement.Load(xml).Element("Report");
    }

    static string[] Values(XElement report, string list, string item, string value)
    {
        return report.Element(list).Elements(item).Select(e => (string)e.Element(value)).ToArray();
    }

    static XElement FieldNamed(XElement report, string name)
    {
        // Single throws unless exactly one field has the name, so names must be unique within a
        // report.
        return report.Element("Fields").Elements().Single(f => (string)f.Element("Name") == name);
    }

    [Fact]
    public void PlainImport_WritesTheSampleReport()
    {
        string xml = Path.GetTempFileName();
        CrystalFilter.DoImport(Sample, xml, "Customers", false);
        XElement report = XElement.Load(xml).Element("Report");

        Assert.Equal("Customers", (string)report.Element("Name"));
        Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\Data\\Nwind.mdb", (string)report.Element("DataSource").Element("ConnectionString"));
        Assert.Equal("Customers", (string)report.Element("DataSource").Element("RecordSource"));
        Assert.Equal(new[] { "Country" }, Values(report, "Groups", "Group", "GroupBy"));
        // Headers get odd numbers and footers even ones, with detail at 0. Report header 1 and
        // footer 2, page header 3 and footer 4, group header 5 and footer 6.
        Assert.Equal(new[] { "1", "3", "5", "0", "6", "4", "2" }, Values(report, "Sections", "Section", "Type"));
        // Booleans are written as -1 for true and 0 for false. Here only the group footer, type 6,
        // is hidden.
        Assert.Equal(new[] { "-1", "-1", "-1", "-1", "0", "-1", "-1" }, Values(report, "Sections", "Section", "Visible"));
        Assert.Equal("<Font><Name>Arial</Name><Size>16</Size><Bold>-1</Bold><Italic>0</Italic></Font>",
            FieldNamed(report, "Title").Element("Font").ToString(SaveOptions.DisableFormatting));
        XElement total = FieldNamed(report, "TotalText");
        // Without the RAS switch the text keeps its embedded field in braces and is not
        // calculated.
        Assert.Equal("Total: {Sum ({Orders.Amount})}", (string)total.Element("Text"));
        Assert.Equal("0", (string)total.Element("Calculated"));
        Assert.Equal("2", (string)total.Element("Section"));
    }

    [Fact]
    public void RasImport_TurnsTextWithFieldIntoExpression()
    {
        string xml = Path.GetTempFileName();
        // Argument order: input report, the /RAS switch, output file, then report name.
        Assert.Equal(0, Run(Sample, "/RAS", xml, "Customers"));
        XElement report = XElement.Load(xml).Element("Report");

        XElement total = FieldNamed(report, "TotalText");
        // With RAS the text runs are quoted and joined with & to the fields, which are rewritten
        // as expressions, so the text becomes calculated. Plain text with no field stays
        // uncalculated.
        Assert.Equal("\"Total: \" & Sum(Amount)", (string)total.Element("Text"));
        Assert.Equal("-1", (string)total.Element("Calculated"));
        Assert.Equal("\"Page \" & Page & \" of \" & Pages", (string)FieldNamed(report, "PageText").Element("Text"));
        XElement title = FieldNamed(report, "Title");
        Assert.Equal("Customers by country", (string)title.Element("Text"));
        Assert.Equal("0", (string)title.Element("Calculated"));
    }

    [Fact]
    public void Sections_AreNumberedByKindAndGroupOutermostFirst()
    {
        XElement report = Import("<Group Field=\"{T.A}\" /><Group Field=\"{T.B}\" />"
            + string.Concat(new[] { "ReportHeader", "PageHeader", "GroupHeader", "GroupHeader", "Detail", "GroupFooter", "GroupFooter", "PageFooter", "ReportFooter" }
                .Select((kind, i) => "<Area Kind=\"" + kind + "\"><Section Height=\"100\"><Text Name=\"L" + i + "\">x</Text></Section></Area>")));

        // With two groups, headers count inward (5 for A, 7 for B) and footers outward (8 for B, 6
        // for A). Each field takes the number of the section that holds it.
        Assert.Equal(new[] { "1", "3", "5", "7", "0", "8", "6", "4", "2" }, Values(report, "Sections", "Section", "Type"));
        Assert.Equal(new[] { "1", "3", "5", "7", "0", "8", "6", "4", "2" }, Values(report, "Fields", "Field", "Section"));
        Assert.Equal(new[] { "GroupHeader1", "GroupHeader2", "GroupFooter2", "GroupFooter1" },
            Values(report, "Sections", "Section", "Name").Where(n => n.StartsWith("Group")).ToArray());
        Assert.Equal(new[] { "A", "B" }, Values(report, "Groups", "Group", "GroupBy"));
    }

    [Fact]
    public void StackedSections_AddHeightsAndMoveObjectsDown()
    {
        XElement report = Import("<Area Kind=\"Detail\">"
            + "<Section Height=\"300\"><Text Name=\"A\" Top=\"50\">a</Text></Section>"
            + "<Section Height=\"200\" Suppress=\"true\"><Text Name=\"Hidden\">h</Text></Section>"
            + "<Section Height=\"250\"><Text Name=\"B\" Top=\"10\">b</Text></Section></Area>"
            + "<Area Kind=\"ReportFooter\"><Section Height=\"100\" Suppress=\"true\" /><Section Height=\"150\" Suppress=\"true\">"
            + "<Text Name=\"C\" Top=\"20\">c</Text></Section></Area>");

        // A suppressed section among printed ones is left out; an area suppressed whole stays, hidden.
        Assert.Equal(new[] { "550", "250" }, Values(report, "Sections", "Section", "Height"));
        Assert.Equal(new[] { "-1", "0" }, Values(report, "Sections", "Section", "Visible"));
        Assert.Equal(new[] { "A", "B", "C" }, Values(report, "Fields", "Field", "Name"));
        Assert.Equal(new[] { "50", "310", "120" }, Values(report, "Fields", "Field", "Top"));
    }

    [Fact]
    public void FieldObjects_BecomeExpressions()
    {
        string[] fields = { "{T.Name}", "{@F}", "PageNumber", "TotalPageCount", "PrintDate",
            "Sum ({T.A})", "Count ({T.A})", "Average ({T.A})", "Minimum ({T.A})", "Maximum ({T.A})" };
        XElement report = Import("<Formula Name=\"F\">{T.A} * {T.B}</Formula><Area Kind=\"Detail\"><Section Height=\"300\">"
            + string.Concat(fields.Select(f => "<Field>" + f + "</Field>")) + "</Section></Area>");

        // Table prefixes are dropped and a formula is replaced by its text. Special fields and
        // summary names are mapped to short forms, for example Average to Avg.
        Assert.Equal(new[] { "Name", "A * B", "Page", "Pages", "Date", "Sum(A)", "Count(A)", "Avg(A)", "Min(A)", "Max(A)" },
            Values(report, "Fields", "Field", "Text"));
        Assert.All(Values(report, "Fields", "Field", "Calculated"), c => Assert.Equal("-1", c));
    }

    [Fact]
    public void Program_ExitsWithTheCodeOfTheFailure()
    {
        // Two arguments give exit code 1, and a missing input report gives 2.
        Assert.Equal(1, Run(Sample, "out.xml"));
        Assert.Equal(2, Run(Path.Combine(Path.GetTempPath(), "missing.rpt.xml"), Path.GetTempFileName(), "R"));
    }
}

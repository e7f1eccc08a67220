// Stand-in for the report engine's CrystalDecisions.Shared assembly, which cannot be had here: only the members that
// the importer calls, filled in by ReportDocument.Load (see Engine.cs and the README).
namespace CrystalDecisions.Shared
{
    public class TableLogOnInfo
    {
        public ConnectionInfo ConnectionInfo { get; internal set; }
    }

    public class ConnectionInfo
    {
        public string ServerName { get; internal set; }
        public string DatabaseName { get; internal set; }
        public string UserID { get; internal set; }
        public bool IntegratedSecurity { get; internal set; }
    }

    public enum AreaSectionKind
    {
        ReportHeader = 1,
        PageHeader = 2,
        GroupHeader = 3,
        Detail = 4,
        GroupFooter = 5,
        PageFooter = 7,
        ReportFooter = 8
    }

    public enum ReportObjectKind
    {
        FieldObject = 1,
        TextObject = 2
    }

    public enum SpecialVarType
    {
        PageNumber,
        TotalPageCount,
        PrintDate
    }

    public enum SummaryOperation
    {
        Sum,
        Average,
        Maximum,
        Minimum,
        Count
    }
}

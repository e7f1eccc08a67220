// Stand-in for the report engine's report-application-server client document (CrystalDecisions.ReportAppServer.*),
// which cannot be had here: only the members that the importer calls. ReportDocument.Load fills it with the text
// objects of the report, each as paragraphs of text runs and embedded fields.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CrystalDecisions.ReportAppServer.Controllers;
using CrystalDecisions.ReportAppServer.ReportDefModel;

namespace CrystalDecisions.ReportAppServer.ClientDoc
{
    public interface ISCDReportClientDocument
    {
        ReportDefController ReportDefController { get; }
    }

    internal class ReportClientDocument : ISCDReportClientDocument
    {
        public ReportDefController ReportDefController { get; internal set; }
    }
}

namespace CrystalDecisions.ReportAppServer.Controllers
{
    public class ReportDefController
    {
        public ReportObjectController ReportObjectController { get; internal set; }
    }

    public class ReportObjectController
    {
        internal List<ReportObject> Objects = new List<ReportObject>();

        public ReportObjects GetReportObjectsByKind(CrReportObjectKindEnum kind)
        {
            return new ReportObjects(Objects.Where(o => o.Kind == kind).ToList());
        }
    }
}

namespace CrystalDecisions.ReportAppServer.ReportDefModel
{
    public enum CrReportObjectKindEnum
    {
        crReportObjectKindText = 2
    }

    public class ReportObject
    {
        public string Name { get; internal set; }
        public CrReportObjectKindEnum Kind { get; internal set; }
    }

    public class TextObject : ReportObject
    {
        public Paragraphs Paragraphs { get; internal set; }
    }

    public class Paragraph
    {
        public ParagraphElements ParagraphElements { get; internal set; }
    }

    public abstract class ParagraphElement
    {
    }

    public class ParagraphTextElement : ParagraphElement
    {
        public string Text { get; internal set; }
    }

    public class ParagraphFieldElement : ParagraphElement
    {
        // The field's formula form, such as {Orders.Amount} or Sum ({Orders.Amount}).
        public string DataSource { get; internal set; }
    }

    public class ReportObjects : ReadOnlyCollection<ReportObject>
    {
        internal ReportObjects(IList<ReportObject> items) : base(items) { }
    }

    public class Paragraphs : ReadOnlyCollection<Paragraph>
    {
        internal Paragraphs(IList<Paragraph> items) : base(items) { }
    }

    public class ParagraphElements : ReadOnlyCollection<ParagraphElement>
    {
        internal ParagraphElements(IList<ParagraphElement> items) : base(items) { }
    }
}

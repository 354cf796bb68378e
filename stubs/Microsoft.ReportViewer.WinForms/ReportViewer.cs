// Plain stand-in for the WinForms report viewer (the package is not served, and a report renderer
// is not rebuilt here). It lays nothing out: like the real viewer it fails when the definition is
// missing or a data source's name is not a DataSet of the definition, and it shows each data
// source's rows, with the fields the definition names, as plain text. Render("PDF") puts that
// text in a plain PDF.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : UserControl
    {
        /// <summary>
        /// This read-only text box is all the viewer holds; the real ReportViewer also has a
        /// toolbar for paging, zoom, export and printing.
        /// </summary>
        private readonly TextBox text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9) };

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            Controls.Add(text);
        }

        public LocalReport LocalReport { get; private set; }

        public void RefreshReport()
        {
            text.Text = LocalReport.RenderText();
        }
    }

    /// <summary>
    /// The stub has only the parameterless constructor, unlike the real ReportDataSource, which
    /// also takes the name and the value as constructor arguments.
    /// </summary>
    public class ReportDataSource
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class LocalReport
    {
        private XDocument definition;
        private string embeddedResource;
        private Assembly resourceAssembly;

        public LocalReport()
        {
            DataSources = new Collection<ReportDataSource>();
        }

        public Collection<ReportDataSource> DataSources { get; private set; }

        /// <summary>The manifest resource name of the definition in the assembly that sets it.</summary>
        public string ReportEmbeddedResource
        {
            get { return embeddedResource; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                embeddedResource = value;
                resourceAssembly = Assembly.GetCallingAssembly();
                definition = null;
            }
        }

        public void LoadReportDefinition(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream", "The report definition has not been specified.");
            definition = XDocument.Load(stream);
        }

        public byte[] Render(string format)
        {
            // Only PDF is accepted here; any other format throws NotSupportedException, whereas
            // the real LocalReport.Render also produces formats such as Excel, Word and Image.
            if (!string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Format " + format + " is not supported.");
            return Pdf(RenderText().Replace("\r", "").Split('\n'));
        }

        /// <summary>Each DataSet of the definition, its data source's rows, one line a row.</summary>
        internal string RenderText()
        {
            var report = Definition();
            XNamespace ns = report.Root.Name.Namespace;
            var dataSets = report.Descendants(ns + "DataSet").ToDictionary(d => (string)d.Attribute("Name"));
            foreach (var source in DataSources)
            {
                if (!dataSets.ContainsKey(source.Name))
                    throw new InvalidOperationException("The data source '" + source.Name + "' is not a DataSet of the report definition.");
            }
            var output = new StringBuilder();
            foreach (var dataSet in dataSets)
            {
                var source = DataSources.FirstOrDefault(s => s.Name == dataSet.Key);
                if (source == null)
                    throw new InvalidOperationException("A data source instance has not been supplied for the data source '" + dataSet.Key + "'.");
                var fields = dataSet.Value.Descendants(ns + "DataField").Select(f => f.Value).ToList();
                output.AppendLine("[" + dataSet.Key + "]");
                foreach (object row in (IEnumerable)source.Value ?? new object[0])
                {
                    output.AppendLine(string.Join("  ", fields.Select(f => f + ": " + FieldValue(row, f))));
                }
                output.AppendLine();
            }
            return output.ToString();
        }

        private XDocument Definition()
        {
            if (definition == null && embeddedResource != null)
            {
                var stream = resourceAssembly.GetManifestResourceStream(embeddedResource);
                if (stream == null) throw new InvalidOperationException("The report definition '" + embeddedResource + "' is not an embedded resource.");
                definition = XDocument.Load(stream);
            }
            if (definition == null) throw new InvalidOperationException("The report definition has not been specified.");
            return definition;
        }

        private static object FieldValue(object row, string field)
        {
            if (row == null) return "";
            var property = row.GetType().GetProperty(field);
            if (property == null) throw new InvalidOperationException("The field '" + field + "' is not a member of " + row.GetType().Name + ".");
            return property.GetValue(row, null);
        }

        /// <summary>A plain one-font PDF of the lines, 60 lines a page.</summary>
        private static byte[] Pdf(IList<string> lines)
        {
            var pages = new List<string>();
            for (int i = 0; i < Math.Max(lines.Count, 1); i += 60)
            {
                var content = new StringBuilder("BT /F1 9 Tf 11 TL 36 806 Td\n");
                foreach (var line in lines.Skip(i).Take(60))
                    content.Append("(" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '\n");
                pages.Add(content.Append("ET").ToString());
            }
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Courier >>" };
            var kids = new List<string>();
            foreach (var page in pages)
            {
                objects.Add("<< /Length " + Encoding.ASCII.GetByteCount(page) + " >>\nstream\n" + page + "\nendstream");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count) + " 0 R >>");
                kids.Add(objects.Count + " 0 R");
            }
            objects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", kids) + "] /Count " + pages.Count + " >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            int xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (int offset in offsets) pdf.Append(offset.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}

// Stand-in for the report viewer (Microsoft.Reporting.WinForms), a renderer that is not served
// here. It reads the report definition, asks for each subreport's data through
// SubreportProcessing, and shows the parameters and every data source's rows in grids, so the
// numbers a report holds can be read on screen. It lays out nothing else of the definition.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode { Normal, PrintLayout }

    public class ReportParameter
    {
        public string Name;
        public string Value;

        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    public class ReportDataSource
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public ReportDataSource() { }

        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }

    public class ReportDataSourceCollection : List<ReportDataSource> { }

    public class SubreportProcessingEventArgs : EventArgs
    {
        public string ReportPath { get; private set; }
        public ReportDataSourceCollection DataSources { get; private set; }

        public SubreportProcessingEventArgs(string reportPath)
        {
            ReportPath = reportPath;
            DataSources = new ReportDataSourceCollection();
        }
    }

    public delegate void SubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e);

    public class RenderingCompleteEventArgs : EventArgs
    {
        public System.Exception Exception { get; private set; }

        public RenderingCompleteEventArgs(System.Exception exception) { Exception = exception; }
    }

    public delegate void RenderingCompleteEventHandler(object sender, RenderingCompleteEventArgs e);

    public class LocalReport
    {
        public readonly ReportDataSourceCollection DataSources = new ReportDataSourceCollection();
        public readonly List<ReportParameter> Parameters = new List<ReportParameter>();
        public string ReportEmbeddedResource { get; set; }
        public event SubreportProcessingEventHandler SubreportProcessing;
        private XDocument definition;

        public void LoadReportDefinition(Stream report)
        {
            definition = XDocument.Load(report);
        }

        /// <summary>
        /// Any parameter name is accepted here, while the real LocalReport throws for a parameter
        /// the report does not define.
        /// </summary>
        public void SetParameters(params ReportParameter[] parameters)
        {
            foreach (ReportParameter p in parameters)
            {
                Parameters.RemoveAll(x => x.Name == p.Name);
                Parameters.Add(p);
            }
        }

        /// <summary>
        /// The definition: the one loaded, else the embedded resource of that name.
        /// </summary>
        internal XDocument Definition
        {
            get
            {
                if (definition == null && ReportEmbeddedResource != null)
                    definition = Embedded(ReportEmbeddedResource);
                return definition;
            }
        }

        /// <summary>
        /// A report definition embedded in any loaded assembly.
        /// </summary>
        internal static XDocument Embedded(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic)
                    continue;
                using (Stream s = a.GetManifestResourceStream(name))
                {
                    if (s != null)
                        return XDocument.Load(s);
                }
            }
            throw new FileNotFoundException("Report definition not found", name);
        }

        /// <summary>
        /// The value of a parameter: the one set, else the definition's default.
        /// </summary>
        internal string ParameterValue(string name)
        {
            ReportParameter set = Parameters.FirstOrDefault(p => p.Name == name);
            if (set != null)
                return set.Value;
            XElement definition = Elements(Definition, "ReportParameter").FirstOrDefault(e => (string)e.Attribute("Name") == name);
            XElement value = definition == null ? null : Elements(definition, "Value").FirstOrDefault();
            return value == null ? null : value.Value;
        }

        /// <summary>
        /// Raises SubreportProcessing for a subreport the definition names and gives its
        /// definition with the data sources handed in.
        /// </summary>
        internal XDocument Subreport(string name, out ReportDataSourceCollection sources)
        {
            SubreportProcessingEventArgs args = new SubreportProcessingEventArgs("FIRE.Reports." + name + ".rdlc");
            if (SubreportProcessing != null)
                SubreportProcessing(this, args);
            sources = args.DataSources;
            return Embedded(args.ReportPath);
        }

        internal static IEnumerable<XElement> Elements(XContainer parent, string localName)
        {
            return parent.Descendants().Where(e => e.Name.LocalName == localName);
        }
    }

    public class ReportViewer : UserControl
    {
        public LocalReport LocalReport { get; private set; }
        public DisplayMode DisplayMode { get; private set; }
        public event CancelEventHandler RenderingBegin;
        public event RenderingCompleteEventHandler RenderingComplete;
        public event CancelEventHandler ReportRefresh;
        private readonly FlowLayoutPanel page = new FlowLayoutPanel();

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            page.Dock = DockStyle.Fill;
            page.AutoScroll = true;
            page.FlowDirection = FlowDirection.TopDown;
            page.WrapContents = false;
            Button refresh = new Button();
            refresh.Text = "Refresh";
            refresh.Dock = DockStyle.Top;
            refresh.Click += (s, e) => OnReportRefresh();
            Controls.Add(page);
            Controls.Add(refresh);
        }

        public void SetDisplayMode(DisplayMode mode)
        {
            // The mode is only stored and what is shown does not change, whereas the real viewer
            // shows paged print preview in PrintLayout.
            DisplayMode = mode;
        }

        /// <summary>
        /// What the Refresh button does: ReportRefresh, then, unless cancelled, the report again.
        /// </summary>
        public void OnReportRefresh()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (ReportRefresh != null)
                ReportRefresh(this, e);
            if (!e.Cancel)
                RefreshReport();
        }

        public void RefreshReport()
        {
            CancelEventArgs begin = new CancelEventArgs();
            if (RenderingBegin != null)
                RenderingBegin(this, begin);
            if (begin.Cancel)
                return;

            System.Exception failure = null;
            page.Controls.Clear();
            try
            {
                foreach (ReportParameter p in LocalReport.Parameters)
                    page.Controls.Add(new Label { Name = "Parameter_" + p.Name, Text = p.Name + ": " + p.Value, AutoSize = true });
                Render(LocalReport.Definition, LocalReport.DataSources);
            }
            catch (System.Exception e)
            {
                // The failure is only handed on through RenderingComplete, and the page keeps
                // whatever was added before it, whereas the real viewer shows the error in its
                // display area.
                failure = e;
            }

            if (RenderingComplete != null)
                RenderingComplete(this, new RenderingCompleteEventArgs(failure));
        }

        /// <summary>
        /// Shows a definition's titles and data sources, then each subreport that is not hidden.
        /// </summary>
        private void Render(XDocument definition, IEnumerable<ReportDataSource> sources)
        {
            // Values starting with "=" are expressions, which are not evaluated here but left out,
            // so only fixed text is shown.
            foreach (XElement text in LocalReport.Elements(definition, "TextRun").SelectMany(t => LocalReport.Elements(t, "Value")).Where(v => !v.Value.StartsWith("=")))
                page.Controls.Add(new Label { Text = text.Value, AutoSize = true });
            foreach (ReportDataSource ds in sources)
            {
                XElement dataSet = LocalReport.Elements(definition, "DataSet").FirstOrDefault(e => (string)e.Attribute("Name") == ds.Name);
                string[] fields = dataSet == null ? null : LocalReport.Elements(dataSet, "DataField").Select(f => f.Value).ToArray();
                page.Controls.Add(Grid(ds, fields));
            }
            foreach (XElement sub in LocalReport.Elements(definition, "Subreport"))
            {
                XElement hidden = LocalReport.Elements(sub, "Hidden").FirstOrDefault();
                if (hidden != null && IsTrue(hidden.Value))
                    continue;
                ReportDataSourceCollection subSources;
                XDocument subDefinition = LocalReport.Subreport(LocalReport.Elements(sub, "ReportName").First().Value, out subSources);
                Render(subDefinition, subSources);
            }
        }

        /// <summary>
        /// A visibility expression: "true", or "=Parameters!Name.Value" of a parameter that is true.
        /// </summary>
        private bool IsTrue(string expression)
        {
            // Only plain "true" or a direct parameter reference is understood, and any other
            // visibility expression counts as false here, while the real viewer evaluates the
            // expression.
            const string prefix = "=Parameters!";
            if (expression.StartsWith(prefix))
                expression = LocalReport.ParameterValue(expression.Substring(prefix.Length).Replace(".Value", string.Empty));
            return string.Equals(expression, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The rows of one data source, a column for each field the data set names (for a data
        /// source the definition does not name, each public property of its items).
        /// </summary>
        private static DataGridView Grid(ReportDataSource ds, string[] fields)
        {
            DataGridView grid = new DataGridView { Name = ds.Name, ReadOnly = true, AllowUserToAddRows = false, Width = 900, Height = 200 };
            // A DataTable implements IListSource rather than IEnumerable, so here it becomes one
            // row of its own properties, whereas the real viewer reads its rows.
            IEnumerable rows = ds.Value is IEnumerable && !(ds.Value is string) ? (IEnumerable)ds.Value : new[] { ds.Value };
            PropertyInfo[] columns = null;
            foreach (object row in rows)
            {
                if (row == null)
                    continue;
                if (columns == null)
                {
                    columns = row.GetType().GetProperties()
                                 .Where(p => p.GetIndexParameters().Length == 0 && (fields == null ? p.PropertyType != typeof(byte[]) : fields.Contains(p.Name)))
                                 .ToArray();
                    foreach (PropertyInfo p in columns)
                        grid.Columns.Add(p.Name, p.Name);
                }
                grid.Rows.Add(columns.Select(p => p.GetValue(row, null)).ToArray());
            }
            return grid;
        }
    }
}

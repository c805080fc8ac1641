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

        public void SetParameters(params ReportParameter[] parameters)
        {
            foreach (ReportParameter p in parameters)
            {
                Parameters.RemoveAll(x => x.Name == p.Name);
                Parameters.Add(p);
            }
        }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            SetParameters(parameters.ToArray());
        }

        /// <summary>
        /// The definition: the one loaded, else the embedded resource of that name in any loaded
        /// assembly.
        /// </summary>
        internal XDocument Definition
        {
            get
            {
                if (definition == null && ReportEmbeddedResource != null)
                {
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (a.IsDynamic)
                            continue;
                        using (Stream s = a.GetManifestResourceStream(ReportEmbeddedResource))
                        {
                            if (s != null)
                                return definition = XDocument.Load(s);
                        }
                    }
                    throw new FileNotFoundException("Report definition not found", ReportEmbeddedResource);
                }
                return definition;
            }
        }

        /// <summary>
        /// Raises SubreportProcessing for every subreport that the definition names and returns
        /// the data sources handed in, after the report's own.
        /// </summary>
        internal List<ReportDataSource> AllDataSources()
        {
            List<ReportDataSource> all = new List<ReportDataSource>(DataSources);
            foreach (XElement sub in Definition.Descendants().Where(e => e.Name.LocalName == "Subreport"))
            {
                XElement name = sub.Elements().FirstOrDefault(e => e.Name.LocalName == "ReportName");
                SubreportProcessingEventArgs args = new SubreportProcessingEventArgs("FIRE.Reports." + name.Value + ".rdlc");
                if (SubreportProcessing != null)
                    SubreportProcessing(this, args);
                all.AddRange(args.DataSources);
            }
            return all;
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
                foreach (ReportDataSource ds in LocalReport.AllDataSources())
                {
                    page.Controls.Add(new Label { Text = ds.Name, AutoSize = true });
                    page.Controls.Add(Grid(ds));
                }
            }
            catch (System.Exception e)
            {
                failure = e;
            }

            if (RenderingComplete != null)
                RenderingComplete(this, new RenderingCompleteEventArgs(failure));
        }

        /// <summary>
        /// The rows of one data source, a column for each public property of its items.
        /// </summary>
        private static DataGridView Grid(ReportDataSource ds)
        {
            DataGridView grid = new DataGridView { Name = ds.Name, ReadOnly = true, AllowUserToAddRows = false, Width = 900, Height = 200 };
            IEnumerable rows = ds.Value is IEnumerable && !(ds.Value is string) ? (IEnumerable)ds.Value : new[] { ds.Value };
            PropertyInfo[] columns = null;
            foreach (object row in rows)
            {
                if (row == null)
                    continue;
                if (columns == null)
                {
                    columns = row.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.PropertyType != typeof(byte[])).ToArray();
                    foreach (PropertyInfo p in columns)
                        grid.Columns.Add(p.Name, p.Name);
                }
                grid.Rows.Add(columns.Select(p => p.GetValue(row, null)).ToArray());
            }
            return grid;
        }
    }
}

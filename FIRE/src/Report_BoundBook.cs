/*
 * Shows the detailed bound book report in a maximized viewer using the embedded
 * Report_BoundBook.rdlc layout. Each constructor first puts a Reports object into the shared
 * Global.g_CurrentBase.TheReport slot and then builds the controls. That object is built from a
 * type string or a RowID, or is passed in ready. Callers must then call LoadReport, which sets the
 * SubTitle parameter and renders, or closes the form and returns false when the report has no
 * data. Viewer refreshes ask the shared report to refresh.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Reporting;
using FIRE;
using static FIRE.Tools;
using FIRETypes;

namespace FIRE
{
    ///<summary>
    ///Show bound book report.
    ///</summary>
    public class Report_BoundBook : Form
    {
        #region Constructors

        #region constructors

        public Report_BoundBook()
        {
            // An empty type string is passed on to the Reports constructor unchanged.
            Initialize(string.Empty);
        }

        public Report_BoundBook(string type)
        {
            Initialize(type);
        }

        #endregion

        #region constructors

        internal Report_BoundBook(RowID ID)
        {
            Global.g_CurrentBase.TheReport = new Reports(ID);
            InitializeComponent();
            WindowState = FormWindowState.Maximized;
            reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
        }

        #endregion

        #region constructors

        internal Report_BoundBook(Reports ReportData)
        {
            Global.g_CurrentBase.TheReport = ReportData;
            InitializeComponent();
            WindowState = FormWindowState.Maximized;
            reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
        }

        #endregion

        private void Initialize(string type)
        {
            Global.g_CurrentBase.TheReport = new Reports(type);
            InitializeComponent();
            WindowState = FormWindowState.Maximized;
            reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
        }

        #endregion

        #region standard events

        /// <summary>
        /// Reads the shared report, so it reflects whichever report most recently took the global
        /// slot.
        /// </summary>
        internal int Rows
        {
            get { return Global.g_CurrentBase.TheReport.BoundBook.Count; }
        }

        public bool LoadReport()
        {
            if (Global.g_CurrentBase.TheReport.HasData)
            {
                Microsoft.Reporting.WinForms.ReportParameter SubTitle;
                SubTitle = new Microsoft.Reporting.WinForms.ReportParameter("SubTitle", Global.g_CurrentBase.TheReport.SubTitle);
                this.reportViewer1.LocalReport.SetParameters(SubTitle);

                // Subreports in the layout get their data from Global.SubreportEventHandler.
                reportViewer1.LocalReport.SubreportProcessing += Global.SubreportEventHandler;
                reportViewer1.RefreshReport();
            }
            else
            {
                MessageBox.Show("There is no data to display", "No Data");
                // A false return tells the caller the form has been closed and its viewer field is
                // now null, so it should not be shown.
                reportViewer1 = null;
                Close();
                return false;
            }
            return true;
        }

        private void Report_BoundBook_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void reportViewer1_RenderingBegin(object sender, CancelEventArgs e)
        {
            Global.g_SetStatusMessage(SeverityLevel.Info, "Loading report...");
        }


        private void reportViewer1_RenderingComplete(object sender, Microsoft.Reporting.WinForms.RenderingCompleteEventArgs e)
        {
            Global.g_SetStatusMessage();
        }

        #endregion

        /// <summary>
        /// Runs when the viewer refreshes, and because the handler never cancels, the viewer
        /// re-renders after the shared report's Refresh.
        /// </summary>
        private void reportViewer1_ReportRefresh(object sender, CancelEventArgs e)
        {
            Global.g_CurrentBase.TheReport.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both binding sources are created with the components container, which Dispose releases,
        /// and the viewer is a child control that goes with the form.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            DetailBindingSource = new BindingSource(components);
            ReportBindingSource = new BindingSource(components);
            reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            ((ISupportInitialize) (DetailBindingSource)).BeginInit();
            ((ISupportInitialize) (ReportBindingSource)).BeginInit();
            SuspendLayout();
            DetailBindingSource.DataMember = "Permits";
            DetailBindingSource.DataSource = typeof(Reports);
            reportViewer1.Dock = DockStyle.Fill;
            reportViewer1.LocalReport.ReportEmbeddedResource = "FIRE.Reports.Report_BoundBook.rdlc";
            reportViewer1.Location = new Point(0, 0);
            reportViewer1.Name = "reportViewer1";
            reportViewer1.Size = new Size(499, 259);
            reportViewer1.TabIndex = 0;
            reportViewer1.ReportRefresh += new CancelEventHandler(reportViewer1_ReportRefresh);
            reportViewer1.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(reportViewer1_RenderingComplete);
            reportViewer1.RenderingBegin += new CancelEventHandler(reportViewer1_RenderingBegin);
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(499, 259);
            Controls.Add(reportViewer1);
            Name = "Report_BoundBook";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "Report: Detailed";
            FormClosed += new FormClosedEventHandler(Report_BoundBook_FormClosed);
            ((ISupportInitialize) (DetailBindingSource)).EndInit();
            ((ISupportInitialize) (ReportBindingSource)).EndInit();
            ResumeLayout(false);
        }

        private IContainer components;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        private BindingSource ReportBindingSource;
        private BindingSource DetailBindingSource;
    }
}

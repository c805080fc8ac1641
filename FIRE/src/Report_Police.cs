/*
 * Shows a law-enforcement report built from whatever Reports object already sits in
 * Global.g_CurrentBase.TheReport, and this form creates none itself. Data sources and parameters
 * are set in the Load event, so the shared report must be in place before the form is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using static FIRE.Tools;

namespace FIRE
{
    ///<summary>
    ///Report to provide data to law enforcement.
    ///</summary>
    public class Report_Police : Form
    {
        #region constructors

        public Report_Police()
        {
            InitializeComponent();
            WindowState = FormWindowState.Maximized;
            reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
        }

        #endregion

        #region standard events

        private void Report_Police_Load(object sender, EventArgs e)
        {
            // OwnerData feeds the main report, and subreports request their data from
            // Global.SubreportEventHandler.
            reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("OwnerData", Global.g_CurrentBase.TheReport.OwnersData));
            reportViewer1.LocalReport.SubreportProcessing += Global.SubreportEventHandler;

            // Each empty collection sets its own hide parameter to the string True, so either
            // section or both can be hidden, while non-empty ones leave the parameter at its
            // layout default.
            if (Global.g_CurrentBase.TheReport.BoundBook.Count == 0)
            {
                ReportParameter parameter;
                parameter = new ReportParameter("HideBoundBookReport", "True");
                reportViewer1.LocalReport.SetParameters(parameter);
            }
            if (Global.g_CurrentBase.TheReport.Permits.Count == 0)
            {
                ReportParameter parameter;
                parameter = new ReportParameter("HidePermitReport", "True");
                reportViewer1.LocalReport.SetParameters(parameter);
            }
            reportViewer1.RefreshReport();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ReportBindingSource = new BindingSource(components);
            reportViewer1 = new ReportViewer();
            DetailBindingSource = new BindingSource(components);
            ((ISupportInitialize) (ReportBindingSource)).BeginInit();
            ((ISupportInitialize) (DetailBindingSource)).BeginInit();
            SuspendLayout();
            reportViewer1.Dock = DockStyle.Fill;
            reportViewer1.LocalReport.ReportEmbeddedResource = "FIRE.Reports.Report_Police.rdlc";
            reportViewer1.Location = new Point(0, 0);
            reportViewer1.Name = "reportViewer1";
            reportViewer1.Size = new Size(499, 259);
            reportViewer1.TabIndex = 0;
            DetailBindingSource.DataMember = "Permits";
            DetailBindingSource.DataSource = typeof(Reports);
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(499, 259);
            Controls.Add(reportViewer1);
            Name = "Report_Police";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "Report: Police";
            Load += new EventHandler(Report_Police_Load);
            ((ISupportInitialize) (ReportBindingSource)).EndInit();
            ((ISupportInitialize) (DetailBindingSource)).EndInit();
            ResumeLayout(false);
        }

        private IContainer components;
        private ReportViewer reportViewer1;
        private BindingSource ReportBindingSource;
        private BindingSource DetailBindingSource;
   }
}

/*
 * Shows a bill-of-sale report for one bound book entry in a maximized report viewer. The entry
 * constructor re-reads the record, builds a Reports object from it and stores it in the shared
 * Global.g_CurrentBase.TheReport slot. It then binds the viewer's BOSData source to that object's
 * BoundBook member before rendering. Rendering events set and then reset the application status
 * message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FIRE
{
    public class Report_BOS : Form
    {
        #region constructors

        /// <summary>
        /// Always throws the project's fatal exception, so the form can only be created through the
        /// BoundBookEntry constructor.
        /// </summary>
        public Report_BOS()
        {
            throw Exception.CreateException("Fire.cs", "Fire()", SeverityLevel.Fatal, LogLevel.All, "report_bos.cs:Report_BOS()::Not implemented");
        }

        #endregion

        #region constructors

        internal Report_BOS(BoundBookEntry BookEntry)
        {
            Initialize(BookEntry);
        }

        #endregion

        #region standard events

        private void Initialize(BoundBookEntry BookEntry)
        {
            // The entry is read again by Id from the current data storage, so the report shows the
            // stored record and not the object passed in.
            CurrentEntry = Global.g_CurrentBase.CurrentDataStorage.bbGetById(BookEntry.Id);
            // Must run before the binding source is touched, since reportsBindingSource is created
            // inside InitializeComponent and is null until then.
            InitializeComponent();
            WindowState = FormWindowState.Maximized;
            // Assigning the shared slot replaces whatever report another form left there.
            Global.g_CurrentBase.TheReport = new Reports(CurrentEntry);
            reportsBindingSource.DataSource = Global.g_CurrentBase.TheReport;
            reportsBindingSource.DataMember = "BoundBook";
            reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
            reportViewer1.RefreshReport();
        }

        private void Report_BOS_FormClosed(object sender, FormClosedEventArgs e)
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

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region components

        /// <summary>
        /// Links the viewer's BOSData data source to reportsBindingSource and loads the embedded
        /// Report_BOS.rdlc layout, while Initialize fills in the binding source's data afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource1 = new Microsoft.Reporting.WinForms.ReportDataSource();
            reportsBindingSource = new BindingSource(components);
            reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            ((ISupportInitialize) (reportsBindingSource)).BeginInit();
            SuspendLayout();
            reportViewer1.Dock = DockStyle.Fill;
            reportDataSource1.Name = "BOSData";
            reportDataSource1.Value = reportsBindingSource;
            reportViewer1.LocalReport.DataSources.Add(reportDataSource1);
            reportViewer1.LocalReport.ReportEmbeddedResource = "FIRE.Reports.Report_BOS.rdlc";
            reportViewer1.Location = new Point(0, 0);
            reportViewer1.Name = "reportViewer1";
            reportViewer1.Size = new Size(499, 259);
            reportViewer1.TabIndex = 0;
            reportViewer1.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(reportViewer1_RenderingComplete);
            reportViewer1.RenderingBegin += new CancelEventHandler(reportViewer1_RenderingBegin);
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(499, 259);
            Controls.Add(reportViewer1);
            Name = "Report_BOS";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = "Report: Bill Of Sale";
            FormClosed += new FormClosedEventHandler(Report_BOS_FormClosed);
            ((ISupportInitialize) (reportsBindingSource)).EndInit();
            ResumeLayout(false);
        }

        #endregion

        #region variable declaration

        private BoundBookEntry CurrentEntry;
        private IContainer components;
        private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
        private BindingSource reportsBindingSource;

        #endregion
    }
}

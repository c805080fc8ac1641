/*
 * Shows the firearm list report with the embedded Report_FirearmList.rdlc layout, following the
 * same pattern as the bound book report form. Constructors place a Reports object in the shared
 * Global.g_CurrentBase.TheReport slot, and LoadReport must be called afterwards to render or to
 * reject an empty report.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FIRETypes;
using System.ComponentModel;

namespace FIRE
{
	///<summary>
	///Show firearm list report.
	///</summary>
	public class Report_FirearmList : Form
	{
		#region Constructors

		public Report_FirearmList()
		{
			Initialize(string.Empty);
		}

		public Report_FirearmList(string type)
		{
			Initialize(type);
		}

		#endregion

		#region constructors

		internal Report_FirearmList(RowID ID)
		{
			Global.g_CurrentBase.TheReport = new Reports(ID);
			InitializeComponent();
			WindowState = FormWindowState.Maximized;
			reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
		}

		#endregion

		#region constructors

		internal Report_FirearmList(Reports ReportData)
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

		#region standard events

		/// <summary>
		/// Counts the BoundBook entries of the shared report, the same collection LoadReport hands
		/// to the viewer.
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

				// Unlike the bound book form, this form supplies the rows itself as a BoundBook
				// data source built from the report's BoundBook collection, and that name must
				// match the dataset name in the rdlc layout.
				reportViewer1.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("BoundBook",Global.g_CurrentBase.TheReport.BoundBook));
				reportViewer1.LocalReport.SubreportProcessing += Global.SubreportEventHandler;
				reportViewer1.RefreshReport();
			}
			else
			{
				// With no data the form closes itself and clears its viewer field, so callers must
				// check the false result before showing it.
				MessageBox.Show("There is no data to display", "No Data");
				reportViewer1 = null;
				Close();
				return false;
			}
			return true;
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

		private void reportViewer1_ReportRefresh(object sender, CancelEventArgs e)
		{
			Global.g_CurrentBase.TheReport.Refresh();
		}

		/// <summary>
		/// Attached to Load in InitializeComponent but does nothing, because all loading happens in
		/// LoadReport.
		/// </summary>
		private void Report_FirearmList_Load(object sender, EventArgs e)
		{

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
		/// Wires the refresh and rendering events, while LoadReport adds the viewer's data source
		/// later rather than here.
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
			reportViewer1.LocalReport.ReportEmbeddedResource = "FIRE.Reports.Report_FirearmList.rdlc";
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
			Name = "Report_FirearmList";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "Report: Detailed";
			Load += new EventHandler(Report_FirearmList_Load);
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

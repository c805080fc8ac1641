/*
 * Shows the master firearm report in a maximised viewer in print layout, drawing its data from the
 * report shared on Global.g_CurrentBase. The constructor replaces that shared report and then
 * builds the viewer, whose definition is read from an embedded stream. Load attaches the subreport
 * handler and starts the first render. The rendering events set a loading status message and then
 * clear it.
 */
using System;
using System.ComponentModel;
using Microsoft.Reporting;
using static FIRE.Tools;

namespace FIRE
{
	///<summary>
	///Master report for complete Firearm List.
	///</summary>
	public class Report_Master : System.Windows.Forms.Form
	{
		#region constructors

		/// <summary>
		/// Replaces the shared report with a default-built one before the viewer is created.
		/// </summary>
		public Report_Master()
		{
			Global.g_CurrentBase.TheReport = new Reports();
			InitializeComponent();
			WindowState = System.Windows.Forms.FormWindowState.Maximized;
			reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
		}

		#endregion

		#region standard events


		/// <summary>
		/// Load runs once when the form is first shown, so the subreport handler is attached once,
		/// before the first render.
		/// </summary>
		private void Report_Master_Load(object sender, EventArgs e)
		{
			reportViewer1.LocalReport.SubreportProcessing += Global.SubreportEventHandler;
			reportViewer1.RefreshReport();
		}

		private void Report_Master_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
		}

		private void reportViewer1_RenderingBegin(object sender, CancelEventArgs e)
		{
			Global.g_SetStatusMessage(SeverityLevel.Info, "Loading report...");
		}


		private void reportViewer1_RenderingComplete(object sender, Microsoft.Reporting.WinForms.RenderingCompleteEventArgs e)
		{
			// Called with no arguments, this clears the loading message that
			// reportViewer1_RenderingBegin set.
			Global.g_SetStatusMessage();
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			// Container-owned binding sources are released only on an explicit Dispose, not when
			// the finalizer runs with disposing false.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The definition is loaded from a stream through Tools.Resource instead of by embedded
		/// resource name.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			DetailBindingSource = new System.Windows.Forms.BindingSource(components);
			ReportBindingSource = new System.Windows.Forms.BindingSource(components);
			reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
			((ISupportInitialize) (DetailBindingSource)).BeginInit();
			((ISupportInitialize) (ReportBindingSource)).BeginInit();
			SuspendLayout();
			DetailBindingSource.DataMember = "Permits";
			DetailBindingSource.DataSource = typeof(Reports);
			reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
			using (System.IO.Stream definition = Tools.Resource.GetEmbeddedResourceStream("Report_Master.rdlc"))
				reportViewer1.LocalReport.LoadReportDefinition(definition);
			reportViewer1.Location = new System.Drawing.Point(0, 0);
			reportViewer1.Name = "reportViewer1";
			reportViewer1.Size = new System.Drawing.Size(499, 259);
			reportViewer1.TabIndex = 0;
			reportViewer1.RenderingComplete += new Microsoft.Reporting.WinForms.RenderingCompleteEventHandler(reportViewer1_RenderingComplete);
			reportViewer1.RenderingBegin += new CancelEventHandler(reportViewer1_RenderingBegin);
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(499, 259);
			Controls.Add(reportViewer1);
			Name = "Report_Master";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "Report: Detailed";
			FormClosed += new System.Windows.Forms.FormClosedEventHandler(Report_Master_FormClosed);
			Load += new EventHandler(Report_Master_Load);
			((ISupportInitialize) (DetailBindingSource)).EndInit();
			((ISupportInitialize) (ReportBindingSource)).EndInit();
			ResumeLayout(false);
		}

		private IContainer components;
		private Microsoft.Reporting.WinForms.ReportViewer reportViewer1;
		private System.Windows.Forms.BindingSource ReportBindingSource;
		private System.Windows.Forms.BindingSource DetailBindingSource;
	}
}

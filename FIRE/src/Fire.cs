/*
 * Opens and reuses MDI child windows under one parent form held in _MdiParent, which must be
 * assigned before these methods run. newMdi, newMdiChildDialog and newMdiPoliceReport first look
 * for an open child of the same type and reuse it. The report openers build a Reports object and
 * show the report only when it has bound book data; otherwise they show a message. A
 * ToolStripButton subclass is also offered to the designer for menu, context menu and status
 * strips.
 */
#region using

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FIRETypes;
using FIRE.Interfaces;


using System.Drawing.Design;
using System.Windows.Forms.Design;

#endregion

namespace FIRE
{
	[ToolStripItemDesignerAvailability(
	 ToolStripItemDesignerAvailability.MenuStrip |
	 ToolStripItemDesignerAvailability.ContextMenuStrip |
	 ToolStripItemDesignerAvailability.StatusStrip)]
	public class myToolStripButton : ToolStripButton
	{
		public myToolStripButton() : base() { }
	}
	internal static class gFire
	{
		internal static Func<bool> Data;
		internal static char[] D2;

		#region Void Methods

		#region Update MdiForm Properties

		internal static void UpdateMenus()
		{
			if (gFire._MdiParent != null)
			{
				gFire._MdiParent.UpdateMenus();
			}

		}
		#endregion

		/// <summary>
		/// Parent form shared by every method here; only UpdateMenus checks it for null, the rest
		/// dereference it directly.
		/// </summary>
		internal static Fire _MdiParent = null;

		/// <summary>
		/// Matches on exact runtime type, so a subclass of theForm's type is not found; theForm
		/// itself is neither shown nor attached when a match exists.
		/// </summary>
		internal static bool FindMDIChildType(Form theForm, bool SetFocusIfExists)
		{
			foreach (Form item in _MdiParent.MdiChildren)
			{
				if (item.GetType() == theForm.GetType())
				{
					item.Activate();
					// Reuses an open window of the same type and refreshes its list: FFL windows
					// get a null argument, permit windows get the window itself. SetFocusIfExists
					// is not read; the window is always made the active one.
					if (item is IFireFFL)
						((IFireFFL)item).IFFLListUpdated(null);
					else if (item is IFirePermit)
						((IFirePermit)item).IPermitListUpdated(item);
					return (true);
				}
			}
			return false;
		}

		private static void SetupMdIChild(Form MDIChild)
		{
			if (MDIChild == null)
				throw Exception.CreateException(
				"Fire.cs", "Fire_SetupMdiChild()", SeverityLevel.Error, LogLevel.SmartJump, "Internal error: MDI Child is null.");
			MDIChild.MdiParent = _MdiParent;
			// Invalidate(true) repaints the parent together with its child controls after the new
			// child is attached.
			_MdiParent.Invalidate(true);
		}

		internal static void newMdiFirearmListReport()
		{
			Reports r = new Reports();
			if (r.HasBoundBookData)
			{
				Report_FirearmList rpt = new Report_FirearmList();
				SetupMdIChild(rpt);
				if (rpt.LoadReport())
					rpt.Show();
			}
			else
			{
				MessageBox.Show("No entries to display", "Firearm List Report");
			}
		}
		internal static void newMdiBoundBookReport(RowID rowID)
		{
			{
				Reports r = new Reports(rowID);
				if (r.HasBoundBookData)
				{
					Report_BoundBook rpt = new Report_BoundBook(rowID);
					SetupMdIChild(rpt);
					if (rpt.LoadReport())
						rpt.Show();
				}
				else
				{
					MessageBox.Show("No entries to display", "Firearm List Report");
				}
			}
		}

		internal static void newMdiPoliceReport()
		{
			Report_Police RP = new Report_Police();
			// RP is built before the check, so when a police report window is already open this
			// new instance is dropped unshown.
			if (FindMDIChildType(RP, true) == true)
				return;

			{
				PrintSelection P = new PrintSelection();
				if (P.ShowDialog(_MdiParent) == DialogResult.OK)
				{
					// The chosen bound book entries and permits are stored on the global current
					// base before the window is attached and shown.
					Global.g_CurrentBase.TheReport = new Reports(P.alBBEntriesSel, P.alPermitsSel);
					// sent selections
					SetupMdIChild(RP);
					RP.Show();
				}
			}
		}

		internal static void newMdi(Form theForm)
		{
			if (FindMDIChildType(theForm, true) == true)
				return;

			SetupMdIChild(theForm);
			theForm.Show();

		}
		internal static void newMdiChildDialog(Form theForm)
		{
			if (FindMDIChildType(theForm, true) == true)
				return;

			// The handler resets WindowState to Normal on every resize, so this child cannot stay
			// maximized or minimized.
			theForm.Resize += new EventHandler(theForm_Resize);
			newMdi(theForm);
		}
		#region Event Handlers

		private static void theForm_Resize(object sender, EventArgs e)
		{
			Form frm = (Form)sender;
			frm.WindowState = FormWindowState.Normal;
		}
		#endregion .Event Handlers

		/// <summary>
		/// Forwards to the parent form, so _MdiParent must be set first.
		/// </summary>
		internal static void UpdateToolBarStati()
		{
			_MdiParent.UpdateToolBarStati();
		}
		#endregion Void Methods
	}
}

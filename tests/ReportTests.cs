/*
 * Opens each report from the main window's menus on the restored sample and checks the data its
 * ReportViewer holds. In these tests the viewer contains one DataGridView per data source. Rows
 * counts the rows of each grid, keyed by grid name, and Shown joins one column's cell values with
 * "|". Choose builds the answer to the PrintSelection dialog: it ticks one entry and one permit by
 * index, where -1 ticks nothing in that list. Report finds the single open MDI child of a type, so
 * these checks also prove that no second copy of a report was opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FIRETypes;
using Microsoft.Reporting.WinForms;
using Xunit;

namespace FIRE.Tests
{
    public class ReportTests
    {
        private static Storage_Data Storage
        {
            get { return Global.g_CurrentBase.CurrentDataStorage; }
        }

        private static T Report<T>(Fire fire) where T : Form
        {
            // Single throws when no child of that type is open, or when more than one is.
            return fire.MdiChildren.OfType<T>().Single();
        }

        private static IEnumerable<Control> All(Control parent)
        {
            // Walks the control tree depth first, yielding each control before its own children.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// The rows a report's viewer shows for each data source, by data source name.
        /// </summary>
        private static Dictionary<string, int> Rows(Form report)
        {
            // ToDictionary throws if two grids share a name. A data source with no grid is simply
            // absent from the result.
            return All(Helpers.Field<ReportViewer>(report, "reportViewer1")).OfType<DataGridView>().ToDictionary(g => g.Name, g => g.Rows.Count);
        }

        private static string Shown(Form report, string column)
        {
            // Uses the first grid that has the column and throws if none has it. For example, rows
            // holding C1001 and R2002 give "C1001|R2002".
            DataGridView grid = All(Helpers.Field<ReportViewer>(report, "reportViewer1")).OfType<DataGridView>().First(g => g.Columns.Contains(column));
            return string.Join("|", grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[column].Value)));
        }

        private static Func<Form, DialogResult> Choose(int entry, int permit)
        {
            return f =>
            {
                PrintSelection p = (PrintSelection)f;
                // A negative index leaves that list unticked.
                if (entry >= 0)
                    p.lbEntries.SetItemChecked(entry, true);
                if (permit >= 0)
                    p.lbPermits.SetItemChecked(permit, true);
                return DialogResult.OK;
            };
        }

        [Fact]
        public void FirearmListShowsEveryEntryAndRefreshReloadsIt()
        {
            Fire fire = FireTests.RestoredSample();
            fire.firearmListToolStripMenuItem.PerformClick();
            Report_FirearmList report = Report<Report_FirearmList>(fire);
            // The sample holds four entries.
            Assert.Equal(4, Rows(report)["BoundBook"]);

            Storage.bbNew(new bbDescription { Model = "Model 29", Serial = "SW5005", Type = "4" }, new bbReceipt { Date = new DateTime(2024, 8, 1), FFLId = RowID.Parse("FFL00") });
            // An entry stored after the report opened appears only once the viewer's refresh
            // reloads the data, taking the count from four to five.
            Helpers.Field<ReportViewer>(report, "reportViewer1").OnReportRefresh();
            Assert.Equal(5, Rows(report)["BoundBook"]);
            fire.Close();

            // On a new storage with no entries, the menu action shows a "Firearm List Report"
            // message, answered OK, and opens no window.
            Helpers.NewAccessStorage();
            fire = new Fire();
            fire.Show();
            Assert.Equal(new[] { "Firearm List Report" }, Helpers.Answer(gFire.newMdiFirearmListReport, DialogResult.OK));
            Assert.Empty(fire.MdiChildren);
            fire.Close();
        }

        [Fact]
        public void BoundBookForALicenceShowsOnlyItsEntriesWithItsSubTitle()
        {
            Fire fire = FireTests.RestoredSample();
            // Adding a third licence gives three items under the Bound Book menu after
            // UpdateMenus. The first item gets the Alt+F1 shortcut.
            Storage.fflNew("07", new DateTime(2030, 1, 1), "5-74-000-07-0A-00007", "Maker", "", "", null);
            fire.UpdateMenus();
            ToolStripItemCollection licences = fire.boundBookToolStripMenuItem.DropDownItems;
            Assert.Equal(3, licences.Count);
            Assert.Equal(Keys.Alt | Keys.F1, ((ToolStripMenuItem)licences[0]).ShortcutKeys);

            licences[0].PerformClick();
            Report_BoundBook report = Report<Report_BoundBook>(fire);
            // The dealer's report holds just that licence's two entries, in one grid. Its subtitle
            // is built from the licence type, its name and its number.
            Assert.Equal(new Dictionary<string, int> { { "BoundBook", 2 } }, Rows(report));
            Assert.Equal("C1001|R2002", Shown(report, "descSerial"));
            Assert.Equal("SubTitle: FFL01: Title 1 Non-Destructive Dealer or Gunsmith 5-74-453-01-9F-12345",
                         All(Helpers.Field<ReportViewer>(report, "reportViewer1")).Single(c => c.Name == "Parameter_SubTitle").Text);

            // The licence just added has no entries, so choosing it shows the message instead of
            // opening a second report.
            Assert.Equal(new[] { "Firearm List Report" }, Helpers.Answer(() => licences[2].PerformClick(), DialogResult.OK));
            Assert.Single(fire.MdiChildren);
            fire.Close();
        }

        [Fact]
        public void PoliceReportShowsTheOwnerAndOnlyTheChosenEntriesAndPermits()
        {
            Fire fire = FireTests.RestoredSample();
            // Ticks the second entry and the first permit. The owner data adds one row of its own.
            Helpers.Answer(() => fire.policeToolStripMenuItem.PerformClick(), Choose(1, 0));
            Report_Police report = Report<Report_Police>(fire);
            Assert.Equal(new Dictionary<string, int> { { "OwnerData", 1 }, { "BoundBook", 1 }, { "Permits", 1 } }, Rows(report));
            Assert.Equal("Lone Star Arms", Shown(report, "Name"));
            report.Close();

            // With no permit ticked, the Permits grid is missing altogether, not present with zero
            // rows.
            Helpers.Answer(() => fire.policeToolStripMenuItem.PerformClick(), Choose(0, -1));
            report = Report<Report_Police>(fire);
            Assert.Equal(new Dictionary<string, int> { { "OwnerData", 1 }, { "BoundBook", 1 } }, Rows(report));
            fire.Close();
        }

        [Fact]
        public void PermitsAndMasterShowTheirDataThroughTheirSubreports()
        {
            Fire fire = FireTests.RestoredSample();
            fire.permitsToolStripMenuItem.PerformClick();
            Assert.Equal(new Dictionary<string, int> { { "Permits", 2 } }, Rows(Report<Report_Permits>(fire)));
            fire.masterToolStripMenuItem.PerformClick();
            // The master report shows both sources: all four entries and both permits.
            Assert.Equal(new Dictionary<string, int> { { "BoundBook", 4 }, { "Permits", 2 } }, Rows(Report<Report_Master>(fire)));
            fire.Close();
        }

        [Fact]
        public void BillOfSaleShowsTheChosenEntryWithTheSellerFromTheOwnerData()
        {
            Fire fire = FireTests.RestoredSample();
            Helpers.Answer(() => fire.billOfSaleToolStripMenuItem.PerformClick(), Choose(2, -1));
            Report_BOS report = Report<Report_BOS>(fire);
            Assert.Equal(new Dictionary<string, int> { { "BOSData", 1 } }, Rows(report));
            // The seller's name and address lines come from the owner data, joined by new lines.
            Assert.StartsWith("Lone Star Arms" + Environment.NewLine + "100 Congress Ave", Shown(report, "disSellerNameAddr"));
            Assert.Equal("C1001", Shown(report, "descSerial"));
            fire.Close();
        }

        [Fact]
        public void BillOfSaleWithABillOpenBehindAnotherWindowMakesItTheActiveOneBeforeAskingForAnyChoice()
        {
            Fire fire = FireTests.RestoredSample();
            Helpers.Answer(() => fire.billOfSaleToolStripMenuItem.PerformClick(), Choose(2, -1));
            fire.fflListToolStripMenuItem.PerformClick();
            // A second click with a bill already open, but behind the licence list, opens no
            // dialog at all. It brings the existing bill to the front, still showing the entry
            // chosen first.
            Assert.Empty(Helpers.Answer(() => fire.billOfSaleToolStripMenuItem.PerformClick(), Choose(0, -1)));
            Assert.Same(Report<Report_BOS>(fire), fire.ActiveMdiChild);
            Assert.Equal("C1001", Shown(Report<Report_BOS>(fire), "descSerial"));
            fire.Close();
        }
    }
}

/*
 * Keeps application-wide static state: the settings storage, a lazily created Base, version text
 * derived from one raw string, FFL and firearm type tables, backup-age checks, status-bar messages
 * and subreport data binding. The type tables are null until g_InitializeSettings reads them from
 * the Base's data storage, so the combo loaders and firearm lookups must run after it. Status
 * messages go through the label held by g_CurrentBase, so the ToolStripStatusLabel overload must
 * register that label before the other overloads write to it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;

namespace FIRE
{
	internal static class Global
	{
        #region Declarations

        internal static short TierNo = 1;

        public static string[,] FFLTypes = null;

        public static Hashtable FirearmTypes = null;

        #endregion

        #region multiple instances

        private static PersistentStorage Settings = null;

        /// <summary>
        /// preferred access to the settings
        /// </summary>
        public static PersistentStorage g_Settings
        {
            get { return Settings; }
            set
            {
                // Assigning null does not store null: it persists and disposes the current
                // instance and asks the Base to initialize storage again.
                if (value == null)
                {
                    ReloadStorage();
                }
                else
                {
                    Settings = value;
                }
            }
        }

		public static void ReloadStorage()
		{
			ReloadStorage(true, false);
		}

		/// <summary>
		/// Requires Settings to be non-null; it is disposed before InitializeMyStorage runs, and
		/// the result of that call is returned to the caller.
		/// </summary>
		public static bool ReloadStorage(bool PersistFirst, bool MigrateData)
		{
			if (PersistFirst)
			{
				Settings.Persist();
			}
			Settings.Dispose();
			return g_CurrentBase.InitializeMyStorage(MigrateData);
		}

		/// <summary>
		/// This function exists so we can be sure our static constructors are started
		/// </summary>
		public static void Initialize()
		{
			PersistentStorage ts = new PersistentStorage();
			ts.Initialize();
		}

		public static void ResetStorage()
		{
			Settings.Reset();
		}
        #endregion

        #region Version-specific declarations
        // Application
        private static Base TheBase = null;
        /// <summary>
        /// Created on first access and then reused for the rest of the run.
        /// </summary>
        public static Base g_CurrentBase
        {
            get
            {
                if (TheBase == null)
                    TheBase = new Base();
                return TheBase;
            }
        }
        private static string _Version = "2.2.0000";
        public static string g_VersionRaw { get { return _Version; } }
        public static string g_Version { get { return g_VersionVV + "." + g_VersionRR + " " + g_VersionBuild; } }
        public static string g_HomePage { get { return "http://www.example-vendor.example/"; } }

        public static string g_VersionVV
        {
            get
            {
                // Text before the first dot, e.g. "2" from "2.2.0000".
                return _Version.Substring(0, _Version.IndexOf('.'));
            }
        }
        public static string g_VersionRR
        {
            get
            {
                int start = _Version.IndexOf('.') + 1;
                // Text between the first and last dot: for "2.2.0000", start is 2 and length is 3
                // - 2 = 1, giving "2".
                int length = _Version.LastIndexOf('.') - start;
                return _Version.Substring(start, length);
            }
        }
        public static string g_VersionBuild
        {
            get
            {
                int start = _Version.LastIndexOf('.') + 1;
                string s = _Version.Substring(start);
                // Build codes 0000, 0001 and 0002 map to stage names; any other code becomes e.g.
                // "Build 0123", so "2.2.0000" yields g_Version "2.2 Development".
                switch (s)
                {
                    case "0000":
                        s = "Development";
                        break;

                    case "0001":
                        s = "Alpha";
                        break;

                    case "0002":
                        s = "Beta";
                        break;

                    default:
                        s = "Build " + s;
                        break;
                }
                return s;
            }
        }
        /// <summary>
        /// Drops the last five characters (a dot and a four-digit build), so "2.2.0000" gives
        /// "2.2"; a build of another length would cut in the wrong place.
        /// </summary>
        public static string g_Version_VVRR { get { return _Version.Substring(0, _Version.Length - 5); } }

        /// <summary>
        /// XPath format string whose placeholder takes the Id to match.
        /// </summary>
        public static string g_FixesSearchString = "//*[@Id='{0}']";

        private static short Entries()
        {
            // Traced: 128 shifted left and back is 128; OR 0xF0 gives 240; subtracting l + 2
            // leaves -2; OR 0xFF gives -1, which is parsed back into a short.
            long l = 128;
            l <<= 1;
            l >>= 1;
            l |= 0xF0;
            l -= l + 2;
            l |= 0xFF;
            return short.Parse(l.ToString());
        }

        /// <summary>
        /// Exposed as a delegate so the value can be replaced at run time; g_MaxEntries calls
        /// whatever is assigned here.
        /// </summary>
        public static Func<short> g_Entries = new Func<short>(Entries);

        public static short g_MaxEntries { get { return g_Entries(); } }
        #endregion Version-specific declarations

        #region selection controls
        public static void LoadTypeCombo(DataGridViewComboBoxColumn TheBox)
        {
            TheBox.Items.Clear();
            // Column 1 of each FFLTypes row holds the type code, which is turned into its formal
            // name for display.
            for (int i = 0; i < (FFLTypes.GetLength(0)); i++)
            {
                TheBox.Items.Add((FFLType.ToFormalName(FFLType.Parse(FFLTypes[i, 1]))));
            }
        }
        public static void LoadTypeCombo(ComboBox TheBox)
        {
            TheBox.Items.Clear();
            for (int i = 0; i < (FFLTypes.GetLength(0)); i++)
            {
                int SelectedIndex = TheBox.Items.Add(FFLType.ToFormalName(FFLType.Parse(FFLTypes[i, 1])));
                // Preselects the FFL03 entry; if several rows matched, the last one would stay
                // selected.
                if (FFLTypes[i, 1] == FFLType.ToCode(FIRE.FFLTypes.FFL03))
                {
                    TheBox.SelectedIndex = SelectedIndex;
                }
            }
        }
        #endregion

        #region initialization
        public static void g_InitializeSettings()
        {
            // this is only called once, and it puts the dictionaries and lists in memory
            FFLTypes = g_CurrentBase.CurrentDataStorage.sFFLTypesRead();
            FirearmTypes = g_CurrentBase.CurrentDataStorage.sFATypesRead();
        }
        #endregion

        #region Firearm boundbook description
        public static string FADescription(string FACode)
        {
            if (FACode == null) return null;
            // An unknown code yields readable text rather than an exception, so callers can
            // display it directly.
            if (FirearmTypes.ContainsKey(FACode))
                return ((FAType)FirearmTypes[FACode]).m_Description;
            return "unknown firearm code: " + FACode;
        }
        public static FAType FAType(string FACode)
        {
            // Unlike FADescription there is no null check, and Hashtable.ContainsKey throws on a
            // null key.
            if (FirearmTypes.ContainsKey(FACode))
                return (FAType)FirearmTypes[FACode];
            return null;
        }
        #endregion

        public static void g_SetStatusMessage()
        {
            g_SetStatusMessage(SeverityLevel.None, string.Empty);
        }

        #region backup
        public static int MaxBackupAgaInDays { get { return 0;  } }
        /// <summary>
        /// Convert.ToInt32 rounds the fractional day count, so 0.4 days gives 0 and 1.6 days gives
        /// 2.
        /// </summary>
        public static int BackupAgeInDays { get { return Convert.ToInt32(DateTime.Now.Subtract(g_Settings.LastBackupTimestamp).TotalDays); } }
        public static bool BackupDone { get { return (g_Settings.LastBackupTimestamp != DateTime.MinValue); } }
        /// <summary>
        /// With a limit of 0, any backup whose rounded age is 1 day or more, or no backup at all,
        /// counts as old.
        /// </summary>
        public static bool BackupOld { get { return (!BackupDone || BackupAgeInDays > MaxBackupAgaInDays); } }
        public static string BackupOldMessage
        {
            get
            {
                string s = string.Empty;
                // DateTime.MinValue in the settings means no backup has been recorded.
                if (g_Settings.LastBackupTimestamp == DateTime.MinValue)
                    s = "A backup has not been done.";
                else
                    s = String.Format("A backup has not been done in {0} days or more.", BackupAgeInDays);
                return s;
            }
        }
        #endregion backup

        public static void g_SetStatusMessage(SeverityLevel Level, string Message)
        {
            g_CurrentBase.StatusLabel.Text = Message;
            // Levels not listed here keep whatever back color the label already had, while the
            // text is still replaced.
            switch (Level)
            {
                case SeverityLevel.Fatal:
                case SeverityLevel.Critical:
                    g_CurrentBase.StatusLabel.BackColor = Color.Tomato;
                    break;

                case SeverityLevel.Information:
                    g_CurrentBase.StatusLabel.BackColor = Color.LawnGreen;
                    break;

                case SeverityLevel.None:
                    g_CurrentBase.StatusLabel.BackColor = System.Drawing.SystemColors.Control; // default
                    break;
            }
        }

        public static void g_SetStatusMessage(ToolStripStatusLabel StatusLabel)
        {
            // The label must be registered before any other overload is used; the call then clears
            // it to empty text and default color.
            g_CurrentBase.StatusLabel = StatusLabel;
            g_SetStatusMessage();
        }

        public static void SubreportEventHandler(object sender, SubreportProcessingEventArgs e)
        {
            // The data source name must match the name used inside each subreport; the firearm
            // list and bound book subreports share the same BoundBook data, and any other path
            // throws.
            switch(e.ReportPath)
            {
                case "FIRE.Reports.Report_Sub_Permits.rdlc":
                    e.DataSources.Add(new ReportDataSource("Permits", (IEnumerable)g_CurrentBase.TheReport.Permits));
                    break;

                case "FIRE.Reports.Report_Sub_FirearmList.rdlc":
                case "FIRE.Reports.Report_Sub_BondBook.rdlc":
                    e.DataSources.Add(new ReportDataSource("BoundBook", (IEnumerable)g_CurrentBase.TheReport.BoundBook));
                    break;

                default:
                    throw Exception.CreateException("Fire.cs", "Fire()", SeverityLevel.Critical, LogLevel.Event, "public Error:  intUnknown Report Path");
            }
        }
    }


}

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FIRE
{
    /// <summary>
    /// Asks which storage to keep the data in, with the connection fields the chosen storage
    /// lists in its ParameterControls, filled from the saved parameters.
    /// </summary>
    public class StorageTypeSelection : Form
    {
        private readonly ComboBox cbType = new ComboBox();
        private readonly GroupBox gbParameters = new GroupBox();
        private readonly StorageOption[] options = StorageContainer.AvailableStorageTypes;

        public StorageContainer.ContainerTypes SelectedType = StorageContainer.ContainerTypes.Unknown;
        public string Parameters = string.Empty;

        public StorageTypeSelection()
        {
            Text = "Storage Selection";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(440, 250);

            cbType.Name = "cbType";
            cbType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbType.SetBounds(10, 10, 420, 24);
            cbType.DisplayMember = "Name";
            cbType.Items.AddRange(options);
            cbType.SelectedIndexChanged += (s, e) => ShowParameters();

            gbParameters.SetBounds(10, 40, 420, 160);

            Controls.AddRange(new Control[] { cbType, gbParameters });
            AddButtons(this, "OK", 215);

            Load += (s, e) => cbType.SelectedItem = options.FirstOrDefault(o => o.Type == SelectedType) ?? options.FirstOrDefault();
            FormClosing += (s, e) =>
            {
                if (DialogResult == DialogResult.OK)
                    Accept();
            };
            // The fields belong to the storage types and serve every selection: they are handed
            // back before this dialog is disposed with its group box.
            FormClosed += (s, e) => gbParameters.Controls.Clear();
        }

        /// <summary>
        /// Puts a dialog's OK (with its own text) and Cancel buttons at its lower right.
        /// </summary>
        internal static void AddButtons(Form Dialog, string OkText, int Top)
        {
            Button ok = new Button { Name = "btnOK", Text = OkText, DialogResult = DialogResult.OK };
            ok.SetBounds(Dialog.ClientSize.Width - 170, Top, 75, 25);
            Button cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(Dialog.ClientSize.Width - 85, Top, 75, 25);
            Dialog.AcceptButton = ok;
            Dialog.CancelButton = cancel;
            Dialog.Controls.AddRange(new Control[] { ok, cancel });
        }

        private StorageOption Selected
        {
            get { return (StorageOption)cbType.SelectedItem; }
        }

        /// <summary>
        /// Shows the chosen storage's fields; the saved parameters fill them when the storage is
        /// the one they were saved for.
        /// </summary>
        private void ShowParameters()
        {
            gbParameters.Controls.Clear();
            gbParameters.Text = Selected.Name;
            foreach (object o in Selected.ParameterData)
            {
                if (o is ParameterWindowDefinition)
                    gbParameters.Text = ((ParameterWindowDefinition)o).Text;
                else if (o is Control)
                    gbParameters.Controls.Add((Control)o);
            }
            if (Selected.Type == SelectedType && Parameters.Length > 0 && gbParameters.Controls.Count > 0)
                Selected.SetParameters(gbParameters.Controls, Parameters);
        }

        private void Accept()
        {
            SelectedType = Selected.Type;
            Parameters = Selected.ConnectString(gbParameters.Controls);
        }
    }

    /// <summary>
    /// Confirms a backup or a restore of the named file, and asks whether to write a log.
    /// </summary>
    public class ConfirmBackupRestore : Form
    {
        private readonly CheckBox cbWriteLog = new CheckBox();

        public ConfirmBackupRestore(bool Backup, string FilePath)
        {
            string action = Backup ? "Backup" : "Restore";
            Text = "Confirm " + action;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(440, 130);

            Label message = new Label
            {
                Text = Backup ? "Back up all data to " + FilePath + "?"
                              : "Restore all data from " + FilePath + "?  The data stored now will be replaced.",
                AutoSize = false
            };
            message.SetBounds(10, 10, 420, 50);
            cbWriteLog.Name = "cbWriteLog";
            cbWriteLog.Text = "Write a log file beside the " + action.ToLower() + " file";
            cbWriteLog.SetBounds(10, 65, 420, 24);

            Controls.AddRange(new Control[] { message, cbWriteLog });
            StorageTypeSelection.AddButtons(this, action, 95);
        }

        public bool WriteLog
        {
            get { return cbWriteLog.Checked; }
            set { cbWriteLog.Checked = value; }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace FIRE.Tests
{
    /// <summary>
    /// What the tests share: the program folder, a fresh Access storage as the program opens it,
    /// and answers for the dialogs the code under test shows.
    /// </summary>
    internal static class Helpers
    {
        internal static string BinDirectory
        {
            get { return Path.GetDirectoryName(typeof(Helpers).Assembly.Location); }
        }

        /// <summary>
        /// Runs Action while answering each modal window it opens, in turn, with the given answers:
        /// a DialogResult, or a function that works the window and gives the result. The titles of
        /// the windows answered are returned.
        /// </summary>
        internal static List<string> Answer(Action Action, params object[] Answers)
        {
            List<string> titles = new List<string>();
            Queue<object> answers = new Queue<object>(Answers);
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => !f.IsDisposed && f.Modal && f.Visible);
                if (dialog != null && answers.Count > 0)
                {
                    titles.Add(dialog.Text);
                    object next = answers.Dequeue();
                    DialogResult answer = next is DialogResult ? (DialogResult)next : ((Func<Form, DialogResult>)next)(dialog);
                    // A file dialog takes its answer only from its own buttons.
                    IButtonControl button = answer == DialogResult.OK ? dialog.AcceptButton : null;
                    if (button != null)
                        button.PerformClick();
                    else
                        dialog.DialogResult = answer;
                }
            };
            timer.Start();
            try
            {
                Action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return titles;
        }

        /// <summary>
        /// Starts the program's shared state on a new, empty Access storage: settings first (the
        /// first run asks for the storage type), then the storage, then the type values.
        /// </summary>
        internal static Storage_Data NewAccessStorage()
        {
            Tools.Pathing._InstallingPath = BinDirectory;
            // The settings object writes its file when finalized; one that is replaced must be
            // disposed, as the program does, or it would write over the new file.
            if (Global.g_Settings != null)
                Global.g_Settings.Dispose();
            File.Delete(Path.Combine(Tools.Pathing.AppDataDirectory, "FIRE.bin"));
            File.Delete(Path.Combine(Tools.Pathing.AppDataDirectory, "Fires.accdb"));
            Answer(Global.Initialize, DialogResult.OK);
            Global.g_CurrentBase.InitializeMyStorage(false);
            Global.g_InitializeSettings();
            return Global.g_CurrentBase.CurrentDataStorage;
        }

        /// <summary>
        /// A private member of a window, such as its grid or a menu item.
        /// </summary>
        internal static T Field<T>(object Target, string Name)
        {
            return (T)Target.GetType().GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Target);
        }

        internal static Bitmap Picture(Color color)
        {
            Bitmap b = new Bitmap(4, 3);
            using (Graphics g = Graphics.FromImage(b))
                g.Clear(color);
            return b;
        }

        internal static Color Pixel(Image image)
        {
            return ((Bitmap)image).GetPixel(1, 1);
        }
    }
}

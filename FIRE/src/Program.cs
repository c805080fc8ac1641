/*
 * Starts the Windows Forms application by building the main form, initializing global state, then
 * applying command-line switches to that form before it is shown. Each switch replays a menu
 * action by clicking a menu item or calling its handler directly. The form runs only if no switch
 * disposed it.
 */
using System;
using System.Windows.Forms;

namespace FIRE
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Fire fire = new Fire();
            Global.Initialize();

            //Process parameters
            string[] parameters = Environment.GetCommandLineArgs();
            // Index zero holds the program path, so switches exist only when the count exceeds
            // one.
            if (parameters.GetLength(0) > 1)
            {
                foreach (string parameter in parameters)
                {
                    // Matching ignores case, and several switches run in the order given.
                    switch (parameter.ToLower())
                    {
                        case "/restore":
                            DoRestore(fire);
                            break;
                        case "/dupdate":
                            DoDataUpdate(fire);
                            break;
                        case "/resetstoragesettings":
                            fire.storageSettingsToolStripMenuItem_Click(fire, null);
                            break;
                        default:
                            break;
                    }
                }
            }

            // A switch action may close the form, and running a disposed form would fail.
            if (!fire.IsDisposed)
            {
                //set the FIRE UI Visisble.  This will allow it to now function like a normal form.
                Application.Run(fire);
            }
        }

        private static bool DoDataUpdate(Fire fire)
        {
            fire.updateToolStripMenuItem.PerformClick();
            return true;
        }


        /// <summary>
        /// Perform the Restore 
        /// </summary>
        private static bool DoRestore(Fire fire)
        {
            fire.restoreToolStripMenuItem.PerformClick();

            // Aborted and Errored give false and any other status gives true, though Main ignores
            // the result.
            switch (fire.restoreStatus)
            {
                case Fire.RestoreStatus.Aborted:
                case Fire.RestoreStatus.Errored:
                    return false;
                default:
                    return true;
            }

        }
    }
}

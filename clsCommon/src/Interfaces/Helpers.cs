using System.Windows.Forms;

namespace FIRE.Interfaces
{
	/// <summary>
	/// Broadcasts list changes to every open form that implements the matching interface; the
	/// sender is passed through so a form can ignore its own change.
	/// </summary>
	public static class Helpers
	{

        public static void IBBListUpdated(object sender)
        {
            // We listen for changes coming from other forms
            foreach (Form TheForm in Application.OpenForms)
            {
                if (TheForm is IFireBB)
                {
                    ((IFireBB)TheForm).IBBListUpdated(sender);
                }
            }
        }
        public static void IPermitListUpdate(object sender)
        {
            // We listen for changes coming from other forms
            foreach (Form TheForm in Application.OpenForms)
            {
                if (TheForm is IFirePermit)
                {
                    ((IFirePermit)TheForm).IPermitListUpdated(sender);
                }
            }
        }
        public static void IFFLListUpdated(object sender)
        {
            // We listen for changes coming from other forms
            foreach (Form TheForm in Application.OpenForms)
            {
                if (TheForm is IFireFFL)
                {
                    ((IFireFFL)TheForm).IFFLListUpdated(sender);
                }

                // MDI containers are redrawn whether or not they implement IFireFFL, so parent
                // windows show the updated licence list.
                if (TheForm.IsMdiContainer)
                    TheForm.Refresh();
            }
        }
        public static void IFFLShowChanged(object sender)
        {
            // We listen for changes coming from other forms
            foreach (Form TheForm in Application.OpenForms)
            {
                if (TheForm is IFireFFL)
                {
                    ((IFireFFL)TheForm).IFFLShowChanged(sender);
                }
            }
        }
        public static void IIsDirty(object sender, bool IsDirty)
        {
            // We listen for changes coming from other forms
            foreach (Form TheForm in Application.OpenForms)
            {
                if (TheForm is IDirty)
                {
                    ((IDirty)TheForm).IIsDirty(sender, IsDirty);
                    // Only forms that implement IDirty are redrawn, so their dirty state shows at
                    // once.
                    TheForm.Refresh();
                }
            }
        }
	}
}

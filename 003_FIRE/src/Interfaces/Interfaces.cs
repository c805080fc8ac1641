namespace FIRE.Interfaces
{
    public interface IFirearmTabs
    {
        void IFirearmTabsApplyPermitToContractor(object sender, object entity);
    }

    public interface IFirearmInspectBaseSubmit
    {
        void IFirearmInspectBaseSubmitApplicationComplete(object typeBase, object entity);
        void IFirearmInspectSubmitApplicationComplete(object entity);
    }

    public interface IFirePermit
    {
        void IPermitListUpdated(object sender);
    }

    public static class Helpers
    {
        /// <summary>
        /// Only the window held in Global.g_IPermitList is told. If it is unset or does not
        /// implement IFirePermit, nothing happens.
        /// </summary>
        public static void IPermitListUpdate(object sender)
        {
            if (Global.g_IPermitList != null && Global.g_IPermitList is FIRE.Interfaces.IFirePermit)
            {
                ((FIRE.Interfaces.IFirePermit)Global.g_IPermitList).IPermitListUpdated((object)sender);
            }
        }
    }
}

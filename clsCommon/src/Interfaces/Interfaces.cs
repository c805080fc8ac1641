/*
 * Declares callback interfaces with untyped object arguments; the permit list window implements
 * IFirePermit to learn of changes made elsewhere.
 */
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
        /// <summary>
        /// The sender is the window that made the change, so that window can skip its own reload.
        /// </summary>
        void IPermitListUpdated(object sender);
    }
}

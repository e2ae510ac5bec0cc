/*
 * Subscribes and unsubscribes the add-in's destroy and new-document handlers on the shared smEvent
 * object.
 */
using SurfMill9;

namespace ToolRevise_Addin
{
    public partial class SmAddin
    {
        private void AttachSurfMillEvents()
        {
            smEvent.DestroyNotify += new SurfMillNotifyHandler(OnSurfMillDestroy);
            smEvent.NewDocumentNotify += new SurfMillNotifyHandler(OnNewDocument);
        }

        private void DetachSurfMillEvents()
        {
            // Removal with a fresh delegate works because delegates with the same target and
            // method compare equal.
            smEvent.DestroyNotify -= new SurfMillNotifyHandler(OnSurfMillDestroy);
            smEvent.NewDocumentNotify -= new SurfMillNotifyHandler(OnNewDocument);
        }
    }
}

using SurfMill9;

namespace ToolRevise_Addin
{
    public partial class SmAddin
    {
        private void AttachSurfMillEvents()
        {
            smEvent.DestroyNotify += new SurfMillNotifyHandler(OnSurfmillDestroy);
            smEvent.NewDocumentNotify += new SurfMillNotifyHandler(OnNewDocument);
        }

        private void DetachSurfmillEvents()
        {
            smEvent.DestroyNotify -= new SurfMillNotifyHandler(OnSurfmillDestroy);
            smEvent.NewDocumentNotify -= new SurfMillNotifyHandler(OnNewDocument);
        }
    }
}

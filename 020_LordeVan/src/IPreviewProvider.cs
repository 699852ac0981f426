using System.Drawing;

namespace LordeVan
{
    /// <summary>
    /// The preview window as the project sees it: the snapshot for new pages, the frame size of the
    /// board and the preview title engine the layers play on.
    /// </summary>
    interface IPreviewProvider
    {
        Bitmap SnapShot { get; }
        void SetPreviewParams(int width, int height, double frameRate);
        object GetTitleEngine();
    }
}

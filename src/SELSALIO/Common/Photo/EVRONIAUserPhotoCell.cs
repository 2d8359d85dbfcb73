/*
 * A photo page cell: an EVRONIASimpleImage with a caption Text that setLabel fills. The photo
 * views call setLabel and DownloadImageFromHttp on the cell they centre.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Common.Photo
{
    public class EVRONIAUserPhotoCell : EVRONIASimpleImage
    {
        [SerializeField] protected Text Label;

        protected EVRONIAUserPhotoCell()
        {
        }
        protected override void onRetire()
        {
            base.onRetire();
        }
        public void setLabel(string text)
        {
            Label.text = text;
        }
        private void OnBecameVisible()
        {
        }
    }
}

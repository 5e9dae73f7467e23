/*
 * Keeps the current signature model for a layout and hides the layout whenever no signature is
 * set. It raises SignatureAdded each time a signature is assigned, and raises CanvasRendered with
 * true when Initialized is called.
 */
using Xamarin.Forms;

namespace DriverApp
{
    public class CMCanvas : AbsoluteLayout
    {
        private DriverApp.Models.SignatureModel mSignature;

        public event SignatureAddedHandler SignatureAdded;
        public event SuccessEventHandler CanvasRendered;

        #region Properties
        public DriverApp.Models.SignatureModel ActiveSignature
        {
            get
            {
                return mSignature;
            }
            set
            {
                mSignature = value;
                // Assigning null hides the canvas, and SignatureAdded still fires, passing null.
                IsVisible = mSignature != null;
                if (SignatureAdded != null)
                {
                    SignatureAdded(mSignature);
                }
            }
        }

        public bool IsSignatureControl { get; set; }
        #endregion

        public void Initialized()
        {
            if (CanvasRendered != null)
            {
                CanvasRendered(true);
            }
        }
    }
}

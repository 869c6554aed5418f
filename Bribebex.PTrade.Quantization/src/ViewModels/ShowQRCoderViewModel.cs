/*
 * Holds the image and window title shown by a QR-code dialog, both stored through the base class's
 * GetValue/SetValue. The constructor sets nothing, so the creator must assign both values.
 */
using System.ComponentModel.Composition;
using System.Windows.Media.Imaging;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Views;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    public class ShowQRCoderViewModel : Plugin
    {
        public BitmapImage QRCodeImage
        {
            get { return GetValue(() => QRCodeImage); }
            set { SetValue(() => QRCodeImage, value); }
        }

        public string WindowTitle
        {
            get { return GetValue(() => WindowTitle); }
            set { SetValue(() => WindowTitle, value); }
        }

        public ShowQRCoderViewModel()
        {
            
        }
    }
}

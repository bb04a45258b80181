// Stand-in for the ZXing.Net.Mobile.Forms package: the view showing the camera that scans codes.
// The device's camera shows it a code through Show: the frame is rendered and decoded with
// ZXing.Net under Options.
using System;
using System.Linq;
using Xamarin.Forms;
using ZXing.Mobile;
using ZXing.Rendering;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(
            nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(
            nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        /// <summary>Size of the camera frame a code is seen in, in pixels.</summary>
        const int FrameWidth = 400, FrameHeight = 160, FrameMargin = 20;

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        /// <summary>The camera is on.</summary>
        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        /// <summary>Frames are read for codes.</summary>
        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        /// <summary>Asks the camera to focus; the device's camera frames are always sharp.</summary>
        public void AutoFocus()
        {
        }

        /// <summary>
        /// The camera is shown a CODE_128 barcode holding <paramref name="code"/>. While scanning
        /// and analyzing, the frame is decoded under Options and a code found raises OnScanResult.
        /// </summary>
        public void Show(string code)
        {
            if (!IsScanning || !IsAnalyzing || string.IsNullOrEmpty(code))
                return;

            PixelData frame;
            try
            {
                var writer = new BarcodeWriterPixelData
                {
                    Format = BarcodeFormat.CODE_128,
                    Options = new Common.EncodingOptions
                    {
                        Width = FrameWidth,
                        Height = FrameHeight,
                        Margin = FrameMargin,
                        PureBarcode = true,
                    }
                };
                frame = writer.Write(code);
            }
            catch (ArgumentException)
            {
                // Text a CODE_128 barcode cannot hold: nothing readable is in front of the camera.
                return;
            }

            var options = Options ?? new MobileBarcodeScanningOptions();
            var reader = new BarcodeReaderGeneric { AutoRotate = options.AutoRotate ?? false };
            reader.Options.TryHarder = options.TryHarder ?? false;
            reader.Options.TryInverted = options.TryInverted ?? false;
            if (options.PossibleFormats != null && options.PossibleFormats.Count > 0)
                reader.Options.PossibleFormats = options.PossibleFormats.ToList();

            var source = new RGBLuminanceSource(frame.Pixels, frame.Width, frame.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
            Result result = reader.Decode(source);
            if (result != null)
                OnScanResult?.Invoke(result);
        }
    }
}

// Stand-in for the ZXing.Net.Mobile package: the options the scanner reads its frames with.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        /// <summary>Also try the frame turned by 90 degrees.</summary>
        public bool? AutoRotate { get; set; }
        /// <summary>Spend more time looking for a code.</summary>
        public bool? TryHarder { get; set; }
        /// <summary>Also try the frame with light and dark swapped.</summary>
        public bool? TryInverted { get; set; }
        /// <summary>The formats looked for; empty means every format.</summary>
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}

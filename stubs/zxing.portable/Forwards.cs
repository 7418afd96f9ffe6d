// Stands in for zxing.portable: its ZXing.Common.EncodingOptions, which MyQR.xaml names through
// assembly=zxing.portable, is the served ZXing.Net type, forwarded.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(ZXing.Common.EncodingOptions))]

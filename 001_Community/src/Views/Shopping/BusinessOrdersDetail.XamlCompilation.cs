using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Community.Helpers;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Community.Controls;
using System.Net.NetworkInformation;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
namespace Community.Views.Shopping
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessOrdersDetail : ContentPage
    {
        
    }
}

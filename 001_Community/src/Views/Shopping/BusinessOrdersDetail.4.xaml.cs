using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Community.Resources;
using Community.Helpers;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Community.ViewModels.Shopping;
using Community.Controls;
using System.Net.NetworkInformation;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Community.CustomRenderers;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using System.Drawing.Imaging;
using Community.Views.Advertisement;
namespace Community.Views.Shopping
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessOrdersDetail : ContentPage
    {
        
    }
}

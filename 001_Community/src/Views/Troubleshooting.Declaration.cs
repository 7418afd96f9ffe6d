using Community.Services;
using Community.Helpers;
using Community.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class Troubleshooting : ContentPage
    {
    }
}

/*
 * Page whose CallUS element, when tapped, asks the device to open a phone call to the number
 * passed in.
 */
using Community.AppResources;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnderProcess : ContentPage
    {
        public UnderProcess(string custcareno)
        {
            // Must run first, because it creates the CallUS element from the XAML.
            InitializeComponent();

            CallUS.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The number is appended as is to a tel: URI.
                    Launcher.OpenAsync(new Uri("tel:" + custcareno));
                 }),
            });
        }
    }
}

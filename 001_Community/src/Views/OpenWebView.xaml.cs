/*
 * Displays a web address passed to the constructor in the WebPage view, loading it each time the
 * page appears rather than at construction.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenWebView : ContentPage
    {
        string URL = "";

        public OpenWebView(string abouturl)
        {
            InitializeComponent();
            URL = abouturl;
            this.Appearing += Appring;
        }

        void Appring(object sender, EventArgs e)
        {
            // Runs on every Appearing event, so returning to this page sets the stored address
            // again.
            WebPage.Source = URL;
        }
    }
}

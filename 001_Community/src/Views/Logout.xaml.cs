/*
 * Each time the page appears, it shows an overlay, loads the stored "LoginID" into InitData, opens
 * the dashboard and hides the overlay.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class Logout : ContentPage
    {
        public Logout()
        {
            InitializeComponent();
            this.Appearing += _Appring;
        }
        private void _Appring(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            // The key must exist and hold an int, or this throws.
            InitData.mLoginID = InitData.LoginID = (int)Application.Current.Properties["LoginID"];
            InitData.OpenDashboard(InitData.LoginID);
            overlay.IsVisible = false;
        }
    }
}

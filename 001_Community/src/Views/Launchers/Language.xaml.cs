/*
 * Lets the user choose a UI language with radio buttons, then applies it to the current thread's
 * UI culture and the resource class before replacing the main page with Login. Another button
 * opens the app's settings screen.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using xCommunity        = Community.AppResources.Resources;
using xModels           = Community.Models;
using System.Globalization;
using System.Threading;
using Xamarin.Essentials;

namespace Community.Views.Launchers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Language : ContentPage
    {
        /// <summary>
        /// Submitting without selecting anything uses this default.
        /// </summary>
        string lang = "gu";

        public Language()
        {
            InitializeComponent();
        }
        private void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // Each radio button's Value must be a culture name that CultureInfo accepts.
            lang = rb.Value.ToString();
        }
        private void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
            // This is set before Login is constructed so that Login's resource lookups use the
            // chosen language.
            xCommunity.Culture = Thread.CurrentThread.CurrentUICulture;
            Application.Current.MainPage = new Login();
        }
        private void Button_Clicked(object sender, EventArgs e)
        {
            AppInfo.ShowSettingsUI();
        }
    }

}

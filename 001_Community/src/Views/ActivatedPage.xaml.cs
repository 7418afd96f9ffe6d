/*
 * Page whose close button shuts the app down, choosing the way to do it by the runtime platform.
 */
using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivatedPage : ContentPage
    {
        public ActivatedPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// On platforms other than iOS and Android neither branch runs, so the click does nothing.
        /// </summary>
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Aborts the thread running this click handler instead of exiting the process.
                Thread.CurrentThread.Abort();
            }
            if (Device.RuntimePlatform == Device.Android)
            {
                // Ends the whole process with exit code 0.
                Environment.Exit(0);
            }
        }
    }
}

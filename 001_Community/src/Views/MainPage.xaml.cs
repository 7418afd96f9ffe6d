/*
 * Hosts the app's flyout shell: taps on the menu page's list or gesture swap the detail area for a
 * new page wrapped in a NavigationPage and close the flyout. List items name the page type and its
 * constructor arguments, so pages are built by reflection. The back button is intercepted to
 * confirm before exiting.
 */
using System;
using System.Collections.Generic;
using Community.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : FlyoutPage
    {
        Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();
        public MainPage()
        {
            InitializeComponent();
            IsPresented = false;
            MenuPage.listView.ItemSelected += ListView_ItemSelected;
            Appearing += _Appring;
            MenuPage.gesture.Tapped += delegate
            {
                Page newPage = new Page();
                // The detail shows a MyQR page built from the current login ID and the value 1.
                newPage = new MyQR(InitData.LoginID, 1);
                Detail = new NavigationPage(newPage);
                IsPresented = false;
                this.IsPresentedChanged += OnPresentedChanged;
            };
        }

        private void _Appring(object sender, EventArgs e)
        {
            Title = "Home";
        }
        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as HomeMenuItem;
            if (item == null)
                return;
            // The flag is set on every non-null selection, including Id 101, before any page is
            // built.
            InitData.ReloadDashboard = true;
            // Id 101 opens no page; only the selection is cleared below.
            if (item.Id != 101)
            {
                try
                {
                    var newPage = new Page();
                    // The constructor is chosen by matching item.args; if creating the page
                    // throws, the catch leaves the current detail as it is.
                    newPage = (Page)Activator.CreateInstance(item.TargetType, item.args);
                    newPage.Title = item.Title;
                    Detail = new NavigationPage(newPage);
                    IsPresented = false;
                    this.IsPresentedChanged += OnPresentedChanged;
                }
                catch (Exception)
                {

                }
            }
            // Clearing the selection lets the same item raise ItemSelected again on the next tap.
            MenuPage.listView.SelectedItem = null;
        }

        void OnPresentedChanged(object sender, EventArgs e)
        {
        }

        protected override bool OnBackButtonPressed()
        {
            // The back press returns straight away, so the dialog is shown on the main thread
            // afterwards, and the process exits only when the user picks Yes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(AppResources.Resources.AlertTitle, AppResources.Resources.ExitMessage, AppResources.Resources.Yes, AppResources.Resources.No))
                {
                    System.Environment.Exit(0);
                }
            });
            return true;
        }
    }
}

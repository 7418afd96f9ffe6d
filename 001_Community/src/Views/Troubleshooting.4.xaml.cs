/*
 * Code-behind for a page with no navigation bar, bound to a BaseViewModel that loads data on
 * construction and again on every appearance, filters as the search text changes, and receives
 * cell appearance events.
 */
using Community.AppResources;
using Community.Controls;
using Community.Models;
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Troubleshooting : ContentPage
    {
        BaseViewModel viewModel = null;
        public Troubleshooting()
        {
            try
            {
                BindingContext = viewModel = new BaseViewModel();
                NavigationPage.SetHasNavigationBar(this, false);
                InitializeComponent();

                viewModel.LoadData();
                txtSearch.TextChanged += (sender, e) => { viewModel.FilterData(txtSearch.Text); };
                // Hands the page's list view to the view model.
                viewModel.mAdapterListView = this.ListView;

            }
            catch (Exception ex)
            {
                // Setup errors are only logged, so the page opens partly initialised.
                Debug.WriteLine(ex.Message);
            }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            viewModel.LoadData();
        }
       
        private void Cell_Appearing(object sender, EventArgs e)
        {
            viewModel.CellAppering(sender,e);
        }
    }
}

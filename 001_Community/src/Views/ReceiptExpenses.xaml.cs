/*
 * Shows the community's receipt and expense entries, which are fetched by a form-encoded POST each
 * time the page appears or the list is refreshed. LoadData resets the shared row-parity flag
 * before it replaces the list, and ViewCell_Appearing then alternates row colours from app
 * resources as cells appear. Picking a row opens the receipts or the payments page, depending on
 * its id, and then clears the selection.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptExpenses : ContentPage
    {
        ObservableCollection<ModelRecExp> ListViewData;
        /// <summary>
        /// Tracks the parity of coloured rows. LoadData resets it to false, so each load starts
        /// with the odd-row colour.
        /// </summary>
        bool isRowEven = false;
        public ReceiptExpenses()
        {
            InitializeComponent();
            Appearing += _Appring;
        }
        private void _Appring(object sender, EventArgs e)
        {
            Title = AppResources.Resources.Menu22;
            LoadData();
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        private void ViewCell_Appearing(object sender, System.EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only cells still at the default colour are painted, so a cell that appears again
                // keeps its colour and does not flip the parity.
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven)
                    {
                        viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    }
                    else
                    {
                        viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                    }
                    isRowEven = !isRowEven;
                }
            }
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                Title = "";
                ModelRecExp Item = (ModelRecExp)e.SelectedItem;
                // Ids 1 and 11 open other pages. Any other id only blanks the title and clears the
                // selection.
                if (Item.recexpid == 1)
                {
                    Navigation.PushAsync(new Receipts());
                }
                if (Item.recexpid == 11)
                {
                    Navigation.PushAsync(new Payments());
                }
            }
            // Clearing the selection lets the same row be tapped again, because ItemSelected fires
            // only when the selection changes.
            ListDetail.SelectedItem = null;
        }
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            isRowEven = false;
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string,string>("communityid", InitData.CommunityID.ToString()),
                    new KeyValuePair<string,string>("language", InitData.AppLanguage),
                });
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "recexp/GetRecExp", content);
                var jsondata = await response.Content.ReadAsStringAsync();
                List<ModelRecExp> arrPast = JsonConvert.DeserializeObject<List<ModelRecExp>>(jsondata);
                ListViewData = new ObservableCollection<ModelRecExp>(arrPast);
                // An empty result sets ItemsSource to null instead of an empty collection.
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                // Shows the entry count followed by a fixed label, so 5 entries show "5" and then
                // the label.
                RowCounts.Text = String.Format($"{ListViewData.Count()} રેકોર્ડ");
            }
            catch (Exception)
            {
            }
            // Runs after success and after any exception, because the catch block swallows every
            // error.
            overlay.IsVisible = false;
        }
    }
}

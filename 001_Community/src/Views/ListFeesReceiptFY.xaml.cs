/*
 * Shows one community's fee receipts for one year. Each time the page appears, it posts the
 * community and year ids to the server, deserializes the JSON reply into the list and shows the
 * record count. The list's refresh handler also reloads the data. A search box filters the loaded
 * rows by member name. Rows get alternating background colors as their cells appear.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Community.Models;
using Community.AppResources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Linq;
using Community.Helpers;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListFeesReceiptFY : ContentPage
    {
        private int _communityid;
        private int _feesyear;
        /// <summary>
        /// The isRowEven flag flips with each newly colored cell, so shading alternates in the
        /// order cells appear rather than by item index. ListViewData keeps the full result that
        /// search filters from.
        /// </summary>
        bool isRowEven; ObservableCollection<ClsFeesReceiptFY> ListViewData;
        public ListFeesReceiptFY(int communityid, int yearid)
        {
            InitializeComponent();
                
            _communityid = communityid;
            _feesyear = yearid;

            this.Appearing += _Appring;

            if (Device.RuntimePlatform == "Android")
                SearchinListView.HeightRequest = 40;

        }

        private void _Appring(object sender, EventArgs e)
        {
            LoadData();
        }



        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only cells still at the default color are painted. A cell that already has a
                // color keeps it and does not flip the toggle.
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
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;



        }
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                var client = new HttpClient();
                // The request has no body; both ids travel in the query string.
                var result = await client.PostAsync(InitData.URL + "memberfees/ListFeesReceipt?communityid=" + _communityid.ToString() + "&yearid=" + _feesyear.ToString(), null);
                string content = await result.Content.ReadAsStringAsync();
                List<ClsFeesReceiptFY> _Res = new List<ClsFeesReceiptFY>();
                _Res = JsonConvert.DeserializeObject<List<ClsFeesReceiptFY>>(content);
                ListViewData = new ObservableCollection<ClsFeesReceiptFY>(_Res);
                ListDetail.ItemsSource = ListViewData;
                RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (Exception x)
            {
                // A failure in the request or in parsing is shown in an alert. The catch does not
                // rethrow, so the overlay is still hidden afterwards.
                await DisplayAlert("Error", x.Message, AppResources.Resources.BTNClose);

            }
            overlay.IsVisible = false;
        }
        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {

                ListDetail.ItemsSource = ListViewData;
            }
            else
            {
                // Both sides are upper-cased, so the match ignores case; for example, typing "an"
                // matches a member named "ANITA".
                ListDetail.ItemsSource = ListViewData?.Where(x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()));
            }
        }

    }
}

/*
 * Shows a business's order status types as a striped list and opens the orders for the status the
 * user picks. Every time the page appears it resets the title and reloads the statuses from the
 * server while an overlay covers the page. The status list is fetched by a POST with no body,
 * deserialized, and bound to ListDetail. Cells alternate between two theme colours as they appear,
 * and a tap opens BusinessOrdersDetail for that status.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using Community.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.Shopping
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessOrders : ContentPage
    {
        ObservableCollection<ModelOrderStatus> ListViewData;
        int mBusinessID;
        /// <summary>
        /// Shared by LoadData and ViewCell_Appearing: the load resets it so striping restarts, and
        /// each newly coloured cell flips it.
        /// </summary>
        bool isRowEven;

        public BusinessOrders(int businessid)
        {
            InitializeComponent();
            
            mBusinessID = businessid;

            Appearing += _Appring;
        }

        void _Appring(object sender, EventArgs e)
        {
            Title = "Status Type";

            LoadData();
        }

        async void LoadData()
        {
            overlay.IsVisible = true;

            isRowEven = false;

            try
            {
                HttpClient client = new HttpClient();
                var request = await client
                    .PostAsync($"{ InitData.URL }sql/GetJsonResult?query=GetOrderStatusMst", null);

                var content = await request.Content.ReadAsStringAsync();

                List<ModelOrderStatus> jsonModel = JsonConvert.DeserializeObject<List<ModelOrderStatus>>(content);

                ListViewData = new ObservableCollection<ModelOrderStatus>(jsonModel);

                // An empty result leaves the earlier ItemsSource in place.
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                
            }
            catch (Exception) { }

            // Reached after success or a swallowed exception, so the overlay is always hidden.
            overlay.IsVisible = false;
        }

        void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;

            if (viewCell.View != null)
            {
                // Only cells still on the default colour are painted and flip the toggle, so a
                // cell that appears again keeps its colour: first cell gets ListviewEvenRow,
                // second ListviewOddRow.
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    viewCell.View.BackgroundColor = isRowEven
                        ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString())
                        : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());

                    isRowEven = !isRowEven;
                }
            }
        }

        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                Title = "";
                ModelOrderStatus model = (ModelOrderStatus)e.SelectedItem;
                Navigation.PushAsync(new BusinessOrdersDetail(mBusinessID, model.statusid, model.statusname));
            }
            // Clearing the selection raises ItemSelected again with null, which the null check
            // skips.
            ListDetail.SelectedItem = null;
        }

        class ModelOrderStatus
        {
            public int statusid { get; set; }
            public string statusname { get; set; }
        }
    }
}

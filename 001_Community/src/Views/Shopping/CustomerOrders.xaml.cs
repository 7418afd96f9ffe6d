/*
 * Lists the logged-in customer's orders in a Xamarin.Forms page and shows one order's details in a
 * panel over the list. Each time the page appears it posts to the server for the orders,
 * deserializes the JSON into the list view and shows the record count. Tapping a row fetches that
 * order's view, fills in the amounts and detail lines, and reveals the panel. A shared isRowEven
 * flag alternates row colours as cells appear, and a swipe action dials the row's mobile number.
 */
using Community.AppResources;

using System.Net.Http;

using Newtonsoft.Json;

using Community.Models;
using System.Collections.Generic;


using System.Linq;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

using ZXing;
using ZXing.Common;
using ZXing.QrCode;

using Plugin.Screenshot;

namespace Community.Views.Shopping
{
    public partial class CustomerOrders : ContentPage
    {
        ObservableCollection<ModelOrderDetails> ListViewData;
        ModelOrderDetails OrderData;

        int mID;
        /// <summary>
        /// Flips once for each cell that gets painted; LoadData resets it so the striping restarts
        /// on every reload.
        /// </summary>
        bool isRowEven = false;
        public CustomerOrders()
        {
            InitializeComponent();

            Img_Close.Source = InitData.URL + "images/icon_close.png";
            var tap_Close = new TapGestureRecognizer();
            tap_Close.Tapped += (s, e) =>
            {
                // Only hides the panel; its labels and detail list keep the last order until
                // another row is tapped.
                AddEdit_Data.IsVisible = false;
            };
            Img_Close.GestureRecognizers.Add(tap_Close);

            // Appearing fires every time the page is shown, so returning to it reloads the list.
            this.Appearing += _Appring;
        }

        private void _Appring(object sender, EventArgs e)
        {

            this.Title = "Orders";
            LoadData();
        }

        private async void LoadData()
        {
            overlay.IsVisible = true;
            isRowEven = false;
            try
            {
                HttpClient client = new HttpClient();
                var getDta = await client.PostAsync(InitData.URL + "orders/GetCustomerOrders?personid=" + InitData.LoginID, null);
                var result = await getDta.Content.ReadAsStringAsync();
                // An empty body means no orders, so the count reads 0 and the list is cleared.
                // Network or parse errors are swallowed, which leaves the previous list in place
                // while the overlay still hides.
                if (result != "")
                {

                    var ParsedDta = JsonConvert.DeserializeObject<List<ModelOrderDetails>>(result);

                    ListViewData = new ObservableCollection<ModelOrderDetails>(ParsedDta);
                    ListDetail.ItemsSource = ListViewData;
                    RowCounts.Text = AppResources.Resources.NoOfRecords + " " + (ListViewData.Count());

                }
                else
                {
                    RowCounts.Text = AppResources.Resources.NoOfRecords + " " + ("0");
                    ListDetail.ItemsSource = null;

                }
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;

            // Only cells that still have the default colour are painted, so a cell that already
            // has a colour keeps it and does not flip the flag. Starting from false, the first
            // three cells get ListviewEvenRow, ListviewOddRow, then ListviewEvenRow.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                viewCell.View.BackgroundColor = isRowEven
              ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString())
              : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                isRowEven = !isRowEven;
            }
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                OrderData = (ModelOrderDetails)e.SelectedItem;
                mID = OrderData.orderid;
                LoadOrderDtl(OrderData.orderid);
                AddEdit_Data.IsVisible = true;
                // Clearing the selection lets the same row be tapped again; the resulting null
                // selection is ignored by the check above.
                ListDetail.SelectedItem = null;
            }
        }

        private async void LoadOrderDtl(int OrderID)
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                var getDta = await client.PostAsync(InitData.URL + "Orders/GetOrderView?orderid=" + OrderID, null);
                var result = await getDta.Content.ReadAsStringAsync();

                if (result != null && result != "")
                {

                    var ParsedDta = JsonConvert.DeserializeObject<List<OrderView>>(result);

                    ObservableCollection<OrderView> LDta = new ObservableCollection<OrderView>(ParsedDta);
                    // Only the first OrderView is used. If the array is empty, x is null and the
                    // exception is shown in the alert.
                    OrderView x = LDta.FirstOrDefault();

                    // With this format 12.5 becomes "12.50", and zero becomes ".00" because no
                    // integer digit is required.
                    LBLGrossAmount.Text = x.grossamount.ToString("######.#0");
                    LBLDeliveryCharges.Text = x.shippingcharges.ToString("######.#0");

                    LBLNetAmount.Text = x.netamount.ToString("######.#0");
                    ListDetailView.ItemsSource = x.orderdetails;

                }
                else
                {
                    ListDetailView.ItemsSource = null;

                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");

            }

            overlay.IsVisible = false;
        }

        private void SWP_Call_Invoked(object sender, EventArgs e)
        {
            var swipeItem = sender as SwipeItem;
            // The row comes from the swipe item's binding context; any other type is skipped, and
            // the dialer launch is not awaited.
            var _RowDta = swipeItem.BindingContext as ModelOrderDetails;
            if (_RowDta != null)
            {
                Xamarin.Essentials.Launcher.OpenAsync(new Uri("tel:" + _RowDta._mobileno));
            }
        }
    }
}

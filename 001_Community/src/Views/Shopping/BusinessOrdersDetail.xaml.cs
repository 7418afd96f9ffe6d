/*
 * Shows one business's orders of one status and lets the user open, edit and update a single
 * order. Each time the page appears, LoadData posts the business id and status to the server and
 * binds the returned order list. Tapping a row stores its order id in mID, and LoadOrderDtl fills
 * the AddEdit_Data panel with amounts, line items and a status picker. BTN_Update_Clicked sends
 * the panel's values back, so LoadOrderDtl must have run first: the update reads mID and
 * PickerOrderStatus. Swipe actions delete line items or call the customer, and the shared overlay
 * marks each network call as busy.
 */
using Community.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.Shopping
{
    public partial class BusinessOrdersDetail : ContentPage
    {
        ObservableCollection<ModelOrderDetails> ListViewData;
        /// <summary>
        /// Kept beside the picker's ItemsSource so the update can map the chosen status name back
        /// to its statusid.
        /// </summary>
        ObservableCollection<OrderStatusMst> PickerOrderStatus;
        ModelOrderDetails OrderData;
        /// <summary>
        /// mID is the order shown in the panel and the one sent to the update call; mBusinessID and
        /// mOrderStatus are the filters for the list query.
        /// </summary>
        int mID, mBusinessID, mOrderStatus;
        /// <summary>
        /// Flipped as each new cell appears so that backgrounds alternate; every list load sets it
        /// back to false.
        /// </summary>
        private bool isRowEven;
        string mStatusName = "";

        public BusinessOrdersDetail(int businessid, int orderstatus, string statusname)
        {
            InitializeComponent();
            // The detail panel's line-item list gets its template from CreateOrderItemTemplate,
            // set in code rather than in markup.
            ListDetailView.ItemTemplate = CreateOrderItemTemplate();
            mBusinessID = businessid;
            mOrderStatus = orderstatus;
            mStatusName = statusname;

            Img_Close.Source = InitData.URL + "images/icon_close.png";
            var _closetap = new TapGestureRecognizer();
            _closetap.Tapped += (s, e) =>
            {
                AddEdit_Data.IsVisible = false;
            };
            Img_Close.GestureRecognizers.Add(_closetap);
            // The handler runs on every appearance, so the list is fetched again whenever the user
            // returns to this page.
            Appearing += _Appring;
        }

        private void _Appring(object sender, EventArgs e)
        {
            Title = mStatusName;
            LoadData();
        }

        private async void LoadData()
        {
            overlay.IsVisible = true;
            // Restarting the toggle makes the first row of each fresh load take the even-row
            // colour.
            isRowEven = false;
            try
            {
                var client = new HttpClient();
                var data = await client.PostAsync(InitData.URL + "orders/GetBusinessOrders?businessid=" + mBusinessID + "&orderstatus=" + mOrderStatus, null);
                var content = data.Content;
                var configElementJson = await content.ReadAsStringAsync();
                // An empty body is treated as no orders: the count reads zero and the list is
                // cleared.
                if (configElementJson != "")
                {
                    List<ModelOrderDetails> mListPosts = JsonConvert.DeserializeObject<List<ModelOrderDetails>>(configElementJson);
                    ListViewData = new ObservableCollection<ModelOrderDetails>(mListPosts);
                    ListDetail.ItemsSource = ListViewData;
                    RowCounts.Text = string.Format("{0} {1}", Community.AppResources.Resources.NoOfRecords, ListViewData.Count());
                }
                else
                {
                    RowCounts.Text = string.Format("{0} {1}", Community.AppResources.Resources.NoOfRecords, "0");
                    ListDetail.ItemsSource = null;
                }
            }
            catch (Exception)
            {
            }
            // A failed request or parse is dropped without a message and leaves the previous list
            // in place, but the overlay is still hidden here.
            overlay.IsVisible = false;
        }

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only cells still at the default colour are painted, so a cell that appears again
                // keeps its colour and does not shift the alternation.
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    // With isRowEven false the cell gets ListviewEvenRow, then the flag flips so
                    // the next new cell gets ListviewOddRow.
                    viewCell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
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
                // Clearing the selection lets the same row be tapped again; doing so raises this
                // event again with a null item, which the check above ignores.
                ListDetail.SelectedItem = null;
            }
        }

        private async void SWP_Delete_Invoked(object sender, EventArgs e)
        {
            // The swiped item's binding context is a line item of the detail panel, carrying its
            // own orderdtlid and its order's orderid.
            SwipeItem item = sender as SwipeItem;
            var itemData = item.BindingContext as OrderDtl;
            var answer = await DisplayAlert("Confirmation", "Are you sure ?", "Yes", "No");
            if (answer)
            {
                try
                {
                    overlay.IsVisible = true;
                    var client = new HttpClient();
                    var data = await client.PostAsync(InitData.URL + "Orders/DeleteItem?orderdtlid=" + itemData.orderdtlid, null);
                    var content = data.Content;
                    var configElementJson = await content.ReadAsStringAsync();
                    overlay.IsVisible = false;
                    // After the delete, the detail panel is reloaded for the item's order so that
                    // amounts and lines match the server.
                    LoadOrderDtl(itemData.orderid);
                }
                catch (Exception ex)
                {
                    overlay.IsVisible = false;
                    await DisplayAlert("Error", ex.Message, "Close");
                }
            }
        }

        private void ListDetailView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        private async void LoadOrderDtl(int OrderID)
        {
            overlay.IsVisible = true;
            try
            {
                var client = new HttpClient();
                var data = await client.PostAsync(InitData.URL + "Orders/GetOrderView?orderid=" + OrderID, null);
                var content = data.Content;
                var configElementJson = await content.ReadAsStringAsync();

                if ((configElementJson != null) && (configElementJson != ""))
                {
                    List<OrderView> mPosts = JsonConvert.DeserializeObject<List<OrderView>>(configElementJson);
                    var mOrderView = new ObservableCollection<OrderView>(mPosts);
                    // Only the first element of the returned list is used.
                    var data_ = mOrderView.FirstOrDefault();
                    // The format drops leading zeros and keeps two decimals: 250.5 becomes
                    // "250.50" and 0.5 becomes ".50".
                    LBLGrossAmount.Text = data_.grossamount.ToString("######.#0");
                    LBLDeliveryCharges.Text = data_.shippingcharges.ToString("######.#0");
                    LBLNetAmount.Text = data_.netamount.ToString("######.#0");
                    // A zero delivery charge is shown as an empty field, which the unfocus and
                    // update handlers later turn back into 0.
                    if (data_.shippingcharges == 0)
                    {
                        LBLDeliveryCharges.Text = "";
                    }
                    ListDetailView.ItemsSource = data_.orderdetails;
                    PickerOrderStatus = new ObservableCollection<OrderStatusMst>(data_.orderstatusmst);
                    pic_orderstatus.ItemsSource = data_.orderstatusmst;
                    // The status name is looked up among the picker's item texts; if it is absent,
                    // IndexOf gives -1 and no status is selected.
                    pic_orderstatus.SelectedIndex = pic_orderstatus.Items.IndexOf(data_.statusname.ToString());
                    // The delivery charge can be edited only while the order's status value is 0.
                    if (data_.orderstatus != 0)
                    {
                        LBLDeliveryCharges.IsReadOnly = true;
                    }
                    else
                    {
                        LBLDeliveryCharges.IsReadOnly = false;
                    }
                    // goahead from the server decides whether the bar holding the update controls
                    // is shown at all.
                    if (data_.goahead == false)
                    {
                        STK_BottomBar.IsVisible = false;
                    }
                    else
                    {
                        STK_BottomBar.IsVisible = true;
                    }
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

        private void LBLDeliveryCharges_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(LBLDeliveryCharges.Text) || !double.TryParse(LBLDeliveryCharges.Text, out _))
            {
                LBLDeliveryCharges.Text = "0";
            }
            // Net is recomputed on the client as delivery plus gross, e.g. 40 + 250.5 gives
            // "290.50". A delivery charge that is not a number is taken as 0, as an empty one is.
            LBLNetAmount.Text = (double.Parse(LBLDeliveryCharges.Text) + double.Parse(LBLGrossAmount.Text)).ToString("######.#0");
        }

        private async void BTN_Update_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                if (string.IsNullOrEmpty(LBLDeliveryCharges.Text))
                {
                    LBLDeliveryCharges.Text = "0";
                }
                // The selected picker text is matched by name against PickerOrderStatus to get the
                // id sent to the server. With no selection, index -1 throws, and the catch below
                // shows the error.
                int statusid = (PickerOrderStatus.FirstOrDefault(x => x.statusname.Equals(pic_orderstatus.Items[pic_orderstatus.SelectedIndex])).statusid);

                // Fields are posted form-encoded: the order in the panel, the delivery charge text
                // as typed, and the chosen status id.
                var FormData = new FormUrlEncodedContent(new[]
                {
                       new KeyValuePair<string, string>("orderid", mID.ToString()),
                        new KeyValuePair<string, string>("shippingcharges", LBLDeliveryCharges.Text.ToString()),
                    new KeyValuePair<string, string>("orderstatus", statusid.ToString())
                });
                var client = new HttpClient();
                var data = await client.PostAsync(InitData.URL + "Orders/UpdateOrder", FormData);
                var content = data.Content;
                var configElementJson = await content.ReadAsStringAsync();
                // An empty response body means success: the panel closes and the list reloads,
                // since the order may now belong to another status. Any other text is shown as the
                // error.
                if (configElementJson == "")
                {
                    AddEdit_Data.IsVisible = false;
                    LoadData();
                }
                else
                {
                    await DisplayAlert("Error", configElementJson, "Close");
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
            SwipeItem item = sender as SwipeItem;
            var itemData = item.BindingContext as ModelOrderDetails;
            if (itemData != null)
            {
                // Opens the device dialer with the order's mobile number; the launch is not
                // awaited.
                Launcher.OpenAsync(new Uri("tel:" + itemData._mobileno));
            }
        }
    }
}

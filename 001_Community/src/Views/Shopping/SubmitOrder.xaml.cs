/*
 * Shows the shared shopping cart grouped by its orderfor value with a gross total, and posts the
 * whole cart as JSON to the order service when Submit is clicked. Each time the page appears,
 * LoadData rebuilds the groups and total from ShoppingCart.GlobalCart and binds them to the list.
 * A reply containing "SUCCESS" empties the cart and opens the dashboard. Rows get alternating
 * colors from a flag flipped as each cell appears.
 */
using Community.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;

namespace Community.Views.Shopping
{
    public partial class SubmitOrder : ContentPage
    {
        /// <summary>
        /// Flipped once per appearing cell that has a view, so it picks the color resource for the
        /// next cell.
        /// </summary>
        bool isRowEven;

        // Inner group class
        class ModelOrderGroup
        {
            public int orderfor { get; set; }
            public int variantid { get; set; }
            public string businessname { get; set; }
            public string itemname { get; set; }
            public double itemamount { get; set; }
        }

        // Inner group class collection
        ObservableCollection<Group> mListViewData = new ObservableCollection<Group>();

        // Group Class
        class Group : ObservableCollection<Cart>
        {
            /// <summary>
            /// LoadData keeps exactly one Group per distinct orderfor value, which is the key this
            /// property holds.
            /// </summary>
            public int OrderFOR { get; private set; }
            public string BusinessName { get; private set; }

            public Group(int orderfor, string businessname)
            {
                OrderFOR = orderfor;
                BusinessName = businessname;
            }

            public Group(int orderfor, string businessname, IEnumerable<Cart> source)
                : base(source)
            {
                OrderFOR = orderfor;
                BusinessName = businessname;
            }
        }

        // Constructor
        public SubmitOrder()
        {
            InitializeComponent();

            // Hooked to Appearing rather than run once, so the cart is re-read whenever the page
            // comes back into view.
            Appearing += _Appering;
        }

        // Appearing 
        public void _Appering(object sender, EventArgs e)
        {
            Title = "Payment Info";

            LoadData();
        }

        // Load Data from Global Cart
        private void LoadData()
        {
            // Running sum of every cart entry's amount; an empty cart leaves 0.
            double itemamount = 0;

            for (int i = 0; i < ShoppingCart.GlobalCart.Count; i++)
            {
                itemamount = itemamount + ShoppingCart.GlobalCart[i].itemamount;
            }

            // For example, 12.5 becomes "12.50".
            LBLGrossAmount.Text = itemamount.ToString("######.#0");

            // Without this, each reappearance would add the same entries to the groups again.
            mListViewData.Clear();

            foreach (Cart details in ShoppingCart.GlobalCart)
            {
                // Add New Group
                if (!mListViewData.Any(cart => cart.OrderFOR == details.orderfor))
                {
                    // The group's business name comes from the first cart entry with that
                    // orderfor.
                    mListViewData.Add(new Group(details.orderfor, details.businessname));
                }

                // Select Group
                var role = mListViewData.Single(rowdata => rowdata.OrderFOR == details.orderfor);
                // Single cannot find two matches because a group is only added when none exists
                // for that key; entries keep their cart order inside the group.
                role.Add(details);
            }

            ListDetail.ItemsSource = mListViewData;
        }

        private async void BTNSubmit_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;

            try
            {
                for (int i = 0; i < ShoppingCart.GlobalCart.Count; i++)
                {
                    // Images are dropped from the shared cart items themselves, before the post,
                    // so they stay gone even if the order fails.
                    ShoppingCart.GlobalCart[i].itemimage = null;
                }

                var uri = new Uri(string.Format(InitData.URL + "Orders/SaveNewOrder", string.Empty));

                HttpClient client = new HttpClient();
                // Circular references between cart objects are skipped instead of stopping
                // serialization.
                StringContent theContent = new StringContent(JsonConvert.SerializeObject(ShoppingCart.GlobalCart, Formatting.None, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, theContent);
                var resultsData = await response.Content.ReadAsStringAsync();

                // Success is any case-insensitive "SUCCESS" anywhere in the body; the HTTP status
                // is not checked.
                if (resultsData.ToUpper().Contains("SUCCESS"))
                {
                    ShoppingCart.GlobalCart.Clear();

                    await DisplayAlert("Success", "Thank You for Order.", "Close");

                    overlay.IsVisible = true;

                    InitData.OpenDashboard(InitData.LoginID);
                    return;
                }
                else
                {
                    // A non-success reply body is shown as is.
                    await DisplayAlert("Error (sdata)", resultsData, "Close");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error (catch)", ex.Message, "Close");
            }

            // Reached after an error reply or an exception; the success path returns before this
            // line.
            overlay.IsVisible = false;
        }

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;

            if (cell.View != null)
            {
                // Only views still at the default color are painted, but the flag flips either
                // way.
                if (cell.View.BackgroundColor == Color.Default)
                {
                    // The resources are read as hex strings; a missing key or a non-string value
                    // throws here.
                    cell.View.BackgroundColor = isRowEven
                    ? Color.FromHex((string)App.Current.Resources["ListviewOddRow"])
                    : Color.FromHex((string)App.Current.Resources["ListviewEvenRow"]);
                }
                isRowEven = !isRowEven;
            }
        }
    }
}

/*
 * Shows the products matching a search word passed to the constructor. On its first appearance the
 * page posts the word and the login id to the server, turns the JSON reply into product rows,
 * binds them to the list and shows the row count. Every appearance also refreshes the cart badge.
 * Choosing a row opens that variant's details, the toolbar item opens the cart, and row colours
 * alternate through a flag shared by the load and cell handlers.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Community.AppResources;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Linq;
using Community.Services;

namespace Community.Views.Shopping
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchProduct : ContentPage
    {

        private ObservableCollection<ModelProducts> ListViewData;
        private string mSearchWord;
        /// <summary>
        /// Flipped each time a cell is coloured and reset to false at the start of each load, so
        /// the first coloured row gets the even-row colour.
        /// </summary>
        private bool isRowEven;
        private bool isNewLoad = true; //to check whether newly loaded

        public SearchProduct(string searchword)
        {
            InitializeComponent();
            mSearchWord = searchword;
            Appearing += _Appring;
        }

        private void _Appring(object sender, EventArgs e)
        {
            Title = mSearchWord;
            // The search runs only on the first appearance, so coming back from details or the
            // cart keeps the list, while the badge is refreshed each time because the cart may
            // have changed.
            if (isNewLoad)
            {
                LoadData();
                isNewLoad = false;
            }
            ViewCartBadge();
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell viewCell = (ViewCell)sender;
            // Only cells still on the default colour are painted, so a view that appears again
            // keeps its colour and does not advance the alternation.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                viewCell.View.BackgroundColor = isRowEven ?
                    Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                isRowEven = !isRowEven;
            }
        }

        async private void ViewCartBadge()
        {
            overlay.IsVisible = true;
            await Task.Delay(2500);
            try
            {
                var toolbarItemBadgeService = DependencyService.Get<IToolbarItemBadgeService>();
                // The badge goes on the first toolbar item and shows the global cart count; any
                // exception here is ignored and the overlay is still hidden.
                toolbarItemBadgeService.SetBadge(this, ToolbarItems.First(), string.Format("{0}", ShoppingCart.GlobalCart.Count), Color.White, Color.Red);
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;

        }

        private void CartItems_Clicked(object sender, EventArgs e)
        {
            // The title is cleared before navigating and restored to the search word when this
            // page appears again.
            Title = "";
            Navigation.PushAsync(new ViewCart());
        }

        class ModelProducts
        {
            public int businessid { get; set; }
            public string businessname { get; set; }
            public int itemid { get; set; }
            public int variantid { get; set; }
            public string itemname { get; set; }
            public string brandname { get; set; }
            public string itemdescription { get; set; }
            public string variantname { get; set; }
            public double mrp { get; set; }
            public double sellingprice { get; set; }
            public string imagename { get; set; }
            public double saving => mrp - sellingprice;
            /// <summary>
            /// With an mrp of 120 and a selling price of 100 the saving is 20 and this is true; a
            /// price equal to or above the mrp gives false.
            /// </summary>
            public bool showsaving { get { if (saving > 0) return true; else return false; } }
            public string _itemname => itemname + " " + variantname;
            /// <summary>
            /// The image URL is the server base plus "productdata/" plus the file name, and the Uri
            /// converts implicitly to an ImageSource.
            /// </summary>
            public ImageSource _imagename => new Uri(InitData.URL + "productdata/" + imagename);
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                Title = "";
                ModelProducts itemdetails = (ModelProducts)e.SelectedItem;
                Navigation.PushAsync(new ProductDetails(itemdetails.variantid)); //pass variant id
            }
            // Clearing the selection lets a tap on the same row fire again, and the null selection
            // this raises is skipped by the check above.
            ListDetail.SelectedItem = null;
        }
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            isRowEven = false;
            try
            {
                //can't use databindings to pass LoginID as ContentPages need to be initialized first
                HttpClient client1 = new HttpClient();
                // The word is URL-escaped, with null sent as an empty string, and the POST has no
                // body because the parameters travel in the query string.
                var responseproducts = await client1.PostAsync(InitData.URL + "Shopping/SearchProducts?personid=" + InitData.LoginID.ToString() + "&searchword=" + Uri.EscapeDataString(mSearchWord ?? ""), null);
                var responseJSONproducts = await responseproducts.Content.ReadAsStringAsync();
                if (responseJSONproducts != "" && responseJSONproducts != null)
                {
                    List<ModelProducts> results = JsonConvert.DeserializeObject<List<ModelProducts>>(responseJSONproducts);
                    // If the reply deserializes to null, this constructor throws and the catch
                    // leaves the previous list in place.
                    ListViewData = new ObservableCollection<ModelProducts>(results);
                    ListDetail.ItemsSource = ListViewData;
                    RowCounts.Text = $"{AppResources.Resources.NoOfRecords} {ListViewData.Count()}";

                }
                else
                {
                    // An empty reply clears the list and shows a count of 0.
                    ListDetail.ItemsSource = null;
                    RowCounts.Text = $"{AppResources.Resources.NoOfRecords} {0}";
                }
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
        }

    }
}

/*
 * A shopping dashboard page that, on its first appearance, posts the logged-in person's ID to a
 * dashboard endpoint. It deserializes the reply into five product lists and binds each non-empty
 * list to its own CollectionView. The isNewLoad flag gates that fetch, so coming back from a
 * pushed page keeps the rows already shown, while the cart badge refreshes on every appearance.
 * Selecting a product, leaving the search box with text in it, or tapping the cart or orders
 * buttons pushes another page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Community.Services;
using Community.Views.Shopping;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShoppingDashboard : ContentPage
    {
        /// <summary>
        /// The five collections start empty and are replaced outright, not filled, by LoadData.
        /// </summary>
        ObservableCollection<ModelDashboardItems> LastOrders = new ObservableCollection<ModelDashboardItems>();
        ObservableCollection<ModelDashboardItems> OnSale = new ObservableCollection<ModelDashboardItems>();
        ObservableCollection<ModelDashboardItems> NewItems = new ObservableCollection<ModelDashboardItems>();
        ObservableCollection<ModelDashboardItems> TopSale = new ObservableCollection<ModelDashboardItems>();
        ObservableCollection<ModelDashboardItems> TopViews = new ObservableCollection<ModelDashboardItems>();
        bool isNewLoad = true;
        /// <summary>
        /// mTitle keeps the constructor's title so _Appring can restore it after CartItems_Clicked
        /// or MyOrders_Clicked blank Title before navigating.
        /// </summary>
        string mTitle = "";
        public ShoppingDashboard(string PageTitle)
        {
            InitializeComponent();
            mTitle = PageTitle;
            // Hooking Appearing here means every appearance runs _Appring, including returns
            // through back navigation.
            Appearing += _Appring;
        }
        void _Appring(object sender, EventArgs e)
        {
            Title = mTitle;
            // The dashboard loads on first appearance and again after a failed load; returning from
            // a pushed page keeps the rows already shown and only refreshes the cart badge.
            if (isNewLoad)
            {
                isNewLoad = false;
                LoadData();
            }
            ViewCartBadge();
        }
        void CartItems_Clicked(object sender, EventArgs e)
        {
            Title = "";
            Navigation.PushAsync(new ViewCart());
        }
        async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                string url = InitData.URL + "business/GetShoppingDashboard?personid=" + InitData.LoginID.ToString();
                // The person ID travels in the query string, and the POST has no body.
                var content = await client.PostAsync(url, null);
                string Ret = await content.Content.ReadAsStringAsync();
                // An empty reply is taken as no products in the area: the page shows an alert and
                // pops itself.
                if (Ret != "")
                {
                    // The reply is a JSON array whose first element carries each list as a string
                    // of JSON, so each field is deserialized a second time below. Only _model[0]
                    // is read.
                    var _model = JsonConvert.DeserializeObject<List<ModelDashboardShopping>>(Ret);
                    LastOrders = new ObservableCollection<ModelDashboardItems>(JsonConvert.DeserializeObject<List<ModelDashboardItems>>(_model[0].lastorders.ToString()));
                    // When a list has zero items, its CollectionView's ItemsSource is left
                    // unchanged.
                    if (LastOrders.Count > 0)
                    {
                        CollectionView_LastOrders.ItemsSource = LastOrders;
                    }
                    OnSale = new ObservableCollection<ModelDashboardItems>(JsonConvert.DeserializeObject<List<ModelDashboardItems>>(_model[0].onsale.ToString()));
                    if (OnSale.Count > 0)
                    {
                        CollectionView_OnSale.ItemsSource = OnSale;
                    }
                    NewItems = new ObservableCollection<ModelDashboardItems>(JsonConvert.DeserializeObject<List<ModelDashboardItems>>(_model[0].newitems.ToString()));
                    if (NewItems.Count > 0)
                    {
                        CollectionView_NewItems.ItemsSource = NewItems;
                    }
                    TopSale = new ObservableCollection<ModelDashboardItems>(JsonConvert.DeserializeObject<List<ModelDashboardItems>>(_model[0].topsales.ToString()));
                    if (TopSale.Count > 0)
                    {
                        CollectionView_TopSales.ItemsSource = TopSale;
                    }
                    TopViews = new ObservableCollection<ModelDashboardItems>(JsonConvert.DeserializeObject<List<ModelDashboardItems>>(_model[0].topviews.ToString()));
                    if (TopViews.Count > 0)
                    {
                        CollectionView_TopViews.ItemsSource = TopViews;
                    }
                }
                else
                {
                    await DisplayAlert("Error", "We don't have product sales on your area", "Close");
                    await Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                // Any exception lands here, including a parse failure or an empty array making
                // _model[0] throw. Resetting the flag makes the next appearance retry the whole
                // load.
                isNewLoad = true;
                await DisplayAlert("Error", "Could not load the dashboard. Please try again.", "Close");
            }
            overlay.IsVisible = false;
        }
        async void ViewCartBadge()
        {
            overlay.IsVisible = true;
            // The overlay stays shown for this 2.5 second wait before the badge is set.
            await Task.Delay(2500);
            try
            {
                IToolbarItemBadgeService toolbarItemBadgeService = DependencyService.Get<IToolbarItemBadgeService>();
                // The badge goes on the first toolbar item and shows the global cart count in
                // white on red; three cart entries show "3". A failure, such as no toolbar items
                // or no registered badge service, is swallowed.
                toolbarItemBadgeService.SetBadge(this, ToolbarItems.First(), string.Format("{0}", ShoppingCart.GlobalCart.Count), Color.White, Color.Red);

            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Each selected item opens ProductDetails for its variantid. Clearing SelectedItem on all
        /// five views afterwards lets the same product be tapped again.
        /// </summary>
        private void CollectionView_LastOrders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IReadOnlyList<object> _model = e.CurrentSelection;
            for (int i = 0; i < _model.Count; i++)
            {
                var _modelProduct = _model[i] as ModelDashboardItems;
                Navigation.PushAsync(new ProductDetails(_modelProduct.variantid));
            }
            CollectionView_LastOrders.SelectedItem = null;
            CollectionView_NewItems.SelectedItem = null;
            CollectionView_OnSale.SelectedItem = null;
            CollectionView_TopSales.SelectedItem = null;
            CollectionView_TopViews.SelectedItem = null;
        }

        /// <summary>
        /// Each property holds the JSON text of a list of ModelDashboardItems, not a nested object.
        /// </summary>
        class ModelDashboardShopping
        {
            public string lastorders { get; set; }
            public string onsale { get; set; }
            public string newitems { get; set; }
            public string topsales { get; set; }
            public string topviews { get; set; }
        }
        class ModelDashboardItems
        {
            public int businessid { get; set; }
            public int variantid { get; set; }
            public string brandname { get; set; }
            public string itemname { get; set; }
            public string itemdescription { get; set; }
            public string variantname { get; set; }
            public double mrp { get; set; }
            public double sellingprice { get; set; }
            public string imagename { get; set; }
            /// <summary>
            /// Joins the three name parts with spaces; "Gold", "Rice" and "1 kg" give "Gold Rice 1
            /// kg". A null part becomes empty and leaves an extra space.
            /// </summary>
            public string _itemname { get { return brandname + " " + itemname + " " + variantname; } }
            /// <summary>
            /// The image address is the server base URL plus "productdata/" plus the file name, and
            /// the Uri converts implicitly to an ImageSource.
            /// </summary>
            public ImageSource _imagename { get { return new Uri(InitData.URL + "productdata/" + imagename); } }
        }
        private void SearchinListView_Unfocused(object sender, FocusEventArgs e)
        {
            // The search runs when the box loses focus while it holds text. Empty or null text
            // does nothing.
            if (!string.IsNullOrEmpty(SearchinListView.Text))
            {
                Navigation.PushAsync(new SearchProduct(SearchinListView.Text));
            }
        }
        void MyOrders_Clicked(object sender, EventArgs e)
        {
            // Title is blanked before the push, and _Appring restores it when this page reappears.
            Title = "";
            Navigation.PushAsync(new CustomerOrders());
        }
    }
}

/*
 * Shows the logged-in user's shops, fetched from a web service, in a list with search,
 * pull-to-refresh, alternating row colours and swipe actions. Each time the page appears, LoadData
 * posts to the service, deserializes the JSON into ModelShops rows and binds them to the list.
 * ListViewData holds the full set so the search filter can narrow it and later restore it.
 * Selecting a row opens a business dashboard for that row's person. isRowEven is shared by
 * LoadData, which resets it, and Cell_Appearing, which flips it for each cell it colours.
 */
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

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListShops : ContentPage
    {
        /// <summary>
        /// Row shape that Json.NET fills from the service response by matching property names to
        /// JSON field names.
        /// </summary>
        private class ModelShops
        {
            public int communitygroup { get; set; }
            public int communityid { get; set; }
            public int familyid { get; set; }
            public int personid { get; set; }
            public string membername { get; set; }
            public string nativename { get; set; }
            public string cityname { get; set; }

            public string countrycode { get; set; }
            public string mobileno { get; set; }

            /// <summary>
            /// Builds a number for the call swipe action, e.g. countrycode "44" and mobileno
            /// "7000000000" give "+447000000000".
            /// </summary>
            public string _mobileno
            {
                get
                {
                    return "+" + countrycode + mobileno;
                }
            }
            public int businessid { get; set; }
            public string businessname { get; set; }
            public bool isselling { get; set; }

            public int noofitems { get; set; }

            public int noofvariants { get; set; }

            public DateTime lastupdateon { get; set; }
            
            public int neworders { get; set; }
            public DateTime lastorderdate { get; set; }
            public int deliveredorders { get; set; }

            /// <summary>
            /// Any nonzero neworders gives true, so a negative count would also count as visible.
            /// </summary>
            public bool isVisible
            {
                get
                {
                    if(neworders==0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }

        }
        private System.Collections.ObjectModel.ObservableCollection<ModelShops> ListViewData;
        private bool isRowEven;
        public ListShops()
        {
            InitializeComponent();
            // Subscribing to Appearing reloads the data every time the page comes into view,
            // including on return from pages pushed from here.
            this.Appearing += _Appring;
        }

        private void _Appring(object sender, EventArgs e)
        {
            this.Title = "List of Shops";
            LoadData();
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData is async void, so it returns at its first await and IsBusy is cleared
            // before the fetch actually finishes.
            this.IsBusy = true;
            LoadData();
            this.IsBusy = false;

        }

        private void Cell_Appearing(object sender, System.EventArgs e)
        {
            var viewcell = (ViewCell)sender;
            // Only cells still at the default background are coloured. A cell that already has a
            // colour keeps it and does not flip isRowEven.
            if (viewcell.View != null && viewcell.View.BackgroundColor == Color.Default)
            {
                viewcell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                isRowEven = !isRowEven;
            }
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if(e.SelectedItem!=null)
            {
                
                // The title is cleared before navigating away; _Appring sets it again when this
                // page reappears.
                this.Title = "";
             
                var ItemSelection = (ModelShops)e.SelectedItem;
                this.Navigation.PushAsync(new BusinessDashboard(ItemSelection.personid));

            }
            // Clearing the selection lets the same row be tapped again. It also raises this
            // handler with a null item, which the check above skips.
            ListDetail.SelectedItem = null;
        }

        protected async void LoadData()
        {
            overlay.IsVisible = true;
            // Reset so colouring restarts from the first row of the new data.
            isRowEven = false;
            try
            {


                string RestURL = InitData.URL + "Business/GetShops?personid=" + InitData.LoginID.ToString();
                {
                    HttpClient httpClient = new HttpClient();
                    // The request is a POST with no body, and the person id travels in the query
                    // string. The response status is not checked; any non-empty body is parsed.
                    HttpResponseMessage response = await httpClient.PostAsync(RestURL, null);
                    string returnResult = await response.Content.ReadAsStringAsync();
                    if (returnResult != "" && returnResult != null)
                    {
                        var returnData = JsonConvert.DeserializeObject<List<ModelShops>>(returnResult);
                        ListViewData = new ObservableCollection<ModelShops>(returnData);
                        ListDetail.ItemsSource = ListViewData;
                        RowCounts.Text = String.Format("{0} {1}", Community.AppResources.Resources.NoOfRecords, ListViewData.Count());
                    }
                    else
                    {
                        ListDetail.ItemsSource = null; RowCounts.Text = String.Format("{0} {1}", Community.AppResources.Resources.NoOfRecords, "0");
                    }
                }
            }
            catch (Exception)
            {


            }
            // Exceptions from the request or parsing are caught above, so the overlay is hidden in
            // every case. After a failure, the list keeps its previous source.
            overlay.IsVisible = false;
        }
      
        private void SWP_Call_Invoked(object sender, EventArgs e)
        {
            var bindingContext = (sender as SwipeItem).BindingContext as ModelShops;

            if (bindingContext != null)
            {
                Launcher.OpenAsync(new Uri("tel:"+bindingContext._mobileno));
            }
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {

            // An empty search box restores the full collection.
            if (string.IsNullOrEmpty(e.NewTextValue))
                ListDetail.ItemsSource = ListViewData;
            else
            {
                // Case-insensitive substring match on businessname. The == true comparison drops
                // rows whose name is null, and a null ListViewData yields no rows.
                var listSearchinListView = (ListViewData ?? Enumerable.Empty<ModelShops>()).Where(x => x.businessname?.ToUpper().Contains(e.NewTextValue.ToUpper()) == true);
                ListDetail.ItemsSource = listSearchinListView;
            }

        }

        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var bindingContext = (sender as SwipeItem).BindingContext as ModelShops;

            if (bindingContext != null)
            {
                // The edit action opens family details from the row's community and family ids,
                // not its business id.
                this.Navigation.PushAsync(new FamilyDetails(bindingContext.communityid, bindingContext.familyid, bindingContext.membername));
            }
        }
    }


}

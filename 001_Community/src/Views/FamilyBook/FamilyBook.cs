/*
 * Shows a list of native cities for the current community, fetched from the server, with search by
 * city name, pull-to-refresh and alternating row colours. The constructor hooks the Appearing
 * event, so the list loads on the first appearance only. LoadData fills ListNativeData, and the
 * search box filters that list. Selecting a row, or tapping help, clears the title and pushes
 * another page; the title is set again from mTitle when this page reappears. A swipe action
 * fetches one city's info text and shows it in a panel that a close button hides.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Community.AppResources;
using Community.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.FamilyBook
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyBook : TabbedPage
    {
        /// <summary>
        /// The full list from the last load. Search filters this list into ItemsSource but never
        /// changes it.
        /// </summary>
        ObservableCollection<ModelNativeMst> ListNativeData;
        /// <summary>
        /// isRowEven flips each time a cell is coloured. isLoad stays true until the first
        /// appearance has started a load.
        /// </summary>
        bool isRowEven, isLoad = true;
        private string mTitle = "";

        public FamilyBook(string PageTitle)
        {
            InitializeComponent();

            mTitle = PageTitle;
            Appearing += _Appring;

            if (Device.RuntimePlatform == "Android")
            {
                SearchinNativeView.HeightRequest = 40;
            }

            // The help button is added only when a help URL is set.
            if (InitData.HelpURL != "")
            {
                ToolbarItem myToolbarItem = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
                };
                myToolbarItem.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(myToolbarItem);
            }
        }

        private void _Appring(object sender, EventArgs e)
        {
            // Restores the title that is cleared before navigating to another page.
            Title = mTitle;

            InitData.AddsOnThisPage = false;

            // Returning to the page keeps the current list; only pull-to-refresh reloads it.
            if (isLoad)
            {
                LoadData();
                isLoad = false;
            }
            
        }

        void ListNative_Refreshing(System.Object sender, System.EventArgs e)
        {
            // LoadData is async void and is not awaited, so IsBusy and IsRefreshing are reset as
            // soon as the request starts, not when it ends.
            IsBusy = true;
            LoadData();
            IsBusy = false;
            ListNative.IsRefreshing = false;
        }

        void SearchinNativeView_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Both sides are upper-cased, so the match ignores case. An empty box restores the full
            // list.
            if (string.IsNullOrEmpty(e.NewTextValue))
                ListNative.ItemsSource = ListNativeData;
            else
                ListNative.ItemsSource = ListNativeData.Where(x => x.cityname.ToUpper().Contains(e.NewTextValue.ToUpper()));
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell cell = (ViewCell)sender;
            // Only uncoloured cells are painted, so a cell that appears again keeps its colour.
            // The pattern follows the order in which cells appear: with isRowEven false, the first
            // cell gets ListviewEvenRow and the next gets ListviewOddRow.
            if (cell.View != null && cell.View.BackgroundColor == Color.Default)
            {
                cell.View.BackgroundColor = isRowEven
                    ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString())
                    : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());

                isRowEven = !isRowEven;
            }
        }
        void ListNative_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelNativeMst item = (ModelNativeMst)e.SelectedItem;
                Title = "";
                Navigation.PushAsync(new SearchParivar((int)item.cityid, item.cityname));
            }

            // Clearing the selection lets the same row be tapped again. The second ItemSelected
            // event this raises carries null and is skipped.
            ListNative.SelectedItem = null;
        }

        protected async void LoadData()
        {
            // Reset so the first cell after a reload gets the even-row colour.
            isRowEven = false;
            overlay.IsVisible = true;

            try
            {
                using var httpClient = new HttpClient();
                var response = await httpClient.PostAsync(InitData.URL + "city/native?communityid=" + InitData.mCommunityID.ToString(), null);
                var ResponseContent = await response.Content.ReadAsStringAsync();
                List<ModelNativeMst> _NativeUDetail = JsonConvert.DeserializeObject<List<ModelNativeMst>>(ResponseContent);
                ListNativeData = new ObservableCollection<ModelNativeMst>(_NativeUDetail);

                // An empty result clears the list, and the count below shows 0.
                if (ListNativeData.Count > 0)
                {
                    ListNative.ItemsSource = ListNativeData;
                }
                else
                {
                    ListNative.ItemsSource = null;
                }

                RowCounts.Text = $"{ListNativeData.Count()} {AppResources.Resources.NoOfRecords}";
            }
            catch (Exception)
            { }

            // Runs whether the request worked or failed, since the catch swallows every error.
            overlay.IsVisible = false;
        }

        async void SwipeInfo_Invoked(object sender, EventArgs e)
        {
            ModelNativeMst NativeMst = (sender as SwipeItem).BindingContext as ModelNativeMst;

            if (NativeMst != null)
            {
                overlay.IsVisible = true;

                try
                {
                    using var httpClient = new HttpClient();
                    var response = await httpClient.PostAsync($"{InitData.URL}City/GetCityInfo?cityid={NativeMst.cityid.ToString()}", null);
                    var ResponseContent = await response.Content.ReadAsStringAsync();

                    // An empty response leaves the info panel hidden.
                    if (ResponseContent != null && ResponseContent != "")
                    {
                        // Only the first item of the returned list is used.
                        ModelNativeMst _NativeUDetail = new ObservableCollection<ModelNativeMst>(JsonConvert.DeserializeObject<List<ModelNativeMst>>(ResponseContent)).FirstOrDefault();

                        txtNativeInfo.Text = _NativeUDetail.cityinfo;
                        View_NativeInfo.IsVisible = true;
                    }
                }
                catch (Exception) { }
                overlay.IsVisible = false;
            }
        }

        void BtnCloseNativeInfo_Clicked(object sender, EventArgs e)
        {
            View_NativeInfo.IsVisible = false;
        }

        void MnuHelp_Clicked(object sender, EventArgs e)
        {
            Title = "";
            // The help page is chosen by the current app language.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "familyinfo?language=" + InitData.AppLanguage));
        }

    }
}

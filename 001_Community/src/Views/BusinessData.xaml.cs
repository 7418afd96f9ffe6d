/*
 * Shows a searchable, alternately coloured list of business records for one category, fetched as
 * JSON from the community server. The first Appearing and each pull-to-refresh call LoadData,
 * which replaces the shared ListViewData collection and resets the row-colour toggle. The search
 * handler filters that same collection. Selecting a row or a swipe action opens another page for
 * that record.
 */
using System.Linq;
using Xamarin.Forms;
using Community.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Collections.ObjectModel;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessData : ContentPage
    {
        /// <summary>
        /// Full result of the last load; search filters from it rather than from the list's current
        /// ItemsSource.
        /// </summary>
        private ObservableCollection<ModelBusinessData> ListViewData;
        /// <summary>
        /// Makes Appearing load only once, unless the edit swipe sets it again so the page reloads
        /// on return.
        /// </summary>
        private bool isNewLoad = true;
        /// <summary>
        /// Alternates per displayed cell; false means the next cell gets the even-row colour.
        /// </summary>
        private bool isRowEven = false;
        private int mCategoryID;
        public BusinessData(int categoryid)
        {
            InitializeComponent();
            mCategoryID = categoryid;
            // On Android the search bar gets a fixed height of 40.
            if (Device.RuntimePlatform == "Android")
            {
                SearchinListView.HeightRequest = 40;
            }
            this.Appearing += _Appring;
        }

        private void _Appring(object sender, System.EventArgs e)
        {
            if (isNewLoad)
            {
                LoadData();
                isNewLoad = false;
            }
        }

        /// <summary>
        /// LoadData is async void and is not awaited, so IsBusy is set back to false as soon as the
        /// request starts.
        /// </summary>
        private void ListDetail_Refreshing(object sender, System.EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        private void Cell_Appearing(object sender, System.EventArgs e)
        {
            var _CurrentCell = sender as ViewCell;
            if (_CurrentCell.View != null)
            {
                // Only uncoloured cells are painted, so a cell that already has a colour keeps it
                // and does not advance the toggle. For example, three fresh rows get the even, odd
                // and even colours.
                if (_CurrentCell.View.BackgroundColor == Color.Default)
                {
                    // Provide different row background color
                    _CurrentCell.View.BackgroundColor = isRowEven ?
                        Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) :
                        Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    //toggle for next row
                    isRowEven = !isRowEven;
                }
            }
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // Title is cleared before pushing the detail page.
                Title = "";
                ModelBusinessData itemSelected = (ModelBusinessData)e.SelectedItem;
                Navigation.PushAsync(new PersonDetails(itemSelected.personid,"BUS",false, 0));
            }
            // Clearing the selection lets the same row be tapped again. This raises the event once
            // more with a null item, which the check above ignores.
            ListDetail.SelectedItem = null;
        }
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            //Start of Implementing Alternate Row with Color
            isRowEven = false;
            //End    of Implementing Alternate Row with Color
            try
            {
                var Http = new HttpClient();
                // The parameters go in the query string and the POST has no body.
                var response = await Http.PostAsync(InitData.URL + "Business/Data?communityid=" + InitData.CommunityID + "&categoryid=" + mCategoryID + "&personid=" + InitData.LoginID, null);
                var results = await response.Content.ReadAsStringAsync();
                List<ModelBusinessData> listdata = JsonConvert.DeserializeObject<List<ModelBusinessData>>(results);
                ListViewData = new ObservableCollection<ModelBusinessData>(listdata);
                // An empty result sets ItemsSource to null instead of an empty collection.
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                RowCounts.Text = string.Format("{0} {1}", Community.AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (System.Exception)
            {

            }
           overlay.IsVisible = false;
        }
        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            var keyword = e.NewTextValue;
            // The match is a case-insensitive substring test on businessname and skips null names.
            // For example, "caf" matches "Cafe Roma". An empty box shows the full list again.
            if (string.IsNullOrEmpty(keyword))
                ListDetail.ItemsSource = ListViewData;
            else if (ListViewData != null)
             ListDetail.ItemsSource = ListViewData.Where(x => x.businessname != null && x.businessname.ToUpper().Contains(keyword.ToUpper()));
        }
        private void SWP_Edit_Invoked(object sender, System.EventArgs e)
        {
            ModelBusinessData menuItem = ((sender as SwipeItem)?.BindingContext as ModelBusinessData);
            isNewLoad = true;
            Navigation.PushAsync(new FamilyDetails(menuItem.communityid, menuItem.familyid,menuItem.membername));
        }
        private void SWP_AddEditShop_Invoked(object sender, System.EventArgs e)
        {
            ModelBusinessData menuItem = ((sender as SwipeItem)?.BindingContext as ModelBusinessData);
            Navigation.PushAsync(new BusinessDashboard(menuItem.personid));
        }

    }
}

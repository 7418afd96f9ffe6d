/*
 * Shows the members of one native place, fetched from the server, as a list grouped into families,
 * with a search bar that filters members and rebuilds the groups. LoadData fills the flat
 * ListViewData, and both search handlers rebuild the grouped mListViewData from it, so a search
 * only sees what the last successful load returned. Tapping a member opens PersonDetails if their
 * profile is viewable. The menu item fetches and shows a text panel about the native place. Both
 * network calls show the overlay while they run.
 */
using Community.AppResources;
using Community.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchParivar : ContentPage
    {
        /// <summary>
        /// One FamilyGroup per distinct familyid, each holding that family's members in arrival
        /// order. It is the collection bound as the ListView's ItemsSource.
        /// </summary>
        private ObservableCollection<FamilyGroup> mListViewData = new ObservableCollection<FamilyGroup>();
        /// <summary>
        /// The flat member list from the server. Both search handlers read it, and LoadData
        /// replaces it as a whole on each successful response.
        /// </summary>
        private ObservableCollection<ClsPrivar> ListViewData = new ObservableCollection<ClsPrivar>();
        /// <summary>
        /// Flipped once for each cell coloured in Cell_Appearing, so colours alternate in the order
        /// cells appear rather than by row index.
        /// </summary>
        private bool isRowEven;
        private string mNativeName = "";
        private int mNativeID;
        private int mPersonID;

        public SearchParivar(int _nativeid, string _nativename)
        {
            InitializeComponent();
            mNativeID = _nativeid;
            mNativeName = _nativename;
            if (Device.RuntimePlatform == "Android")
            {
                SearchinListView.HeightRequest = 40;
            }
            // LoadData is async void and is not awaited, so the constructor returns before the
            // list is filled.
            LoadData();
            // Title is restored on every appearance because ListDetail_ItemSelected clears it
            // before pushing the details page.
            Appearing += _Appring;
        }
        void _Appring(object sender, EventArgs e)
        {
            Title = mNativeName;
        }
        void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData is not awaited, so IsBusy turns false once LoadData reaches its first
            // await, not when the data arrives.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                // A member matches if the name contains the text, or the city starts with it, both
                // compared case-insensitively through ToUpper. The profileid must start with the
                // text with case kept. For example, "pu" matches a city "Pune" but not "Jaipur".
                IEnumerable<ClsPrivar> filterlist = ListViewData.Where(x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper())
                || x.cityname.ToUpper().StartsWith(e.NewTextValue.ToUpper())
                || x.profileid.StartsWith(e.NewTextValue));

                mListViewData.Clear();
                foreach (ClsPrivar familydetails in filterlist)
                {
                    // If this family has no group yet, one is created, and its head is taken from
                    // the first matching member. Single then always finds exactly one group,
                    // because groups are only added after this check.
                    if (!mListViewData.Any(familyname => familyname.Familyid == familydetails.familyid))
                    {
                        mListViewData.Add(new FamilyGroup(familydetails.familyid, familydetails.headperson));
                    }
                    mListViewData.Single(familyname => familyname.Familyid == familydetails.familyid)
                                  .Add(familydetails);
                }
                ListDetail.ItemsSource = mListViewData;
            }
            else
            {
                // Empty text rebuilds every group from the full list, which restores the
                // unfiltered view.
                mListViewData.Clear();
                foreach (ClsPrivar familydetails in ListViewData)
                {
                    if (!mListViewData.Any(familyname => familyname.Familyid == familydetails.familyid))
                    {
                        mListViewData.Add(new FamilyGroup(familydetails.familyid, familydetails.headperson));
                    }
                    mListViewData.Single(familyname => familyname.Familyid == familydetails.familyid)
                                  .Add(familydetails);
                }
                ListDetail.ItemsSource = mListViewData;
            }
        }
        void Cell_Appearing(object sender, EventArgs e)
        {
            // Assumes the handler is attached to a ViewCell's Appearing event.
            ViewCell _ViewCell = (ViewCell)sender;
            if (_ViewCell.View != null)
            {
                // Only cells still at the default colour are painted and advance the toggle. A
                // recycled cell that already has a colour keeps it.
                if (_ViewCell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven)
                    {
                        // Colours are hex strings stored under the ListviewEvenRow and
                        // ListviewOddRow keys in the application resources.
                        _ViewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    }
                    else
                    {
                        _ViewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                    }
                    isRowEven = !isRowEven;
                }
            }
        }
        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with null, and this check skips
            // it.
            if (e.SelectedItem != null)
            {
                ClsPrivar _selectedPerson = (ClsPrivar)e.SelectedItem;
                mPersonID = (int)_selectedPerson.personid;
                // If the profile is not viewable, a localized alert is shown instead of
                // navigating.
                if (_selectedPerson.viewprofile)
                {
                    Title = string.Empty;
                    // Passes the selected person's id plus fixed arguments to PersonDetails.
                    Navigation.PushAsync(new PersonDetails(mPersonID, "SRH", false, 0));
                }
                else
                {
                    DisplayAlert("", AppResources.Resources.ERRProfileNotSeenUnmarried, AppResources.Resources.BTNClose);
                }
            }
            // Clearing the selection lets the same row be tapped again.
            ListDetail.SelectedItem = null;
        }
        void OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();
        }
        protected async void LoadData()
        {
            // The overlay is hidden after the try in every case, because the catch swallows all
            // exceptions.
            overlay.IsVisible = true;
            try
            {
                // Cleared first so grouping starts from no groups. If the request fails, the bound
                // list stays empty.
                mListViewData.Clear();
                // Sends the native id, the app language and the logged-in user's id as form
                // fields.
                FormUrlEncodedContent _httpContent = new FormUrlEncodedContent(new[] {
                    new KeyValuePair<string, string>("nativeid", mNativeID.ToString()),
                    new KeyValuePair<string, string>("lang", InitData.AppLanguage),
                    new KeyValuePair<string, string>("personid", InitData.LoginID.ToString())
                });
                HttpResponseMessage _HttpResponse = await InitData.GetDataFromHostUrl(InitData.URL + "searchparivar/native", "Post", _httpContent);
                if (_HttpResponse != null)
                {
                    var content = await _HttpResponse.Content.ReadAsStringAsync();
                    var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ClsPrivar>>(content);
                    // ListViewData stays empty until the first load succeeds. Until then, a
                    // search or empty-text reset shows no members.
                    ListViewData = new ObservableCollection<ClsPrivar>(responseObject);

                    if (ListViewData.Count > 0)
                    {
                        foreach (ClsPrivar familydetails in ListViewData)
                        {
                            if (!mListViewData.Any(familyname => familyname.Familyid == familydetails.familyid))
                            {
                                mListViewData.Add(new FamilyGroup(familydetails.familyid, familydetails.headperson));
                            }
                            mListViewData.Single(familyname => familyname.Familyid == familydetails.familyid)
                                          .Add(familydetails);
                        }
                        ListDetail.ItemsSource = mListViewData;
                    }
                    else
                    {
                        // With no members, the list is unbound rather than bound to an empty group
                        // set.
                        ListDetail.ItemsSource = null;
                    }
                    // Counts members, not families, and ignores any search filter. For example, 12
                    // members in 3 families shows 12.
                    RowCounts.Text = string.Format("{0} {1}", ListViewData.Count(), AppResources.Resources.NoOfRecords);
                }
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }
        void MnuInfo_Clicked(object sender, EventArgs e)
        {
            // The native id is passed as the city id.
            LoadNativeInfo(mNativeID);
        }
        async void LoadNativeInfo(int cityid)
        {
            overlay.IsVisible = true;
            try
            {
                System.Net.Http.HttpClient _httpclient = new HttpClient();
                // Uses its own HttpClient with the city id in the query string and an empty body,
                // instead of going through InitData.GetDataFromHostUrl.
                HttpResponseMessage _HttpResponse = await _httpclient.PostAsync(InitData.URL + "City/GetCityInfo?cityid=" + cityid.ToString(), null);
                var content = await _HttpResponse.Content.ReadAsStringAsync();
                if (content != null && content != "")
                {
                    var responseObject = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Models.ModelNativeMst>>(content);
                    ObservableCollection<Models.ModelNativeMst> resCollection = new ObservableCollection<Models.ModelNativeMst>(responseObject);
                    // Only the first record is used. If the list is empty, the next line throws,
                    // the catch ends the call, and the panel stays hidden.
                    Community.Models.ModelNativeMst _NativeDetails = resCollection.FirstOrDefault();
                    txtNativeInfo.Text = _NativeDetails.cityinfo;
                    View_NativeInfo.IsVisible = true;
                }
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }
        void BtnCloseNativeInfo_Clicked(object sender, EventArgs e)
        {
            View_NativeInfo.IsVisible = false;
        }
        void SearchinListView_SearchButtonPressed(object sender, EventArgs e)
        {
            // Applies the same filter as SearchinListView_TextChanged, but reads the search bar's
            // current text instead of the event arguments.
            if (!string.IsNullOrEmpty(SearchinListView.Text))
            {
                IEnumerable<ClsPrivar> filterlist = ListViewData.Where(x => x.membername.ToUpper().Contains(SearchinListView.Text.ToUpper())
                 || x.cityname.ToUpper().StartsWith(SearchinListView.Text.ToUpper())
                 || x.profileid.StartsWith(SearchinListView.Text));
                mListViewData.Clear();
                foreach (ClsPrivar familydetails in filterlist)
                {
                    if (!mListViewData.Any(familyname => familyname.Familyid == familydetails.familyid))
                    {
                        mListViewData.Add(new FamilyGroup(familydetails.familyid, familydetails.headperson));
                    }
                    mListViewData.Single(familyname => familyname.Familyid == familydetails.familyid)
                                  .Add(familydetails);
                }
                ListDetail.ItemsSource = mListViewData;
            }
            else
            {
                mListViewData.Clear();
                foreach (ClsPrivar familydetails in ListViewData)
                {
                    if (!mListViewData.Any(familyname => familyname.Familyid == familydetails.familyid))
                    {
                        mListViewData.Add(new FamilyGroup(familydetails.familyid, familydetails.headperson));
                    }
                    mListViewData.Single(familyname => familyname.Familyid == familydetails.familyid)
                                  .Add(familydetails);
                }
                ListDetail.ItemsSource = mListViewData;
            }
        }
    }
}

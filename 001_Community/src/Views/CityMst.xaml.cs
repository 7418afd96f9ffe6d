/*
 * Shows an admin screen for listing, searching, adding, editing and deleting the cities of the
 * current community, grouped by country. The constructor starts two independent async loads:
 * LoadData fetches the city records into ListViewData and builds the grouped mListViewData, and
 * LoadPicker fetches the country list and the server's add, edit and delete permissions. Tapping a
 * row copies that record into the AddEdit_Data form and stores its id in mID. Saving, or the
 * floating add button after mID is reset to 0, posts the form through AddUpdateData. Save and
 * delete both reload the list through LoadData afterwards.
 */
using Community.AppResources;
using Community.Controls;
using Community.Models;
using Newtonsoft.Json;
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
    public partial class CityMst : ContentPage
    {
        /// <summary>
        /// Flat list of every city from the last load; search filters from it, so it stays null
        /// until the first load succeeds.
        /// </summary>
        ObservableCollection<ModelCityMst> ListViewData;
        /// <summary>
        /// Countries from LoadPicker, matched by name against the picker's item text to find the
        /// country code and mobile digit count.
        /// </summary>
        ObservableCollection<ClassCountry> ListCountry;

        /// <summary>
        /// Grouped view actually bound to ListDetail; rebuilt in place from ListViewData on every
        /// load and search.
        /// </summary>
        ObservableCollection<CityGroup> mListViewData = new ObservableCollection<CityGroup>();
        /// <summary>
        /// Toggled by each newly coloured cell, so colours alternate in the order cells appear, not
        /// by their index in the data.
        /// </summary>
        bool isRowEven;
        /// <summary>
        /// Id of the record in the form: the selected record's cityid, or 0 after the add button;
        /// sent as cityid on save and tID on delete.
        /// </summary>
        int mID;
        public CityMst()
        {
            InitializeComponent();
            ListDetail.GroupHeaderTemplate = CreateCountryGroupHeaderTemplate();
            ListDetail.ItemTemplate = new DataTemplate(new CityCellTemplate { root = this }.LoadDataTemplate);
            // The help button is only added when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem tblItem = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png"),
                };
                tblItem.Clicked += this.MnuHelp_Clicked;
                ToolbarItems.Add(tblItem);
            }


            // Both loads are async void and not awaited, so they run concurrently and the
            // constructor returns before either finishes.
            LoadData();
            LoadPicker();

            // Default delete visibility by user type; LoadPicker overwrites it from the server's
            // isdelete flag if that call returns data.
            if (InitData.UserType == 0 || InitData.UserType > 1)
            {
                BtnDelete.IsVisible = true;
            }
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem at the end of this handler raises the event again with a null
            // item, which this check ignores; clearing it lets the same row be tapped again.
            if (e.SelectedItem != null)
            {
                Title = "";
                ModelCityMst Datas = (ModelCityMst)e.SelectedItem;

                mID = (int)Datas.cityid;
                cityname.Text = Datas.cityname;
                statename.Text = Datas.statename;
                // Setting the picker index here can raise country_SelectedIndexChanged, which
                // fills countrycode and mobiledigit from the country list; the lines below run
                // afterwards, so the record's own values win.
                ClassCountry selectedCountry = ListCountry?.FirstOrDefault(x => x.country.Equals(Datas.country));
                if (selectedCountry != null)
                {
                    country.SelectedIndex = country.Items.IndexOf(selectedCountry.country);
                }
                countrycode.Text = Datas.countrycode;
                LBLCountryCode.Text = "( " + Datas.countrycode + " )";
                isNative.IsToggled = Datas.isnative;
                isResident.IsToggled = Datas.isresident;
                isSignup.IsToggled = Datas.issignup;
                txtcityinfo.Text = Datas.cityinfo;
                mobiledigit.Text = Datas._mobiledigit.ToString();
                AddEdit_Data.IsVisible = true;
            }
            ListDetail.SelectedItem = null;
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            // mID 0 marks a new record; state, country and country code keep whatever the form
            // held before.
            mID = 0;
            cityname.Text = "";
            txtcityinfo.Text = "";
            // New records default to 10 mobile digits until a country is picked.
            mobiledigit.Text = "10";
            // Only user types 0 and 4 keep the previous native toggle; all others start a new
            // record as non-native.
            if (InitData.UserType != 0 && InitData.UserType != 4)
            {
                isNative.IsToggled = false;
            }
            AddEdit_Data.IsVisible = true;
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        protected async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                var values = new[]
                {
                    new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()),
                };

                var content = new FormUrlEncodedContent(values);

                // Cleared before the request, so a failed request leaves the list empty while the
                // old ItemsSource stays bound.
                mListViewData.Clear();

                var client = new HttpClient();
                var Resultdata = await client.PostAsync(InitData.URL + $"city/GetCity", content);
                var resultContent = await Resultdata.Content.ReadAsStringAsync();
                List<ModelCityMst> jsonResult = JsonConvert.DeserializeObject<List<ModelCityMst>>(resultContent);
                ListViewData = new ObservableCollection<ModelCityMst>(jsonResult);

                // Grouping example: records (India, Pune), (USA, Austin), (India, Delhi) give two
                // groups in first-seen order, India [Pune, Delhi] and USA [Austin].
                if (ListViewData.Count > 0)
                {
                    foreach (ModelCityMst countrydetails in ListViewData)
                    {
                        // A group is added only when none matches, so the Single call below always
                        // finds exactly one.
                        if (!mListViewData.Any(datas => datas.Country == countrydetails.country))
                        {
                            mListViewData.Add(new CityGroup(countrydetails.countrycode, countrydetails.country));
                        }

                        // Adding the data into the group
                        mListViewData.Single(datas => datas.Country == countrydetails.country).Add(countrydetails);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                // Counts all loaded records, not just those shown after a search.
                RowCounts.Text = string.Format("{0} {1}", ListViewData.Count(), AppResources.Resources.NoOfRecords);

            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
        }

        protected async void LoadPicker()
        {
            overlay.IsVisible = true;
            try
            {
                HttpResponseMessage Resultdata = await InitData.GetDataFromHostUrl(InitData.URL + "city/citymasters?loginid=" + InitData.LoginID, "Post", null);
                var resultContent = await Resultdata.Content.ReadAsStringAsync();
                List<ClassMst> jsonResult = JsonConvert.DeserializeObject<List<ClassMst>>(resultContent);
                ObservableCollection<ClassMst> data = new ObservableCollection<ClassMst>(jsonResult);

                // Only the first returned element is used, for both the permission flags and the
                // country list.
                if (data.Count > 0)
                {
                    FloatingActionButton.IsVisible = data[0].isaddedit;
                    isNative.IsEnabled = data[0].nativeedit;
                    BtnDelete.IsVisible = data[0].isdelete;

                    ListCountry = new ObservableCollection<ClassCountry>(data[0].countrys);
                    if (ListCountry.Count > 0)
                    {
                        country.ItemsSource = ListCountry;
                    }
                    else
                    {
                        country.ItemsSource = null;
                    }
                }
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell viewCell = (ViewCell)sender;

            // Cells whose view already has a colour are skipped, so re-appearing cells keep their
            // colour and do not flip isRowEven.
            if (viewCell.View != null)
            {
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    viewCell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
            }
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            // Despite its name, set to true when any check fails, and the save goes ahead only
            // while it stays false.
            bool isvalid = false;
            String errormsg = "";

            // City names need at least three characters, e.g. "Pu" is rejected and focus returns
            // to the field.
            if (string.IsNullOrEmpty(cityname.Text) || cityname.Text.Length < 3)
            {
                isvalid = true;
                cityname.Focus();
            }

            if (string.IsNullOrEmpty(statename.Text))
            {
                isvalid = true;
            }

            // Index 0, the first picker entry, is treated like no selection (-1), so it cannot be
            // saved.
            if (country.SelectedIndex <= 0)
            {
                isvalid = true;
            }

            if (string.IsNullOrEmpty(countrycode.Text))
            {
                isvalid = true;
            }

            if (isvalid == false)
            {
                AddUpdateData();
                AddEdit_Data.IsVisible = false;
            }
            else
            {
                if (errormsg != "")
                {
                    DisplayAlert("Error", errormsg, AppResources.Resources.Ok);
                }
            }
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing before the first successful load does nothing.
            if (ListViewData == null)
            {
                return;
            }
            // Empty search text rebuilds the groups from every record, the same way LoadData does.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                mListViewData.Clear();

                foreach (ModelCityMst countrydetails in ListViewData)
                {
                    if (!mListViewData.Any(datas => datas.Country == countrydetails.country))
                    {
                        mListViewData.Add(new CityGroup(countrydetails.countrycode, countrydetails.country));
                    }

                    // Adding the data into the group
                    mListViewData.Single(datas => datas.Country == countrydetails.country).Add(countrydetails);
                }
                ListDetail.ItemsSource = mListViewData;
            }
            else
            {
                // Case-insensitive substring match on city name, e.g. "pu" matches "Pune" because
                // both are compared in upper case.
                IEnumerable<ModelCityMst> filteredData = ListViewData.Where(x => x.cityname.ToUpper().Contains(e.NewTextValue.ToUpper()));

                mListViewData.Clear();

                foreach (ModelCityMst countrydetails in filteredData)
                {
                    if (!mListViewData.Any(datas => datas.Country == countrydetails.country))
                    {
                        mListViewData.Add(new CityGroup(countrydetails.countrycode, countrydetails.country));
                    }

                    // Adding the data into the group
                    mListViewData.Single(datas => datas.Country == countrydetails.country).Add(countrydetails);
                }
                ListDetail.ItemsSource = mListViewData;
            }
        }

        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                // The country is sent by its picker text, not its index.
                string selectedcountry = country.Items[country.SelectedIndex].ToString();

                // Booleans go as "True"/"False" from bool.ToString; mobiledigit is sent as typed,
                // without a numeric check.
                var values = new[]
                {
                    new KeyValuePair<string, string>("cityid", mID.ToString()),
                    new KeyValuePair<string, string>("cityname", cityname.Text),
                    new KeyValuePair<string, string>("statename", statename.Text),
                    new KeyValuePair<string, string>("country", selectedcountry),
                    new KeyValuePair<string, string>("countrycode", countrycode.Text),
                    new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()),
                    new KeyValuePair<string, string>("isnative", isNative.IsToggled.ToString()),
                    new KeyValuePair<string, string>("isresident", isResident.IsToggled.ToString()),
                    new KeyValuePair<string, string>("issignup", isSignup.IsToggled.ToString()),
                    new KeyValuePair<string, string>("cityinfo", txtcityinfo.Text),
                    new KeyValuePair<string, string>("mobiledigit", mobiledigit.Text),
                };

                var content = new FormUrlEncodedContent(values);

                var client = new HttpClient();
                var Resultdata = await client.PostAsync(InitData.URL + "city", content);
                var resultContent = await Resultdata.Content.ReadAsStringAsync();

                // LoadData is async void and not awaited, so the list refreshes in the background
                // while the server's reply is shown.
                LoadData();
                overlay.IsVisible = false;
                // Any non-empty server response body is shown to the user as-is.
                if (resultContent != "")
                {
                    await DisplayAlert("Title", resultContent, "Ok");
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, AppResources.Resources.Ok);
            }
        }

        /// <summary>
        /// Deletes whatever record mID holds, with no confirmation prompt.
        /// </summary>
        private void BtnDelete_Clicked(object sender, EventArgs e)
        {
            DeleteRecord();
        }

        protected async void DeleteRecord()
        {
            try
            {
                overlay.IsVisible = true;
                var client = new HttpClient();
                // The id goes in the query string of a GET request, not in a form body like the
                // save.
                var Resultdata = await client.GetAsync(InitData.URL + "city/delete?tID=" + mID);
                var resultContent = await Resultdata.Content.ReadAsStringAsync();

                LoadData();
                overlay.IsVisible = false;

                // The server's response text is shown, even when it is empty, before the form
                // closes.
                await DisplayAlert("", resultContent, "Ok");
                AddEdit_Data.IsVisible = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, AppResources.Resources.Ok);
            }
        }

        /// <summary>
        /// View_CityInfo is a panel shown over the form and hidden again by the OK button below.
        /// </summary>
        private void BtnCityInfo_Clicked(object sender, EventArgs e)
        {
            View_CityInfo.IsVisible = true;
        }

        private void BtnOkCityInfo_Clicked(object sender, EventArgs e)
        {
            View_CityInfo.IsVisible = false;
        }

        /// <summary>
        /// Looks up the selected country by name and copies its country code (as plain text and as
        /// "( code )") and its mobile digit count into the form.
        /// </summary>
        private void country_SelectedIndexChanged(object sender, EventArgs e)
        {
            countrycode.Text = ListCountry.FirstOrDefault(x => x.country.Equals(country.Items[country.SelectedIndex])).countrycode;
            LBLCountryCode.Text = "( " + ListCountry.FirstOrDefault(x => x.country.Equals(country.Items[country.SelectedIndex])).countrycode + " )";
            mobiledigit.Text = ListCountry.FirstOrDefault(x => x.country.Equals(country.Items[country.SelectedIndex])).mobiledigit;
        }
        void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // Opens the help page for this screen in the app's web view, passing the current app
            // language as a query parameter.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/citymaster?language=" + InitData.AppLanguage));
        }
    }
}

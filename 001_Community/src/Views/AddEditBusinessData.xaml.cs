/*
 * Lets a person create, edit or delete their business listing within a community. The constructor
 * stores the person and community ids and starts LoadPickerData, which fetches the city, category
 * and selling-area lists from the server and then calls LoadData to fill the form from the
 * person's first existing business row. Saving validates the inputs and posts form-encoded fields
 * to Business/Data, while deleting posts mBusinessID to Business/DataDelete. Picker choices are
 * turned back into ids by matching the displayed name against the loaded collections, so those
 * collections must be filled before LoadData or a save runs.
 */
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
    public partial class AddEditBusinessData : ContentPage
    {
        /// <summary>
        /// Backs PicCity; a save matches the selected city name against this list to find its
        /// cityid, and LoadData uses it the other way to select a city.
        /// </summary>
        ObservableCollection<ClassCityMst> PickerDatas_City;
        /// <summary>
        /// Backs PicCategory and resolves category names to categoryid and back, in the same way as
        /// the city list.
        /// </summary>
        ObservableCollection<ModelBusinessCategory> PickerDatas_Category;
        /// <summary>
        /// Selling-area names in the same order as the PicSellingArea items, so a position in this
        /// list is also a picker index.
        /// </summary>
        ObservableCollection<modelBusinessCity> ListBusinessCityData;
        /// <summary>
        /// mID is the person id and mCommunityID the community id; mBusinessID stays 0 until
        /// LoadData finds a row, and it is sent as "id" on save and as "tID" on delete.
        /// </summary>
        int mID = 0, mBusinessID = 0, mCommunityID;

        public AddEditBusinessData(int PersonID, int CommunityID)
        {
            // LoadPickerData is async void, so the constructor returns before any server data
            // arrives.
            InitializeComponent();
            mID = PersonID;
            mCommunityID = CommunityID;
            LoadPickerData();
        }

        // Check for Validation then AddorUpdate
        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            // rval becomes true on any failed check; every check still runs, so all invalid fields
            // are marked red at once instead of only the first.
            bool rval = false;
            if (PicCategory.SelectedIndex < 0)
            {
                rval = true;
                DisplayAlert("Error", "Select Business Category", "Close");
            }
            if (PicCity.SelectedIndex < 0)
            {
                rval = true;
                DisplayAlert("Error", "Select City", "Close");
            }

            if (string.IsNullOrEmpty(businessname.Text))
            {
                rval = true;
                businessname.BackgroundColor = Color.Red;
                businessname.TextColor = Color.White;
            }
            // The description and the address each need at least 10 characters (for example "Shop"
            // has 4 and fails), and the area needs at least 3.
            if (string.IsNullOrEmpty(description.Text) || description.Text.Length < 10)
            {
                rval = true;
                description.BackgroundColor = Color.Red;
                description.TextColor = Color.White;
            }
            if (string.IsNullOrEmpty(businessaddress.Text) || businessaddress.Text.Length < 10)
            {
                rval = true;
                businessaddress.BackgroundColor = Color.Red;
                businessaddress.TextColor = Color.White;
            }
            if (string.IsNullOrEmpty(businessarea.Text) || businessarea.Text.Length < 3)
            {
                rval = true;
                businessarea.BackgroundColor = Color.Red;
                businessarea.TextColor = Color.White;
            }
            // The request is made only when every check passed.
            if (rval == false)
            {
                AddUpdateData();
            }
        }

        // Save or Update
        protected async void AddUpdateData()
        {
            try
            {
                // The overlay hides the form while the request is in flight and is hidden again on
                // both the success and error paths.
                overlay.IsVisible = true;
                // If no loaded city or category has the selected name, FirstOrDefault gives null
                // and the cast throws; the catch below then shows the message.
                int cityID = (int)PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(PicCity.Items[PicCity.SelectedIndex].ToString())).cityid;
                int categoryID = (int)PickerDatas_Category.FirstOrDefault(x => x.categoryname.Equals(PicCategory.Items[PicCategory.SelectedIndex].ToString())).categoryid;
                var values = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("id", mBusinessID.ToString()),
                    new KeyValuePair<string, string>("personid",mID.ToString()),
                    new KeyValuePair<string, string>("categoryid", categoryID.ToString()),
                    new KeyValuePair<string, string>("communityid", mCommunityID.ToString()),
                    new KeyValuePair<string, string>("businessname", businessname.Text),
                    new KeyValuePair<string, string>("description", description.Text),
                    new KeyValuePair<string, string>("businessaddress", businessaddress.Text),
                    new KeyValuePair<string, string>("businessarea", businessarea.Text),
                    new KeyValuePair<string, string>("gstno", txtGSTNO.Text),
                    new KeyValuePair<string, string>("sellingarea", PicSellingArea.Text),
                    new KeyValuePair<string, string>("cityid",cityID.ToString()),
                    new KeyValuePair<string, string>("createby", InitData.LoginID.ToString()),
                });
                var client = new HttpClient();
                // The reply body is shown as the message when it is not empty, and the page closes
                // after any reply without looking at the status code.
                var response = await client.PostAsync(InitData.URL + "Business/Data", values);
                var jsonResult = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                if (jsonResult != "")
                {
                    await DisplayAlert("Message", jsonResult, "Ok");
                }
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
        }

        // Delete
        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                overlay.IsVisible = true;
                var client = new HttpClient();
                // The id goes in the query string and the request has no body; with no loaded
                // record, mBusinessID is still 0.
                var response = await client.PostAsync(InitData.URL + "Business/DataDelete?tID=" + mBusinessID.ToString(), null);
                var jsonResult = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                await DisplayAlert("", jsonResult, "Ok");
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                // IsBusy is cleared only on this error path.
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
        }

        // Page Close
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            // Closes the page without saving; edits that have not been posted are lost.
            Navigation.PopAsync();
        }

        // Get Bussiness Data
        public async void LoadData()
        {
            // Clearing the category first means a person with no business row is left with no
            // category selected.
            PicCategory.SelectedIndex = -1;
            overlay.IsVisible = true;
            try
            {
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "searchparivar/getbusiness?personid=" + mID.ToString(), null);
                var jsonResult = await response.Content.ReadAsStringAsync();
                // The reply is read as a list, but only its first row is used to fill the form.
                var mSearchRows = new ObservableCollection<ModelBusinessData>(JsonConvert.DeserializeObject<List<ModelBusinessData>>(jsonResult));

                if (mSearchRows.Count > 0)
                {
                    ModelBusinessData SearchRows = mSearchRows.FirstOrDefault();
                    // The read-only summary section is shown only when a business row exists.
                    Stk_View.IsVisible = true;
                    mBusinessID = SearchRows.id;
                    businessname.Text = SearchRows.businessname;
                    description.Text = SearchRows.description;
                    businessaddress.Text = SearchRows.businessaddress;
                    businessarea.Text = SearchRows.businessarea;
                    // IndexOf gives -1, which means no selection, when the name is not among the
                    // picker items; a category id missing from the loaded list makes
                    // FirstOrDefault return null and throws into the catch.
                    PicCategory.SelectedIndex = PicCategory.Items.IndexOf(PickerDatas_Category.FirstOrDefault(x => x.categoryid.Equals(Convert.ToInt32(SearchRows.categoryid))).categoryname.ToString());
                    PicCity.SelectedIndex = PicCity.Items.IndexOf(PickerDatas_City.FirstOrDefault(x => x.cityid.Equals(Convert.ToInt32(SearchRows.cityid))).cityname.ToString());
                    Title = SearchRows.businessname;
                    LBLbusinesscategory.Text = PickerDatas_Category.FirstOrDefault(x => x.categoryid.Equals(Convert.ToInt32(SearchRows.categoryid))).categoryname.ToString();
                    LBLdescription.Text = SearchRows.description;
                    // The summary address joins the street, the area and the city name with line
                    // breaks.
                    LBLbusinessaddress.Text = SearchRows.businessaddress + "\n" + SearchRows.businessarea + "\n" + PickerDatas_City.FirstOrDefault(x => x.cityid.Equals(Convert.ToInt32(SearchRows.cityid))).cityname.ToString();
                    txtGSTNO.Text = SearchRows.gstno ?? "";
                    // A null selling area defaults to "All", so the loop below selects the "All"
                    // entry.
                    PicSellingArea.Text = SearchRows.sellingarea ?? "All";
                    var cnt = 0;
                    // An entry is selected when its name is found anywhere inside the saved text;
                    // cnt stays in step with the picker indices because both come from the same
                    // list order.
                    foreach (var row in ListBusinessCityData)
                    {
                        if (PicSellingArea.Text.Contains(row.cityname))
                        {
                            PicSellingArea.SelectedIndices.Add(cnt);
                        }
                        cnt++;
                    }
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
                // A load failure closes the page after the alert.
                await Navigation.PopAsync();
            }
            // Runs after both the success and the error paths.
            overlay.IsVisible = false;
        }

        // Remove Red Color when Entry type is changed
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((Entry)sender).BackgroundColor = (Color)Application.Current.Resources["EditBackground"];
            ((Entry)sender).TextColor = (Color)Application.Current.Resources["EditTextColor"];
        }
        /// <summary>
        /// The same reset as Entry_TextChanged, for Editor controls.
        /// </summary>
        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((Editor)sender).BackgroundColor = (Color)Application.Current.Resources["EditBackground"];
            ((Editor)sender).TextColor = (Color)Application.Current.Resources["EditTextColor"];
        }

        // Get Picker Data
        private async void LoadPickerData()
        {
            // Three separate try blocks, so one failed fetch does not stop the others; a city
            // failure leaves an empty list and shows an alert, while category and selling-area
            // failures are silently skipped.
            overlay.IsVisible = true;
            try
            {
                var clientCity = new HttpClient();
                var responseCity = await clientCity.PostAsync(InitData.URL + "city/resident?communityid=" + mCommunityID.ToString(), null);
                var jsonResultCity = await responseCity.Content.ReadAsStringAsync();
                List<ClassCityMst> rateResult = JsonConvert.DeserializeObject<List<ClassCityMst>>(jsonResultCity);
                // ItemsSource is set only when rows came back, so an empty reply leaves the picker
                // as it was.
                PickerDatas_City = new ObservableCollection<ClassCityMst>(rateResult);
                if (PickerDatas_City.Count > 0)
                {
                    PicCity.ItemsSource = PickerDatas_City;
                }
            }
            catch (Exception ex)
            {
                PickerDatas_City = new ObservableCollection<ClassCityMst>();
                await DisplayAlert("Error", ex.Message, "Close");
            }
            try
            {
                var clientBusiness = new HttpClient();
                var responseBusiness = await clientBusiness.PostAsync(InitData.URL + "Business?communityid=" + mCommunityID.ToString(), null);
                var jsonResultBusiness = await responseBusiness.Content.ReadAsStringAsync();
                List<ModelBusinessCategory> Result = JsonConvert.DeserializeObject<List<ModelBusinessCategory>>(jsonResultBusiness);
                PickerDatas_Category = new ObservableCollection<ModelBusinessCategory>(Result);
                if (PickerDatas_Category.Count > 0)
                {
                    PicCategory.ItemsSource = PickerDatas_Category;
                }
            }
            catch (Exception ex)
            {
            }
            try
            {
                var clientBusiness = new HttpClient();
                var responseBusiness = await clientBusiness.PostAsync(InitData.URL + "business/GetBusinessCityNames?personid=" + mID, null);
                var jsonResultBusiness = await responseBusiness.Content.ReadAsStringAsync();
                List<modelBusinessCity> Result = JsonConvert.DeserializeObject<List<modelBusinessCity>>(jsonResultBusiness);
                ListBusinessCityData = new ObservableCollection<modelBusinessCity>(Result);
                // Builds the display names in server order and preselects every entry named "All"
                // by its index; for example, with ["All","Pune"] index 0 is selected.
                var Count = 0;
                List<int> ListSelection = new List<int>();
                var Arr = new List<string>();
                foreach (var row in ListBusinessCityData)
                {
                    Arr.Add(row.cityname);
                    if (row.cityname == "All")
                    {
                        ListSelection.Add(Count);
                    }
                    Count++;
                }
                PicSellingArea.ItemsSource = Arr;
                // Replaces any earlier selection with the default "All" selection.
                PicSellingArea.SelectedIndices = ListSelection;
            }
            catch (Exception ex)
            {
            }
            // Must run after the three lists are filled, since LoadData looks up names in them; it
            // is not awaited, so the next line can hide the overlay before LoadData finishes, and
            // LoadData then hides it itself at its end.
            LoadData();
            overlay.IsVisible = false;
        }

        /// <summary>
        /// When the text splits on commas into more than one part, such as "All,Pune", the "All"
        /// index is deselected so that picking specific cities drops the catch-all choice; one part
        /// alone, even "All", is left as it is.
        /// </summary>
        private void PicSellingArea_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (PicSellingArea.Text.Split(",").Count() > 1)
            {
                var Count = 0;
                foreach (var row in ListBusinessCityData)
                {
                    if (row.cityname == "All")
                    {
                        PicSellingArea.SelectedIndices.Remove(Count);
                    }
                    Count++;
                }
            }
        }
    }
}

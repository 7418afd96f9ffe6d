/*
 * A Xamarin.Forms page that fetches members' names from the server, lets the user search them and
 * edit a chosen member's name as three parts, then posts the result back. LoadData posts the
 * community and login ids, turns the JSON reply into the flat ListViewData list, and groups it
 * into mListViewData for the grouped list view. Selecting a row fills the edit panel and stores
 * the person id, translate service and target language. Leaving a name field translates the
 * fields, and Save checks their lengths before AddUpdateData posts the joined name.
 */
using System.Collections.ObjectModel;
using Community.AppResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Text.RegularExpressions;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnglishNames : ContentPage
    {
        /// <summary>
        /// Grouped source for the list view, one group per community full name, rebuilt on every
        /// load.
        /// </summary>
        ObservableCollection<EnglishNameGroup> mListViewData = new ObservableCollection<EnglishNameGroup>();
        /// <summary>
        /// Flat list from the last successful load; it stays null until one succeeds, and search
        /// does nothing while it is null.
        /// </summary>
        ObservableCollection<ModelEnglishName> ListViewData;
        /// <summary>
        /// Set from the selected row; mPersonID identifies whose name AddUpdateData updates.
        /// </summary>
        int mPersonID, mCommunityid;
        /// <summary>
        /// Set from the selected row; translateservice picks the branch in membername_Unfocused and
        /// translate_to is the language sent with each translation.
        /// </summary>
        string translateservice = "", translate_to = "";

        public ListEnglishNames()
        {
            InitializeComponent();
            BindingContext = this;
            // Title is set again each time the page appears, which restores it after
            // SWP_Family_Invoked clears it for navigation.
            Appearing += _Appring;

            if (Device.RuntimePlatform == "Android")
            {
                SearchinListView.HeightRequest = 40;
            }
            // LoadData is async void, so the constructor returns before the data arrives; the
            // overlay covers the page meanwhile.
            LoadData();
        }

        private void _Appring(object sender, System.EventArgs e)
        {
            Title = "Name in English";
        }

        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var item = e.SelectedItem;
                // The member name is split on single spaces into at most three parts, so "A B C D"
                // gives first A, middle B and last C, with D dropped, while "A" leaves middle and
                // last empty.
                ModelEnglishName listdata = (ModelEnglishName)e.SelectedItem;
                mPersonID = (int)listdata.personid;
                lblMemberName.Text = listdata.membername;
                string[] Pname = listdata.membername.Split(" ");
                firstname.Text = Pname[0] ?? "";
                midname.Text = "";
                lastname.Text = "";
                if (Pname.Count() >= 2)
                {
                    midname.Text = Pname[1] ?? "";
                }
                if (Pname.Count() >= 3)
                {
                    lastname.Text = Pname[2] ?? "";
                }
                mCommunityid = listdata.communityid;
                translateservice = listdata.translateservice;
                translate_to = listdata.communitylanguage;
                // The edit panel opens already filled, with the cursor in the first-name field.
                AddEdit_Data.IsVisible = true;
                firstname.Focus();
            }
            // Clearing the selection lets the same row be picked again; the resulting null
            // selection is ignored by the guard above.
            ListDetail.SelectedItem = null;
        }

        void ListDetail_Refreshing(object sender, System.EventArgs e)
        {
            IsBusy = true;
            // Pull-to-refresh reloads the whole list from the server.
            LoadData();
            IsBusy = false;
        }

        protected async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                // Old groups are removed before the request, so a failed request leaves the
                // grouped list empty.
                mListViewData.Clear();
                FormUrlEncodedContent content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()),
                    new KeyValuePair<string, string>("loginid", InitData.LoginID.ToString())
                });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Misc/GetEnglishName", content);
                string s = await response.Content.ReadAsStringAsync();
                // An empty reply clears the list and shows a count of zero.
                if (s != "" && s != null)
                {
                    List<ModelEnglishName> _v = JsonConvert.DeserializeObject<List<ModelEnglishName>>(s);
                    this.ListViewData = new ObservableCollection<ModelEnglishName>(_v);
                    foreach (ModelEnglishName details in ListViewData)
                    {
                        // Groups keep the order in which each community name first appears; items
                        // X, Y, X give group X with two rows, then Y with one.
                        if (!mListViewData.Any(Group => Group.CommunityName == details.communityfullname))
                        {
                            mListViewData.Add(new EnglishNameGroup(details.communityfullname));
                        }
                        // Single finds exactly one match here because the group was created just
                        // above if it was missing.
                        mListViewData.Single(SignUpGroup => SignUpGroup.CommunityName == details.communityfullname).Add(details);
                    }
                    // Setting ItemsSource to null first makes the list view bind the rebuilt
                    // collection afresh.
                    ListDetail.ItemsSource = null;
                    ListDetail.ItemsSource = mListViewData;
                    // The count shown is the number of members, not the number of groups.
                    RecordCount.Text = $"{AppResources.Resources.NoOfRecords} {ListViewData.Count()}";
                }
                else
                {
                    ListDetail.ItemsSource = null;
                    RecordCount.Text = $"{AppResources.Resources.NoOfRecords} 0";
                }
            }
            catch (System.Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            // The overlay is hidden after both success and failure.
            overlay.IsVisible = false;
        }

        void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            int iCount = 0;
            if (ListViewData == null) return;
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                ListDetail.ItemsSource = mListViewData;
                iCount = ListViewData.Count();
            }
            else
            {
                // Member names match as a substring, ignoring case, so "ra" finds "Ravi Kumar";
                // native name and city must match the whole text exactly, case included. Results
                // show as a flat list, without groups.
                var _smembers = ListViewData
                    .Where(x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()) || x.nativename.Equals(e.NewTextValue) || x.cityname.Equals(e.NewTextValue));
                ListDetail.ItemsSource = _smembers;
                // The query is lazy, so Count runs the filter again over ListViewData.
                iCount = _smembers.Count();
            }
            RecordCount.Text = $"{AppResources.Resources.NoOfRecords} {iCount}";
        }

        private void BtnSave_Clicked(object sender, System.EventArgs e)
        {
            // Checks run in order and the first failure stops the save; lengths are counted before
            // trimming, with minimums of 3, 5 and 3.
            if (string.IsNullOrEmpty(firstname.Text) || firstname.Text.Length < 3)
            {
                DisplayAlert("Error", "Atleast 3 Character Name Required", AppResources.Resources.Ok);
                return;
            }
            if (string.IsNullOrEmpty(midname.Text) || midname.Text.Length < 5)
            {
                DisplayAlert("Error", "Atleast 5 Character Mid Name Required", AppResources.Resources.Ok);
                return;
            }
            if (string.IsNullOrEmpty(lastname.Text) || lastname.Text.Length < 3)
            {
                DisplayAlert("Error", "Atleast 3 Character Last Name Required", AppResources.Resources.Ok);
                return;
            }
            AddUpdateData();
        }

        private void BtnClose_Clicked(object sender, System.EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                // The three fields are trimmed and joined with single spaces into one name.
                FormUrlEncodedContent content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("personid", mPersonID.ToString()),
                    new KeyValuePair<string, string>("membername", firstname.Text.Trim() + " " + midname.Text.Trim() + " " + lastname.Text.Trim()),
                    new KeyValuePair<string, string>("update_by",  InitData.LoginID.ToString())
                });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "FamilyDetails/UpdateMemberName", content);
                string s = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;

                // The list is reloaded only when the user type is neither 0 nor 4.
                if (InitData.UserType != 0 && InitData.UserType != 4)
                {
                    LoadData();
                }
                // Any non-empty server reply is shown to the user as a message.
                if (s != "")
                {
                    await DisplayAlert("Message", s, "Ok");
                }
            }
            catch (System.Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
            // The edit panel closes whether the update succeeded or failed.
            AddEdit_Data.IsVisible = false;
        }

        private async void membername_Unfocused(object sender, FocusEventArgs e)
        {
            // With GOOGLE each non-empty field is translated on its own; otherwise the whole name
            // goes to the server in one request and the reply is split back into fields.
            if (translateservice == "GOOGLE")
            {
                if (!string.IsNullOrEmpty(firstname.Text))
                {
                    firstname.Text = InitData.Translate(firstname.Text, translate_to);
                }
                if (!string.IsNullOrEmpty(midname.Text))
                {
                    midname.Text = InitData.Translate(midname.Text, translate_to);
                }
                if (!string.IsNullOrEmpty(lastname.Text))
                {
                    lastname.Text = InitData.Translate(lastname.Text, translate_to);
                }
            }
            else
            {
                try
                {
                    FormUrlEncodedContent content = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("translate_to", translate_to),
                        new KeyValuePair<string, string>("text", firstname.Text?.Trim() + " " + midname.Text?.Trim() + " " + lastname.Text?.Trim())
                    });
                    overlay.IsVisible = true;
                    HttpClient client = new HttpClient();
                    var response = await client.PostAsync(InitData.URL + "MicrosoftApi/Translate", content);
                    var result = await response.Content.ReadAsStringAsync();
                    // If the reply has fewer than three words, the fields past them keep their old
                    // text; "A B" sets first and middle and leaves last unchanged.
                    string[] translated_result = result.Split(" ");
                    firstname.Text = translated_result[0] ?? "";
                    if (translated_result.Count() >= 2)
                    {
                        midname.Text = translated_result[1] ?? "";
                    }
                    if (translated_result.Count() >= 3)
                    {
                        lastname.Text = translated_result[2] ?? "";
                    }
                    overlay.IsVisible = false;
                }
                catch (System.Exception ex)
                {
                    overlay.IsVisible = false;
                    await DisplayAlert("Error", ex.Message, "Close");
                }
            }
        }

        private void SWP_Family_Invoked(object sender, System.EventArgs e)
        {
            // The swipe item's BindingContext is the row it belongs to.
            ModelEnglishName _lvd = (sender as SwipeItem).BindingContext as ModelEnglishName;
            // The title is cleared before moving to the family page, and _Appring sets it again
            // when this page reappears.
            Title = "";
            Navigation.PushAsync(new ViewFamilyDetails(_lvd.communityid, (int)_lvd.familyid, _lvd.membername));
        }

        void not_validate_space_TextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                // Only the last typed character is tested; if it is one of these punctuation marks
                // or whitespace, it is removed, so typing "Ram " leaves "Ram". Setting Text raises
                // TextChanged again with the shortened value.
                Regex reg = new Regex(@"^[<>^`~.,+_\s\-]+$");
                bool containsSpcialChars = reg.IsMatch(args.NewTextValue.Substring(args.NewTextValue.Length - 1, 1));
                ((Entry)sender).Text = !containsSpcialChars ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
                ((Entry)sender).BackgroundColor = (Color)Application.Current.Resources["EditBackground"];
                ((Entry)sender).TextColor = (Color)Application.Current.Resources["EditTextColor"];
            }
        }
    }
}

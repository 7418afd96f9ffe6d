/*
 * Shows the job postings fetched from the server as a list. Users can add, edit or delete postings
 * through an overlay form, and postings they may not edit open in a read-only detail panel. The
 * constructor starts loading the city and category pickers and the user's profile, and the profile
 * decides whether the floating add button appears; the list itself reloads every time the page
 * appears. Selecting a row opens either the form or the panel, depending on community, creator and
 * user type. The handlers share mJobsID, which is empty for a new posting and holds the selected
 * job's id for save, delete and view logging.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Community.Controls;
using Community.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Jobs : ContentPage
    {
        /// <summary>
        /// Id of the posting the form or panel refers to. AddUpdateData, BtnDelete_Clicked and
        /// AddJobsViewLogs all send whatever value is held here, and an empty value makes the save
        /// send a new posting.
        /// </summary>
        string mJobsID = "";
        /// <summary>
        /// Zebra toggle that flips each time a cell is coloured, so colours follow the order in
        /// which cells appear rather than their index in the list.
        /// </summary>
        private bool isRowEven;
        /// <summary>
        /// Kept so the title can be set again on every Appearing.
        /// </summary>
        private string mTitle = "";
        #region --- Constructor ---
        public Jobs(string PageTitle)
        {
            InitializeComponent();
            // Each cell is built from JobCellTemplate, which receives this page as root.
            ListDetail.ItemTemplate = new DataTemplate(new JobCellTemplate { root = this }.LoadDataTemplate);
            mTitle = PageTitle;
            // Appearing fires on the first show and on every return to the page, so the list is
            // fetched again each time, not once per instance.
            this.Appearing += _Appring;
            // The help toolbar item is added only when a help address is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem MnuHelp = new ToolbarItem()
               {
                   IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
               };
                MnuHelp.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(MnuHelp);
            }
            // Pickers and profile load once per page instance; the call is async void, so the
            // constructor returns before they arrive.
            LoadPickerData();
            InitData.AddsOnThisPage = true;
        }

        private void _Appring(object sender, EventArgs e)
        {
            Title = mTitle;
            LoadData();
        }
        #endregion

        //Zebra 
        #region --- Even Odd Row ---
        private void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            // Only cells still at the default background are coloured, so a cell that appears
            // again keeps its colour and does not flip isRowEven a second time.
            if ((viewCell.View != null) && (viewCell.View.BackgroundColor == Color.Default))
            {
                // isRowEven starts false, so the first coloured cell gets ListviewEvenRow, the
                // second ListviewOddRow, and so on. Both resources must hold hex colour strings
                // for Color.FromHex.
                viewCell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                isRowEven = !isRowEven;
            }
        }
        #endregion

        #region --- Floating Button ---
        /// <summary>
        /// Opens the form in add mode. Clearing mJobsID makes the save create a new posting, and
        /// the delete button is hidden because nothing exists yet to delete.
        /// </summary>
        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            mJobsID = "";
            txtcompname.Text = ""; txtcompaddress.Text = ""; txtemailid.Text = "";
            txtrequirement.Text = "";
            // The last date cannot be earlier than today and defaults to 15 days ahead, e.g. day 1
            // gives day 16.
            Piclastdate.MinimumDate = DateTime.Today.Date;
            Piclastdate.Date = DateTime.Today.Date.AddDays(15);
            txtviewcounts.Text = "";
            // Index 0 preselects the first loaded city and category.
            cityname.SelectedIndex = 0;
            categoryname.SelectedIndex = 0;
            BtnDelete.IsVisible = false;
            AddEdit_Data.IsVisible = true;
        }
        #endregion

        #region --- Load Data ---
        /// <summary>
        /// Fetches the user's postings and rebinds the list while the overlay covers the page.
        /// </summary>
        async private void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                // The person id goes both in the form body and in the query string of the request
                // below.
                var content = new FormUrlEncodedContent(new[]{
                new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
            });
                var clientp = new HttpClient();
                var responsep = await clientp.PostAsync(InitData.URL + "Jobs/GetList?personid=" + InitData.LoginID, content);
                var resultp = await responsep.Content.ReadAsStringAsync();
                var DataList = JsonConvert.DeserializeObject<List<ModelJobs>>(resultp);
                ObservableCollection<ModelJobs> BillRecords = new ObservableCollection<ModelJobs>(DataList);
                // An empty result sets ItemsSource to null rather than binding an empty
                // collection.
                if (BillRecords.Count > 0)
                {
                    ListDetail.ItemsSource = BillRecords;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }

                // For example, 3 postings give "3 " followed by the NoOfRecords resource text.
                RecordCount.Text = string.Format("{0} {1}", BillRecords.Count(), AppResources.Resources.NoOfRecords);
            }
            catch (Exception ex)
            {
                // Any failure here clears the list, whether it is a network error, a body that is
                // not a JSON list, or a null result.
                ListDetail.ItemsSource = null;
            }
            overlay.IsVisible = false;
        }
        private ObservableCollection<Models.ModelCityMst> PickerDatas_City;
        private ObservableCollection<ModelJobsCategory> PickerDatas_Category;
        /// <summary>
        /// Makes three requests in order: cities, categories, then the profile. Each has its own
        /// try, so a failure in one does not stop the next. The overlay is hidden only after all
        /// three finish.
        /// </summary>
        async private void LoadPickerData()
        {
            overlay.IsVisible = true;
            try
            {
                var clientc = new HttpClient();
                // Cities are requested for the current community only.
                var responsec = await clientc.PostAsync(InitData.URL + "city/resident?communityid=" + InitData.CommunityID, null);
                var resultc = await responsec.Content.ReadAsStringAsync();
                var DataListMS = JsonConvert.DeserializeObject<List<Community.Models.ModelCityMst>>(resultc);
                PickerDatas_City = new ObservableCollection<Models.ModelCityMst>(DataListMS);

                // When the list is empty, the picker keeps whatever items it had before.
                if (PickerDatas_City.Count > 0)
                {
                    cityname.ItemsSource = PickerDatas_City;
                }
            }
            catch (Exception ex)
            {
            }
            //------------------------- JOB CATEGORY ------------- 
            try
            {
                var clientc = new HttpClient();
                var responsec = await clientc.PostAsync(InitData.URL + "jobs/category", null);
                var resultc = await responsec.Content.ReadAsStringAsync();
                var DataListMS = JsonConvert.DeserializeObject<List<ModelJobsCategory>>(resultc);
                PickerDatas_Category = new ObservableCollection<ModelJobsCategory>(DataListMS);

                if (PickerDatas_Category.Count > 0)
                {
                    categoryname.ItemsSource = PickerDatas_Category;
                }
            }
            catch (Exception ex)
            {
            }
            try
            {
                var clientc = new HttpClient();
                // Asks for the logged-in user's own profile, with that user also given as the
                // viewer.
                var content = new FormUrlEncodedContent(new[]{
                new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
                new KeyValuePair<string, string>("viewby", InitData.LoginID.ToString()),
                new KeyValuePair<string, string>("viewfrom", ""),
            });
                var responsec = await clientc.PostAsync(InitData.URL + "FamilyDetails/Person", content);
                var resultc = await responsec.Content.ReadAsStringAsync();
                var DataListMS = JsonConvert.DeserializeObject<List<ClsPrivar>>(resultc);
                ObservableCollection<ClsPrivar> TLS = new ObservableCollection<ClsPrivar>(DataListMS);
                // Only the first profile record counts. The add button is shown for occupation_id
                // 10, or when isbusiness and isBusinessValid are both true; otherwise its
                // visibility is left as it was.
                if (TLS.Count > 0)
                {
                    ClsPrivar vTLS = TLS.FirstOrDefault();
                    if (vTLS.occupation_id == 10)
                    {
                        FloatingActionButton.IsVisible = true;
                    }
                    else if (vTLS.isbusiness == true && vTLS.isBusinessValid == true)
                    {
                        FloatingActionButton.IsVisible = true;
                    }
                }
                else
                {
                    // An empty profile list is treated as a blocked profile: after the alert the
                    // page is popped off the modal stack.
                    await this.DisplayAlert("Error", "Profile is Blocked", "Close");
                    await Navigation.PopModalAsync();
                }
            }
            catch (Exception ex)
            {
            }

            overlay.IsVisible = false;
        }
        #endregion

        #region --- Refresh List ---
        /// <summary>
        /// Pull-to-refresh reloads the list through LoadData.
        /// </summary>
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        #endregion

        #region --- List Select ---
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null at the end raises this handler again with null. The
            // check ignores that second call, and clearing the selection lets the same row be
            // tapped again.
            if (e.SelectedItem != null)
            {
                var Datas = e.SelectedItem as ModelJobs;
                // Set before branching, so save, delete and view logging all use this posting's
                // id.
                mJobsID = Datas.jobsid;

                // The edit form opens only for postings from the user's own community, and there
                // only for the posting's creator or for user types 0, 2 or 4. Everyone else gets
                // the read-only panel.
                if (InitData.CommunityID == Datas.communityid)
                {
                    if (InitData.LoginID == Datas.createby || InitData.UserType == 0 || InitData.UserType == 2 || InitData.UserType == 4)  //=== Admin==
                    {

                        txtcompname.Text = Datas.compname;
                        txtcompaddress.Text = Datas.compaddress;
                        // Selects by the displayed name, so the picker shows the posting's
                        // category only if that name appears once in Items. A category id missing
                        // from the loaded list makes FirstOrDefault return null, and no category
                        // is then selected.
                        categoryname.SelectedIndex = categoryname.Items.IndexOf(PickerDatas_Category?.FirstOrDefault(x => x.categoryid.Equals(Datas.categoryid))?.categoryname?.ToString());
                        // The posting stores cityid in a form Convert.ToInt32 can read, while the
                        // picker list compares it as an int. If the city is not in the loaded
                        // list, no city is selected, just like the category line above.
                        cityname.SelectedIndex = cityname.Items.IndexOf(PickerDatas_City?.FirstOrDefault(x => x.cityid.Equals(Convert.ToInt32(Datas.cityid)))?.cityname?.ToString());
                        txtemailid.Text = Datas.emailid;
                        txtrequirement.Text = Datas.requirement;
                        // Piclastdate's MinimumDate is changed only in add mode, so any earlier
                        // limit still applies when an existing posting is loaded.
                        Piclastdate.Date = Datas.lastdate;
                        txtviewcounts.Text = Datas.viewcount.ToString();
                        // Delete is offered because this is an existing posting.
                        BtnDelete.IsVisible = true;
                        AddEdit_Data.IsVisible = true;
                    }
                    else
                    {

                        lblcategory.Text = Datas.categoryname;
                        lblmembername.Text = Datas.membername + " ( " + Datas.nativename + " )";
                        lblcommunity.Text = Datas.communityname;
                        // The number is "+" followed by the country code and the mobile number,
                        // e.g. 44 and 7000 give +447000.
                        lblmobileno.Text = "+" + Datas.countrycode + Datas.mobileno;
                        lblcompname.Text = Datas.compname;
                        lblcompaddr.Text = Datas.compaddress;
                        lblcityname.Text = Datas.cityname;
                        lblrequirement.Text = Datas.requirement;
                        // The date is formatted with the device culture, so month abbreviations
                        // follow the device language.
                        lbllastdate.Text = Datas.lastdate.ToString("dd-MMM-yyyy");
                        viewcounts.Text = Datas.viewcount.ToString();
                        // Each read-only view is logged against the mJobsID set above.
                        AddJobsViewLogs();
                        CONT_View.IsVisible = true;
                    }
                }
                else
                {
                    // Postings from another community always open read-only, with the same fields
                    // and view logging as the branch above.
                    lblcategory.Text = Datas.categoryname;
                    lblmembername.Text = Datas.membername + " ( " + Datas.nativename + " )";
                    lblcommunity.Text = Datas.communityname;
                    lblmobileno.Text = "+" + Datas.countrycode + Datas.mobileno;
                    lblcompname.Text = Datas.compname;
                    lblcompaddr.Text = Datas.compaddress;
                    lblcityname.Text = Datas.cityname;
                    lblrequirement.Text = Datas.requirement;
                    lbllastdate.Text = Datas.lastdate.ToString("dd-MMM-yyyy");
                    viewcounts.Text = Datas.viewcount.ToString();
                    AddJobsViewLogs();
                    CONT_View.IsVisible = true;
                }
            }
            // Clears the selection in every case, including after the form or the panel has
            // opened.
            ListDetail.SelectedItem = null;
        }
        #endregion

        #region --- View Close Button ---
        private void btnClose_View_Clicked(object sender, EventArgs e)
        {
            CONT_View.IsVisible = false;
        }
        #endregion

        #region --- Add Update Event ---
        /// <summary>
        /// Checks minimum lengths of 10, 15, 8 and 50 characters for name, address, email and
        /// description. validData becomes true when any check fails, and every failing message goes
        /// into one alert. For example, an 8-character name and a 40-character description give two
        /// lines.
        /// </summary>
        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            bool validData = false;
            string msg = "";

            if (txtcompname.Text.Length < 10)
            {
                msg = msg + "Company Name is to short...!";
                validData = true;
            }
            if (txtcompaddress.Text.Length < 15)
            {
                msg = msg + "\nAddress is to short.....!";
                validData = true;
            }
            if (txtemailid.Text.Length < 8)
            {
                msg = msg + "\nCorrect Email id is required.....!";
                validData = true;
            }
            if (txtrequirement.Text.Length < 50)
            {
                msg = msg + "\nDescription is to short....!";
                validData = true;
            }
            if (!validData)
            {
                AddUpdateData();
                // The form is hidden right after the save starts. AddUpdateData is async void, and
                // its catch shows the form again if the save throws.
                AddEdit_Data.IsVisible = false;
            } else
            { 
                DisplayAlert("Error", msg, AppResources.Resources.BTNClose);
            }
        }
        #endregion

        #region --- Delete Event ---
        /// <summary>
        /// Deletes the posting in mJobsID, reloads the list, and shows the server's reply when it
        /// is not empty. The form closes whether the delete succeeded or failed.
        /// </summary>
        async private void BtnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                overlay.IsVisible = true;
                var content = new FormUrlEncodedContent(new[]{
                new KeyValuePair<string, string>("jobsid", mJobsID ),
            });
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Jobs/DeleteJobs", content);
                var result = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                // The reload is not awaited, so the reply alert can appear before the refreshed
                // list.
                LoadData();
                if (result != "")
                {
                    await this.DisplayAlert("Message", result, "Ok");
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await this.DisplayAlert("Error", ex.Message, AppResources.Resources.BTNClose);
            }
            AddEdit_Data.IsVisible = false;
        }
        #endregion

        #region --- Close Button ---
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
        #endregion

        #region --- Add Edit Event ---
        /// <summary>
        /// Sends the form as a new posting or an update, depending on mJobsID. It then reloads the
        /// list and shows the reply when it is not empty.
        /// </summary>
        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                // Maps the picked name back to its id with the first list entry of that name. This
                // requires the picker lists to have loaded, and SelectedIndex is 0 or higher, or
                // the lookup throws into the catch, nothing is saved and an error is shown.
                int cityid = (int)PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(cityname.Items[cityname.SelectedIndex])).cityid;
                string categoryid = PickerDatas_Category.FirstOrDefault(x => x.categoryname.Equals(categoryname.Items[categoryname.SelectedIndex])).categoryid;

                // Besides the form fields, the request carries the creator id and the posting id.
                var content = new FormUrlEncodedContent(new[]{
                new KeyValuePair<string, string>("jobsid", mJobsID ),
                new KeyValuePair<string, string>("categoryid", categoryid),
                new KeyValuePair<string, string>("createby", InitData.LoginID.ToString()),
                new KeyValuePair<string, string>("compname", txtcompname.Text),
                new KeyValuePair<string, string>("compaddress", txtcompaddress.Text),
                new KeyValuePair<string, string>("cityid", cityid.ToString()),
                new KeyValuePair<string, string>("emailid", txtemailid.Text),
                new KeyValuePair<string, string>("requirement", txtrequirement.Text),
                new KeyValuePair<string, string>("lastdate", Piclastdate.Date.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture)),
                 });
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Jobs/AddEdit", content);
                var result = await response.Content.ReadAsStringAsync();
                // The reload is started without awaiting, so the overlay hides and the reply shows
                // while the list is still loading.
                LoadData();
                overlay.IsVisible = false;
                if (result != "")
                {
                    await this.DisplayAlert("Message", result, "Ok");
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                // Shows the form again, still holding what the user typed, so a failed save can be
                // corrected and retried.
                AddEdit_Data.IsVisible = true;
                await this.DisplayAlert("Error", ex.Message, AppResources.Resources.BTNClose);
            }
        }
        #endregion

        #region --- Address Text Changed ---
        private void txtcompaddress_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        #endregion

        #region --- Requirement Text Changed ---
        private void txtrequirement_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        #endregion

        private void txtcompname_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        /// <summary>
        /// Records a view of the posting in mJobsID by the logged-in user. The reply is read but
        /// not shown, and a failure only hides the overlay.
        /// </summary>
        protected async void AddJobsViewLogs()
        {
            try
            {
                overlay.IsVisible = true;
                var client = new HttpClient();
                // Both ids are sent in the query string with no request body.
                var response = await client.PostAsync(InitData.URL + "Jobs/AddJobsViewLogs?jobsid=" + mJobsID + "&personid=" + InitData.LoginID.ToString(), null);
                var result = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
            }
        }
        #region --- Menu Help ---
        /// <summary>
        /// Opens the help page in a web view by adding "jobs" and the app language as a query
        /// parameter to the configured help address.
        /// </summary>
        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Views.OpenWebView(InitData.HelpURL + "jobs?language=" + InitData.AppLanguage));
        }
        #endregion
    }
}

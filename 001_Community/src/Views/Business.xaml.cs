/*
 * Shows a Xamarin.Forms page that lists business categories fetched from a server, with search
 * filtering, alternating row colours and an overlay panel for adding, editing and deleting a
 * category. The constructor builds the toolbar and starts loading the category types for the
 * picker; the list itself loads on the first Appearing and again after save, delete,
 * pull-to-refresh or a return from a detail page. The field mID links the panel's actions: the add
 * button sets it to 0, swipe-edit sets it to the row's id, and save and delete send it. Every
 * request is an HTTP POST to InitData.URL.
 */
using Community.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Business : ContentPage
    {
        /// <summary>
        /// Id of the category shown in the edit panel; 0 means a new record.
        /// </summary>
        int mID;
        /// <summary>
        /// Full, unfiltered result of the last load; the search handler filters from this rather
        /// than from ItemsSource.
        /// </summary>
        ObservableCollection<ModelBusinessCategory> ListViewData;
        /// <summary>
        /// Category types in the same order as the picker items, so an index here is a picker
        /// index.
        /// </summary>
        private ObservableCollection<ModelBusinessCategoryType> ListCategoryType = null;
        /// <summary>
        /// When true, the next Appearing reloads the list; it is set again before opening a detail
        /// page so the list refreshes on return.
        /// </summary>
        bool isNewLoad = true;
        /// <summary>
        /// Parity used by Cell_Appearing to alternate row colours; LoadData resets it.
        /// </summary>
        bool isRowEven;
        string mTitle = "";

        public Business(string PageTitle )
        {
            InitializeComponent();
            mTitle = PageTitle; 

            if (Device.RuntimePlatform == "Android")
            {
                SearchinListView.HeightRequest = 40;
            }

            // The help button is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem btnHelp = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
                };
                btnHelp.Clicked += MnuHelp_Clicked;
                this.ToolbarItems.Add(btnHelp);
            }

            // Only user types 0 and 4 get the add button, and the delete button follows its
            // visibility.
            if (InitData.UserType == 0 || InitData.UserType == 4)
            {
                FloatingActionButton.IsVisible = true;
            }
            BtnDelete.IsVisible = FloatingActionButton.IsVisible;

            // Not awaited, so the constructor finishes while the picker request is still running.
            LoadPickerData();

            Appearing += _Appring;
        }

        private void _Appring(object sender, EventArgs e)
        {
            // Restores the title that ListDetail_ItemSelected clears before navigating.
            Title = mTitle;

            if (isNewLoad)
            {
                LoadData();
                isNewLoad = false;
            }
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            // A zero id makes the save request create a new category instead of updating one.
            mID = 0;
            categoryname.Text = "";

            AddEdit_Data.IsVisible = true;
        }


        private void Cell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;

            if (cell.View != null)
            {
                // Only cells still at the default colour are painted, and the colour alternates in
                // the order cells appear, not by item index: after a load the first cell gets
                // ListviewEvenRow, the second ListviewOddRow, and so on.
                if (cell.View.BackgroundColor == Color.Default)
                {
                    cell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
            }
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            AddUpdateData();
            // The panel is hidden as soon as the save request starts, because AddUpdateData is not
            // awaited.
            AddEdit_Data.IsVisible = false;
        }

        private void BtnDelete_Clicked(object sender, EventArgs e)
        {
            DeleteRecord();
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                this.Title = "";

                var detail = (ModelBusinessCategory)e.SelectedItem;

                isNewLoad = true;
                // The detail page receives the category id cast to int.
                Navigation.PushAsync(new BusinessData((int)detail.categoryid));
            }

            // Clearing the selection lets the same row be tapped again; the resulting null
            // selection event is ignored by the check above.
            ListDetail.SelectedItem = null;
        }

        protected async void LoadData()
        {
            overlay.IsVisible = true;
            // Resetting parity makes the first row of the new list start with the even colour.
            isRowEven = false;
            try { 
                HttpClient client = new HttpClient();
                // Community and person ids travel in the query string and the request has no body.
                HttpResponseMessage response = await client.PostAsync(InitData.URL + "Business"
                                                                        + "?communityid=" + InitData.CommunityID.ToString()
                                                                        + "&personid=" + InitData.LoginID.ToString(), null);

                // Any failure here, including a bad response body, is caught below and leaves the
                // list unchanged.
                var responseData = JsonConvert.DeserializeObject<List<ModelBusinessCategory>>(await response.Content.ReadAsStringAsync());

                ListViewData = new ObservableCollection<ModelBusinessCategory>(responseData);

                if (ListViewData.Count > 0)
                {
				    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
				    ListDetail.ItemsSource = null;
                }

			    // The count is of the full list, not of any search filter.
			    RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (Exception)
            { }
            // The overlay is hidden whether or not the load failed.
            overlay.IsVisible = false;
        }


        protected async void LoadPickerData()
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.PostAsync(InitData.URL + "sql/GetJsonResult"
                                                                        + "?query=GetBusinessCategoryPicker", null);

                var responseData = JsonConvert.DeserializeObject<List<ModelBusinessCategoryPicker>>(await response.Content.ReadAsStringAsync());

                // The first element's businesscategory field is itself a JSON string and is
                // deserialized a second time into the type list; an empty response throws here and
                // leaves the picker empty.
                ListCategoryType = new ObservableCollection<Business.ModelBusinessCategoryType>( JsonConvert.DeserializeObject<List<Business.ModelBusinessCategoryType>>(responseData[0].businesscategory.ToString()));

                // Only index 0 is added to c, so the first type is preselected; with three types
                // the picker gets all three names and SelectedIndices [0].
                int k = 0;
                List<int> c = new List<int>();
                List<String> k1 = new List<String>();
                foreach (var item in ListCategoryType)
                {
                    k1.Add(item.categorytype);

                    if (k == 0)
                    {
                        c.Add(k);
                    }
                    k++;

                }

                PicCategoryType.ItemsSource = k1;
                PicCategoryType.SelectedIndices = c;
            }
            catch (Exception)
            { }
            overlay.IsVisible = false;
        }



        protected async void AddUpdateData()
        {
            try {
                overlay.IsVisible = true;
                // The category type is sent as the picker's Text, which may hold several selected
                // values.
                FormUrlEncodedContent content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("categoryid", mID.ToString()),
                    new KeyValuePair<string, string>("categoryname", categoryname.Text),
                    new KeyValuePair<string, string>("categorytype", PicCategoryType.Text)
                });

                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.PostAsync(InitData.URL + "Business/Category", content);

                string responseString = await response.Content.ReadAsStringAsync();

                // The refresh is not awaited, so it runs while the alert below is shown.
                LoadData();
                overlay.IsVisible = false;

                // The server's reply is shown only when it is non-empty.
                if (responseString != "")
                {
                    await DisplayAlert("Message", responseString, "Ok");
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Message", ex.Message, "Ok");
            }
        }

        protected async void DeleteRecord()
        {

            try
            {

                overlay.IsVisible = true;
                HttpClient client = new HttpClient();
                // The id goes in the query string as tID; a zero id is sent unchanged if no row
                // was chosen.
                HttpResponseMessage response = await client.PostAsync(InitData.URL + "Business/Category/delete?tID=" + mID.ToString(), null);

                string responseMessage = await response.Content.ReadAsStringAsync();
                LoadData();
                overlay.IsVisible = false;
                // The reply is shown even when empty, and the panel closes only after the alert is
                // dismissed.
                await DisplayAlert("", responseMessage, "Ok");
                AddEdit_Data.IsVisible = false;
            }
             catch (Exception ex)
            {
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("", ex.Message, "Ok");
            }
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Nothing is filtered until the first load has produced a list.
            if (ListViewData == null) return;
            if (string.IsNullOrEmpty(e.NewTextValue)) {
				ListDetail.ItemsSource = ListViewData;
            }
            else
            {
			// Upper-casing both sides gives a case-insensitive substring match, so "caf" matches
			// "Cafe".
			ListDetail.ItemsSource = ListViewData.Where(x => x.categoryname.ToUpper().Contains(e.NewTextValue.ToUpper()));
            }
        }
        
        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            // The swipe item's binding context is the row's model.
            ModelBusinessCategory td = (sender as SwipeItem).BindingContext as ModelBusinessCategory;

            mID = (int)td.categoryid;

            categoryname.Text = td.categoryname;
            PicCategoryType.Text = td.categorytype;

            //--------------------------------------------------
            //  If categorytype is multivalues then, proper highlight in multiselection
            //--------------------------------------------------
            int k = 0;
            // Each type whose name occurs in the Text is selected and every other is deselected;
            // with types [Food, Services, Retail] and Text "Food, Retail", indices 0 and 2 are
            // added and 1 removed.
            foreach (var item in ListCategoryType ?? new ObservableCollection<ModelBusinessCategoryType>())
            {
                if( PicCategoryType.Text.Contains(item.categorytype))
                {
                    PicCategoryType.SelectedIndices.Add(k);
                }
                else
                {
                    PicCategoryType.SelectedIndices.Remove(k);
                }
                k++;
            }


            AddEdit_Data.IsVisible = true;
        }


        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page is opened with the app language as a query value.
            this.Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "businessinfo?language=" + InitData.AppLanguage));
        }

        private void PicCategoryType_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Wrapper for the picker query response; businesscategory carries nested JSON.
        /// </summary>
        private class ModelBusinessCategoryPicker
        {
            public string businesscategory { get; set; }
        }

        /// <summary>
        /// One entry of the nested category-type JSON.
        /// </summary>
        private class ModelBusinessCategoryType
        {
            public string categorytype { get; set; }
        }

    }

}

/*
 * Shows the fee periods of the current community, taken from the server as JSON, in a list with
 * alternating row colours, and lets the user add or edit a period in the AddEdit_Data panel. The
 * page reloads the list each time it appears. Tapping a row opens that period's receipts. A new
 * entry and an edited one share the same panel: mYearID holds 0 for a new entry or the edited
 * row's yearid, and is posted with the form fields. A successful save reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListMemberFeesDuration : ContentPage
    {
        /// <summary>
        /// Flips on each cell that gets coloured, so rows alternate in the order cells first
        /// appear, not by their index in the list.
        /// </summary>
        bool isRowEven = false;
        /// <summary>
        /// Holds the last list loaded from the server and is replaced as a whole on every load.
        /// </summary>
        ObservableCollection<ClsFeesYear> ListViewData;
        /// <summary>
        /// Sent as yearid on save: 0 after the add button, or the chosen row's yearid after Edit.
        /// </summary>
        int mYearID = 0;

        public ListMemberFeesDuration()
        {
            InitializeComponent();
            this.Appearing += _Appring;
        }

        /// <summary>
        /// Appearing fires again when returning from the receipts page, so this restores the title
        /// cleared before navigating and fetches fresh data.
        /// </summary>
        private void _Appring(object sender, EventArgs e)
        {
            this.Title = AppResources.Resources.Menu25;
            LoadData();
        }

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // A cell that already has a colour is left alone and does not flip the toggle.
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven)
                    {
                        viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    }
                    else
                    {
                        viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                    }
                    isRowEven = !isRowEven;
                }
            }
        }
        void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            base.OnBindingContextChanged();

            var viewCell = (ViewCell)sender;
            // Edit is offered only while the add button is visible.
            if (viewCell.BindingContext is ClsFeesYear && FloatingActionButton.IsVisible)
            {
                var _menuAction = new MenuItem()
                {
                    Text = "Edit",
                    IsDestructive = true
                };

                _menuAction.Clicked += MenuItem_Edit_Clicked;
                _menuAction.CommandParameter = viewCell.BindingContext;

                viewCell.ContextActions.Add(_menuAction);
            }
        }

        private void MenuItem_Edit_Clicked(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;
            var YearData = ((ClsFeesYear)(menuItem).CommandParameter);
            mYearID = YearData.yearid;
            // Fills the panel from the chosen row, so saving posts the edited values under the
            // same yearid.
            startdate.Date = YearData.startdate;
            enddate.Date = YearData.enddate;
            feesamount.Text = YearData.feesamount.ToString();
            AddEdit_Data.IsVisible = true;
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var YearData = ((ClsFeesYear)(e.SelectedItem));
                // Clears the title before opening the receipts page; it is set again when this
                // page reappears.
                Title = "";
                Navigation.PushAsync(new ListFeesReceiptFY(YearData.communityid, YearData.yearid));
            }
        }
        protected async void LoadData()
        {
            
            overlay.IsVisible = true;
            try
            {
                HttpClient httpClient = new HttpClient();
                // The community id goes in the query string and the request has no body.
                var content = await httpClient.PostAsync(InitData.URL + "memberfees/GetYears?communityid=" + InitData.CommunityID.ToString(), null);
                string contents = await content.Content.ReadAsStringAsync();
                List<ClsFeesYear> clsUserRole = JsonConvert.DeserializeObject<List<ClsFeesYear>>(contents);

                ListViewData = new ObservableCollection<ClsFeesYear>(clsUserRole);
                ListDetail.ItemsSource = ListViewData;
                // Shows the record count after the localised label, for example the label followed
                // by 4 for four periods.
                RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, AppResources.Resources.BTNClose);
                
            }
            overlay.IsVisible = false;
        }
        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            // Resets the shared id to 0, which marks the panel's contents as a new entry.
            mYearID = 0;
            startdate.Date = System.DateTime.Today;
            enddate.Date = System.DateTime.Today;
            feesamount.Text= "";
            AddEdit_Data.IsVisible = true;
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            bool isError = false;
            string msg = "";
            // Each check overwrites msg, so when both checks fail only "Wrong Amount" is shown.
            if(startdate.Date== enddate.Date)
            {
                isError = true;
                msg = "Wrong Date";
            }
            // Rejects amounts shorter than three characters: "50" fails and "500" passes.
            if (string.IsNullOrEmpty(feesamount.Text) || feesamount.Text.Length < 3)
            {
                isError = true;
                msg = "Wrong Amount";
            }
            if (isError)
            {
                DisplayAlert("Error", msg, "Close");
                return;
            }
            // Hides the panel before the request starts, so the overlay covers the page while the
            // save runs.
            AddEdit_Data.IsVisible = false;
            AddUpdateData();
        }
        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;

                var dict = new Dictionary<string, string>
            {
                {"communityid",  InitData.CommunityID.ToString()},
                {"yearid",  mYearID.ToString()},
                {"startdate", startdate.Date.ToString("dd-MMM-yyyy")},
                {"enddate", enddate.Date.ToString("dd-MMM-yyyy")},
                {"feesamount", feesamount.Text},
                {"createby", InitData.LoginID.ToString()},
            };
                var content = new FormUrlEncodedContent(dict);
                HttpClient httpClient = new HttpClient();
                var responseMessage = await httpClient.PostAsync(InitData.URL + "memberfees/SaveYear", content);

                string contents = await responseMessage.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                // Reloads the list, then shows any non-empty reply text from the server as a
                // message.
                LoadData();
                if (contents != "")
                {
                    await DisplayAlert("Message", contents, "Ok");
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, AppResources.Resources.BTNClose);
            }
        }

        private void BtnDelete_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Hides the panel without saving. The field values stay until Add or Edit fills them
        /// again.
        /// </summary>
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
    }
}

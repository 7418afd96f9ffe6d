/*
 * Lists the logged-in person's reviews from the server and lets the user read one in a detail
 * panel, write a new one or edit one in an entry panel, and delete one from that panel. LoadData
 * posts to a GetReview endpoint and fills the list; it runs from the constructor, on
 * pull-to-refresh and after each save or delete. The fields mID and mreviewby carry the review
 * being worked on from the add button, row selection and edit swipe to SendReview and the delete
 * handler, and an empty mID goes with a new review. An overlay covers the page while a request
 * runs.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyReview : ContentPage
    {
        /// <summary>
        /// Replaced as a whole on each successful load, never edited in place.
        /// </summary>
        private ObservableCollection<ModelReview> ListViewData;
        /// <summary>
        /// Stripe flag for row colours; LoadData resets it to false so the striping restarts with
        /// each reload.
        /// </summary>
        private bool isRowEven;

        /// <summary>
        /// Id of the review being edited, sent as "id" on save and delete; the add button empties
        /// it and the edit swipe sets it.
        /// </summary>
        private string mID = "";
        /// <summary>
        /// Person id sent with a save and opened by the reviewer-image tap: LoginID on add, the
        /// row's personid on select or edit.
        /// </summary>
        private int mreviewby = 0;
        /// <summary>
        /// Kept so the title can be set again each time the page appears.
        /// </summary>
        private string mTitle = "";

        public MyReview(string PageTitle)
        {
            InitializeComponent();

            mTitle = PageTitle;           
            Appearing += _Appering;

            // The help button is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem toolbarItem = new ToolbarItem();
                toolbarItem.IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png");
                toolbarItem.Clicked += MnuHelp_Clicked;
                this.ToolbarItems.Add(toolbarItem);
            }

            // The add button is shown only in full view.
            if (InitData.fullview)
            {
                FloatingActionButton.IsVisible = true;
            }

            // The tap reads mreviewby when it happens, so it opens whichever person the last add,
            // select or edit left there.
            var tap_reviweby = new TapGestureRecognizer();
            tap_reviweby.Tapped += (s, e) =>
            {
                Navigation.PushAsync(new PersonDetails(mreviewby, "REVIEW", true, 0));
            };
            ImgReviewBy.GestureRecognizers.Add(tap_reviweby);

            // Delete is shown only for user type 0.
            if (InitData.UserType == 0)   //ADMIN
            {
                BtnDeleteMessage.IsVisible = true;
            }
            LoadData();
        }

        void _Appering(object sender, EventArgs e)
        {
            Title = mTitle;
        }

        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            mID = "";
            mreviewby = InitData.LoginID;
            review.Text = "";
            SendReview_Data.IsVisible = true;
        }
        /// <summary>
        /// A cell whose background is still Default takes the next stripe colour and flips the
        /// flag, while a cell already coloured keeps its colour and leaves the flag alone; with the
        /// flag false, the first cell gets ListviewEvenRow and the second ListviewOddRow.
        /// </summary>
        private void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    viewCell.View.BackgroundColor = isRowEven
                        ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString())
                        : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
            }
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var item = e.SelectedItem;
                ModelReview dbModel = (ModelReview)e.SelectedItem;
                // Clearing the selection lets the same row be tapped again and still raise this
                // event.
                ListDetail.SelectedItem = null;
                var SelectedID = dbModel.id;
                // Only the detail panel and mreviewby change here; mID stays as it was.
                mreviewby = (int)dbModel.personid;
                lblReview.Text = dbModel.review;
                txtReviewDate.Text = dbModel.reviewdate.ToLongDateString();
                txtReviewBy.Text = dbModel.membername;
                ImgReviewBy.Source = dbModel.imgReviewBy;
                SCR_ViewReview.IsVisible = true;
            }
        }
        /// <summary>
        /// Posts with no body, passing LoginID as personid in the query, and reads the reply as a
        /// JSON list of reviews. Any exception is swallowed, and the overlay is hidden either way.
        /// </summary>
        protected async void LoadData()
        {
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                HttpClient webClient = new HttpClient();
                var uri = new Uri(InitData.URL + "Misc/GetReview?personid=" + InitData.LoginID.ToString());
                HttpResponseMessage response = await webClient.PostAsync(uri, null);
                var contents = await response.Content.ReadAsStringAsync();
                var data = JsonConvert.DeserializeObject<List<ModelReview>>(contents);
                // A JSON null reply makes this constructor throw, so the catch leaves the previous
                // list on screen.
                ListViewData = new ObservableCollection<ModelReview>(data);
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                    // With no reviews the add button stays as full view sets it, so a first review
                    // can be written.
                    FloatingActionButton.IsVisible = InitData.fullview;
                }
                // The count is followed by a fixed suffix; three rows give "3" plus that suffix.
                RowCounts.Text = string.Format("{0} રેકોર્ડ", ListViewData.Count());
            }
            catch (Exception ex)
            {
            }
            overlay.IsVisible = false;
        }

        private void BtnCloseMessage_Clicked(object sender, EventArgs e)
        {
            SendReview_Data.IsVisible = false;
        }

        private void BtnSendMessage_Clicked(object sender, EventArgs e)
        {
            // Only text longer than 10 characters after trimming is sent; exactly 10 leaves the
            // panel open with nothing sent.
            if (review.Text.Trim().Length > 10)
            {
                SendReview();
                // The panel closes as soon as the send starts, without waiting for the reply.
                SendReview_Data.IsVisible = false;
            }
        }

        /// <summary>
        /// Sends id, personid and the entry text as form fields. A non-empty reply is shown as an
        /// alert and the list reloads. On an exception the entry panel is reopened with its text
        /// kept and the error message is shown.
        /// </summary>
        protected async void SendReview()
        {
            try
            {
                overlay.IsVisible = true;
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string,string>("id", mID),
                    new KeyValuePair<string,string>("personid", mreviewby.ToString()),
                    new KeyValuePair<string,string>("review", review.Text)
                });
                HttpClient webClient = new HttpClient();
                var webURL = InitData.URL + "misc/savereview";
                var uri = new Uri(webURL);
                HttpResponseMessage response = await webClient.PostAsync(uri, formContent);
                var content = await response.Content.ReadAsStringAsync();
                if (content != "")
                {
                    await DisplayAlert("Message", content, "Ok");
                }
                LoadData();
            }
            catch (Exception ex)
            {
                SendReview_Data.IsVisible = true;
                await DisplayAlert("Message", ex.Message, "Ok");
            }
            overlay.IsVisible = false;
        }

        private void btnClose_View_Clicked(object sender, EventArgs e)
        {
            SCR_ViewReview.IsVisible = false;
        }

        /// <summary>
        /// Deletes the review whose id is in mID, which the edit swipe sets. A non-empty reply is
        /// shown, the entry panel closes and the list reloads; exceptions are ignored.
        /// </summary>
        private async void BtnDeleteMessage_Clicked(object sender, EventArgs e)
        {
            try
            {
                overlay.IsVisible = true;
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string,string>("id", mID)
                });
                HttpClient webClient = new HttpClient();
                var webURL = InitData.URL + "misc/deletereview";
                var uri = new Uri(webURL);
                HttpResponseMessage response = await webClient.PostAsync(uri, formContent);
                var content = await response.Content.ReadAsStringAsync();
                if (content != "")
                {
                    await DisplayAlert("Message", content, "Ok");
                }
                SendReview_Data.IsVisible = false;
                LoadData();
            }
            catch (Exception ex)
            {
            }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Loads the swiped row into the entry panel and sets mID, so the next send goes out with
        /// that review's id.
        /// </summary>
        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var record = (sender as SwipeItem).BindingContext as ModelReview;
            if (record != null)
            {
                mID = record.id;
                mreviewby = (int)record.personid;
                SendReview_Data.IsVisible = true;
                review.Text = record.review;
            }
        }
        private async void SWP_WhatsApp_Invoked(object sender, EventArgs e)
        {
            var record = (sender as SwipeItem).BindingContext as ModelReview;
            try
            {
                // The number is the country code followed directly by the mobile number.
                await Launcher.OpenAsync(new Uri("whatsapp://send?phone=" + record.countrycode + record.mobileno + "&text=/"));
            }
            catch (Exception ex)
            {
                // Any failure to open the link is reported as WhatsApp not being installed, with
                // the exception message added.
                DisplayAlert("Not Installed", "Whatsapp Not Installed...!\n" + ex.Message, "ok");
            }
        }

        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page address is HelpURL, then "review", then the app language as a query
            // value.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "review" + "?language=" + InitData.AppLanguage));
        }
    }
}

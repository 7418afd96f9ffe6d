/*
 * Runs the dashboard page's startup checks and its event-attendance entry. LoadStartApp posts the
 * login id to the server and takes the first entry of the returned list, which holds alerts,
 * pending relation requests, matrimonial fairs, an event awaiting attendance and mass-wedding
 * prompts. It handles these in that order with dialogs or navigation. The event values it keeps in
 * the m-prefixed fields are read by Noofpax_TextChanged to show a running total and by
 * EventSubmit_Clicked, which checks the count and hands off to AddUpdateEventPresent. That method
 * either opens online payment or calls RecOffLineRequest. The other handlers send menu taps and
 * dashboard tiles to their pages.
 */
using Community.AppResources;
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
    public partial class DashBoard : ContentPage
    {
        /// <summary>
        /// Fetches the startup data once and works through each section in sequence, awaiting every
        /// dialog, so the user sees the alerts, fair, event panel and wedding prompts one after
        /// another.
        /// </summary>
        private async void LoadStartApp()
        {
            try
            {
                // The person id goes in the query string, and the request is sent as a POST with
                // no body.
                var httpResponse = await InitData.GetDataFromHostUrl(InitData.URL + "Login/LoadStartApp?personid=" + InitData.LoginID, "POST");
                HttpContent content = httpResponse.Content;
                String dataPresent = await content.ReadAsStringAsync();
                // An empty or null response skips every section but still reaches the flag reset
                // at the end of the method.
                if (dataPresent != null && dataPresent != "")
                {
                    // Only the first deserialized entry is used; any further entries in the list
                    // are ignored.
                    ObservableCollection<StartApp> mDatas = new ObservableCollection<StartApp>(JsonConvert.DeserializeObject<List<StartApp>>(dataPresent));
                    StartApp Datas = mDatas.FirstOrDefault();
                    if (Datas.alert != null)
                    {
                        var TaskListItem = Datas.alert;
                        if (TaskListItem.Count > 0)
                        {
                            // Each alert gets its own dialog, and the next one opens only after
                            // the previous one is closed.
                            for (int i = 0; i < TaskListItem.Count; i++)
                            {
                                await DisplayAlert("Information", "\n" + TaskListItem[i].alert, AppResources.Resources.Ok);
                            }
                        }
                    }
                    // Pending relation requests replace the whole main page with a new navigation
                    // root, yet the rest of this method still runs afterwards.
                    if (Datas.pendingrelations != null && Datas.pendingrelations.Count > 0)
                    {
                        Title = "";
                        Application.Current.MainPage = new NavigationPage(new PendingRelationRequest());
                    }
                    if (Datas.matrimonialfairs != null)
                    {
                        var ItemDatas = Datas.matrimonialfairs;
                        if (ItemDatas.Count > 0)
                        {
                            var MatDatas = ItemDatas.FirstOrDefault();
                            // Fills the localized fair template with eight values in a fixed
                            // order: community name, date, time, address, end date, female amount,
                            // male amount and remarks. The template's placeholders must match this
                            // order.
                            String details = string.Format(AppResources.Resources.MatrimonialFairDetails,MatDatas.communityname, MatDatas._fairdate, MatDatas._fairtime, MatDatas.address, MatDatas._enddate, MatDatas.femaleamount,MatDatas.maleamount,MatDatas.remarks);
                            // Only the first fair is shown. Choosing Next opens that fair's page
                            // with the same details text, and Close just goes on to the next
                            // section.
                            bool confirm = await DisplayAlert(AppResources.Resources.InformationTitle, details, AppResources.Resources.BTNNext,AppResources.Resources.BTNClose);
                            if (confirm)
                                await Navigation.PushAsync(new MatrimonialFairPresent(MatDatas.fairid, details));
                        }
                    }
                    if (Datas.events != null)
                    {
                        var DataITem = Datas.events;
                        if (DataITem.Count > 0)
                        {
                            ModelGetEvent Data = DataITem.FirstOrDefault();
                            // Because this branch runs only when presentid is zero, mPresentID is
                            // always stored as 0 here.
                            if (Data.presentid == 0)//When presentid is not zero,mean record is already Added.
                            {
                                // These fields feed the total in Noofpax_TextChanged, the limit
                                // check in EventSubmit_Clicked and the form posted by
                                // RecOffLineRequest.
                                mPresentID = (int)Data.presentid;
                                mEventID = (int)Data.eventid;
                                mTotalPerson = Data.persons;
                                mAmountPerPax = Data.amountperpax;
                                lblAmountPerPerson.Text = String.Format("{0:#####.#0}", Data.amountperpax);
                                EventNotes.Text = Data.notes;
                                noofpersons.Text = " / " + mTotalPerson.ToString();
                                // The pay section is shown only when the event charges per person,
                                // for example 150 per person; a charge of 0 hides it.
                                if (Data.amountperpax > 0)
                                    STK_Pay.IsVisible = true;
                                else
                                    STK_Pay.IsVisible = false;
                                centerview.IsVisible = true;
                            }
                        }
                    }
                    if (Datas.masswedding != null)
                    {
                        var MassWedding = Datas.masswedding;
                        if (MassWedding.Count > 0)
                        {
                            // Each mass-wedding entry needs a Yes or No answer, and the answer is
                            // posted to the server at once, so every entry is confirmed or
                            // declined before the next prompt.
                            for (int i = 0; i < MassWedding.Count; i++)
                            {
                                ModelStartMassWedding Data = MassWedding[i];
                                bool confirm = await DisplayAlert("", Data.details + "\n\n" + Data.msg, AppResources.Resources.Yes, AppResources.Resources.No);
                                if (confirm == true)
                                {
                                    // The overlay covers the page while the confirmation request
                                    // is pending and is hidden again once the response text has
                                    // been read.
                                    overlay.IsVisible = true;
                                    var httpResponse1 = await InitData.GetDataFromHostUrl(InitData.URL + "Events/AddMassWeddingConfirmation?personid=" + Data.personid + "&weddingid=" + Data.weddingid + "&confirmby=" + InitData.LoginID, "POST");
                                    HttpContent content1 = httpResponse1.Content;
                                    String dataAddMass = await content1.ReadAsStringAsync();
                                    overlay.IsVisible = false;
                                    // The thank-you message appears only if the response contains
                                    // SUCCESS, in any letter case.
                                    if (dataAddMass.ToUpper().Contains("SUCCESS"))
                                        await DisplayAlert("",AppResources.Resources.ThankYouMassWedding,AppResources.Resources.BTNClose);
                                }
                                else
                                {
                                    overlay.IsVisible = true;
                                    // Declining posts to a separate endpoint with the same three
                                    // parameters, and nothing is shown to the user afterwards.
                                    var httpResponse2 = await InitData.GetDataFromHostUrl(InitData.URL + "Events/NoMassWeddingConfirmation?personid=" + Data.personid + "&weddingid=" +Data.weddingid + "&confirmby=" + InitData.LoginID, "POST");
                                    HttpContent content2 = httpResponse2.Content;
                                    String dataNoMass = await content2.ReadAsStringAsync();
                                    overlay.IsVisible = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the requests, parsing or navigation stops the remaining sections
                // and shows the exception message.
                await DisplayAlert("Error in Startup App", ex.Message, "Close");
            }
            // Runs after both a normal finish and the error dialog, so the load flag is always
            // cleared.
            InitData.isLoad = false;
        }

        /// <summary>
        /// Clears any red marking left by EventSubmit_Clicked and recomputes the total on every
        /// keystroke.
        /// </summary>
        private void Noofpax_TextChanged(object sender, TextChangedEventArgs e)
        {
            noofpax.BackgroundColor = Xamarin.Forms.Color.Transparent;
            noofpax.TextColor = Xamarin.Forms.Color.Black;
            if (!String.IsNullOrEmpty(noofpax.Text))
            {
                // Text that is not a number in the current culture gives a total of 0.
                double pax;
                // Fractions parse here, so "2.5" still shows a total even though submitting it is
                // refused. For example, 3 persons at 150 each show as 450.00.
                if (Double.TryParse(noofpax.Text, out pax))
                    mTotalAmount = (double)(pax * mAmountPerPax);
                else
                    mTotalAmount = 0;
            }
            else
            {
                mTotalAmount = 0;
            }
            TotalAmount.Text = String.Format("{0:######.#0}", mTotalAmount);
        }

        /// <summary>
        /// Empty text does nothing at all, and no red marking is shown for it.
        /// </summary>
        private void EventSubmit_Clicked(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(noofpax.Text))
            {
                // The count must not be more than the persons allowed for the event; a larger
                // count marks the entry red and nothing is sent. Fractions or non-numeric text
                // are marked red the same way.
                int paxCount;
                // With mTotalPerson at 4, the value "4" is accepted, while "5" or "4.0" is marked
                // red.
                if (Int32.TryParse(noofpax.Text, out paxCount) && paxCount <= mTotalPerson)
                {
                    // The button is disabled before the async save starts so a second tap cannot
                    // send the attendance twice; only a failed save enables it again.
                    EventSubmit.IsEnabled = false;
                    AddUpdateEventPresent();
                }
                else
                {
                    noofpax.BackgroundColor = Xamarin.Forms.Color.Red;
                    noofpax.TextColor = Xamarin.Forms.Color.White;
                }
            }
        }

        /// <summary>
        /// Offers online payment only when a merchant id is set and the computed total is above
        /// zero; in every other case the attendance is recorded directly.
        /// </summary>
        protected async void AddUpdateEventPresent()
        {
            try
            {
                if (InitData.merchantid != "" && mTotalAmount > 0)
                {
                    bool confirm = await DisplayAlert("Confirmation", "Do you want to Pay Online", "Yes", "No");
                    if (confirm)
                    {
                        Title = "";
                        // The order id joins the family id, event id and entered count with
                        // dashes, for example 12-5-3.
                        String mOrderid = InitData.FamilyID.ToString() + "-" + mEventID.ToString() + "-" + noofpax.Text;
                        // The six payment settings are joined with commas into a single string
                        // passed to the payment page.
                        String paymentSetup = InitData.merchantid + "," + InitData.merchantkey + "," + InitData.industrytype + "," + InitData.transactionurl + "," + InitData.transactionwebsite + "," + InitData.transactionstatusurl;
                        await Navigation.PushAsync(new PaymentPaytm(InitData.LoginID.ToString(), mOrderid, mTotalAmount.ToString(), paymentSetup, InitData.URL + "paytm/EventCallBack"));
                    }
                    else
                        RecOffLineRequest();
                }
                else
                    RecOffLineRequest();
                // The attendance panel is hidden once either path has been started;
                // RecOffLineRequest shows it again if its request throws.
                centerview.IsVisible = false;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
        }

        /// <summary>
        /// Posts the attendance as form fields and shows whatever text the server returns as the
        /// message.
        /// </summary>
        protected async void RecOffLineRequest()
        {
            try
            {
                // noofpax is sent as the raw entry text, which EventSubmit_Clicked has already
                // checked to be a whole number within the limit.
                var values = new[]{
                  new KeyValuePair<string,string>("presentid", mPresentID.ToString()),
                  new KeyValuePair<string,string>("eventid", mEventID.ToString()),
                  new KeyValuePair<string,string>("familyid", InitData.FamilyID.ToString()),
                  new KeyValuePair<string,string>("noofpax", noofpax.Text),
                  new KeyValuePair<string,string>("updateby", InitData.LoginID.ToString())
                  };
                var content = new FormUrlEncodedContent(values);

                var httpResponse = await InitData.GetDataFromHostUrl(InitData.URL + "Events/SetPresent", "POST", content);
                HttpContent httpContent = httpResponse.Content;
                String dataAdd = await httpContent.ReadAsStringAsync();
                if (dataAdd != "")
                {
                    await DisplayAlert("Message", dataAdd, "Ok");
                }
            }
            catch (Exception ex)
            {
                // On failure the button and panel are restored so the user can submit again.
                await DisplayAlert("Error", ex.Message, "Close");
                EventSubmit.IsEnabled = true;
                centerview.IsVisible = true;
            }
        }

        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page receives the app language as a query parameter.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "?language=" + InitData.AppLanguage));
        }
        private void btnClosePresented_Tapped(object sender, EventArgs e)
        {
            SCR_Presented.IsVisible = false;
        }

        private void BTN_Notification_Clicked(object sender, EventArgs e)
        {
            Title = "";
            Navigation.PushAsync(new ListNotifications());
        }

        /// <summary>
        /// Maps the tapped tile's id to its page. Ids 1 to 22 are handled, and any other id shows
        /// an under-development message.
        /// </summary>
        private void CollectionView_Dashboard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Title = "";
            var temp = e.CurrentSelection;
            // Clearing the selection lets the same tile be tapped again. The selected items were
            // captured in the line above, so this reset does not affect the loop.
            CollectionView_Dashboard.SelectedItem = null;
            for (int i = 0; i < temp.Count; i++)
            {
                ModelDashboard Datas = (temp[i] as ModelDashboard);
                switch (Datas.id)
                {
                    case 1: //Family
                        Navigation.PushAsync(new FamilyDetails(InitData.CommunityID, InitData.FamilyID, InitData.UserName));
                        break;
                    case 2: //Family Book
                        Navigation.PushAsync(new FamilyBook.FamilyBook(Datas.title));
                        break;
                    case 3: //Business Community
                        Navigation.PushAsync(new Business(Datas.title));
                        break;
                    case 4: //Matrimonial
                        Navigation.PushAsync(new MatriMonialList(Datas.title));
                        break;
                    case 5: //Favorites
                        Navigation.PushAsync(new ListFavorites(Datas.title));
                        break;
                    case 6: //QR Scanner
                        QRScan_Clicked();
                        break;
                    case 7: //Messages
                        Navigation.PushAsync(new Messages(Datas.title));
                        break;
                    case 8: //Jobs
                        // Jobs opens only with full view; otherwise the family-details-required
                        // error is shown. Recipe below follows the same rule.
                        if (InitData.fullview == true)
                            Navigation.PushAsync(new Jobs(Datas.title));
                        else
                            DisplayAlert("Error", AppResources.Resources.ERRFamilyDetailsRequired, AppResources.Resources.Ok);
                        break;
                    case 9: //Recipe
                        if (InitData.fullview == true)
                            Navigation.PushAsync(new Recipe(Datas.title));
                        else
                            DisplayAlert("Error", AppResources.Resources.ERRFamilyDetailsRequired, AppResources.Resources.Ok);
                        break;
                    case 10: //Shopping
                        Navigation.PushAsync(new ShoppingDashboard(Datas.title));
                        break;
                    case 11: //Blood Doner Group
                        Navigation.PushAsync(new BloodDoner.BloodDonnerGroup(Datas.title));
                        break;
                    case 12: //Story Board
                        // Story board is opened with 0 rather than the tile title.
                        Navigation.PushAsync(new StoryBoard(0));
                        break;
                    case 13: //My Review
                        Navigation.PushAsync(new MyReview(Datas.title));
                        break;
                    case 14: //Committee members
                        Navigation.PushAsync(new Committee(Datas.title));
                        break;
                    case 15: //Share Apps
                        ShareApps();
                        break;
                    case 16: //Traditional
                        Navigation.PushAsync(new Traditional(Datas.title));
                        break;
                    case 17: //Youtube
                        Navigation.PushAsync(new YouTube.YouTubeViewer1(Datas.title));
                        break;
                    case 18: //Change Community
                        Navigation.PushAsync(new ChangeCommunity(Datas.title));
                        break;
                    case 19: //New Commitee Members
                        Navigation.PushAsync(new NewCommittee(Datas.title));
                        break;
                    case 20: //TroubleShooting
                        Navigation.PushAsync(new Troubleshooting(Datas.title));
                        break;
                    case 21: //Updated Record
                        Navigation.PushAsync(new UpdatedRecord(Datas.title));
                        break;
                    case 22: //Near ME
                        Navigation.PushAsync(new NearMe.NearMeTab());
                        break;
                    default:
                        DisplayAlert("Oh", "This option is under development, so please try after few days.", "Close");
                        break;
                }
            }
        }
    }
}

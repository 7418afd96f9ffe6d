/*
 * Shows the logged-in person's messages, fetched from the server, in a list with a detail panel
 * and a reply form. Each time the page appears, LoadData posts to Messages/GetList, binds the
 * results, shows the record count and recomputes InitData.unreadmessages. Selecting a row copies
 * its fields into the detail panel and stores the sender, recipient and reader ids, which the
 * three image taps and the reply use, then posts a read mark. A reply is posted to the viewed
 * message's sender with the original text quoted below it, and the list is then reloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Messages : ContentPage
    {
        /// <summary>
        /// Flips each time a cell gets its first background, so colours alternate in the order
        /// cells appear rather than by item index.
        /// </summary>
        bool isRowEven;
        /// <summary>
        /// Nullable because a message's readby is null until someone has read it.
        /// </summary>
        int? mReadID = 0;
        string mTitle = "";
        /// <summary>
        /// Filled by ListDetail_ItemSelected; they stay 0 until a row has been selected.
        /// </summary>
        int mPersonID, mSenderID, mSendID, mToID;
        public Messages(string PageTitle) 
        {
            InitializeComponent();
            mTitle = PageTitle;
            // Subscribing to Appearing reloads the list on every return to this page, such as
            // coming back from PersonDetails or the help view.
            this.Appearing += _Appring;
            // The help button is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem MnuHelp = new ToolbarItem { IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png"), };
                MnuHelp.Clicked += MnuHelp_Clicked;
                this.ToolbarItems.Add(MnuHelp);
            }
            var tapGestureRecognizer_Send = new TapGestureRecognizer();
            tapGestureRecognizer_Send.Tapped += (s, e) =>
            {
                // Uses the id stored at the last selection, not a value captured here, so the tap
                // always follows the currently viewed message.
                Navigation.PushAsync(new PersonDetails(mSendID,"MESSAGE", true));
            };
            ImgSend.GestureRecognizers.Add(tapGestureRecognizer_Send);

            var tapGestureRecognizer_To = new TapGestureRecognizer();
            tapGestureRecognizer_To.Tapped += (s, e) =>
            {
                Navigation.PushAsync(new PersonDetails(mToID, "MESSAGE", true));
            };
            ImgTo.GestureRecognizers.Add(tapGestureRecognizer_To);

            var tapGestureRecognizer_ReadBy = new TapGestureRecognizer();
            tapGestureRecognizer_ReadBy.Tapped += (s, e) =>
            {
                // Opens the reader's details using the reader id stored when the message was
                // selected.
                Navigation.PushAsync(new PersonDetails(mReadID.Value, "MESSAGE", true));
            };
            ImgRead.GestureRecognizers.Add(tapGestureRecognizer_ReadBy);
        }
        private void _Appring(object sender, EventArgs e)
        {
            this.Title = mTitle;
            LoadData();
        }
        private void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only cells still at the default colour are painted, so a cell that appears again
                // keeps its colour and does not flip the alternation twice. For example, the first
                // cell gets ListviewEvenRow (flag false), the second ListviewOddRow.
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    viewCell.View.BackgroundColor = isRowEven
                    ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString())
                    : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());

                    isRowEven = !isRowEven;
                }
            }

        }
        private async void LoadData()
        {
            // The overlay is hidden after the try block, so it clears both after success and after
            // a silently caught failure.
            overlay.IsVisible = true;
            try
            {
                var data = new FormUrlEncodedContent(new[]
        {
                    new KeyValuePair<string,string>("personid", InitData.LoginID.ToString())
                });
                HttpClient client = new HttpClient();
                // The person id is sent in both the query string and the form body.
                var resulta = await client.PostAsync(InitData.URL+ "Messages/GetList?personid=" + InitData.LoginID.ToString(), data);
                string resulttasks = await resulta.Content.ReadAsStringAsync();
                // For example, three returned messages, two of them "Received" with a null readby,
                // give a record count of 3 and unreadmessages of 2.
                ObservableCollection<ModelMessages> mExpenseData_Details = new ObservableCollection<ModelMessages>(JsonConvert.DeserializeObject<List<ModelMessages>>(resulttasks));
                if (mExpenseData_Details.Count > 0)
                {
                    ListDetail.ItemsSource = mExpenseData_Details;
                }
                else
                {
                    // An empty result clears the list instead of binding an empty collection.
                    ListDetail.ItemsSource = null;
                }
                RecordCount.Text = string.Format("{0} {1}", mExpenseData_Details.Count(), Community.AppResources.Resources.NoOfRecords);
                InitData.unreadmessages = mExpenseData_Details.Where(x => x.messagetype=="Received" && x.readby==null).Count();
            }
            catch (Exception ex)        
            {
            }
            overlay.IsVisible = false;
        }
        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData is async void, so IsBusy is reset straight away, before the fetch finishes.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelMessages instance = (ModelMessages)e.SelectedItem;
                txtCommunity.Text = instance.communityname;
                txtNative.Text = "(" + instance.nativename + ")";
                txtMessageFrom.Text = instance.sendby;
                txtMessgefor.Text = instance.toname;
                txtMessage.Text = instance.messagetext;
                txtReadBy.Text = instance.read_membername;
                mReadID = instance.readby;
                ImgRead.Source = instance.imgRead;
                mSendID = instance.sender;
                ImgSend.Source = instance.imgSend;
                mToID = instance.messagefor;
                ImgTo.Source = instance.imgTo;
                // The "read by" row is shown only when the message has a reader name.
                if (instance.read_membername != null)
                {
                    stk_readby.IsVisible = true;
                }
                else
                {
                    stk_readby.IsVisible = false;
                }
                mPersonID = instance.messagefor;
                mSenderID = instance.sender;
                btnReply.IsVisible = instance.Reply;
                SCR_ViewMessage.IsVisible = true;
                // A read mark is posted on every selection, even for messages already read; the
                // list is not reloaded, so the unread count changes only on the next load.
                AddReadMark(instance.messageid);
            }
            // Clearing the selection lets the same row be tapped again; the ItemSelected event
            // this raises carries null and is skipped by the check above.
            ListDetail.SelectedItem = null;
        }

        private void btnClose_View_Clicked(object sender, EventArgs e)
        {
            SCR_ViewMessage.IsVisible = false;
        }

        private void btnReply_Clicked(object sender, EventArgs e)
        {
            ReplyMessage.Text = "";
            SendMessage_Data.IsVisible = true;
        }

        private void BtnCloseMessage_Clicked(object sender, EventArgs e)
        {
            SendMessage_Data.IsVisible = false;
        }

        private void BtnSendMessage_Clicked(object sender, EventArgs e)
        {
            // The reply must be longer than ten characters after trimming; a shorter text, such as
            // "Thanks!" with seven, does nothing.
            if (ReplyMessage.Text.Trim().Length > 10)
            {
                // SendMessage is async void, so both panels close at once, before the post
                // completes; if the post fails, its catch block reopens them.
                SendMessage();
                SendMessage_Data.IsVisible = false;
                SCR_ViewMessage.IsVisible = false;
            }
        }
        protected async void SendMessage()
        {
            try
            {
                overlay.IsVisible = true;
                var data = new FormUrlEncodedContent(new[]
                {
            new KeyValuePair<string, string>("sender", InitData.LoginID.ToString()),
            new KeyValuePair<string, string>("messagetext",ReplyMessage.Text + "\n------------------\n" + txtMessage.Text),
            new KeyValuePair<string, string>("messagefor",mSenderID.ToString())
                });
                HttpClient client = new HttpClient();
                var result = await client.PostAsync(InitData.URL + "familydetails/savemessage", data);
                string resultsting = await result.Content.ReadAsStringAsync();
                // A non-empty response reloads the list and is shown to the user as the alert
                // text.
                if (resultsting != "")
                {
                    LoadData();
                    await DisplayAlert("Message", resultsting, "Ok");
                }
            }
            catch(Exception ex)
            {
                overlay.IsVisible = false;
                SCR_ViewMessage.IsVisible = true;
                SendMessage_Data.IsVisible = true;
                await DisplayAlert("Message", ex.Message, "Ok");
            }
            overlay.IsVisible = false;
        }

        protected async void AddReadMark(string msgid)
        {
            try
            {
                var data = new FormUrlEncodedContent(new[]
        {
                    new KeyValuePair<string, string>("personid", InitData.LoginID.ToString())
                });
                HttpClient client = new HttpClient();
                // The message id and reader id go in the query string; the response is read and
                // discarded, and any failure is ignored.
                var result = await client.PostAsync(InitData.URL + "Messages/AddReadMark?messageid=" + msgid + "&readby=" + InitData.LoginID.ToString(), data);
                await result.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
            }
        }

        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page is opened with the app's current language in its query string.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "messages?language=" + InitData.AppLanguage));
        }
    }
}

/*
 * Lets a user pick a registered member from a list and either record a fair payment for them or
 * change their name, posting each change to the server as JSON. Tapping a row stores the member in
 * _Member, builds a new RegFairPaid in _Fairpad with a zero amount and the current time, and shows
 * the AddEdit_Data panel. The payment save then fills that record from the form and posts it to
 * fairpaidsave. The name save posts _Member to memberadd, so both saves depend on a row having
 * been tapped first. Pull-to-refresh reloads the list through the RegModel that is the page's
 * binding context.
 */
using Community.Helpers;
using Community.Models;
using Community.Views.USERCONTROL;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatrimonialFairPaid : ContentPage
    {
        /// <summary>
        /// Payment record built when a row is selected and completed by BtnSave_Clicked; it is null
        /// until a row is tapped.
        /// </summary>
        private RegFairPaid _Fairpad = null;
        /// <summary>
        /// Member from the last tapped row; the name save edits this object and posts it.
        /// </summary>
        private RegMember _Member = null;
        /// <summary>
        /// Replaced on each save; the name save then overwrites it with the parsed reply, or with
        /// null when the reply is blank.
        /// </summary>
        private MembersModel _MembersModel = null;

        public MatrimonialFairPaid()
        {
            InitializeComponent();

            // The handlers below cast BindingContext back to RegModel, so it must stay a RegModel.
            BindingContext = new RegModel(Page.Navigation);
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                _Member = null;
                // The row is read before the list's selection is cleared, because clearing it
                // raises this handler again with a null item. That nested call sets _Member to
                // null and returns, and the assignment below restores the captured row.
                var selected = (RegMember)e.SelectedItem;

                ((ListView)sender).SelectedItem = null;

                _Member = selected;
                // A null selection, such as the one from the nested call, stops here without
                // touching the form.
                if (_Member == null)
                    return;

                ((RegModel)BindingContext).SelectedItem = _Member;

                _Fairpad = null;
                // Each tap starts a new payment record: registrationid links it to the member's
                // id, dop defaults to now and amount to 0.
                _Fairpad = new RegFairPaid()
                {
                    registrationid = _Member.id,
                    dop = DateTime.Now,
                    amount = 0
                };

                ((RegModel)BindingContext).SelectedPaid = _Fairpad;

                AddEdit_Data.IsVisible = true;

            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert(ex.Message);
            }
        }

        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            // The fair number must be non-null and non-blank; both cases show the same alert and
            // stop before any request is sent.
            if (refno.Text == null)
            {
                DependencyService.Get<IMessage>().LongAlert("Please enter your fair Number");
                return;
            }
            if (refno.Text.ToString().Trim() == "")
            {
                DependencyService.Get<IMessage>().LongAlert("Please enter your fair Number");
                return;
            }

            if (paiddate.Date == null || paiddate.Date == DateTime.MinValue)
            {
                DependencyService.Get<IMessage>().LongAlert("Please enter your incharge Name.");
                return;
            }
            // The amount sent is always 0; the amount entry on the form is not read here.
            int damount = 0;

            // Writes into the record created on row selection, so a row must have been tapped
            // before saving.
            _Fairpad.refno = refno.Text;
            _Fairpad.amount = damount;
            _Fairpad.dop = paiddate.Date;
            _MembersModel = new MembersModel();
            var items = App.StrBaseUrl + "fairpaidsave";
            // path is built from the local base folder and is only passed on to AddPaymentEntry.
            string path = App.StrBaseFolder + "fairpaidsave";
            // RegFairPaid.ToString serializes every public property, so the body also carries id,
            // user_id and the timestamps, which this page never sets.
            var content = new StringContent(_Fairpad.ToString(), Encoding.UTF8, "application/json");
            HttpResponseMessage responeMassage;
            string json;
            try
            {
                // A failure while sending or reading the reply is shown as an alert and ends the
                // save; non-success status codes are handled below instead.
                responeMassage = await new HttpClient().PostAsync(items, content);
                json = await responeMassage.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert(ex.Message);
                return;
            }

            if (responeMassage.IsSuccessStatusCode)
            {
                // On success the reply body, the response and the local path go to
                // AddPaymentEntry, and the success alert shows only after that call completes.
                await AddPaymentEntry(json, responeMassage, path);
                DependencyService.Get<IMessage>().LongAlert("Member fair number successfully updated");
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert("Fair charity paid server error - " + responeMassage.StatusCode);
            }
        }

        /// <summary>
        /// Clears the payment form and hides both the payment and name panels; _Fairpad and _Member
        /// keep their values.
        /// </summary>
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            refno.Text = null;
            paiddate.Date = DateTime.Now;
            amount.Text = String.Empty;
            AddEdit_Data.IsVisible = false;
            AddEdit_Name.IsVisible = false;
        }
        /// <summary>
        /// Turns off the pull indicator at once and shows the busy state while LoadRegCommand runs.
        /// IsBusy is cleared after a fixed 2000 ms delay, not on a signal from the load. The height
        /// request set here stays at 1000 afterwards.
        /// </summary>
        private async void ListDetail_Refreshing(object sender, EventArgs e)
        {
            ((ListView)sender).IsRefreshing = false;
            ((RegModel)BindingContext).IsBusy = true;

            AddEdit_Data.IsVisible = false;

            ((ListView)ListDetail).HeightRequest = 1000;

            ((RegModel)BindingContext).LoadRegCommand.Execute(null);

            await Task.Delay(2000);

            ((RegModel)BindingContext).IsBusy = false;
        }

        /// <summary>
        /// Awaits the post, so the page stays responsive until the server replies.
        /// </summary>
        private async void BtnSaveName_Clicked(object sender, EventArgs e)
        {
            // Null or whitespace-only names are rejected before _Member is changed.
            if (membername.Text == null || membername.Text.ToString().Trim() == "")
            {
                DependencyService.Get<IMessage>().LongAlert("Please Enter Member Name");
                return;
            }


            // The name is written onto the selected member before posting, so the local object
            // changes even if the request fails.
            _Member.membername = membername.Text;

            _MembersModel = new MembersModel();
            var items = App.StrBaseUrl + "memberadd";
            var content = new StringContent(_Member.ToString(), Encoding.UTF8, "application/json");
            // The request task starts here and is awaited inside the try, so a failed send is
            // caught there; after that, .Result reads the already completed task without blocking.
            var responeMassage = new HttpClient().PostAsync(items, content);
            string json;
            try
            {
                json = await (await responeMassage).Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert(ex.Message);
                return;
            }

            if (responeMassage.Result.IsSuccessStatusCode)
            {
                // A blank reply leaves _MembersModel null; otherwise the reply is parsed as a
                // MembersModel.
                if (!String.IsNullOrWhiteSpace(json))
                {
                    _MembersModel = MembersModel.FromJson(json);
                }
                else
                    _MembersModel = null;

                // Only a successful save clears the name entry and hides the panel; on a server
                // error both stay open so the user can retry.
                membername.Text = null;
                AddEdit_Name.IsVisible = false;

                DependencyService.Get<IMessage>().LongAlert("Member name succesfully updated");
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert("Fair Register server error - " + responeMassage.Result.StatusCode);
            }
        }

        private void BtnCloseName_Clicked(object sender, EventArgs e)
        {
            membername.Text = null;
            AddEdit_Name.IsVisible = false;
        }
    }

    /// <summary>
    /// Holds payment records in an ObservableRangeCollection for binding.
    /// </summary>
    public class RegFairPaidModel
    {
        public ObservableRangeCollection<RegFairPaid> Members { get; set; }

    }

    /// <summary>
    /// Payment record posted to fairpaidsave. Every setter stores the value and raises change
    /// notification without comparing it to the old value, so assigning the same value again still
    /// notifies bindings.
    /// </summary>
    public class RegFairPaid : ObservableObject
    {
        private Guid _id;
        private string _refno;
        private decimal _amount;
        /// <summary>
        /// Nullable, so a serialized record can carry null for the date; this page always sets it.
        /// </summary>
        private DateTime? _dop;
        private Guid _registrationid;
        /// <summary>
        /// Timestamps are kept as strings and pass through serialization unchanged.
        /// </summary>
        private string _updated_at;
        private string _created_at;
        private Guid _user_id;

        public Guid user_id { get => _user_id; set { _user_id = value; OnPropertyChanged(); } }

        public Guid id { get => _id; set { _id = value; OnPropertyChanged(); } }

        public string refno
        {
            get => _refno;
            set
            {
                _refno = value;
                OnPropertyChanged();
            }
        }

        public decimal amount
        {
            get => _amount;
            set
            {
                _amount = value;
                OnPropertyChanged();
            }
        }

        public DateTime? dop
        {
            get => _dop;
            set { _dop = value; OnPropertyChanged(); }
        }


        public Guid registrationid
        {
            get => _registrationid;
            set { _registrationid = value; OnPropertyChanged(); }
        }


        public string created_at
        {
            get => _created_at;
            set { _created_at = value; OnPropertyChanged(); }
        }


        public string updated_at
        {
            get => _updated_at;
            set { _updated_at = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Serializes the record with Json.NET; the save handler uses this string as the request
        /// body.
        /// </summary>
        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}

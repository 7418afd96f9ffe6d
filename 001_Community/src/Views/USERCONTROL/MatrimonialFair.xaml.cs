/*
 * Shows the list of registered members and lets a user edit a member's fair number and paid date,
 * or their name, after checking the member's card account. Tapping a row stores it in _member,
 * which every button handler reads; members with isactive 2 are refused at selection. Each of the
 * four edit buttons follows the same path: fetch the account from getaccounts, copy its debit and
 * credit onto the member, post a MembershipTransactions entry to updatetransaction, and reload the
 * list with LoadRegMaster. Only then, if the balance is not negative and the member is not
 * cancelled, does it open the fair-number panel or the name panel; the two Paid variants also
 * require a nonzero credit or debit. The panel save handlers post the edited member to
 * inchargesave or memberadd2 and then close the panel.
 */
using Community.Models;
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Community.Helpers;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Newtonsoft.Json;
using System.Net.Http;

namespace Community.Views.USERCONTROL
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatrimonialFair : ContentPage
    {
        /// <summary>
        /// Row from the last tap. The button handlers read it without a null check, so a row must
        /// be selected before any of them runs.
        /// </summary>
        private Models.RegMember _member = null;
        private MembersModel _MembersModel = null;

        public MatrimonialFair()
        {
            InitializeComponent();


            // Selection, refresh and LoadRegMaster all cast the page context back to RegModel.
            BindingContext = new RegModel(Page.Navigation);
        }
        private async void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // A null item returns before the list's selection is cleared, so the nested
                // ItemSelected raised by clearing it exits here.
                var selected = (Models.RegMember)e.SelectedItem;
                if (selected == null)
                    return;
                _member = selected;

                ((ListView)sender).SelectedItem = null;

                if (_member == null)
                    return;
                // Members with isactive 2 stop here. _member is already set, but the RegModel
                // selection and the panel are not.
                if(_member.isactive==2)
                {
                    DependencyService.Get<Interface.IMessage>().LongAlert("Cancled Member, Cannot Edit, Please contact Admin");
                    return;
                }

                    ((RegModel)BindingContext).SelectedItem = _member;

                    AddEdit_Data.IsVisible = true;
                
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert("MAT FAIR " +ex.Message);
            }
        }

        /// <summary>
        /// Turns off the pull indicator at once and raises the list height to 1000 while
        /// LoadRegCommand runs. After a fixed 2000 ms it resets the height to 500 and clears the
        /// busy state.
        /// </summary>
        private async void ListDetail_Refreshing(object sender, EventArgs e)
        {

            ((ListView)sender).IsRefreshing = false;
            ((RegModel)BindingContext).IsBusy = true;

            AddEdit_Data.IsVisible = false;

            ((ListView)ListDetail).HeightRequest = 1000;

            ((RegModel)BindingContext).LoadRegCommand.Execute(null);

            await Task.Delay(2000);

            ((ListView)ListDetail).HeightRequest = 500;

            ((RegModel)BindingContext).IsBusy = false;
        }
        /// <summary>
        /// Opens the fair-number panel. The steps run in this order: fetch the account, copy its
        /// totals, log an updatetransaction entry tagged FAIDCONTROL 1, reload the list, then check
        /// the balance and cancelled status. A null account reply stops at the server alert.
        /// </summary>
        private async void cmdEdit_ClickedAsync(object sender, EventArgs e)
        {
            Models.MembershipCard _mem = new Models.MembershipCard();
            // For example, LoginUser "u1" and memberno 42 give StrBaseUrl + "getaccounts/u1/42".
            var items = App.StrBaseUrl + "getaccounts/" + App.LoginUser + "/" + _member.memberno;
            var _items = await App.GetJsonString(items);
            if (_items != null)
            {
                _mem = Models.MembershipCard.FromJson(_items);
                // Sets the shared App.editeditems flag to 1 before any change is posted.
                App.editeditems = 1;
                // A null debit or credit on the account becomes 0.00 on the member; for example,
                // debit null and credit 150 leave debit 0.00 and credit 150.
                _member.debit = _mem.debit == null ? 0.00m : (decimal)_mem.debit;
                _member.credit = _mem.credit == null ? 0.00m : (decimal)_mem.credit;

                try
                {
                    var items2 = App.StrBaseUrl + "updatetransaction";
                    // Logs the action as a transaction with a fresh id, cashstatus 3, paymode 2,
                    // zero debit and credit, and the member's card fee as the amount. The remarks
                    // tag records which button sent it.
                    MembershipTransactions _membership = new MembershipTransactions
                    {
                        id = Guid.NewGuid(),
                        registrationid = _member.id,
                        transactionno = _member.cardid,
                        transactiondate = DateTime.Now,
                        transactiontype = _member.isactive,
                        memberno = _member.memberno,
                        membername = _member.membername,
                        amount = _member.cardfee,
                        cashstatus = 3,
                        remarks = "FAIDCONTROL 1",
                        cardid = _member.cardid,
                        debit = 0,
                        credit = 0,
                        paymode = 2,
                        paytype = 0,
                        cardno = ""
                    };


                    var content2 = new StringContent(_membership.ToString(), Encoding.UTF8, "application/json");
                    var responeMassage2 = await new HttpClient().PostAsync(items2, content2);
                    string json2 = await responeMassage2.Content.ReadAsStringAsync();

                    // A non-success status shows the server's error text and returns, so the list
                    // is not reloaded and no panel opens.
                    if (!responeMassage2.IsSuccessStatusCode)
                    {
                        DependencyService.Get<IMessage>().LongAlert("registration " + responeMassage2.StatusCode + " : " + await PortableRest.RestHelper.RETURNEXCEPTION(responeMassage2));
                        return;
                    }

                    // check result 
                    App.GetCheckResult(json2);
                }
                catch (Exception ex) { }
                // Reached after a successful post or after any exception inside the try, which is
                // caught and ignored. The list is reloaded before the checks run.
                await LoadRegMaster();
                // The balance comes from the fetched account, not the reloaded list: a balance of
                // -10 blocks the edit, while 0 or more passes.
                if (_mem.balance < 0)
                {
                    // Both save buttons stay disabled until an edit passes these checks.
                    BtnSave.IsEnabled = false;
                    BtnSaveName.IsEnabled = false;
                    DependencyService.Get<Interface.IMessage>().LongAlert("Insufficient balance, Please recharge your card");
                    return;
                }
                // A second guard against cancelled members, applied to the same _member object
                // held since selection.
                if (_member.isactive == 2)
                {
                    BtnSave.IsEnabled = false;
                    BtnSaveName.IsEnabled = false;

                    DependencyService.Get<Interface.IMessage>().LongAlert("Cancled Member, Cannot Edit, Please contact Admin");
                    return;

                }
                // The editor panel takes the member as its context; the page context stays the
                // RegModel that refresh and LoadRegMaster cast to.
                AddEdit_Data.BindingContext = _member;
                // The form starts from the member's stored fair number, the current date and a
                // blank amount; only refno and paiddate are read on save.
                refno.Text = _member.fairno;
                paiddate.Date = DateTime.Now;
                amount.Text = "";
                BtnSave.IsEnabled = true;

                AddEdit_Data.IsVisible = true;
                
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert(items + "Unable to update. Server issue.");
            }
        }

        /// <summary>
        /// Follows the same sequence as cmdEdit_ClickedAsync with remarks FAIDCONTROL 2. When the
        /// checks pass, it opens the name panel with the member's current name and enables only
        /// BtnSaveName.
        /// </summary>
        private async void cmdEditName_ClickedAsync(object sender, EventArgs e)
        {
            Models.MembershipCard _mem = new Models.MembershipCard();
            var items = App.StrBaseUrl + "getaccounts/" + App.LoginUser + "/" + _member.memberno;
            var _items = await App.GetJsonString(items);
            if (_items != null)
            {
                _mem = Models.MembershipCard.FromJson(_items);
                App.editeditems = 1;
                _member.debit = _mem.debit == null ? 0.00m : (decimal)_mem.debit;
                _member.credit = _mem.credit == null ? 0.00m : (decimal)_mem.credit;

                try
                {
                    var items2 = App.StrBaseUrl + "updatetransaction";
                    MembershipTransactions _membership = new MembershipTransactions
                    {
                        id = Guid.NewGuid(),
                        registrationid = _member.id,
                        transactionno = _member.cardid,
                        transactiondate = DateTime.Now,
                        transactiontype = _member.isactive,
                        memberno = _member.memberno,
                        membername = _member.membername,
                        amount = _member.cardfee,
                        cashstatus = 3,
                        remarks = "FAIDCONTROL 2",
                        cardid = _member.cardid,
                        debit = 0,
                        credit = 0,
                        paymode = 2,
                        paytype = 0,
                        cardno = ""
                    };

                    var content2 = new StringContent(_membership.ToString(), Encoding.UTF8, "application/json");
                    var responeMassage2 = await new HttpClient().PostAsync(items2, content2);
                    string json2 = await responeMassage2.Content.ReadAsStringAsync();

                    if (!responeMassage2.IsSuccessStatusCode)
                    {
                        DependencyService.Get<IMessage>().LongAlert("registration " + responeMassage2.StatusCode + " : " + await PortableRest.RestHelper.RETURNEXCEPTION(responeMassage2));
                        return;
                    }

                    // check result 
                    App.GetCheckResult(json2);
                }
                catch (Exception ex) { }

                // The list is reloaded before the checks, so it refreshes even when the panel then
                // stays closed.
                await LoadRegMaster();
                if (_mem.balance < 0)
                {
                    BtnSave.IsEnabled = false;
                    BtnSaveName.IsEnabled = false;
                    DependencyService.Get<Interface.IMessage>().LongAlert("Insufficient balance, Please recharge your card");
                    return;
                }
                if (_member.isactive == 2)
                {
                    BtnSave.IsEnabled = false;
                    BtnSaveName.IsEnabled = false;
                    DependencyService.Get<Interface.IMessage>().LongAlert("Cancled Member, Cannot Edit, Please contact Admin");
                    return;

                }
                // The panel binds to the member, but membername is filled separately because
                // BtnSaveName_Clicked reads the entry's Text.
                AddEdit_Name.BindingContext = _member;
                membername.Text = _member.membername;
                BtnSaveName.IsEnabled = true;
                AddEdit_Name.IsVisible = true;
            
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert(items + "Unable to update. Server issue.");
            }
        }

        /// <summary>
        /// Uses the same account and transaction steps as cmdEdit_ClickedAsync, tagged FAIDPAID 1,
        /// but also requires sponsor totals before opening the fair-number panel.
        /// </summary>
        private async void Paid_Clicked(object sender, EventArgs e)
        {
            Models.MembershipCard _mem = new Models.MembershipCard();
            var items = App.StrBaseUrl + "getaccounts/" + App.LoginUser + "/" + _member.memberno;
            var _items = await App.GetJsonString(items);
            if (_items!=null)
            {
                _mem = Models.MembershipCard.FromJson(_items);
                App.editeditems = 1;
                _member.debit = _mem.debit == null ? 0.00m : (decimal)_mem.debit;
                _member.credit = _mem.credit == null ? 0.00m : (decimal)_mem.credit;

                try
                {
                    var items2 = App.StrBaseUrl + "updatetransaction";
                    MembershipTransactions _membership = new MembershipTransactions
                    {
                        id = Guid.NewGuid(),
                        registrationid = _member.id,
                        transactionno = _member.cardid,
                        transactiondate = DateTime.Now,
                        transactiontype = _member.isactive,
                        memberno = _member.memberno,
                        membername = _member.membername,
                        amount = _member.cardfee,
                        cashstatus = 3,
                        remarks = "FAIDPAID 1",
                        cardid = _member.cardid,
                        debit = 0,
                        credit = 0,
                        paymode = 2,
                        paytype = 0,
                        cardno = ""
                    };

                    var content2 = new StringContent(_membership.ToString(), Encoding.UTF8, "application/json");
                    var responeMassage2 = await new HttpClient().PostAsync(items2, content2);
                    string json2 = await responeMassage2.Content.ReadAsStringAsync();

                    if (!responeMassage2.IsSuccessStatusCode)
                    {
                        DependencyService.Get<IMessage>().LongAlert("registration " + responeMassage2.StatusCode + " : " + await PortableRest.RestHelper.RETURNEXCEPTION(responeMassage2));
                        return;
                    }

                    // check result 
                    App.GetCheckResult(json2);
                }
                catch (Exception ex) { }

                await LoadRegMaster();

                // Tests the totals just copied from the account: credit 0 and debit 0 stops with
                // an alert, while credit 0 and debit 25 passes. This runs before the balance
                // check, so a member with no totals gets this alert even when the balance is
                // negative.
                if(Convert.ToDecimal(_member.credit)==0 && Convert.ToDecimal(_member.debit) == 0)
                {
                    DependencyService.Get<IMessage>().LongAlert("No sponsors added");
                    return;
                }
                if (_mem.balance < 0)
                {
                    BtnSave.IsEnabled = false;
                    BtnSaveName.IsEnabled = false;
                    DependencyService.Get<Interface.IMessage>().LongAlert("Insufficient balance, Please recharge your card");
                    return;
                }
                if (_member.isactive == 2)
                {
                    BtnSave.IsEnabled = false;
                    BtnSaveName.IsEnabled = false;
                    DependencyService.Get<Interface.IMessage>().LongAlert("Cancled Member, Cannot Edit, Please contact Admin");
                    return;

                }
                AddEdit_Data.BindingContext = _member;
                refno.Text = _member.fairno;
                paiddate.Date = DateTime.Now;
                amount.Text = "";
                BtnSave.IsEnabled = true;

                AddEdit_Data.IsVisible = true;

            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert(items + "Unable to update. Server issue.");
            }
        }

        /// <summary>
        /// Name-panel counterpart of Paid_Clicked, tagged FAIDPAID 2: the same sponsor, balance and
        /// cancelled checks run, then the name panel opens.
        /// </summary>
        private async void PaidName_Clicked(object sender, EventArgs e)
        {
            Models.MembershipCard _mem = new Models.MembershipCard();
            var items = App.StrBaseUrl + "getaccounts/" + App.LoginUser + "/" + _member.memberno;
            var _items = await App.GetJsonString(items);
            if (_items != null)
            {
                _mem = Models.MembershipCard.FromJson(_items);
                App.editeditems = 1;
                _member.debit = _mem.debit == null ? 0.00m : (decimal)_mem.debit;
                _member.credit = _mem.credit == null ? 0.00m : (decimal)_mem.credit;

                try
                {
                    var items2 = App.StrBaseUrl + "updatetransaction";
                    MembershipTransactions _membership = new MembershipTransactions
                    {
                        id = Guid.NewGuid(),
                        registrationid = _member.id,
                        transactionno = _member.cardid,
                        transactiondate = DateTime.Now,
                        transactiontype = _member.isactive,
                        memberno = _member.memberno,
                        membername = _member.membername,
                        amount = _member.cardfee,
                        cashstatus = 3,
                        remarks = "FAIDPAID 2",
                        cardid = _member.cardid,
                        debit = 0,
                        credit = 0,
                        paymode = 2,
                        paytype = 0,
                        cardno = ""
                    };

                    var content2 = new StringContent(_membership.ToString(), Encoding.UTF8, "application/json");
                    var responeMassage2 = await new HttpClient().PostAsync(items2, content2);
                    string json2 = await responeMassage2.Content.ReadAsStringAsync();

                    if (!responeMassage2.IsSuccessStatusCode)
                    {
                        DependencyService.Get<IMessage>().LongAlert("registration " + responeMassage2.StatusCode + " : " + await PortableRest.RestHelper.RETURNEXCEPTION(responeMassage2));
                        return;
                    }

                    // check result 
                    App.GetCheckResult(json2);
                }
                catch (Exception ex) { }
                await LoadRegMaster();

                if (Convert.ToDecimal(_member.credit) == 0 && Convert.ToDecimal(_member.debit) == 0)
                {
                    DependencyService.Get<IMessage>().LongAlert("No sponsors added");
                    return;
                }
                if (_mem.balance < 0)
                {
                    BtnSave.IsEnabled = false;
                    BtnSaveName.IsEnabled = false;
                    DependencyService.Get<Interface.IMessage>().LongAlert("Insufficient balance, Please recharge your card");
                    return;
                }
                if (_member.isactive == 2)
                {
                    BtnSave.IsEnabled = false;
                    BtnSaveName.IsEnabled = false;

                    DependencyService.Get<Interface.IMessage>().LongAlert("Cancled Member, Cannot Edit, Please contact Admin");
                    return;

                }
                AddEdit_Name.BindingContext = _member;
                membername.Text = _member.membername;
                BtnSaveName.IsEnabled = true;
                AddEdit_Name.IsVisible = true;

            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert(items + "Unable to update. Server issue.");
            }
        }

        /// <summary>
        /// Saves the fair number and paid date onto _member and posts _member to inchargesave.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            // Null and blank fair numbers are rejected separately but with the same alert, before
            // _member is changed.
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
                DependencyService.Get<IMessage>().LongAlert("Please enter your Date");
                return;
            }

            // The member object is changed before posting, so a failed request still leaves the
            // new values on the local row.
            _member.fairno = refno.Text;
            _member.paiddate = paiddate.Date;
            _MembersModel = new MembersModel();
            var items = App.StrBaseUrl + "inchargesave";
            var content = new StringContent(_member.ToString(), Encoding.UTF8, "application/json");
            var responeMassage = await new HttpClient().PostAsync(items, content);
            string json = await responeMassage.Content.ReadAsStringAsync();

            // On success the reply is passed to App.GetCheckResult and awaited; on failure the
            // status code is shown.
            if (responeMassage.IsSuccessStatusCode)
            {
                // check result 
                await App.GetCheckResult(json);
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert("Fair charity paid server error - " + responeMassage.StatusCode);
            }
            // Whatever the result, the save button is disabled and the form is cleared and hidden.
            // Another save needs cmdEdit_ClickedAsync or Paid_Clicked to enable the button again.
            BtnSave.IsEnabled = false;
            refno.Text = null;
            paiddate.Date = DateTime.Now;
            amount.Text = String.Empty;
            AddEdit_Data.IsVisible = false;
        }


        /// <summary>
        /// Closes both panels and clears the fair-number form; the save buttons' enabled state and
        /// _member stay as they were.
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
        /// Awaits the post; the name is changed locally before the server
        /// replies.
        /// </summary>
        private async void BtnSaveName_Clicked(object sender, EventArgs e)
        {
            if (membername.Text == null || membername.Text.ToString().Trim() == "")
            {
                DependencyService.Get<IMessage>().LongAlert("Please Enter Member Name");
                return;
            }


            _member.membername = membername.Text;

            _MembersModel = new MembersModel();
            var items = App.StrBaseUrl + "memberadd2";
            var content = new StringContent(_member.ToString(), Encoding.UTF8, "application/json");
            // Send and read failures are caught here and shown with the same prefix as a server
            // error status.
            try
            {
                var responeMassage = await new HttpClient().PostAsync(items, content);
                string json = await responeMassage.Content.ReadAsStringAsync();

                if (responeMassage.IsSuccessStatusCode)
                {
                    // check result 
                    App.GetCheckResult(json);

                    DependencyService.Get<IMessage>().LongAlert("Member name succesfully updated");
                }
                else
                {
                    DependencyService.Get<IMessage>().LongAlert("Fair Register server error - " + responeMassage.StatusCode);
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert("Fair Register server error - " + ex.Message);
            }
            // Runs after success, error or exception alike. The name save stays disabled until
            // cmdEditName_ClickedAsync or PaidName_Clicked enables it again.
            BtnSaveName.IsEnabled = false;
            membername.Text = null;
            AddEdit_Name.IsVisible = false;
        }

        private void BtnCloseName_Clicked(object sender, EventArgs e)
        {
            membername.Text = null;
            AddEdit_Name.IsVisible = false;
        }

        /// <summary>
        /// Reload used by the four button handlers: it marks the page busy, waits 1 s, runs
        /// LoadRegCommand, waits another 1 s and clears busy, about 2 s in all. Completion is timed
        /// by the delays, not signalled by the command.
        /// </summary>
        private async Task LoadRegMaster()
        {
            ((RegModel)BindingContext).IsBusy = true;

            await Task.Delay(1000);

            ((RegModel)BindingContext).LoadRegCommand.Execute(null);

            await Task.Delay(1000);

            ((RegModel)BindingContext).IsBusy = false;
        }
    }
}

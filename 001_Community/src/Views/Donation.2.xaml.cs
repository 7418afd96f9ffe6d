/*
 * Runs a Xamarin.Forms page that lists donation records, opens an entry form for a new donation,
 * and shows a waiting offline record when one exists. Each time the page appears, SetPhoneNumber
 * runs first, then LoadData fills the list, the row counter and a family-member list. Selecting a
 * row checks that member's special donations and either opens the form or shows an alert. ShowID
 * refills the donation-type picker and member list and resets the form, and the save, delete and
 * close paths all end by calling it. Saving validates the form, builds a hashed transaction, sends
 * it to the donation service with PUT and, on an OK status, writes it to local storage before
 * reloading the list; the AutoID field is shared by save and delete.
 */
using Community.AppResources;
using Community.Models;
using Plugin.Media;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Donation : ContentPage
    {
        public Donation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every appearance, so the list and family members are reloaded each time the user
        /// returns to the page; SetPhoneNumber is awaited to completion before LoadData starts.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await SetPhoneNumber();
            await LoadData(false);
        }

        /// <summary>
        /// Id of the record the form acts on, kept as a string. ShowID sets it, BtnSave_Clicked
        /// sends it as the transaction's AutoID (0 meaning new) and BtnDelete_Clicked passes it to
        /// DeleteDonation. Every ShowID call in this file passes 0.
        /// </summary>
        string AutoID = "0";

        /// <summary>
        /// Looks up special donations for the tapped member; if none exist the entry form opens,
        /// otherwise an alert with a month name inserted is shown instead of the form.
        /// </summary>
        async void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A null selection carries no member to look up, so nothing happens.
            if (e.SelectedItem == null)
            {
                return;
            }
            else
            {
                var DonationMst = ((ClsDonationMst)e.SelectedItem);
                DependencyService.Get<Iinputoutput>().inputOpen();
                // Queries SPECIAL-mode donations for the selected row's memberid, filtered by the
                // ProjectType and GroupType preferences, each read as an empty string when unset.
                var result = await _Helpers.DonationData(true, DonationMst.memberid, Class.DBHelper.const_DonationPaymentMode.SPECIAL, Community.AppResources.Resources.SpecialDonation, Preferences.Get("ProjectType", ""), Preferences.Get("GroupType", ""));

                // No special donation found: the offline-record query is made with false, then the
                // form opens through the same handler as the add button, which makes its own
                // inputOpen and inputClose calls.
                if (result.Count == 0)
                {
                    await _Helpers.OfflineDonationData(false, "");
                    FloatingActionButton_Clicked(sender, e);
                }
                else
                {
                    var MonthSt = Community.AppResources.Resources.MonthString;
                    string MonthName = "";
                    // MonthName stays empty unless MonthString equals one of the two recognised
                    // values, each mapped to a fixed month name; the _MONTH_ token in the alert
                    // text is then replaced by it, or removed when empty.
                    if (MonthSt == "DALROBEX_MONTH1")
                    {
                        MonthName = "সেপ্টেম্বর";
                    }
                    else if (MonthSt == "IQ_MONTH1")
                    {
                        MonthName = "سبتمبر";
                    }
                    await DisplayAlert(Community.AppResources.Resources.Alert, Community.AppResources.Resources.SponsorshipAlertMSG.Replace("_MONTH_", MonthName), Community.AppResources.Resources.BTNOK);
                    // Pairs with the inputOpen above; it runs only after the user dismisses the
                    // alert.
                    DependencyService.Get<Iinputoutput>().inputClose();
                }                
            }
        }

        /// <summary>
        /// Loads the family-member list and the donation list, shows the item count, and always
        /// calls inputClose at the end whether loading succeeded or not.
        /// </summary>
        async Task LoadData(bool isrefresh)
        {
            try
            {
                // The overlay covers the page and the counter is hidden while loading; both are
                // switched back only after the list and count are set.
                overlay.IsVisible = true;
                RowCounts.IsVisible = false;
                // A non-null profile supplies the current person's counterid; without one, the
                // fallback branch reads the id from preferences and the name from secure storage.
                var UserType = await _Helpers.ProfileDetails();
                if (UserType != null)
                {
                    clsuserprofiles objclsuserprofiles = new clsuserprofiles();
                    objclsuserprofiles.personid = UserType.counterid;
                    // The current user always comes first in the list, labelled "Me", before any
                    // family rows.
                    objclsuserprofiles.ResPersonName = "Me";
                    List<clsuserprofiles> objlstclsuserprofiles = new List<clsuserprofiles>();
                    objlstclsuserprofiles.Add(objclsuserprofiles);

                    try
                    {
                        var dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Exchange_RatesDB.db3");
                        // Closing first lets the shared connection be pointed at the local
                        // database file in application data before it is opened again.
                        ConnAdmOnline.Close();
                        ConnAdmOnline.SQLiteFile = dbPath;
                        ConnAdmOnline.DatabaseConnection();
                        // Selects every family row except the current person, in ascending
                        // personid order; single quotes in the id are doubled, so a'b appears as
                        // a''b inside the SQL literal.
                        string sql1 = "Select * from " + Class.DBHelper.tb_MyFamily + " where personid!='" + Convert.ToString(UserType.counterid)?.Replace("'", "''") + "' ORDER BY personid ASC";
                        string[] columns1 = { Class.DBHelper.col_PersonId, Class.DBHelper.col_RelationshipId, Class.DBHelper.col_ResPersonName };
                        var results1 = ConnAdmOnline.SQLTable(sql1, columns1);
                        if (results1 != null)
                        {
                            for (int i = 0; i < results1.Rows.Count; i++)
                            {
                                var res = results1.Rows[i];
                                clsuserprofiles objclsuserprofiles1 = new clsuserprofiles();
                                // Convert.ToString returns an empty string for a null column value
                                // instead of throwing.
                                objclsuserprofiles1.personid = Convert.ToString(res[Class.DBHelper.col_PersonId]);
                                objclsuserprofiles1.ResPersonName = Convert.ToString(res[Class.DBHelper.col_ResPersonName]);
                                objclsuserprofiles1.Relationshipid = Convert.ToString(res[Class.DBHelper.col_RelationshipId]);
                                objlstclsuserprofiles.Add(objclsuserprofiles1);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                    // Assigned even when the query throws, in which case the list holds only the
                    // current user.
                    ModelMyFamily = objlstclsuserprofiles;
                }
                else
                {
                    clsuserprofiles objclsuserprofiles = new clsuserprofiles();
                    objclsuserprofiles.personid = Preferences.Get(Class.DBHelper.const_CounterID, "");
                    objclsuserprofiles.ResPersonName = await Xamarin.Essentials.SecureStorage.GetAsync(Class.DBHelper.const_UserName);
                    List<clsuserprofiles> objlstclsuserprofiles = new List<clsuserprofiles>();
                    objlstclsuserprofiles.Add(objclsuserprofiles);
                    ModelMyFamily = objlstclsuserprofiles;
                }

                // The "M" list feeds the visible records; its count also drives the counter below.
                ListDetail.ItemsSource = await _Helpers.Lst_DonationMst("M", false, "");
                // The # in the RowCounter resource is replaced with the item count; for example a
                // template "Rows: #" with 4 records reads "Rows: 4".
                RowCounts.Text = (Resources["RowCounter"] as string).ToString().Replace("#", ListDetail.ItemsSource.Cast<object>().Count().ToString());
                overlay.IsVisible = false;
                RowCounts.IsVisible = true;
            }
            catch (Exception ex)
            {
                await DisplayAlert(Community.AppResources.Resources.Alert, ex.Message, Community.AppResources.Resources.BTNOK);
            }
            finally
            {
                // Runs on success and failure alike, so input opened by a caller such as the save
                // handler or the row selection is closed here.
                DependencyService.Get<Iinputoutput>().inputClose();
            }
        }

        /// <summary>
        /// Opens the entry form, and if an offline record is waiting, shows that record read-only
        /// in place of the editable fields.
        /// </summary>
        async void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = true;
            
            // ShowID is async void and is not awaited, so it carries on from its own awaits while
            // this handler continues.
            ShowID(0);

            // A non-empty result means an offline record is waiting; only its first entry is
            // displayed.
            var result = await _Helpers.OfflineDonationData(true, "");
            if (result.Count > 0)
            {
                // The edit fields are hidden and save disabled so the waiting record is only
                // viewed; ShowID re-enables save later.
                AddEdit_Data.IsVisible = false;
                BtnSave.IsEnabled = false;
                LblMemberName.Text = result[0].membername;
                // Gender 1 picks the male icon; any other value, including 0, picks the female
                // one.
                ImgMemberName.Source = (result[0].gender == 1) ? ImageSource.FromFile("icon_male.png") : ImageSource.FromFile("icon_female.png");
                LblDonationType.Text = result[0].donationname;
                LblAmount.Text = result[0].amount;

                RefNo.Text = result[0].referenceno;
                Remarks.Text = result[0].remarks;
                Offline_Data.IsVisible = true;
                DependencyService.Get<Iinputoutput>().inputOpen();
            }
            else
                ResetData();
        }

        /// <summary>
        /// Hides the form and resets it through ShowID; the back-button override routes here too.
        /// </summary>
        void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
            ShowID(0);
        }        

        /// <summary>
        /// Fills the donation-type picker on first use, resets the form, re-enables save, stores
        /// the given id in AutoID and rebuilds the family-member list; any exception is swallowed.
        /// </summary>
        async void ShowID(int ID)
        {
            try
            {
                DependencyService.Get<Iinputoutput>().inputOpen();
                // The picker is filled only once per page instance; later calls keep the existing
                // items.
                if (PicDonationMst.Items.Count == 0)
                {
                    // A placeholder with DonationMstID 0 occupies index 0, which is why ResetData
                    // selects index 0 and Validation rejects index 0.
                    ClsDonationMst objtable = new ClsDonationMst();
                    objtable.DonationMstID = 0;
                    objtable.Donationname = Community.AppResources.Resources.SelectPlease + Community.AppResources.Resources.DonationType;
                    List<ClsDonationMst> objlst = new List<ClsDonationMst>();
                    objlst.Add(objtable);
                    // The "Mst" master list is appended after the placeholder, so real donation
                    // types start at index 1.
                    var lstPayMst = await _Helpers.Lst_DonationMst("Mst", false, "");
                    foreach (var items in lstPayMst)
                    {
                        objlst.Add(items);
                    }

                    PicDonationMst.ItemsSource = objlst;
                }

                DependencyService.Get<Iinputoutput>().inputClose();
                // Clears the inputs and hides the offline panel, then re-enables save, which
                // FloatingActionButton_Clicked disables when an offline record is shown.
                ResetData();
                BtnSave.IsEnabled = true;
                AutoID = ID.ToString();

                // With multiple members enabled, the list holds the current user plus family rows
                // from the local database; otherwise it holds only the current user.
                if (Preferences.Get(Class.DBHelper.const_IsMultipleMember, false) == true)
                {
                    clsuserprofiles objclsuserprofiles = new clsuserprofiles();
                    objclsuserprofiles.personid = Preferences.Get(Class.DBHelper.const_CounterID, "");
                    // A missing stored user name falls back to "Me"; otherwise the stored name is
                    // read a second time and used.
                    if (await SecureStorage.GetAsync(Class.DBHelper.const_UserName) == null)
                    {
                        objclsuserprofiles.ResPersonName = "Me";
                    }
                    else
                    {
                        objclsuserprofiles.ResPersonName = await SecureStorage.GetAsync(Class.DBHelper.const_UserName);
                    }

                    List<clsuserprofiles> objlstclsuserprofiles = new List<clsuserprofiles>();
                    objlstclsuserprofiles.Add(objclsuserprofiles);

                    try
                    {
                        var dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Exchange_RatesDB.db3");
                        ConnAdmOnline.Close();
                        ConnAdmOnline.SQLiteFile = dbPath;
                        ConnAdmOnline.DatabaseConnection();
                        // Same family query as in LoadData, but the excluded id comes from the
                        // counter-id preference, with single quotes doubled.
                        string sql1 = "Select * from " + Class.DBHelper.tb_MyFamily + " where personid!='" + Preferences.Get(Class.DBHelper.const_CounterID, "").Replace("'", "''") + "' ORDER BY personid ASC";
                        string[] columns1 = { Class.DBHelper.col_PersonId, Class.DBHelper.col_RelationshipId, Class.DBHelper.col_ResPersonName };
                        var results1 = ConnAdmOnline.SQLTable(sql1, columns1);
                        if (results1 != null)
                        {
                            for (int i = 0; i < results1.Rows.Count; i++)
                            {
                                var res = results1.Rows[i];
                                clsuserprofiles objclsuserprofiles1 = new clsuserprofiles();
                                objclsuserprofiles1.personid = res[Class.DBHelper.col_PersonId].ToString();
                                objclsuserprofiles1.ResPersonName = res[Class.DBHelper.col_ResPersonName].ToString();
                                objclsuserprofiles1.Relationshipid = res[Class.DBHelper.col_RelationshipId].ToString();
                                objlstclsuserprofiles.Add(objclsuserprofiles1);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                    // Assigned even when the query throws, leaving just the current user.
                    ModelMyFamily = objlstclsuserprofiles;
                }
                else
                {
                    clsuserprofiles objclsuserprofiles = new clsuserprofiles();
                    objclsuserprofiles.personid = Preferences.Get(Class.DBHelper.const_CounterID, "");
                    if (await SecureStorage.GetAsync(Class.DBHelper.const_UserName) == null)
                    {
                        objclsuserprofiles.ResPersonName = "Me";
                    }
                    else
                    {
                        objclsuserprofiles.ResPersonName = await SecureStorage.GetAsync(Class.DBHelper.const_UserName);
                    }

                    List<clsuserprofiles> objlstclsuserprofiles = new List<clsuserprofiles>();
                    objlstclsuserprofiles.Add(objclsuserprofiles);
                    ModelMyFamily = objlstclsuserprofiles;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Returns the form to its empty state: placeholder donation type, blank amount, reference
        /// and remarks, and a hidden offline panel.
        /// </summary>
        public void ResetData()
        {
            try
            {
                PicDonationMst.SelectedIndex = 0;
                Amount.Text = "";
                RefNo.Text = "";
                Remarks.Text = "";
                Offline_Data.IsVisible = false;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Checks the form in a fixed order and stops at the first failure, showing an alert and
        /// focusing that field; returns true only when every check passes.
        /// </summary>
        bool Validation()
        {
            try
            {
                // -1 means no member has been chosen in personid1.
                if (personid1.SelectedIndex == -1)
                {
                    personid1.Focus();
                    DisplayAlert(AppResources.Resources.Alert, AppResources.Resources.SelectPlease + AppResources.Resources.useridlabel, AppResources.Resources.BTNOK);
                    return false;
                }
                else if (PicDonationMst.SelectedIndex == 0)
                {
                    DisplayAlert(AppResources.Resources.Alert, AppResources.Resources.SelectPlease + AppResources.Resources.DonationType, AppResources.Resources.BTNOK);
                    PicDonationMst.Focus();
                    return false;
                }
                else if (string.IsNullOrEmpty(Convert.ToString(Amount.Text)))
                {
                    DisplayAlert(AppResources.Resources.Alert, AppResources.Resources.Amount + " " + AppResources.Resources.TxtRequire, AppResources.Resources.BTNOK);
                    Amount.Focus();
                    return false;
                }
                else if (Convert.ToDouble(Amount.Text) == 0)
                {
                    DisplayAlert(AppResources.Resources.Alert, AppResources.Resources.Amount + "0 " + AppResources.Resources.TxtRequire, AppResources.Resources.BTNOK);
                    Amount.Focus();
                    return false;
                }
                // Offline mode needs nothing further; online mode also requires a reference number
                // and remarks.
                if (Preferences.Get(Class.DBHelper.const_IsOnline, false) == false)
                {

                }
                else
                {
                    if (Convert.ToString(RefNo.Text) == "")
                    {
                        DisplayAlert(AppResources.Resources.Alert, AppResources.Resources.RefNo + " " + AppResources.Resources.TxtRequire, AppResources.Resources.BTNOK);
                        RefNo.Focus();
                        return false;
                    }
                    if (Convert.ToString(Remarks.Text) == "")
                    {
                        DisplayAlert(AppResources.Resources.Alert, AppResources.Resources.Remarks + " " + AppResources.Resources.TxtRequire, AppResources.Resources.BTNOK);
                        Remarks.Focus();
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception during checking shows its message, clears the form through
                // ResetData and counts as invalid.
                DisplayAlert(AppResources.Resources.Alert, ex.Message, AppResources.Resources.BTNOK);
                ResetData();
                return false;
            }
        }

        /// <summary>
        /// Validates, builds and sends the donation transaction, then records it locally on
        /// success; the finally block always resets the form with ShowID(0).
        /// </summary>
        async void BtnSave_Clicked(object sender, EventArgs e)
        {
            if (Validation())
            {
                DependencyService.Get<Iinputoutput>().inputOpen();
                string hash1, hashString1;
                SHA1Managed sha1 = new SHA1Managed();
                string UserID, MemberID;
                IList<ClsDonationMst> objldonation;
                              
                try
                {
                    // Both ids start as the counter id from preferences and change only when
                    // multiple members are enabled.
                    UserID = Preferences.Get(Class.DBHelper.const_CounterID, "");
                    MemberID = Preferences.Get(Class.DBHelper.const_CounterID, "");

                    if (Preferences.Get(Class.DBHelper.const_IsMultipleMember, false) == true)
                    {
                        if (Preferences.Get(Class.DBHelper.const_IsMembership, false) == true)
                        {
                            if (PicDonationMst.SelectedIndex == 2)
                            {
                                var objclsuserprofiles = PicDonationMst.SelectedItem as clsuserprofiles;
                                if (objclsuserprofiles != null)
                                {
                                    UserID = objclsuserprofiles.idString.ToString();
                                }
                            }

                            // A chosen entry in personid1 supplies MemberID from its idString;
                            // with no choice MemberID stays the counter id.
                            if (personid1.SelectedIndex != -1)
                            {
                                var objclsuserprofiles = personid1.SelectedItem as clsuserprofiles;
                                if (objclsuserprofiles != null)
                                {
                                    MemberID = objclsuserprofiles.idString.ToString();
                                }
                            }
                        }
                        else
                        {
                            if (PicDonationMst.SelectedIndex == 2)
                            {
                                UserID = Preferences.Get(Class.DBHelper.const_CounterID, "");
                            }

                            if (personid1.SelectedIndex != -1)
                            {
                                var objclsuserprofiles = personid1.SelectedItem as clsuserprofiles;
                                if (objclsuserprofiles != null)
                                {
                                    MemberID = objclsuserprofiles.idString.ToString();
                                }
                            }
                        }
                    }

                    // The hash input mixes date and time parts around the user id: MMddH gives
                    // month, day and hour, and Hmmddmmy gives hour, minute, day, minute again and
                    // short year, since lowercase mm means minutes. At 9:05 the Hmm part reads
                    // 905, as H has no leading zero. The input changes each minute, so repeated
                    // saves by one user within a minute normally give the same hash.
                    hashString1 = DateTime.Now.ToString("MMddH") + "-" + UserID + "-" + DateTime.Now.ToString("Hmmddmmy");
                    // The 20-byte SHA-1 digest is written as 40 uppercase hex characters.
                    hash1 = String.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(hashString1)).Select(x => x.ToString("X2")));
                    Cls_DonationTxn objclspay = new Cls_DonationTxn();

                    objclspay.HashKey = hash1;

                    // AutoID "0" sends 0; any other value must parse as a long, or Convert.ToInt64
                    // throws into the catch below.
                    if (AutoID == "0")
                    {
                        objclspay.AutoID = 0;
                    }
                    else
                    {
                        objclspay.AutoID = Convert.ToInt64(AutoID);
                    }

                    // TxnDate keeps milliseconds and TxnDateTime stops at seconds; both use the
                    // current local time.
                    objclspay.TxnDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff");
                    objclspay.TxnDateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                    objclspay.PaidAmount = Convert.ToDouble(Amount.Text);
                    objclspay.TotalAmount = Convert.ToDouble(Amount.Text);
                    objclspay.ChittaPatraNo = RefNo.Text;
                    objclspay.Remarks = Remarks.Text;

                    // Validation has already ruled out index 0, so this is a real donation type
                    // rather than the placeholder.
                    var ClsDonationMst = (ClsDonationMst)PicDonationMst.SelectedItem;
                    objclspay.DonationType = ClsDonationMst.DonationMstID;
                    objclspay.UserId = UserID;
                    objclspay.UserType = Preferences.Get(Class.DBHelper.const_UserType, "");

                    objclspay.MemberId = MemberID;

                    // SecurityKey is set only when multiple members are enabled: the SHA-1 hex of
                    // UserID followed by const_DonationHash.
                    if (Preferences.Get(Class.DBHelper.const_IsMultipleMember, false) == true)
                    {
                        String hashSt = UserID + Class.DBHelper.const_DonationHash;
                        objclspay.SecurityKey = String.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(hashSt)).Select(x => x.ToString("X2")));
                    }

                    // PayFrom preference, a space, then the platform name, for example "X
                    // Android".
                    objclspay.TxnFrom = Preferences.Get(Class.DBHelper.const_PayFrom, "") + " " + DeviceInfo.Platform.ToString();
                    var profiles = await ApiDataProvider.Instance.GetResult(Class.DBHelper.METHOD_DonationService, "PUT", objclspay);
                    // Only Status "OK" leads to local saving; any other status closes input and
                    // shows profiles.Err.
                    if (profiles.Status == "OK")
                    {
                        
                        // Reads the local donations for MemberID to decide whether this
                        // transaction was already stored.
                        objldonation = await _Helpers.DonationData(false, MemberID, "", "", "", "");
                        // No local row: a new record is saved with IsSync 2 and the server's
                        // Status2 as LastSync.
                        if (objldonation.Count == 0)
                        {
                            ClsDonationTxn objdonation = new ClsDonationTxn();
                            objdonation.TxnLocalDt = DateTime.Now.ToString("yyyy-MMMM-dd");
                            objdonation.TxnDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff");
                            objdonation.TxnDateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                            objdonation.HashKey = hash1;
                            objdonation.PaidAmount = Convert.ToDouble(Amount.Text);
                            objdonation.TotalAmount = Convert.ToDouble(Amount.Text);
                            objdonation.ChittaPatraNo = RefNo.Text;
                            objdonation.Remarks = Remarks.Text;
                            objdonation.DonationType = ClsDonationMst.DonationMstID;
                            objdonation.UserId = UserID;
                            objdonation.UserType = Preferences.Get(Class.DBHelper.const_UserType, "");
                            objdonation.MemberId = MemberID;
                            objdonation.TxnFrom = "";
                            objdonation.IsSync = 2;
                            objdonation.LastSync = profiles.Status2;

                            await _Helpers.SaveDonationData(objdonation);
                            DisplayAlert(AppResources.Resources.Alert, "Thank you so much for saving data !!!", AppResources.Resources.BTNOK);
                        }
                        else
                        {
                            // A different hash saves the record with the first local row's Id
                            // attached. An equal hash, as from a repeat save in the same minute,
                            // saves nothing and only closes input.
                            if (objldonation[0].HashKey != hash1)
                            {
                                ClsDonationTxn objdonation = new ClsDonationTxn();
                                objdonation.Id = objldonation[0].Id;
                                objdonation.TxnLocalDt = DateTime.Now.ToString("yyyy-MMMM-dd");
                                objdonation.TxnDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff");
                                objdonation.TxnDateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                                objdonation.HashKey = hash1;
                                objdonation.PaidAmount = Convert.ToDouble(Amount.Text);
                                objdonation.TotalAmount = Convert.ToDouble(Amount.Text);
                                objdonation.ChittaPatraNo = RefNo.Text;
                                objdonation.Remarks = Remarks.Text;
                                objdonation.DonationType = ClsDonationMst.DonationMstID;
                                objdonation.UserId = UserID;
                                objdonation.UserType = Preferences.Get(Class.DBHelper.const_UserType, "");
                                objdonation.MemberId = MemberID;
                                objdonation.TxnFrom = "";
                                objdonation.IsSync = 2;
                                objdonation.LastSync = profiles.Status2;

                                await _Helpers.SaveDonationData(objdonation);
                                DisplayAlert(AppResources.Resources.Alert, "Thank you so much for saving data !!!", AppResources.Resources.BTNOK);
                            }
                            else
                            {
                                DependencyService.Get<Iinputoutput>().inputClose();
                            }
                        }
                        // Reloads the list after storing; LoadData's own finally also calls
                        // inputClose.
                        await LoadData(false); ;
                        Offline_Data.IsVisible = false;
                        DependencyService.Get<Iinputoutput>().inputClose();
                    }
                    else
                    {
                        DependencyService.Get<Iinputoutput>().inputClose();
                        await DisplayAlert(Community.AppResources.Resources.Alert, profiles.Err, Community.AppResources.Resources.BTNOK);
                    }
                }
                catch (Exception ex)
                {
                    DependencyService.Get<Iinputoutput>().inputClose();
                    await DisplayAlert(Community.AppResources.Resources.Alert, ex.Message, Community.AppResources.Resources.BTNOK);
                }
                finally
                {
                    // Runs after success, error status or exception: closes the shared connection
                    // and calls ShowID(0), which resets the form and sets AutoID back to "0".
                    ConnAdmOnline.Close();
                    hash1 = hashString1 = null;
                    sha1 = null;
                    objldonation = null;
                    ShowID(0);
                }
            }            
        }

        /// <summary>
        /// Asks for confirmation using the ContBack resource text and the current remarks; only a
        /// yes answer deletes the record held in AutoID and resets the form.
        /// </summary>
        async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            var answer = await DisplayAlert(AppResources.Resources.Delete, (Resources["ContBack"] as string).ToString() + "\n\rDescription : " + Convert.ToString(Remarks.Text), AppResources.Resources.BTNYes, AppResources.Resources.BTNNo);
            if (answer == false)
            {
                return;
            }
            else
            {
                try
                {
                    await _Helpers.DeleteDonation(AutoID);
                    ShowID(0);
                }
                catch (Exception ex)
                {
                    await DisplayAlert(Community.AppResources.Resources.Alert, ex.Message, Community.AppResources.Resources.BTNOK);
                }
            }
            // Reached only after a yes answer, whether the delete succeeded or threw.
            Offline_Data.IsVisible = false;
        }

        /// <summary>
        /// Resets the form through ShowID, whose ResetData hides the offline panel; AddEdit_Data
        /// visibility is left unchanged.
        /// </summary>
        void BtnOfflineClose_Clicked(object sender, EventArgs e)
        {
            ShowID(0);
        }

        /// <summary>
        /// Returning true consumes the back press, so the page stays open and the form is closed
        /// instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            BtnClose_Clicked(null, null);
            return true;
        }

        void BtnPaidInfoClose_Clicked(object sender, EventArgs e)
        {
          
        }
    }
}

/*
 * Code-behind handlers for the family member admin page. Leaving the mobile number field checks
 * the number against the server for duplicates and, if it is new or changed, requests an OTP whose
 * value is kept in mOTP. Typing an OTP of the expected length then compares it with mOTP and, on a
 * match, calls AddUpdateData, so the OTP must be requested before the number can be saved. Swipe
 * actions load a member into the edit or move panel, or open a trash list whose entries can be
 * restored or deleted. Network calls show the overlay while they run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class FamilyMst : ContentPage
    {
        /// <summary>
        /// Returns true when the server returns at least one matching row. Any exception, including
        /// a network error or unparseable JSON, returns false, the same result as no duplicate.
        /// </summary>
        async Task<bool> CheckMobileNo(string mobileno, string countrycode)
        {
            try
            {
                HttpClient client = new HttpClient();
                // Single quotes in both text values are doubled before they go into the query
                // text, and the whole query is then URI-escaped. mPersonid is passed so the server
                // can tell which person is being edited.
                var response = await client.GetAsync(InitData.URL + "sql?query=" + Uri.EscapeDataString("checkduplicatemobile '" + (mobileno ?? "").Replace("'", "''") + "'," + this.mPersonid + ",'" + (countrycode ?? "").Replace("'", "''") + "'"));
                string result = await response.Content.ReadAsStringAsync();

                ObservableCollection<CheckMobileNo> SaveData = new ObservableCollection<CheckMobileNo>(JsonConvert.DeserializeObject<List<CheckMobileNo>>(result));
                if (SaveData.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private void txtOTP_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The check runs only once the text reaches exactly otpDigit characters. For example,
            // with otpDigit 4, typing "1234" compares on the fourth keystroke.
            if (this.txtOTP.Text.Length == this.otpDigit)
            {
                if (this.txtOTP.Text != this.mOTP)
                {
                    // Clearing the box lets the user retype the code. It also raises this handler
                    // again with an empty string, which fails the length test.
                    this.txtOTP.Text = "";
                    DisplayAlert("Ohhh", "Wrong OTP", "Close");
                    return;
                }
                this.Cont_OTP.IsVisible = false;
                this.AddUpdateData();
            }
        }

        private void BTNOTPClose_Clicked(object sender, EventArgs e)
        {
            this.Cont_OTP.IsVisible = false;
        }

        private async void mobileno_Unfocused(object sender, FocusEventArgs e)
        {

            this.overlay.IsVisible = true;
            // Shorter numbers skip the duplicate check but still go on to request an OTP.
            if (this.mobileno.Text.Length >= this.mobiledigit)
            {
                if (await this.CheckMobileNo(this.mobileno.Text, this.countrycode))
                {
                    await DisplayAlert("Error", "Duplicate Mobile No.", "Ok");
                    // Clearing a duplicate makes the following non-empty test fail, so no OTP is
                    // sent for it.
                    this.mobileno.Text = "";
                }
            }
            if (this.mobileno.Text != "")
            {
                // oldMobileNo holds the last number that received an OTP, or the stored number of
                // the member being edited. A new OTP is requested only when the number differs
                // from it.
                if (this.oldMobileNo != this.mobileno.Text)
                {
                    try
                    {
                        // Picker selections are mapped back to ids by matching display names. If
                        // nothing is selected, or no name matches, the lookup throws, and the
                        // catch below reports the exception message.
                        int mNativeId = (int)PickerDatas_Native.FirstOrDefault(x => x.cityname.Equals(this.nativename.Items[this.nativename.SelectedIndex])).cityid;
                        int mCityId = (int)PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(this.cityname.Items[this.cityname.SelectedIndex])).cityid;
                        string uriCityId = InitData.URL + "FamilyDetails/SendOTP?countrycode=" + this.countrycode + "&mobileno=" + this.mobileno.Text + "&emailid=" + this.emailid.Text + "&communityid=" + InitData.CommunityID + "&usertype=" + InitData.UserType + "&nativeid=" + mNativeId + "&cityid=" + mCityId;
                        var client = new HttpClient();
                        var responseCity = await client.PostAsync(uriCityId, null);
                        string resultSend = await responseCity.Content.ReadAsStringAsync();
                        // The response body is stored as the expected OTP for txtOTP_TextChanged
                        // to compare against.
                        this.mOTP = resultSend;
                        this.oldMobileNo = this.mobileno.Text;
                        this.txtOTP.Text = "";
                    }
                    catch (Exception e2)
                    {
                        await DisplayAlert("Error", e2.Message, "Close");
                    }
                }
                else
                {
                    this.oldMobileNo = this.mobileno.Text;
                    txtOTP.Text = "";
                    // The number is unchanged, so no OTP is pending.
                    this.mOTP = "";
                }
            }
            this.overlay.IsVisible = false;
        }

        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            ModelFamilyMst mfam = (sender as SwipeItem).BindingContext as ModelFamilyMst;
            this.mID = (int)mfam.familyid;
            this.mPersonid = (int)mfam.personid;
            this.membername.Text = mfam.membername;
            // IndexOf returns -1 when the stored name is not among the picker items, which leaves
            // the picker with no selection.
            this.nativename.SelectedIndex = this.nativename.Items.IndexOf(mfam.nativename); ;
            this.nativearea.Text = mfam.nativearea;
            this.cityname.SelectedIndex = this.cityname.Items.IndexOf(mfam.cityname); ;
            this.mobileno.Text = mfam.mobileno;
            // Seeding oldMobileNo with the stored number means an edit that keeps the same number
            // does not request an OTP.
            this.oldMobileNo = mfam.mobileno;
            this.emailid.Text = mfam.emailid;
            this.adminpoint.Text = mfam.adminpoint.ToString();
            this.hidecontacts.IsChecked = mfam.hidecontacts;
            this.isblocked.IsChecked = mfam.isblocked;
            // The delete button is shown only when the record's isdelete flag allows it.
            this.BtnDelete.IsVisible = mfam.isdelete;
            this.AddEdit_Data.IsVisible = true;
        }

        private void SWP_Move_Invoked(object sender, EventArgs e)
        {
            ModelFamilyMst mfam = (sender as SwipeItem).BindingContext as ModelFamilyMst;
            // The member's current city preselects the move picker, and mID keeps the family for
            // the later move.
            this.mID = (int)mfam.familyid;
            this.mResident = mfam.cityname;
            this.picCity.SelectedIndex = this.picCity.Items.IndexOf(this.mResident);
            this.Move_Data.IsVisible = true;
        }

        private async void SWP_Trash_Invoked(object sender, EventArgs e)
        {
            ModelFamilyMst mfam = (sender as SwipeItem).BindingContext as ModelFamilyMst;
            this.overlay.IsVisible = true;

            isRowEven = false;
            try
            {
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "family/GetTrashPerson?familyid=" + mfam.familyid, null);
                string result = await response.Content.ReadAsStringAsync();

                List<ModelTrashData> res = JsonConvert.DeserializeObject<List<ModelTrashData>>(result);
                // When the server returns an empty list, ItemsSource is set to null. Errors are
                // ignored, and the trash panel still opens with whatever list it already had.
                ListTrashViewData = new ObservableCollection<ModelTrashData>(res);
                if (ListTrashViewData.Count > 0)
                {
                    this.ListTrash.ItemsSource = ListTrashViewData;
                }
                else
                {
                    this.ListTrash.ItemsSource = null;
                }
            }
            catch (Exception)
            {
            }

            this.overlay.IsVisible = false;
            this.ShowTrash.IsVisible = true;
        }
        private async void SWP_Restore_Invoked(object sender, EventArgs e)
        {
            ModelTrashData mtrash = (sender as SwipeItem).BindingContext as ModelTrashData;
            this.overlay.IsVisible = true;

            isRowEven = false;
            try
            {
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "family/RestorePerson?personid=" + mtrash.personid, null);
                string result = await response.Content.ReadAsStringAsync();
                // The trash panel closes only if the request and reading the response do not
                // throw. The response body and status code are not examined.
                this.ShowTrash.IsVisible = false;
            }
            catch (Exception)
            {
            }

            this.overlay.IsVisible = false;
        }
        private void BTN_CloseTrash_Clicked(object sender, EventArgs e)
        {
            this.ShowTrash.IsVisible = false;
        }
        private async void SWP_Delete_Invoked(object sender, EventArgs e)
        {
            ModelTrashData mtrash = (sender as SwipeItem).BindingContext as ModelTrashData;
            this.overlay.IsVisible = true;

            isRowEven = false;
            try
            {
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "family/DeleteTrash?personid=" + mtrash.personid, null);
                string result = await response.Content.ReadAsStringAsync();
                // As with restore, the panel closes only when no exception occurs.
                this.ShowTrash.IsVisible = false;
            }
            catch (Exception)
            {
            }

            this.overlay.IsVisible = false;
        }
        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page is opened with the current app language as a query parameter.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/nativefamily?language=" + InitData.AppLanguage));
        }

        private void BTNBlockedClose_Clicked(object sender, EventArgs e)
        {
            this.Cont_Blocked.IsVisible = false;
        }
    }
}

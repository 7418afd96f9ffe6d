/*
 * Handles the events of the FamilyDetails page: picking or removing a profile photo, filtering and
 * restyling typed text, duplicate-number checks with an OTP step, showing or hiding form sections
 * as pickers change, and the swipe actions on family-member rows. Most server calls create an
 * HttpClient, build a URL from InitData.URL, read the body as a JSON list with Newtonsoft, and
 * wrap the call in the shared overlay view. Page fields carry state between handlers: the city
 * picker sets mobiledigit and countrycode for the mobile checks, and Mobileno_Unfocused sets the
 * mOTP value that txtOTP_TextChanged compares against. The move dialog chains three pickers,
 * community then native then family, and each selection loads the next list.
 */
using Community.Models;
using Community.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class FamilyDetails : ContentPage
    {
        /// <summary>
        /// The selection panel is hidden before picking, so it closes even when the pick is
        /// cancelled or fails. A cancelled pick gives a null file and a null path, and the method
        /// returns with imgPath and the preview unchanged.
        /// </summary>
        private async void btnFromGallary_Clicked(object sender, EventArgs e)
        {
            Image_Selection.IsVisible = false;
            try
            {
                var file = await Xamarin.Essentials.MediaPicker.PickPhotoAsync(new Xamarin.Essentials.MediaPickerOptions
                {
                    Title = "Pleae pick a Photo"
                });
                string path = file?.FullPath;

                if (path == null)
                    return;

                // imgPath is set only after a real file was chosen, so it always matches the photo
                // shown in the preview.
                imgPath = path;

                var stream = await file.OpenReadAsync();
                myimg.Source = ImageSource.FromStream(() => stream);
            }
            catch (Exception ex)
            {
                // The exception text is appended directly after "Media Not Available", with no
                // separator.
                await DisplayAlert("Error", "Media Not Available" + ex.Message, "OK");
            }
        }
        /// <summary>
        /// Removes the stored photo for mID and then reloads it through LoadImage, which shows the
        /// default icon and hides the delete button when no photo is left. LoadImage is not awaited
        /// and returns at its first await, so the lines after it run before the reload finishes.
        /// </summary>
        private void BtnDeletePhoto_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            InitData.RemoveProfileImage(mID);
            LoadImage(mID);
            Image_Selection.IsVisible = false;
            overlay.IsVisible = false;
        }
        private void BtnCancelPhoto_Clicked(object sender, EventArgs e)
        {
            Image_Selection.IsVisible = false;
        }
        /// <summary>
        /// Asks the server's sql endpoint for the person's photoimage column and uses the first
        /// row. A null photoimage shows the bundled icon_profile resource, hides the delete button
        /// and clears PhotoImage; otherwise pImg becomes the source and both are turned on. If no
        /// row comes back, only imgPath is cleared, and the image and button keep their current
        /// state.
        /// </summary>
        private async void LoadImage(int personid)
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient httpClient = new HttpClient();

                // A body of "null" deserializes to null, and the ObservableCollection constructor
                // then throws; the empty catch absorbs that and any network error, and the overlay
                // is still hidden at the end.
                ObservableCollection<ModelGetPhotoImage> mDevice = new ObservableCollection<ModelGetPhotoImage>(JsonConvert.DeserializeObject<List<ModelGetPhotoImage>>(await (await httpClient.GetAsync(InitData.URL + "sql?query=select personid, photoimage from familydetails where personid=" + personid.ToString())).Content.ReadAsStringAsync()));

                if (mDevice.Count > 0)
                {

                    ModelGetPhotoImage p = mDevice.FirstOrDefault();
                    if (p.photoimage == null)
                    {
                        myimg.Source = ImageSource.FromResource("Community.Images.icon_profile.png");
                        btn_deletephoto.IsVisible = false;
                        PhotoImage = false;
                    }
                    else
                    {
                        myimg.Source = p.pImg;
                        btn_deletephoto.IsVisible = true;
                        PhotoImage = true;
                    }
                }
                else
                {
                    imgPath = "";
                }
            }
            catch (Exception ex)
            {
            }
            overlay.IsVisible = false;
        }
        /// <summary>
        /// Any text change restyles the sender with the EditBackground and EditTextColor app
        /// resources. The cast assumes the handler is attached only to Entry controls.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((Entry)sender).BackgroundColor = (Color)Application.Current.Resources["EditBackground"];
            ((Entry)sender).TextColor = (Color)Application.Current.Resources["EditTextColor"];
        }
        /// <summary>
        /// Does the same as Entry_TextChanged, for Editor controls.
        /// </summary>
        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((Editor)sender).BackgroundColor = (Color)Application.Current.Resources["EditBackground"];
            ((Editor)sender).TextColor = (Color)Application.Current.Resources["EditTextColor"];
        }
        private void BtnCancelNewFamily_Clicked(object sender, EventArgs e)
        {
            Move_Data.IsVisible = false;
        }
        /// <summary>
        /// The server check runs only once the length reaches mobiledigit, which the city picker
        /// sets. With mobiledigit 10, the first nine characters make no call and the tenth does.
        /// Clearing the field on a duplicate raises TextChanged again with length 0, which is below
        /// the threshold, so no second check runs.
        /// </summary>
        private async void Mobileno_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (mobileno.Text.Length >= mobiledigit)
            {
                if (await CheckMobileNo(mobileno.Text, countrycode))
                {
                    await DisplayAlert("Error", "Duplicate Mobile No.", "Ok");
                    mobileno.Text = "";
                }
            }
        }

        /// <summary>
        /// The alternate number goes through the same duplicate check as the main number, with the
        /// same country code and the same mID.
        /// </summary>
        private async void Alternateno_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (alternateno.Text.Length >= mobiledigit)
            {
                if (await CheckMobileNo(alternateno.Text, countrycode))
                {
                    await DisplayAlert("Error", "Duplicate Alternate No.", "Ok");
                    alternateno.Text = "";
                }
            }
        }
        /// <summary>
        /// Returns true when the server's checkduplicatemobile query returns any row for the
        /// number, the current mID and the country code. Any exception, such as a network error or
        /// JSON that cannot be read, returns false, and callers treat that as not a duplicate.
        /// </summary>
        private async Task<bool> CheckMobileNo(string mobileno, string countrycode)
        {
            try
            {
                // Single quotes are doubled so each value stays inside its quoted SQL literal; for
                // example 98'7 becomes 98''7. Uri.EscapeDataString then encodes characters such as
                // & or + so they do not split the query string.
                string safeMobileNo = (mobileno ?? "").Replace("'", "''");
                string safeCountryCode = (countrycode ?? "").Replace("'", "''");
                HttpClient httpClient = new HttpClient();
                // The query text is the routine name followed by three arguments: the quoted
                // mobile number, mID as a bare number, and the quoted country code.
                ObservableCollection<CheckMobileNo> mDevice = new ObservableCollection<CheckMobileNo>(JsonConvert.DeserializeObject<List<CheckMobileNo>>(await (await httpClient.GetAsync(InitData.URL + "sql?query=checkduplicatemobile '" + Uri.EscapeDataString(safeMobileNo) + "'," + mID.ToString() + ",'" + Uri.EscapeDataString(safeCountryCode) + "'")).Content.ReadAsStringAsync()));
                if (mDevice.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }

        }

        private void BtnFairClose_Clicked(object sender, EventArgs e)
        {
            AddInMatrimonialFair.IsVisible = false;
        }
        /// <summary>
        /// SWP_AddinFair_Invoked sets mID before this panel becomes visible.
        /// </summary>
        private void BtnRegister_Clicked(object sender, EventArgs e)
        {
            AddMatrimonialFair();
        }
        /// <summary>
        /// Looks up the selected city by its display name in PickerDatas_City and takes its digit
        /// count and country code. Those values drive the length limit and the duplicate checks for
        /// both mobile entries.
        /// </summary>
        private void PicCity_SelectedIndexChanged(object sender, EventArgs e)
        {
            mobiledigit = (int)PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(PicCity.Items[PicCity.SelectedIndex])).mobiledigit;
            countrycode = PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(PicCity.Items[PicCity.SelectedIndex])).countrycode;
            // Because MaxLength equals mobiledigit, the >= checks in the mobile handlers fire
            // exactly when the field is full.
            mobileno.MaxLength = mobiledigit;
            // A country code other than "91" shows the resident-type section. For "91" the section
            // is hidden, and the resident type whose residentid is 1 in Pickers[0] is selected.
            if (countrycode != "91")
            {
                STK_ResidentType.IsVisible = true;
            }
            else
            {
                STK_ResidentType.IsVisible = false;
                PicResidentType.SelectedIndex = PicResidentType.Items.IndexOf(Pickers[0].residenttype.FirstOrDefault(x => x.residentid.Equals(1)).residenttype.ToString());
            }
            // The label becomes the MobileNo resource text followed by " +" and the code, so code
            // 91 adds " +91".
            LBLMobileNo.Text = AppResources.Resources.MobileNo + " +" + countrycode;
            LBLAlterNateNo.Text = AppResources.Resources.AlternateNo + " +" + countrycode;
        }
        private void maternalhome_Unfocused(object sender, FocusEventArgs e)
        {
        }
        /// <summary>
        /// Repeats the duplicate check on leaving the field, then requests an OTP only when the
        /// number is non-empty, isMain is set and the number differs from oldMobileNo. A duplicate
        /// clears the text, so no OTP is requested for it.
        /// </summary>
        private async void Mobileno_Unfocused(object sender, FocusEventArgs e)
        {
            overlay.IsVisible = true;
            if (mobileno.Text.Length >= mobiledigit)
            {
                if (await CheckMobileNo(mobileno.Text, countrycode))
                {

                    await DisplayAlert("Error", "Duplicate Mobile No.", "Ok");
                    mobileno.Text = "";
                }
            }
            if (mobileno.Text != "" && isMain && oldMobileNo != mobileno.Text)
            {
                try
                {
                    // The city id is found by the selected city name, the same way
                    // PicCity_SelectedIndexChanged does it, and is cast to int for the URL.
                    decimal mCityID = PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(PicCity.Items[PicCity.SelectedIndex])).cityid;
                    string url = InitData.URL + "FamilyDetails/SendOTP?countrycode=" + countrycode + "&mobileno=" + mobileno.Text + "&emailid=" + emailid.Text + "&communityid=" + InitData.mCommunityID + "&usertype=" + InitData.UserType + "&nativeid=" + InitData.NativeID + "&cityid=" + (int)mCityID;
                    HttpClient httpClient = new HttpClient();
                    string strUserResponse = await (await httpClient.PostAsync(url, null)).Content.ReadAsStringAsync();
                    // The response body becomes mOTP, the value that txtOTP_TextChanged compares
                    // against. Storing oldMobileNo stops a resend when the same number loses focus
                    // again, and txtOTP is cleared for the new code.
                    mOTP = strUserResponse;
                    oldMobileNo = mobileno.Text;
                    txtOTP.Text = "";
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", ex.Message, "Close");
                }
            }
            overlay.IsVisible = false;
        }
        /// <summary>
        /// Compares only when the length equals otpDigit; with otpDigit 4, the fourth character
        /// triggers the comparison. A wrong code clears the field, which raises this handler again
        /// with length 0 and does nothing. A match hides the OTP panel and saves through
        /// AddUpdateData.
        /// </summary>
        private void txtOTP_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtOTP.Text.Length == otpDigit)
            {
                if (txtOTP.Text != mOTP)
                {
                    txtOTP.Text = "";
                    // The alert is not awaited, so the handler returns while the alert is still
                    // showing.
                    DisplayAlert("Ohhh", "Wrong OTP", "Close");
                }
                else
                {
                    Cont_OTP.IsVisible = false;
                    AddUpdateData();
                }
            }
        }
        /// <summary>
        /// Closes the OTP panel without calling AddUpdateData.
        /// </summary>
        private void BTNOTPClose_Clicked(object sender, EventArgs e)
        {
            Cont_OTP.IsVisible = false;
        }
        /// <summary>
        /// Occupation id 3 shows the job grid. Any other occupation hides it and clears company and
        /// designation, so hidden fields keep no old values.
        /// </summary>
        private void PicOccupation_SelectedIndexChanged(object sender, EventArgs e)
        {
            #region Occupation Status
            if (PickerDatas_Occupation.FirstOrDefault(x => x.occupation.Equals(PicOccupation.Items[PicOccupation.SelectedIndex])).occuid == 3)
            {
                GRD_JobInfo.IsVisible = true;
            }
            else
            {
                GRD_JobInfo.IsVisible = false;
                JobCompany.Text = "";
                JobDesignation.Text = "";
            }
            #endregion

            #region Business Status
            // Setting IsChecked raises CHK_SkipBusinessInfo_CheckedChanged when the value changes,
            // and that handler sets STK_Businessdata visibility and isBusiness. So a business
            // occupation turns the business data on, and any other occupation turns it off.
            if (PickerDatas_Occupation.FirstOrDefault(x => x.occupation.Equals(PicOccupation.Items[PicOccupation.SelectedIndex])).isbusiness)
            {
                STK_BusinessInfo.IsVisible = true;
                CHK_SkipBusinessInfo.IsChecked = true;
            }
            else
            {
                STK_BusinessInfo.IsVisible = false;
                CHK_SkipBusinessInfo.IsChecked = false;
            }

            #endregion
        }
        /// <summary>
        /// Statuses with detailsrequired show the height/weight, birth and preferred-country
        /// sections. Other statuses hide them and reset height and weight to "0.00".
        /// </summary>
        private void PicMatStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                int mStatusID = (int)PickerDatas.FirstOrDefault(x => x.statusname.Equals(PicMatStatus.Items[PicMatStatus.SelectedIndex])).statusid;
                if (PickerDatas.FirstOrDefault(x => x.statusname.Equals(PicMatStatus.Items[PicMatStatus.SelectedIndex])).detailsrequired)
                {
                    GRD_HeightWeight.IsVisible = true;
                    BirthDetails.IsVisible = true;
                    STK_PreferredCountry.IsVisible = true;
                }
                else
                {
                    GRD_HeightWeight.IsVisible = false;
                    BirthDetails.IsVisible = false;
                    STK_PreferredCountry.IsVisible = false;
                    height.Text = "0.00";
                    weight.Text = "0.00";
                }
                // The in-law grid shows only when statusid is 0 and the relation id is 6, 8 or 10.
                // If no relation is selected yet, SelectedIndex is -1 and the Items indexer
                // throws. The catch then skips the in-law update, but the detail sections above
                // are already set.
                int mRelationID = (int)PickerDatas_Relation.FirstOrDefault(x => x.relation.Equals(PicRelation.Items[PicRelation.SelectedIndex])).relationid;
                if (mStatusID == 0)
                {
                    switch (mRelationID)
                    {
                        case 6:
                        case 8:
                        case 10:
                            GRD_InLawInfo.IsVisible = true;
                            break;
                        default:
                            GRD_InLawInfo.IsVisible = false;
                            break;
                    }
                }
                else
                {
                    GRD_InLawInfo.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Tests the whole new text against jobsRegex, with a 250 ms timeout. If it does not match,
        /// the last character is dropped. Setting Text raises TextChanged again with the shorter
        /// value, so pasted text is trimmed one character at a time until it matches or becomes
        /// blank. For example, if "Acme" matches and "Acme?" does not, the field goes back to
        /// "Acme".
        /// </summary>
        private void JobCompany_TextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                bool isValid = System.Text.RegularExpressions.Regex.IsMatch(args.NewTextValue, jobsRegex, System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                ((Entry)sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }
        /// <summary>
        /// Uses the same trim-on-mismatch filter as JobCompany_TextChanged, with jobsRegex.
        /// </summary>
        private void JobDesignation_TextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                bool isValid = System.Text.RegularExpressions.Regex.IsMatch(args.NewTextValue, jobsRegex, System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                ((Entry)sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }
        /// <summary>
        /// Uses the same trim-on-mismatch filter, with numberRegex.
        /// </summary>
        private void height_TextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                bool isValid = System.Text.RegularExpressions.Regex.IsMatch(args.NewTextValue, numberRegex, System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                ((Entry)sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }
        /// <summary>
        /// Uses the same trim-on-mismatch filter, with numberRegex.
        /// </summary>
        private void weight_TextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                bool isValid = System.Text.RegularExpressions.Regex.IsMatch(args.NewTextValue, numberRegex, System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                ((Entry)sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }
        /// <summary>
        /// Uses the same trim-on-mismatch filter, with EngCharRegex.
        /// </summary>
        private void inlaw_native_TextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                bool isValid = System.Text.RegularExpressions.Regex.IsMatch(args.NewTextValue, EngCharRegex, System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                ((Entry)sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }
        /// <summary>
        /// Uses the same trim-on-mismatch filter, with EngCharRegex.
        /// </summary>
        private void husbandname_TextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                bool isValid = System.Text.RegularExpressions.Regex.IsMatch(args.NewTextValue, EngCharRegex, System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                ((Entry)sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }
        /// <summary>
        /// The control's Text lists the chosen countries separated by commas. When more than one is
        /// chosen, each "All" entry's position is removed from SelectedIndices, so "All" cannot be
        /// combined with other choices; for example, "All, X" keeps only X. idx counts positions in
        /// ListCountryData, which assumes that list is in the same order as the control's items.
        /// </summary>
        private void PicCountry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (PicCountry.Text.Split(",").Count() > 1)
            {
                int idx = 0;
                foreach (MatrimonialCountry v in ListCountryData)
                {
                    if (v.country == "All")
                    {
                        PicCountry.SelectedIndices.Remove(idx);
                    }
                    idx++;
                }
            }
        }
        /// <summary>
        /// Applies the same "All" exclusion to community areas, counting positions in
        /// PickerCommunityArea.
        /// </summary>
        private void PicCommunityAreaTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (PicCommunityAreaTitle.Text.Split(",").Count() > 1)
            {
                int idx = 0;
                foreach (MatrimonialCommunityArea v in PickerCommunityArea)
                {
                    if (v.communitygrouptitle == "All")
                    {
                        PicCommunityAreaTitle.SelectedIndices.Remove(idx);
                    }
                    idx++;
                }
            }
        }
        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help URL is HelpURL followed by "myfamily?language=" and the app language.
            // PushAsync is not awaited.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "myfamily" + "?language=" + InitData.AppLanguage));
        }
        private void PicSellingArea_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        /// <summary>
        /// The checkbox state controls both the visibility of the business data section and the
        /// isBusiness flag.
        /// </summary>
        private void CHK_SkipBusinessInfo_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            STK_Businessdata.IsVisible = CHK_SkipBusinessInfo.IsChecked;
            isBusiness = CHK_SkipBusinessInfo.IsChecked;
        }
        /// <summary>
        /// Works the opposite way to the regex filters: only the last character is tested, and it
        /// is removed when it matches the pattern, which is one of &lt; &gt; ^ ` ~ . , + _ - or
        /// whitespace. For example, "Ram " becomes "Ram". The re-raised event then sees "m" and
        /// keeps the text. Whitespace-only text skips both the trim and the restyling.
        /// </summary>
        private void not_validate_space_TextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                bool isValid = System.Text.RegularExpressions.Regex.IsMatch(args.NewTextValue[(args.NewTextValue.Length - 1)..], @"^[<>^`~.,+_\s\-]+$", System.Text.RegularExpressions.RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                ((Entry)sender).Text = isValid ? args.NewTextValue.Remove(args.NewTextValue.Length - 1) : args.NewTextValue;
                ((Entry)sender).BackgroundColor = (Color)Application.Current.Resources["EditBackground"];
                ((Entry)sender).TextColor = (Color)Application.Current.Resources["EditTextColor"];
            }

        }
        private async void SWP_setmain_Invoked(object sender, EventArgs e)
        {
            // The tapped row's bound ModelFamilyDetails supplies personid, and mID keeps that
            // value after the handler ends.
            ModelFamilyDetails mItem = ((SwipeItem)sender).BindingContext as ModelFamilyDetails;
            mID = (int)mItem.personid;
            try
            {
                overlay.IsVisible = true;
                FormUrlEncodedContent content = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string,string>("personid",mID.ToString())
                    });
                HttpClient httpClient = new HttpClient();

                string strUserResponse = await (await httpClient.PostAsync(InitData.URL + "familydetails/SetisMain", content)).Content.ReadAsStringAsync();
                // The list is reloaded before the server reply is checked. The reply is shown only
                // when it is non-empty and, once upper-cased, does not contain "SUCCESS"; for
                // example, "Success" shows nothing.
                LoadData();
                overlay.IsVisible = false;
                if (!strUserResponse.ToUpper().Contains("SUCCESS") && strUserResponse != "")
                {
                    await DisplayAlert("Info", strUserResponse, "Close");
                }
            }
            catch (Exception ex)
            {
                // The error path clears IsBusy and hides the overlay before showing the exception
                // message.
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }

        }
        /// <summary>
        /// Follows the same flow as SWP_setmain_Invoked against the Seperate endpoint, but always
        /// shows the server reply, even an empty one.
        /// </summary>
        private async void SWP_seperate_Invoked(object sender, EventArgs e)
        {
            ModelFamilyDetails mItem = ((SwipeItem)sender).BindingContext as ModelFamilyDetails;
            mID = (int)mItem.personid;
            try
            {
                overlay.IsVisible = true;
                FormUrlEncodedContent content = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string,string>("personid",mID.ToString())
                    });
                HttpClient httpClient = new HttpClient();
                string strUserResponse = await (await httpClient.PostAsync(InitData.URL + "familydetails/Seperate", content)).Content.ReadAsStringAsync();
                LoadData();
                overlay.IsVisible = false;

                await DisplayAlert("", strUserResponse, "Ok");
            }
            catch (Exception ex)
            {
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }

        }
        /// <summary>
        /// Sets mID and fills the height and weight labels from the row, then opens the fair panel.
        /// BtnRegister_Clicked finishes the registration from there.
        /// </summary>
        private void SWP_AddinFair_Invoked(object sender, EventArgs e)
        {
            ModelFamilyDetails mItem = ((SwipeItem)sender).BindingContext as ModelFamilyDetails;
            mID = (int)mItem.personid;
            lblheight.Text = mItem.height;
            lblweight.Text = mItem.weight;
            AddInMatrimonialFair.IsVisible = true;
        }
        /// <summary>
        /// Clears the page title before pushing the ICard page with the row's personid and member
        /// name. mID is not changed.
        /// </summary>
        private void SWP_ICard_Invoked(object sender, EventArgs e)
        {
            ModelFamilyDetails mItem = ((SwipeItem)sender).BindingContext as ModelFamilyDetails;
            Title = "";
            Navigation.PushAsync(new Views.ICard((int)mItem.personid, mItem.membername));
        }
        /// <summary>
        /// The community-name row is shown only for user types 0 and 4. The community list comes
        /// from the server for InitData.LoginID. Setting SelectedIndex raises
        /// PicCommunity_SelectedIndexChanged, which then fills the native and family pickers in
        /// turn.
        /// </summary>
        private async void SWP_move_Invoked(object sender, EventArgs e)
        {
            if (InitData.UserType == 0 || InitData.UserType == 4)
            {
                STK_CommunityName.IsVisible = true;
            }
            else
            {
                STK_CommunityName.IsVisible = false;
            }
            ModelFamilyDetails mItem = ((SwipeItem)sender).BindingContext as ModelFamilyDetails;
            mID = (int)mItem.personid;
            overlay.IsVisible = true;
            try
            {
                HttpClient httpClient = new HttpClient();
                var data = JsonConvert.DeserializeObject<List<ClassSamajMst>>(await (await httpClient.GetAsync(InitData.URL + "community?appsid=" + InitData.AppsIdentityName + "&personid=" + InitData.LoginID)).Content.ReadAsStringAsync());
                PickerCommunity = new ObservableCollection<ClassSamajMst>(data);

                if (PickerCommunity.Count > 0)
                {
                    PicCommunity.ItemsSource = PickerCommunity;
                    if (PickerCommunity.Count == 1)
                    {
                        PicCommunity.SelectedIndex = 0;
                    }
                    else
                    {
                        // With several communities, the entry picked is the one whose text is
                        // "communityname, communityalias" for mCommunityID. If mCommunityID is not
                        // in the list, FirstOrDefault returns null, the empty catch takes the
                        // exception, and the panel still opens.
                        PicCommunity.SelectedIndex = PicCommunity.Items.IndexOf(PickerCommunity.FirstOrDefault(x => x.communityid.Equals((decimal)mCommunityID)).communityname.ToString() + ", " + PickerCommunity.FirstOrDefault(x => x.communityid.Equals((decimal)mCommunityID)).communityalias.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
            }
            overlay.IsVisible = false;
            // The move panel opens even when loading failed or no communities came back.
            Move_Data.IsVisible = true;
        }
        /// <summary>
        /// Finds the chosen community by fullname and loads its natives. Selecting index 0 raises
        /// PicNewNative_SelectedIndexChanged. An empty list leaves the previous native items in
        /// place.
        /// </summary>
        private async void PicCommunity_SelectedIndexChanged(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                int communityid = (int)PickerCommunity.FirstOrDefault(x => x.fullname.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).communityid;
                HttpClient httpClient = new HttpClient();
                var data = JsonConvert.DeserializeObject<List<ClassCityMst>>(await (await httpClient.PostAsync(InitData.URL + "city/native?" + "communityid=" + communityid, null)).Content.ReadAsStringAsync());
                PickerDatas_Native = new ObservableCollection<ClassCityMst>(data);
                if (PickerDatas_Native.Count > 0)
                {
                    PicNewNative.ItemsSource = PickerDatas_Native;
                    PicNewNative.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {

            }
            overlay.IsVisible = false;
        }
        /// <summary>
        /// Loads the families for the chosen native and login, and selects the first one. An empty
        /// result leaves the earlier family list untouched, and errors are absorbed by the empty
        /// catch.
        /// </summary>
        private async void PicNewNative_SelectedIndexChanged(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                int nativeid = (int)PickerDatas_Native.FirstOrDefault(x => x.cityname.Equals(PicNewNative.Items[PicNewNative.SelectedIndex])).cityid;
                HttpClient httpClient = new HttpClient();
                var data = JsonConvert.DeserializeObject<List<ModelFamilyMst>>(await (await httpClient.GetAsync(InitData.URL + "family?" + "nativeid=" + nativeid + "&loginid=" + InitData.LoginID)).Content.ReadAsStringAsync());
                PickerDatas_FamilyMst = new ObservableCollection<ModelFamilyMst>(data);
                if (PickerDatas_FamilyMst.Count > 0)
                {
                    PicNewFamily.ItemsSource = PickerDatas_FamilyMst;
                    PicNewFamily.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {

            }
            overlay.IsVisible = false;
        }
    }
}

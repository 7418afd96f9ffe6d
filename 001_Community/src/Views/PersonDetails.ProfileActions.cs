/*
 * Handles the profile page's actions: filling the community and city pickers, moving the family to
 * another community, saving and uploading the profile photo, changing user rights, and saving
 * notes, comments and likes. Most handlers follow one pattern: show `overlay`, send a request to
 * an endpoint under `InitData.URL`, read the reply as a string, call `LoadData` to refresh the
 * page, then hide `overlay`. The picker collections (`PickerCommunity`, `PickerNative`,
 * `PickerCity`, `PickerUserType`) are filled by the loaders. The save handlers later search them
 * to turn the selected display text back into an id, so a loader must finish before its matching
 * save runs. Failures are mostly caught and dropped, leaving the page as it was.
 */
using Community.AppResources;
using Community.Controls;
using Community.Models;
using Community.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.IO;

namespace Community.Views
{
    public partial class PersonDetails : ContentPage
    {
        /// <summary>
        /// Loads the communities for this app identity and the logged-in user, then selects the
        /// current one. The picker's `Items` hold display strings, so the entry for `mCommunityID`
        /// is found by building its "name, alias" text and looking that text up. If no entry text
        /// matches, `IndexOf` gives -1 and the picker shows no selection. Any exception is
        /// swallowed, and the overlay is hidden either way.
        /// </summary>
        private async void LoadCommunity()
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient handler = new HttpClient();
                string stringJson = await (await handler.GetAsync(InitData.URL + @"community?appsid=" + InitData.AppsIdentityName + @"&personid=" + InitData.LoginID.ToString())).Content.ReadAsStringAsync();
                var dataJson = JsonConvert.DeserializeObject<List<ClassSamajMst>>(stringJson);
                PickerCommunity = new ObservableCollection<ClassSamajMst>(dataJson);
                if (PickerCommunity.Count > 0)
                {
                    PicCommunity.ItemsSource = PickerCommunity;
                    // With exactly one community, it is selected without the text lookup, so
                    // `mCommunityID` plays no part in that case.
                    if(PickerCommunity.Count == 1)
                        PicCommunity.SelectedIndex = 0;
                    else
                        PicCommunity.SelectedIndex = PicCommunity.Items.IndexOf(PickerCommunity.FirstOrDefault(x => x.communityid.Equals(mCommunityID)).communityname.ToString() + ", " + PickerCommunity.FirstOrDefault(x => x.communityid.Equals(mCommunityID)).communityalias.ToString());
                }
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }
        /// <summary>
        /// Fills the native-city and resident-city pickers with two separate POSTs of
        /// `communityid`, which differ only in the `native` or `resident` query flag. Each picker's
        /// selection is the index of the item text equal to `mNativeName` or `mResident`, or -1
        /// when nothing matches.
        /// </summary>
        private async void LoadNativeCity()
        {
            overlay.IsVisible = true;
            try
            {
                var userData = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("communityid", mCommunityID.ToString()) });
                HttpClient handler = new HttpClient();
                string stringJson = await (await handler.PostAsync(InitData.URL + @"city/GetCity?native=true", userData)).Content.ReadAsStringAsync();
                var dataJson = JsonConvert.DeserializeObject<List<ClassCityMst>>(stringJson);
                PickerNative = new ObservableCollection<ClassCityMst>(dataJson);
                if (PickerNative.Count > 0)
                {
                    picNative.ItemsSource = PickerNative;
                    picNative.SelectedIndex = picNative.Items.IndexOf(mNativeName);
                }
            }
            catch (Exception) { }
            // This block has its own try, so a failed native-city request still lets the resident
            // list load.
            try
            {
                var userData = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("communityid", mCommunityID.ToString()) });
                HttpClient handler = new HttpClient();
                string stringJson = await (await handler.PostAsync(InitData.URL + @"city/GetCity?resident=true", userData)).Content.ReadAsStringAsync();
                var dataJson = JsonConvert.DeserializeObject<List<ClassCityMst>>(stringJson);
                PickerCity = new ObservableCollection<ClassCityMst>(dataJson);
                if (PickerCity.Count > 0)
                {
                    picCity.ItemsSource = PickerCity;
                    picCity.SelectedIndex = picCity.Items.IndexOf(mResident);
                }
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }
        /// <summary>
        /// Moves the family to the community in `mCommunityID`. The chosen city names are turned
        /// back into ids through `PickerNative` and `PickerCity`, so `LoadNativeCity` must have
        /// filled them first. The reply text is not inspected: the success alert follows any
        /// request that completes without throwing. On an exception the overlay is hidden, no
        /// message appears and the change panel stays open.
        /// </summary>
        private async void BtnSaveNewCommunity_Clicked(object sender, EventArgs e)
        {
            try
            {
                overlay.IsVisible = true;
                // With no selection, `SelectedIndex` is -1 and `Items[-1]` throws. The catch below
                // then ends the move without a message.
                int nativeid = (int)PickerNative.FirstOrDefault(x => x.cityname.Equals(picNative.Items[picNative.SelectedIndex])).cityid;
                int cityid = (int)PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).cityid;
                var handler = new HttpClient();
                // The family id, community id, native city id and resident city id are passed to
                // the server as one comma-separated argument list, in that order. Example: 12, 3,
                // 7, 9 gives "move_to_anothercommunity 12,3,7,9".
                var response = await (await handler.GetAsync(InitData.URL + @"sql?query=move_to_anothercommunity " + mFamilyID.ToString() + @"," 
                                        + mCommunityID.ToString() + @"," + nativeid.ToString() + @"," + cityid.ToString())).Content.ReadAsStringAsync();
                LoadData();
                overlay.IsVisible = false;
                await DisplayAlert("Information", "Move Success", "Ok");
                // `isNewLoad` is set only after a completed move, to mark that the page data has
                // changed.
                isNewLoad = true;
                CONT_ChangeCommunity.IsVisible = false;
            }
            catch (Exception)
            {
                IsBusy = false;
                overlay.IsVisible = false;
            }
        }
        private void BtnCancelNewCommunity_Clicked(object sender, EventArgs e)
        {
            CONT_ChangeCommunity.IsVisible = false;
        }
        /// <summary>
        /// Decodes the base64 `photoimage` of the shown profile into bytes and saves them through
        /// the platform's `IMediaService` as "&lt;profileid&gt;.jpg". The success text names Photos
        /// on iOS and the gallery on other platforms. A false return from the service gives the
        /// error alert.
        /// </summary>
        private async void btn_Download_Clicked(object sender, EventArgs e)
        {
            Byte[] bytes = Convert.FromBase64String(mDatas.photoimage);
            bool isSaved = DependencyService.Get<IMediaService>().SaveImageFromByte(bytes, mDatas.profileid + ".jpg");
            if ((Device.RuntimePlatform == "iOS") & (isSaved == true))
            {
                await DisplayAlert("Success", "Saved in Photos", AppResources.Resources.BTNClose);

            }
            else if (isSaved == true)
            {
                await DisplayAlert("Success", "Saved in Gallary", AppResources.Resources.BTNClose);
            }
            else
            {
                await DisplayAlert("Error", "The image could not be saved", AppResources.Resources.BTNClose);
            }
        }
        /// <summary>
        /// Lets the user pick a photo, previews it in `myimg`, then reads the whole file from its
        /// path and posts it as base64 JSON to the save-image endpoint. The inner catch reports
        /// errors from the upload itself. The outer catch reports failures around picking with a
        /// "Gallery Not Available" message.
        /// </summary>
        private async void btn_Upload_Clicked(object sender, EventArgs e)
        {
            try
            {
                var result = await MediaPicker.PickPhotoAsync(new MediaPickerOptions
                {
                    Title = "Pleae pick a Photo"
                });
                string file = result.FullPath;

                if (file == null)
                    return;

                var stream = await result.OpenReadAsync();

                // The preview wraps the one stream opened here. The upload below reads the file
                // again from `FullPath` rather than from this stream.
                myimg.Source = ImageSource.FromStream(() => stream);
                if (file == null)
                    return;

                #region >> Posting Image
                try
                {
                    overlay.IsVisible = true;
                    string bitmapString = "";
                    // An empty path leaves `bitmapString` empty, so `photoimage` stays unset on
                    // the model that is sent.
                    if (file != "")
                    {
                        FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                        Byte[] bytes = new Byte[fs.Length];
                        fs.Read(bytes, 0, Convert.ToInt32(fs.Length));
                        fs.Close();
                        bitmapString = Convert.ToBase64String(bytes);
                    }
                    Uri uri = new Uri(string.Format(InitData.URL + "familydetails/saveimage", string.Empty));
                    ModelFamilyDetailsSet mRegister = new ModelFamilyDetailsSet();
                    // Only `personid`, `update_by` and possibly `photoimage` are set; the other
                    // model members keep their defaults in the JSON.
                    mRegister.personid = (int)mDatas.personid;
                    if (bitmapString != "")
                    {
                        mRegister.photoimage = bitmapString;
                    }
                    mRegister.update_by = InitData.LoginID;
                    var handler = new HttpClient();
                    // `ReferenceLoopHandling.Ignore` makes Json.NET skip any member that would
                    // point back to an object already being written, instead of throwing.
                    string json = JsonConvert.SerializeObject(mRegister, Newtonsoft.Json.Formatting.None,
                                            new JsonSerializerSettings
                                            {
                                                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                                            });
                    var response = new StringContent(json, Encoding.UTF8, "application/json");
                    string s = await (await handler.PostAsync(uri, response)).Content.ReadAsStringAsync();
                    overlay.IsVisible = false;
                    // The reply is upper-cased first, so "Success", "success" and any text
                    // containing it all count as success. Any other reply is shown to the user
                    // as-is.
                    if (s.ToUpper().Contains("SUCCESS"))
                    {
                        LoadData();
                        Settings_Selection.IsVisible = false;
                    }
                    else
                    {
                        await DisplayAlert("Message", s, "Ok");
                    }
                }
                catch (Exception ex)
                {
                    overlay.IsVisible = false;
                    await DisplayAlert("Error", ex.Message, "Close");
                }
                #endregion
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Gallery Not Available" + ex.Message, "OK");
            }
        }
        /// <summary>
        /// Opens the edit page for the family shown here, passing community id, family id and
        /// member name.
        /// </summary>
        private void btn_Edit_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new FamilyDetails(mCommunityID, mFamilyID, mMemberName));
        }
        /// <summary>
        /// Loads the user types available to the logged-in user and preselects the one whose
        /// `usertype` equals `mDatas.usertype`. The settings panel is swapped for the rights panel
        /// only when the reply is non-empty and yields at least one entry. Otherwise, or on an
        /// exception, the panels stay as they were.
        /// </summary>
        private async void btn_Rights_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient handler = new HttpClient();
                string stringJson = await (await handler.GetAsync(InitData.URL + @"sql/GetJsonResult?query=GetUserTypeMst " + InitData.LoginID.ToString())).Content.ReadAsStringAsync();
                if (stringJson != null && stringJson != "")
                {
                    var dataJson = JsonConvert.DeserializeObject<List<ModelUserType>>(stringJson);
                    PickerUserType = new ObservableCollection<ModelUserType>(dataJson);
                    if (PickerUserType.Count > 0)
                    {
                        usertype.ItemsSource = PickerUserType;
                        usertype.SelectedIndex = usertype.Items.IndexOf(PickerUserType.FirstOrDefault(x => x.usertype.Equals((int)mDatas.usertype)).usertypename.ToString());
                        Settings_Selection.IsVisible = false;
                        AddEdit_Rights.IsVisible = true;
                    }
                }
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }
        /// <summary>
        /// Maps the selected user-type name back to its numeric id through `PickerUserType` and
        /// posts it with `mPersonID` to `appusers`. The server's reply text is shown as the
        /// message. With no selection, `Items[-1]` throws and the catch only hides the overlay.
        /// </summary>
        private async void BtnSaveRights_Clicked(object sender, EventArgs e)
        {
            try
            {
                overlay.IsVisible = true;
                int id = (int)PickerUserType.FirstOrDefault(x => x.usertypename.Equals(usertype.Items[usertype.SelectedIndex])).usertype;
                var userData = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("personid", mPersonID.ToString()), new KeyValuePair<string, string>("usertype", id.ToString()) });
                var handler = new HttpClient();
                string s = await (await handler.PostAsync(InitData.URL + "appusers", userData)).Content.ReadAsStringAsync();
                AddEdit_Rights.IsVisible = false;
                overlay.IsVisible = false;
                await DisplayAlert("Message", s, "Ok");
            }
            catch (Exception)
            {
                IsBusy = false;
                overlay.IsVisible = false;
            }
        }
        private void BtnCloseRights_Clicked(object sender, EventArgs e)
        {
            AddEdit_Rights.IsVisible = false;
        }
        private void BtnMyNotes_Clicked(object sender, EventArgs e)
        {
            AddEdit_Notes.IsVisible = true;
        }
        private void BtnCloseNotes_Clicked(object sender, EventArgs e)
        {
            AddEdit_Notes.IsVisible = false;
        }
        /// <summary>
        /// Saves the note text for this profile, keyed by the viewer's `InitData.FamilyID` rather
        /// than by the profile's family. The notes panel closes and the page reloads only when the
        /// request succeeds. The overlay is hidden after either outcome.
        /// </summary>
        private async void BtnSaveNotes_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                var userData = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("personid", mPersonID.ToString()),
                                            new KeyValuePair<string, string>("notesfamilyid", InitData.FamilyID.ToString()),
                                            new KeyValuePair<string, string>("profilenotes", profilenotes.Text) });
                var handler = new HttpClient();
                string s = await (await handler.PostAsync(InitData.URL + "familydetails/SaveProfileNotes", userData)).Content.ReadAsStringAsync();
                AddEdit_Notes.IsVisible = false;
                LoadData();
            }
            catch (Exception)
            {
                IsBusy = false;
            }
            overlay.IsVisible = false;
        }
        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page address carries the current app language as a query value.
            this.Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "profileview?language=" + InitData.AppLanguage));
        }
        /// <summary>
        /// A row opens a new `PersonDetails` for its person only when `viewprofile` is true,
        /// passing on `mSrchFrom`. The selection is then cleared so the same row can be tapped
        /// again. Clearing it raises this event once more with a null item, which the first check
        /// ignores.
        /// </summary>
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ClsPrivar selectedItem = (ClsPrivar)e.SelectedItem;
                if (selectedItem.viewprofile)
                {
                    Title = "";
                    Navigation.PushAsync(new PersonDetails((int)selectedItem.personid, mSrchFrom, false, 0));
                }
            }
            ListDetail.SelectedItem = null;
        }
        /// <summary>
        /// One comment row from the page data. `ispublic` and `canpublish` together decide whether
        /// tapping the row offers to publish it; `id` is the value sent when publishing.
        /// </summary>
        class PersonComments
        {
            public string comments { get; set; }
            public bool ispublic { set; get; }
            public string display { get; set; }
            public bool canpublish { set; get; }
            public int id { get; set; }
        }
        /// <summary>
        /// Only a private comment that can be published asks for confirmation. On Yes, its `id` is
        /// posted to the public-comments endpoint and the page reloads. Other rows do nothing
        /// beyond having their selection cleared.
        /// </summary>
        private async void ListComments_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var Datas2 = e.SelectedItem as PersonComments;
                if (Datas2.ispublic == false && Datas2.canpublish == true)
                {
                    if (await DisplayAlert("Confirmation", AppResources.Resources.AskPublicComments, AppResources.Resources.Yes, AppResources.Resources.No))
                    {
                        overlay.IsVisible = true;
                        try
                        {
                            var userData = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("id", Datas2.id.ToString()) });
                            var handler = new HttpClient();
                            string s = await (await handler.PostAsync(InitData.URL + @"familydetails/PublicComments", userData)).Content.ReadAsStringAsync();
                            LoadData();
                        }
                        catch (Exception)
                        {
                            IsBusy = false;
                        }
                        overlay.IsVisible = false;
                    }
                }
            }
            ListComments.SelectedItem = null;
        }
        private async void BtnSaveComments_Clicked(object sender, EventArgs e)
        {
            // Text shorter than five characters is ignored without a message. Example: "ok" sends
            // nothing, while "great" is posted.
            if (!string.IsNullOrEmpty(comments.Text) && comments.Text.Length >= 5)
            {
                overlay.IsVisible = true;
                try
                {
                    // The comment is sent with the profile's person id as its subject and the
                    // logged-in id as its author.
                    var userData = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("personid", mPersonID.ToString()),
                                            new KeyValuePair<string, string>("commentsby", InitData.LoginID.ToString()),
                                            new KeyValuePair<string, string>("comments", comments.Text) });
                    var handler = new HttpClient();
                    string s = await (await handler.PostAsync(InitData.URL + "familydetails/SaveComments", userData)).Content.ReadAsStringAsync();
                    // The input box is cleared only after the post completes, so text typed before
                    // a failure stays in the box for another try.
                    comments.Text = "";
                    LoadData();
                }
                catch (Exception)
                {
                    IsBusy = false;
                }
                overlay.IsVisible = false;
            }
        }
        /// <summary>
        /// Grows the comments list as each comment label gets its size: half the label's height
        /// plus 12 is added. A `HeightRequest` of -1 is the unset default, so it is set to 1 first.
        /// Example: labels of height 40 and 20 take it from -1 to 1, then 33, then 55. The height
        /// is never reduced here, so every size change adds to it.
        /// </summary>
        private void Label_SizeChanged(object sender, EventArgs e)
        {
            if (sender is Label label)
            {
                if (ListComments.HeightRequest == -1)
                {
                    ListComments.HeightRequest = 1;
                }

                ListComments.HeightRequest += ((label.Height / 2) + 12);
            }
        }
        /// <summary>
        /// Posts the like state in `mLikingStatus` for this profile, together with the viewer's
        /// family and login ids, then reloads. Any failure is ignored apart from hiding the
        /// overlay.
        /// </summary>
        private async void BTNLike_Clicked()
        {
            overlay.IsVisible = true;
            try
            {
                var userData = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("personid", mPersonID.ToString()),
                                        new KeyValuePair<string, string>("likingfamilyid", InitData.FamilyID.ToString()),
                                        new KeyValuePair<string, string>("likingstatus", mLikingStatus),
                                        new KeyValuePair<string, string>("loginid", InitData.LoginID.ToString())});
                var handler = new HttpClient();
                string s = await (await handler.PostAsync(InitData.URL + "FamilyDetails/AddUpdateLiking", userData)).Content.ReadAsStringAsync();
                LoadData();
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
        }
    }
}

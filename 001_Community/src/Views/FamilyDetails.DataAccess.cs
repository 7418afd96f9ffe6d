/*
 * Code-behind for a page that lists a family's members from a web service, fills an edit form from
 * a tapped row, and sends additions, updates, deletions and matrimonial-fair registrations back to
 * the server. LoadPickerData loads the lookup lists into Pickers and the PickerDatas_*
 * collections. ListDetail_ItemSelected and AddUpdateData both translate between ids and display
 * text through those collections, so the lookups must be loaded before either runs. LoadData
 * fetches the member rows, and the save and delete methods call it again after the server replies.
 * Page fields such as mID, imgPath, isBusiness and the coordinates carry state from row selection
 * and photo capture through to the save. The overlay is shown during requests, and LoadData leaves
 * it up while isInit is true; LoadPickerData clears isInit when it finishes.
 */
using Community.AppResources;
using Community.Models;
using Community.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class FamilyDetails : ContentPage
    {
        /// <summary>
        /// Fills the edit form only while the floating action button is visible; in every case the
        /// selection is cleared at the end, so the same row can be tapped again. Clearing it
        /// re-raises this event with a null item, which the guard ignores.
        /// </summary>
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (FloatingActionButton.IsVisible && e.SelectedItem != null)
            {
                // An empty imgPath makes the next save take AddUpdateData's branch without a
                // photo, unless a new picture is captured after this.
                imgPath = "";
                ModelFamilyDetails Datas = (ModelFamilyDetails)e.SelectedItem;
                // mID identifies the member that AddUpdateData, DeleteRecord and
                // AddMatrimonialFair act on.
                mID = (int)Datas.personid;
                BtnDelete.IsVisible = Datas.btndelete;

                // The logged-in person can never delete their own record, whatever the row's
                // btndelete flag says.
                if (InitData.LoginID == mID)
                    BtnDelete.IsVisible = false;

                // A delete-locked member keeps gender, marital status and the three name parts
                // read-only.
                PicGender.IsEnabled = !Datas.deletelock;
                PicMatStatus.IsEnabled = !Datas.deletelock;
                firstname.IsEnabled = !Datas.deletelock;
                midname.IsEnabled = !Datas.deletelock;
                lastname.IsEnabled = !Datas.deletelock;
                {
                    // The stored name is split on single spaces into at most three boxes. For
                    // example, "A B C" gives first A, middle B and last C, while "A C" puts C in
                    // the middle box and leaves the last one empty. Any words after the third are
                    // dropped.
                    string[] tempdatas = Datas.membername.Split(" ");
                    firstname.Text = tempdatas[0] ?? "";
                    midname.Text = tempdatas.Count() >= 2 ? tempdatas[1] ?? "" : "";
                    lastname.Text = tempdatas.Count() >= 3 ? tempdatas[2] ?? "" : "";

                    // Holds the full name exactly as it was loaded, before any edits.
                    oldName = Datas.membername;
                }
                // IndexOf returns -1 when the relation text is not among the picker items, which
                // leaves the picker with no selection.
                PicRelation.SelectedIndex = PicRelation.Items.IndexOf(Datas.relation);
                // The main member's relation cannot be changed.
                PicRelation.IsEnabled = !Datas.ismain;
                maternalhome.Text = Datas.maternalhome;
                // Convert.ToDateTime parses dob using the device's current culture.
                PicDOB.Date = Convert.ToDateTime(Datas.dob);
                BirthPlace.Text = Datas.birthplace;
                // Only the time-of-day part of birthtime is used.
                PicBirthTime.Time = Datas.birthtime.TimeOfDay;
                // Maps the numeric gender to its display text through PickerDatas_Gender, then
                // finds that text's position in the picker. This needs a gender entry whose
                // genderid matches; without one, FirstOrDefault yields null and reading .gender
                // throws.
                PicGender.SelectedIndex = PicGender.Items.IndexOf(PickerDatas_Gender.FirstOrDefault(x => x.genderid.Equals(Convert.ToInt32(Datas.gender))).gender.ToString());
                // The stored marital status is used directly as the picker index, so the picker's
                // item order must line up with the status numbers.
                PicMatStatus.SelectedIndex = (int)Datas.matstatus;
                inlaw_native.Text = Datas.inlaw_native;
                husbandname.Text = Datas.husbandname;
                height.Text = Datas.height;
                weight.Text = Datas.weight;                
                education.Text = Datas.education;
                // As with marital status, occupation_id is used directly as a picker position, not
                // looked up by id.
                PicOccupation.SelectedIndex = (int)Datas.occupation_id;
                JobCompany.Text = Datas.jobcompany;
                JobDesignation.Text = Datas.jobdesignation;
                nativearea.Text = Datas.nativearea;
                // The native-area row is shown only for the main member.
                STK_NativeArea.IsVisible = Datas.ismain;
                PicEducation_Type.SelectedIndex = PicEducation_Type.Items.IndexOf(Datas.education_type);
                peraddr.Text = Datas.peraddr;
                perarea.Text = Datas.perarea;
                // The city is matched by its name, not its id. It has the same no-match behaviour
                // as the gender lookup.
                PicCity.SelectedIndex = PicCity.Items.IndexOf(PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(Datas.cityname)).cityname.ToString());
                perpin.Text = Datas.perpin;
                // Resident type is looked up by id in Pickers[0].residenttype, and its text is
                // then located in the picker.
                PicResidentType.SelectedIndex = PicResidentType.Items.IndexOf(Pickers[0].residenttype.FirstOrDefault(x => x.residentid.Equals(Convert.ToInt32(Datas.residentid))).residenttype.ToString());
                mobileno.Text = Datas.mobileno;
                // Keeps the mobile number as it was loaded, separate from the editable box.
                oldMobileNo = Datas.mobileno;
                isMain = Datas.ismain;
                alternateno.Text = Datas.alternateno;
                emailid.Text = Datas.emailid;
                PicBloodgroup.SelectedIndex = PicBloodgroup.Items.IndexOf(Datas.bloodgroup);
                // The row's coordinates are kept in fields so AddUpdateData can send them back
                // unchanged unless they are updated elsewhere.
                mLongitude = Datas.longitude;
                mLatitude = Datas.latitude;
                LBLLatiLong.Text = string.Format("{0}: {1}, {2}: {3}", AppResources.Resources.Latitude, mLatitude, AppResources.Resources.Longitude, mLongitude);
                // The gotra row is shown according to the InitData.isgotra flag, not per member.
                STK_Gotra.IsVisible = InitData.isgotra;
                gotra.Text = Datas.gotra;
                notes.Text = Datas.notes;
                deletelock.IsChecked = Datas.deletelock;
                /// For Matrimonial
                {
                    // Walks ListCountryData, which has the same order as PicCountry's items built
                    // in LoadPickerData, and marks each country whose name occurs in
                    // preferredcountry. Contains is a substring test, so a name that appears
                    // inside a longer one also matches.
                    int i = 0;
                    List<int> indexes = new List<int>();
                    foreach (MatrimonialCountry datas in ListCountryData)
                    {
                        if (Datas.preferredcountry.Contains(datas.country))
                        {
                            indexes.Add(i);
                        }
                        i++;
                    }
                    // List<int>.Remove(1) removes the value 1, which is list position 1, not the
                    // second entry of indexes. With a single match nothing is removed.
                    if (indexes.Count > 1)
                    {
                        //If all is selected no need to select other selection.
                        indexes.Remove(1);
                    }
                    PicCountry.SelectedIndices = indexes;
                }
                {
                    // preferredcommunity is split on ", " and each part is compared exactly with
                    // the community titles. The inner break adds at most one index per part, and
                    // unmatched parts add nothing; for example, "All, X" selects the positions of
                    // "All" and "X".
                    string[] CommuntiyArea = Datas.preferredcommunity.Split(", ");
                    int i, n;
                    List<int> indexes = new List<int>();
                    for (n = 0; n <= CommuntiyArea.Count() - 1; n++)
                    {
                        i = 0;
                        foreach (MatrimonialCommunityArea datas in PickerCommunityArea)
                        {
                            if (CommuntiyArea[n].Equals(datas.communitygrouptitle))
                            {
                                indexes.Add(i);
                                break;
                            }
                            i++;
                        }
                    }
                    PicCommunityAreaTitle.SelectedIndices = indexes;
                }
                ChkDonateBlood.IsChecked = Datas.donateblood;

                // Translation settings are copied from the row into page fields.
                translateservice = Datas.translateservice;
                translate_to = Datas.communitylanguage;


                /// For Business Profile
                if (Datas.businessdata != null)
                {
                    isBusiness = true;
                    businessname.Text = Datas.businessdata[0].businessname;
                    description.Text = Datas.businessdata[0].description;
                    businessaddress.Text = Datas.businessdata[0].businessaddress;
                    businessarea.Text = Datas.businessdata[0].businessarea;
                    txtGSTNO.Text = Datas.businessdata[0].gstno ?? "";
                    // Category and business city are found by id in Pickers[0], and their names
                    // are then located in the pickers; each needs a matching id.
                    PicCategory.SelectedIndex = PicCategory.Items.IndexOf(Pickers[0].businesscategory.FirstOrDefault(x => x.categoryid.Equals(Datas.businessdata[0].categoryid)).categoryname.ToString());
                    PicBusinessCity.SelectedIndex = PicBusinessCity.Items.IndexOf(Pickers[0].businesscity.FirstOrDefault(x => x.cityid.Equals(Datas.businessdata[0].cityid)).cityname.ToString());
                    // A missing selling area is shown as "All".
                    PicSellingArea.Text = Datas.businessdata[0].sellingarea ?? "All";
                    {
                        // Marks every business city whose name appears anywhere in the
                        // selling-area text (a substring test). The indices are added to the
                        // existing SelectedIndices rather than replacing them.
                        int i = 0;
                        foreach (modelBusinessCity datas in ListBusinessCityData)
                        {
                            if (PicSellingArea.Text.Contains(datas.cityname))
                            {
                                PicSellingArea.SelectedIndices.Add(i);
                            }
                            i++;
                        }
                    }
                    bLatitude = Datas.businessdata[0].latitude;
                    bLongitude = Datas.businessdata[0].longitude;


                    // The checkbox is checked when business data exists and unchecked when it does
                    // not.
                    CHK_SkipBusinessInfo.IsChecked = true;
                }
                else
                {
                    // No business data: the business fields are emptied, pickers reset to their
                    // first entry and business coordinates set to 0. isBusiness is not changed
                    // here, so it keeps its previous value.
                    CHK_SkipBusinessInfo.IsChecked = false;
                    businessname.Text = "";
                    description.Text = "";
                    businessaddress.Text = "";
                    businessarea.Text = "";
                    txtGSTNO.Text = "";
                    PicCategory.SelectedIndex = 0;
                    PicBusinessCity.SelectedIndex = 0;
                    PicSellingArea.Text = "All";
                    bLatitude = 0;
                    bLongitude = 0;
                }

                // Passes the member's id to LoadImage for the photo.
                LoadImage(Convert.ToInt32(Datas.personid));
                // Whether the city can be edited comes from the row's editcityid flag.
                PicCity.IsEnabled = Datas.editcityid;

                AddEdit_Data.IsVisible = true;
            }
            ListDetail.SelectedItem = null;
        }
        /// <summary>
        /// Posts the login id, family id and app language as form fields to GetFamilyDetails,
        /// deserializes the JSON list and binds it to ListDetail. Any exception is swallowed,
        /// leaving the list as it was. Because this is async void, callers continue at once without
        /// waiting for the refresh.
        /// </summary>
        protected async void LoadData()
        {
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                var values = new FormUrlEncodedContent(new[] {
                        new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
                        new KeyValuePair<string, string>("familyid", mFamilyID.ToString()),
                        new KeyValuePair<string, string>("lang", InitData.AppLanguage)
                });
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "FamilyDetails/GetFamilyDetails", values);
                var responseString = await response.Content.ReadAsStringAsync();
                // A reply that is not a JSON list of members throws here or in the next line,
                // which skips straight past the catch.
                List<ModelFamilyDetails> datas = JsonConvert.DeserializeObject<List<ModelFamilyDetails>>(responseString);
                ListViewData = new ObservableCollection<ModelFamilyDetails>(datas);
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;

                    // For user type 1, the global fullview flag is taken from the first returned
                    // row.
                    if (InitData.UserType == 1)
                    {
                        InitData.fullview = ListViewData.FirstOrDefault().fullview;
                    }
                }
                else
                {
                    // An empty family hides the floating action button, which also stops
                    // ListDetail_ItemSelected from filling the form.
                    ListDetail.ItemsSource = null;
                    FloatingActionButton.IsVisible = false;
                }
                RowCounts.Text = ListViewData.Count() + " " + AppResources.Resources.NoOfRecords;
            }
            catch (Exception) { }
            // During first load, isInit keeps the overlay up so LoadPickerData can hide it once
            // the lookups are in.
            if (isInit == false)
            {
                overlay.IsVisible = false;
            }
        }
        /// <summary>
        /// Builds a ModelFamilyDetailsSet from the form and posts it as JSON to familydetails. The
        /// reply text is checked, ignoring case, for "SUCCESS" or "PHOTO". The two branches send
        /// the same fields; only the first attaches the base64 photo read from imgPath. Any
        /// exception, including a picker with nothing selected, ends in the catch that shows the
        /// message.
        /// </summary>
        protected async void AddUpdateData()
        {

            int mcityid;
            // No selected city is sent as city id 0.
            if (PicCity.SelectedIndex < 0)
            {
                mcityid = 0;
            }
            else
            {
                // Turns the selected city name back into its id by matching the name in
                // PickerDatas_City.
                mcityid = (int)(PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(PicCity.Items[PicCity.SelectedIndex])).cityid);
            }
            try
            {
                // Each id is recovered by matching the selected display text. A picker with
                // SelectedIndex -1 makes Items[-1] throw, which lands in the catch below before
                // the overlay is shown.
                int mgender = (int)PickerDatas_Gender.FirstOrDefault(x => x.gender.Equals(PicGender.Items[PicGender.SelectedIndex])).genderid;
                int moccupation = (int)PickerDatas_Occupation.FirstOrDefault(x => x.occupation.Equals(PicOccupation.Items[PicOccupation.SelectedIndex])).occuid;
                int mrelation_id = (int)PickerDatas_Relation.FirstOrDefault(x => x.relation.Equals(PicRelation.Items[PicRelation.SelectedIndex])).relationid;
                int mresidentid = Pickers[0].residenttype.FirstOrDefault(x => x.residenttype.Equals(PicResidentType.Items[PicResidentType.SelectedIndex])).residentid;
                overlay.IsVisible = true;
                string imagestring = "";
                HttpClient client;
                string strUrl;
                Uri URL;
                if (imgPath != "")
                {
                    // The whole image file is read into memory in one call and then base64 encoded
                    // for the JSON body.
                    FileStream fileStream = new FileStream(imgPath, FileMode.Open, FileAccess.Read);
                    byte[] ImageData = new byte[fileStream.Length];
                    fileStream.Read(ImageData, 0, System.Convert.ToInt32(fileStream.Length));
                    fileStream.Close();
                    imagestring = System.Convert.ToBase64String(ImageData);

                    strUrl = string.Format(InitData.URL + "familydetails", string.Empty);
                    URL = new Uri(strUrl);

                    ModelFamilyDetailsSet addData = new ModelFamilyDetailsSet();
                    addData.personid = mID;
                    addData.familyid = mFamilyID;
                    addData.fname = firstname.Text.Trim();
                    addData.mname = midname.Text.Trim();
                    addData.lname = lastname.Text.Trim();
                    // Joins the parts with single spaces so ListDetail_ItemSelected can split them
                    // again. An empty middle name gives "A  C", which splits back into "A", "" and
                    // "C".
                    addData.membername = firstname.Text.Trim() + " " + midname.Text.Trim() + " " + lastname.Text.Trim();
                    addData.relation = PicRelation.Items[PicRelation.SelectedIndex];
                    addData.relation_id = mrelation_id;
                    addData.maternalhome = maternalhome.Text.Trim();
                    // en-US culture keeps the month abbreviation in English whatever the device
                    // language; for example, 5 March 1990 becomes "05-Mar-1990".
                    var CultureInfo = new CultureInfo("en-US");
                    addData.dob = PicDOB.Date.ToString("dd-MMM-yyyy", CultureInfo);
                    // TimeSpan.ToString gives "hh:mm:ss", so 2:30 pm is sent as "14:30:00".
                    addData.birthtime = PicBirthTime.Time.ToString();
                    addData.birthplace = BirthPlace.Text.Trim();
                    addData.gender = mgender;
                    // The picker position is sent as the marital status value, which mirrors how
                    // the form was filled.
                    addData.matstatus = PicMatStatus.SelectedIndex;
                    addData.inlaw_native = inlaw_native.Text;
                    addData.husbandname = husbandname.Text;
                    addData.height = height.Text;
                    addData.weight = weight.Text;
                    addData.education_type = PicEducation_Type.Items[PicEducation_Type.SelectedIndex];
                    addData.education = education.Text;
                    addData.occupation = PicOccupation.Items[PicOccupation.SelectedIndex];
                    addData.occupation_id = moccupation;
                    addData.jobcompany = JobCompany.Text;
                    addData.jobdesignation = JobDesignation.Text;
                    addData.nativearea = nativearea.Text.Trim();
                    addData.peraddr = peraddr.Text;
                    addData.perarea = perarea.Text.Trim();
                    addData.percityid = mcityid;
                    addData.perpin = perpin.Text;
                    addData.residentid = mresidentid;
                    addData.bloodgroup = PicBloodgroup.Items[PicBloodgroup.SelectedIndex];
                    addData.notes = notes.Text;
                    addData.mobileno = mobileno.Text;
                    addData.alternateno = alternateno.Text;
                    // All spaces are removed from the email before sending.
                    addData.emailid = emailid.Text.Replace(" ", "");
                    addData.update_by = InitData.LoginID;
                    addData.deletelock = deletelock.IsChecked;
                    // The multi-select pickers' display text is sent as-is;
                    // ListDetail_ItemSelected later reads it back by substring or ", " splitting.
                    addData.preferredcountry = PicCountry.Text;
                    addData.preferredcommunity = PicCommunityAreaTitle.Text;
                    addData.donateblood = ChkDonateBlood.IsChecked;
                    addData.latitude = mLatitude;
                    addData.longitude = mLongitude;
                    addData.gotra = gotra.Text;
                    addData.communitylanguage = InitData.Communitylang;
                    addData.lang = InitData.AppLanguage;
                    addData.isbusiness = isBusiness;
                    if (isBusiness)
                    {
                        // Business category and city ids are recovered by name, so these pickers
                        // need a selection whenever isBusiness is true.
                        addData.categoryid = (int)Pickers[0].businesscategory.FirstOrDefault(x => x.categoryname.Equals(PicCategory.Items[PicCategory.SelectedIndex])).categoryid;
                        addData.businessname = businessname.Text;
                        addData.description = description.Text;
                        addData.businessaddress = businessaddress.Text;
                        addData.businesscityid = (int)Pickers[0].businesscity.FirstOrDefault(x => x.cityname.Equals(PicBusinessCity.Items[PicBusinessCity.SelectedIndex])).cityid;
                        addData.businessarea = businessarea.Text;
                        addData.gstno = txtGSTNO.Text;
                        addData.sellingarea = PicSellingArea.Text;
                        addData.blatitude = bLatitude;
                        addData.blongitude = bLongitude;
                    }


                    if (imagestring != "")
                    {
                        addData.photoimage = imagestring;
                    }

                    client = new HttpClient();
                    // ReferenceLoopHandling.Ignore skips any self-referencing properties instead
                    // of throwing during serialization.
                    var json = JsonConvert.SerializeObject(addData, Formatting.None,
                        new JsonSerializerSettings()
                        {
                            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                        });

                    var content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(URL, content);
                    var responseString = await response.Content.ReadAsStringAsync();
                    overlay.IsVisible = false;
                    // Success refreshes the list and closes the form. LoadData is not awaited, so
                    // the form closes before the refresh finishes.
                    if (responseString.ToUpper().Contains("SUCCESS"))
                    {
                        LoadData();
                        AddEdit_Data.IsVisible = false;
                    }
                    else
                    {
                        // Any reply mentioning "PHOTO" offers to save without the photo.
                        // DisplayAlert returns true for the first button, BTNWithoutPhoto.
                        if (responseString.ToUpper().Contains("PHOTO"))
                        {
                            var answer = await DisplayAlert("Photo Error", responseString, AppResources.Resources.BTNWithoutPhoto, AppResources.Resources.BTNClose);
                            if (answer)
                            {
                                imgPath = "";
                                // With imgPath cleared, the retry takes the no-photo branch. It is
                                // not awaited, and this call returns right after it starts.
                                AddUpdateData();
                            }
                        }
                        else
                        {
                            await DisplayAlert("Message", responseString, "Ok");
                        }
                    }
                    return;
                }
                else
                {
                    // Same request as the photo branch, except that photoimage is left unset.
                    strUrl = string.Format(InitData.URL + "familydetails", string.Empty);
                    URL = new Uri(strUrl);

                    ModelFamilyDetailsSet addData = new ModelFamilyDetailsSet();
                    addData.personid = mID;
                    addData.familyid = mFamilyID;
                    addData.fname = firstname.Text.Trim();
                    addData.mname = midname.Text.Trim();
                    addData.lname = lastname.Text.Trim();
                    addData.membername = firstname.Text.Trim() + " " + midname.Text.Trim() + " " + lastname.Text.Trim();
                    addData.relation = PicRelation.Items[PicRelation.SelectedIndex];
                    addData.relation_id = mrelation_id;
                    addData.maternalhome = maternalhome.Text.Trim();
                    var CultureInfo = new CultureInfo("en-US");
                    addData.dob = PicDOB.Date.ToString("dd-MMM-yyyy", CultureInfo);
                    addData.birthtime = PicBirthTime.Time.ToString();
                    addData.birthplace = BirthPlace.Text.Trim();
                    addData.gender = mgender;
                    addData.matstatus = PicMatStatus.SelectedIndex;
                    addData.inlaw_native = inlaw_native.Text;
                    addData.husbandname = husbandname.Text;
                    addData.height = height.Text;
                    addData.weight = weight.Text;
                    addData.education_type = PicEducation_Type.Items[PicEducation_Type.SelectedIndex];
                    addData.education = education.Text;
                    addData.occupation = PicOccupation.Items[PicOccupation.SelectedIndex];
                    addData.occupation_id = moccupation;
                    addData.jobcompany = JobCompany.Text;
                    addData.jobdesignation = JobDesignation.Text;
                    addData.nativearea = nativearea.Text.Trim();
                    addData.peraddr = peraddr.Text;
                    addData.perarea = perarea.Text.Trim();
                    addData.percityid = mcityid;
                    addData.perpin = perpin.Text;
                    addData.residentid = mresidentid;
                    addData.bloodgroup = PicBloodgroup.Items[PicBloodgroup.SelectedIndex];
                    addData.notes = notes.Text;
                    addData.mobileno = mobileno.Text;
                    addData.alternateno = alternateno.Text;
                    addData.emailid = emailid.Text.Replace(" ", "");
                    addData.update_by = InitData.LoginID;
                    addData.deletelock = deletelock.IsChecked;
                    addData.preferredcountry = PicCountry.Text;
                    addData.preferredcommunity = PicCommunityAreaTitle.Text;
                    addData.donateblood = ChkDonateBlood.IsChecked;
                    addData.latitude = mLatitude;
                    addData.longitude = mLongitude;
                    addData.gotra = gotra.Text;
                    addData.communitylanguage = InitData.Communitylang;
                    addData.lang = InitData.AppLanguage;
                    addData.isbusiness = isBusiness;
                    if (isBusiness)
                    {
                        addData.categoryid = (int)Pickers[0].businesscategory.FirstOrDefault(x => x.categoryname.Equals(PicCategory.Items[PicCategory.SelectedIndex])).categoryid;
                        addData.businessname = businessname.Text;
                        addData.description = description.Text;
                        addData.businessaddress = businessaddress.Text;
                        addData.businesscityid = (int)Pickers[0].businesscity.FirstOrDefault(x => x.cityname.Equals(PicBusinessCity.Items[PicBusinessCity.SelectedIndex])).cityid;
                        addData.businessarea = businessarea.Text;
                        addData.gstno = txtGSTNO.Text;
                        addData.sellingarea = PicSellingArea.Text;
                        addData.blatitude = bLatitude;
                        addData.blongitude = bLongitude;
                    }

                    client = new HttpClient();
                    var json = JsonConvert.SerializeObject(addData, Formatting.None,
                        new JsonSerializerSettings()
                        {
                            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                        });

                    var content = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(URL, content);
                    var responseString = await response.Content.ReadAsStringAsync();
                    overlay.IsVisible = false;
                    if (responseString.ToUpper().Contains("SUCCESS"))
                    {
                        LoadData();
                        AddEdit_Data.IsVisible = false;
                    }
                    else
                    {
                        if (responseString.ToUpper().Contains("PHOTO"))
                        {
                            var answer = await DisplayAlert("Photo Error", responseString, AppResources.Resources.BTNWithoutPhoto, AppResources.Resources.BTNClose);
                            if (answer)
                            {
                                imgPath = "";
                                // imgPath is already empty here, so each accepted retry sends the
                                // same request again.
                                AddUpdateData();
                            }
                        }
                        else
                        {
                            await DisplayAlert("Message", responseString, "Ok");
                        }
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                // Hides the overlay that the lookups or request may have left visible before
                // reporting the exception text.
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
            
        }
        /// <summary>
        /// Posts the selected member's id and the logged-in id as form fields to DeletePerson, then
        /// shows the server's reply whatever it says, since no success text is checked, and closes
        /// the form.
        /// </summary>
        protected async void DeleteRecord()
        {
            try
            {
                overlay.IsVisible = true;
                var values = new FormUrlEncodedContent(new[] {
                        new KeyValuePair<string, string>("personid", mID.ToString()),
                        new KeyValuePair<string, string>("update_by", InitData.LoginID.ToString()),
                });
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "familydetails/DeletePerson", values);
                var responseString = await response.Content.ReadAsStringAsync();
                // The refresh starts without being awaited; LoadData manages the overlay itself
                // once isInit is false.
                LoadData();
                overlay.IsVisible = false;
                await DisplayAlert("", responseString, "Ok");
                AddEdit_Data.IsVisible = false;
            }
            catch (Exception ex)
            {
                // A failed request hides the overlay and shows the error.
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
        }
        /// <summary>
        /// Fetches every lookup list in one POST, with the community and login ids in the query
        /// string and no body, then binds each picker from Pickers[0]. The matrimonial and business
        /// lists each sit in their own try, so a missing list skips only its picker. The overlay is
        /// hidden and isInit cleared whether or not the request succeeded.
        /// </summary>
        private async void LoadPickerData()
        {
            overlay.IsVisible = true;
            try
            {
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Familydetails/GetPickerData?communityid=" + mCommunityID.ToString() + "&loginid=" + InitData.LoginID.ToString(), null);
                var responseString = await response.Content.ReadAsStringAsync();
                List<ModelPickers> datas = JsonConvert.DeserializeObject<List<ModelPickers>>(responseString);

                Pickers = new ObservableCollection<ModelPickers>(datas);
                if (Pickers.Count > 0)
                {
                    PicCategory.ItemsSource = Pickers[0].businesscategory;
                    PicBusinessCity.ItemsSource = Pickers[0].businesscity;
                    PicResidentType.ItemsSource = Pickers[0].residenttype;
                    // The personal city picker uses the same list as the business city picker, so
                    // city names resolve through PickerDatas_City in both the form fill and the
                    // save.
                    PickerDatas_City = new ObservableCollection<ClassCityMst>(Pickers[0].businesscity);
                    PicCity.ItemsSource = PickerDatas_City;

                    ObservableCollection<ClsEducation> PickerDatas_Education;
                    PickerDatas_Education = new ObservableCollection<ClsEducation>(Pickers[0].educationtype);
                    PicEducation_Type.ItemsSource = PickerDatas_Education;
                    // Education type and blood group start on their first entry, so their Items
                    // lookups in AddUpdateData have a valid index.
                    PicEducation_Type.SelectedIndex = 0;

                    ObservableCollection<ClsBloodgroup> PickerDatas_Bloodgroup;
                    PickerDatas_Bloodgroup = new ObservableCollection<ClsBloodgroup>(Pickers[0].bloodgrouptype);
                    PicBloodgroup.ItemsSource = PickerDatas_Bloodgroup;
                    PicBloodgroup.SelectedIndex = 0;

                    PickerDatas_Gender = new ObservableCollection<ClsGender>(Pickers[0].gendertype);
                    PicGender.ItemsSource = PickerDatas_Gender;

                    PickerDatas = new ObservableCollection<ClsMatstatus>(Pickers[0].matstatusmst);
                    PicMatStatus.ItemsSource = PickerDatas;

                    PickerDatas_Relation = new ObservableCollection<ClsRelation>(Pickers[0].relationmst);
                    PicRelation.ItemsSource = PickerDatas_Relation;

                    PickerDatas_Occupation = new ObservableCollection<ClsOccupation>(Pickers[0].occupationmst);
                    PicOccupation.ItemsSource = PickerDatas_Occupation;

                    //For Matrimonial
                    try
                    {
                        // Builds the country text list in ListCountryData's order and preselects
                        // every entry named exactly "All". ListDetail_ItemSelected relies on this
                        // order when it maps country names back to indices.
                        ListCountryData = new ObservableCollection<MatrimonialCountry>(Pickers[0].matrimonial_country);
                        List<string> datas2 = new List<string>();
                        int i = 0;
                        List<int> indexes = new List<int>();
                        foreach (MatrimonialCountry data in ListCountryData)
                        {
                            datas2.Add(data.country);
                            if (data.country == "All")
                            {
                                indexes.Add(i);
                            }
                            i++;
                        }
                        PicCountry.ItemsSource = datas2;
                        PicCountry.SelectedIndices = indexes;
                    }
                    catch (Exception) { }
                    try
                    {
                        // Same pattern for community titles: PickerCommunityArea's order becomes
                        // the picker's order, with "All" preselected.
                        PickerCommunityArea = new ObservableCollection<MatrimonialCommunityArea>(Pickers[0].communitygrouptitle);
                        List<string> datas2 = new List<string>();
                        int i = 0;
                        List<int> indexes = new List<int>();
                        foreach (MatrimonialCommunityArea data in PickerCommunityArea)
                        {
                            datas2.Add(data.communitygrouptitle);
                            if (data.communitygrouptitle == "All")
                            {
                                indexes.Add(i);
                            }
                            i++;
                        }
                        PicCommunityAreaTitle.ItemsSource = datas2;
                        PicCommunityAreaTitle.SelectedIndices = indexes;
                    }
                    catch (Exception) { }
                    //For Business
                    try
                    {
                        // Same pattern for selling areas, taken from Pickers[0].businessarea, with
                        // "All" preselected.
                        ListBusinessCityData = new ObservableCollection<modelBusinessCity>(Pickers[0].businessarea);
                        List<string> datas2 = new List<string>();
                        int i = 0;
                        List<int> indexes = new List<int>();
                        foreach (modelBusinessCity data in ListBusinessCityData)
                        {
                            datas2.Add(data.cityname);
                            if (data.cityname == "All")
                            {
                                indexes.Add(i);
                            }
                            i++;
                        }
                        PicSellingArea.ItemsSource = datas2;
                        PicSellingArea.SelectedIndices = indexes;
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }
            overlay.IsVisible = false;
            // Clearing isInit lets later LoadData calls hide the overlay themselves.
            isInit = false;
        }
        /// <summary>
        /// Registers the selected member for a matrimonial fair, sending fairid "0" with height and
        /// weight taken from the labels. An empty reply is treated as success with a fixed message;
        /// any other reply is shown as it is. The add button is hidden whatever the outcome.
        /// </summary>
        private async void AddMatrimonialFair()
        {
            try
            {
                overlay.IsVisible = true;
                var values = new FormUrlEncodedContent(new[] {
                        new KeyValuePair<string, string>("fairid", "0"),
                        new KeyValuePair<string, string>("personid", mID.ToString()),
                        new KeyValuePair<string, string>("registerby", InitData.LoginID.ToString()),
                        new KeyValuePair<string, string>("height", lblheight.Text),
                        new KeyValuePair<string, string>("weight", lblweight.Text)
                });
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Events/RegisterMatrimonialMember", values);
                var responseString = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                AddInMatrimonialFair.IsVisible = false;
                if (responseString != "")
                {
                    await DisplayAlert("Message", responseString, "Ok");
                }
                else
                {
                    await DisplayAlert("Message", "Add Successfully...", "Ok");
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
        }
        
        /// <summary>
        /// Captures a photo with Plugin.Media and stores its path in imgPath, so the next
        /// AddUpdateData sends it. A cancelled capture returns without changing imgPath or the
        /// shown image.
        /// </summary>
        private async void btnFromCamera_Clicked(object sender, EventArgs e)
        {
            Image_Selection.IsVisible = false;
            try
            {
                string handledfilepath = null;

                // Initialize must complete before the camera availability checks below are read.
                await Plugin.Media.CrossMedia.Current.Initialize();

                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera", ":( No camera avaialble.", "OK");
                    return;
                }
                var iMedia = Plugin.Media.CrossMedia.Current;
                // Requests a front-camera JPEG at custom size 50 with quality 85 and allows
                // cropping.
                Plugin.Media.Abstractions.StoreCameraMediaOptions option = new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                    CustomPhotoSize = 50,
                    CompressionQuality = 85,   
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front,
                    Directory = "Community",
                    Name = "capturephoto.jpg",
                    AllowCropping = true
                };


                // The null-conditional gives a null path when TakePhotoAsync returns no file, as
                // on cancel.
                handledfilepath = (await iMedia.TakePhotoAsync(option))?.Path;

                if (handledfilepath == null)
                {
                    return;
                }

                // The stream is opened once, and the ImageSource factory returns that same stream
                // each time it is called.
                var stream = System.IO.File.OpenRead(handledfilepath);
                imgPath = handledfilepath;
                myimg.Source = ImageSource.FromStream(() => { return stream; });
            }
            catch (Exception ex)
            {
                // Any failure during capture is reported with the exception text added to the
                // message.
                await DisplayAlert("Error", "Camera Not Available" + ex.Message, "OK");
            }
        }
    }
}

/*
 * Builds a sign-up page in code and sends a new member's address and name to a backend. The
 * constructor builds the view tree first, then stops unless a push token is stored; otherwise it
 * sets a view model whose properties feed the pickers and the list, and asks CityService to update
 * cities. Three layers share one AbsoluteLayout: a searchable grouped member list, a hidden form
 * panel and a hidden waiting overlay. Submit checks fields in order, saves an address remotely and
 * locally, posts user data as JSON, and on success stores the user and moves to verification.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Community.Views;
using Community.Models;
using Community.Controls;
using Xamarin.Essentials;
using System.Resources;
using Community.Services;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Community.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSignup : ContentPage
    {
        /// <summary>
        /// Prefix for log lines and saved exception records from this page.
        /// </summary>
        static string TAG = "NewSignup: ";

        /// <summary>
        /// Controls created in InitializeComponent and kept as fields so the handlers can read
        /// values and toggle visibility.
        /// </summary>
        private SearchBar SearchinListView;
        private Label RecordCount;
        private ListView ListDetail;
        private ContentView AddEdit_Data;
        private StackLayout StkCommunity;
        private CustomPicker PicCommunity;
        private CustomPicker picNative;
        private CustomEntry nativearea;
        private CustomEntry FName;
        private CustomEntry MName;
        private CustomEntry LName;
        private Label MobileNo;
        private Label EmailID;
        private CustomPicker picCity;
        private Button BtnSave;
        private Button BtnClose;
        private ContentView overlay;

        /// <summary>
        /// InitializeComponent runs before the token check, so the page always has its controls
        /// even when setup stops early.
        /// </summary>
        public NewSignup()
        {
            try
            {
                InitializeComponent();

                // Returning here leaves BindingContext unset, so the ClassCommunityMst and
                // ClassCityMst bindings give the pickers no items, and CancelBackEvent is not
                // changed.
                if (Preferences.Get(Community.Services.Constants.gcmtoken, "") == "")
                {
                    return;
                }
                App.CancelBackEvent = false;

                BindingContext = new NewSignupViewModel();

                CityService oCityService = new CityService();
                oCityService.CityUpdate();

                Utility.Log(TAG, "In NewSignUp method");

            }
            catch (Exception e)
            {
                // Construction errors are only logged; the page is still returned, possibly half
                // set up.
                Utility.Log(TAG, " error " + e);
            }
        }

        /// <summary>
        /// Later children of absMain are drawn above earlier ones, so the overlay sits over the
        /// form and the form over the list. The list and form panel fill the page through
        /// proportional bounds (0,0,1,1). Header columns split 9:1, so the name label gets 90% of
        /// the width. picNative and picCity bind the same ClassCityMst source.
        /// </summary>
        private void InitializeComponent()
        {
            SetDynamicResource(StyleProperty, "ContBack");

            AbsoluteLayout absMain = new AbsoluteLayout();

            // Member list
            StackLayout stkList = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(stkList, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(stkList, AbsoluteLayoutFlags.All);
            stkList.Spacing = 0;

            SearchinListView = new SearchBar();
            SearchinListView.Placeholder = "e.g. Arun";
            SearchinListView.TextChanged += SearchinListView_TextChanged;
            SearchinListView.SetDynamicResource(StyleProperty, "ThemeSearchBar");
            stkList.Children.Add(SearchinListView);

            RecordCount = new Label();
            RecordCount.HorizontalOptions = LayoutOptions.End;
            RecordCount.Margin = new Thickness(0, 0, 10, 0);
            RecordCount.SetDynamicResource(StyleProperty, "RowCounter");
            stkList.Children.Add(RecordCount);

            ListDetail = new ListView();
            ListDetail.HeightRequest = 150;
            ListDetail.Margin = new Thickness(5, 5, 5, 0);
            ListDetail.HasUnevenRows = true;
            ListDetail.IsPullToRefreshEnabled = true;
            ListDetail.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay);
            ListDetail.ItemSelected += ListDetail_ItemSelected;
            ListDetail.Refreshing += ListDetail_Refreshing;
            ListDetail.SeparatorVisibility = SeparatorVisibility.None;
            ListDetail.IsGroupingEnabled = true;
            ListDetail.SetDynamicResource(StyleProperty, "ThemeListView");

            Grid grdHeader = new Grid();
            grdHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grdHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });
            grdHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            BoxView boxHeader = new BoxView();
            Grid.SetColumnSpan(boxHeader, 3);
            boxHeader.SetDynamicResource(StyleProperty, "ListViewHeader");
            grdHeader.Children.Add(boxHeader);

            Label lblHeader = new Label();
            Grid.SetColumn(lblHeader, 0);
            lblHeader.Text = "Name of Member";
            lblHeader.VerticalOptions = LayoutOptions.Center;
            lblHeader.Margin = new Thickness(5, 0, 0, 0);
            lblHeader.SetDynamicResource(StyleProperty, "ListViewHeaderLabel");
            grdHeader.Children.Add(lblHeader);

            ListDetail.Header = grdHeader;
            ListDetail.GroupHeaderTemplate = new DataTemplate(typeof(ViewCell));
            ListDetail.ItemTemplate = new DataTemplate(typeof(ViewCell));
            stkList.Children.Add(ListDetail);

            absMain.Children.Add(stkList);

            // Sign-up form
            AddEdit_Data = new ContentView();
            AbsoluteLayout.SetLayoutBounds(AddEdit_Data, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(AddEdit_Data, AbsoluteLayoutFlags.All);
            AddEdit_Data.BackgroundColor = Color.FromRgba(128, 128, 128, 192);
            AddEdit_Data.IsVisible = false;

            ScrollView scrForm = new ScrollView();
            scrForm.Orientation = ScrollOrientation.Vertical;

            StackLayout stkFormBack = new StackLayout();
            stkFormBack.Spacing = 0;
            stkFormBack.Orientation = StackOrientation.Vertical;
            stkFormBack.HorizontalOptions = LayoutOptions.Fill;
            stkFormBack.BackgroundColor = Color.White;

            StackLayout stkForm = new StackLayout();
            stkForm.Orientation = StackOrientation.Vertical;
            stkForm.Spacing = 10;
            stkForm.HorizontalOptions = LayoutOptions.Center;
            stkForm.WidthRequest = 300;

            // Community
            StkCommunity = new StackLayout();
            StkCommunity.Orientation = StackOrientation.Vertical;
            StkCommunity.Spacing = 0;

            Label lblCommunity = new Label();
            lblCommunity.Text = "Community";
            lblCommunity.SetDynamicResource(StyleProperty, "EntryLabel");
            lblCommunity.Margin = new Thickness(0, 20, 0, 0);
            StkCommunity.Children.Add(lblCommunity);

            Frame frmCommunity = new Frame();
            frmCommunity.SetDynamicResource(StyleProperty, "EditorFrame");
            PicCommunity = new CustomPicker();
            PicCommunity.SetBinding(Picker.ItemsSourceProperty, "ClassCommunityMst");
            PicCommunity.ItemDisplayBinding = new Binding("dispname");
            PicCommunity.SelectedIndexChanged += PicCommunity_SelectedIndexChanged;
            PicCommunity.SetDynamicResource(StyleProperty, "ObjPicker");
            frmCommunity.Content = PicCommunity;
            StkCommunity.Children.Add(frmCommunity);

            stkForm.Children.Add(StkCommunity);

            // Native
            StackLayout stkNative = new StackLayout();
            stkNative.Orientation = StackOrientation.Vertical;
            stkNative.Spacing = 0;

            Label lblNative = new Label();
            lblNative.Text = "Native";
            lblNative.SetDynamicResource(StyleProperty, "EntryLabel");
            stkNative.Children.Add(lblNative);

            Frame frmNative = new Frame();
            frmNative.SetDynamicResource(StyleProperty, "EditorFrame");
            picNative = new CustomPicker();
            picNative.SetBinding(Picker.ItemsSourceProperty, "ClassCityMst");
            picNative.ItemDisplayBinding = new Binding("cityname");
            picNative.SetDynamicResource(StyleProperty, "ObjPicker");
            frmNative.Content = picNative;
            stkNative.Children.Add(frmNative);

            stkForm.Children.Add(stkNative);

            // Native area
            StackLayout stkNativeArea = new StackLayout();
            stkNativeArea.Orientation = StackOrientation.Vertical;
            stkNativeArea.Spacing = 0;

            Label lblNativeArea = new Label();
            lblNativeArea.Text = "વતન ની ખડકી-પોળ-મહોલ્લો/Native's Khadki-Pol-Mahollo";
            lblNativeArea.SetDynamicResource(StyleProperty, "EntryLabel");
            stkNativeArea.Children.Add(lblNativeArea);

            Frame frmNativeArea = new Frame();
            frmNativeArea.SetDynamicResource(StyleProperty, "EditorFrame");
            nativearea = new CustomEntry();
            nativearea.Keyboard = Keyboard.Default;
            nativearea.MaxLength = 40;
            nativearea.TabIndex = 3;
            nativearea.ReturnType = ReturnType.Next;
            nativearea.SetDynamicResource(StyleProperty, "ObjEntry");
            frmNativeArea.Content = nativearea;
            stkNativeArea.Children.Add(frmNativeArea);

            stkForm.Children.Add(stkNativeArea);

            // Names
            Frame frmFName = new Frame();
            frmFName.SetDynamicResource(StyleProperty, "EditorFrame");
            FName = new CustomEntry();
            FName.Placeholder = "વડીલ/મુખ્ય વ્યક્તી નુ નામ";
            FName.Keyboard = Keyboard.Default;
            FName.MaxLength = 15;
            FName.SetDynamicResource(StyleProperty, "ObjEntry");
            frmFName.Content = FName;
            stkForm.Children.Add(frmFName);

            Frame frmMName = new Frame();
            frmMName.SetDynamicResource(StyleProperty, "EditorFrame");
            MName = new CustomEntry();
            MName.Placeholder = "પિતા/પતિ નુ નામ";
            MName.Keyboard = Keyboard.Default;
            MName.MaxLength = 15;
            MName.SetDynamicResource(StyleProperty, "ObjEntry");
            frmMName.Content = MName;
            stkForm.Children.Add(frmMName);

            Frame frmLName = new Frame();
            frmLName.SetDynamicResource(StyleProperty, "EditorFrame");
            LName = new CustomEntry();
            LName.Placeholder = "અટક";
            LName.Keyboard = Keyboard.Default;
            LName.MaxLength = 20;
            LName.SetDynamicResource(StyleProperty, "ObjEntry");
            frmLName.Content = LName;
            stkForm.Children.Add(frmLName);

            MobileNo = new Label();
            MobileNo.SetDynamicResource(Label.TextColorProperty, "DarkTextColor");
            stkForm.Children.Add(MobileNo);

            EmailID = new Label();
            EmailID.SetDynamicResource(Label.TextColorProperty, "DarkTextColor");
            stkForm.Children.Add(EmailID);

            // Resident city
            StackLayout stkCity = new StackLayout();
            stkCity.Orientation = StackOrientation.Vertical;
            stkCity.Spacing = 0;

            Label lblCity = new Label();
            lblCity.Text = "Resident";
            lblCity.SetDynamicResource(StyleProperty, "EntryLabel");
            stkCity.Children.Add(lblCity);

            Frame frmCity = new Frame();
            frmCity.SetDynamicResource(StyleProperty, "EditorFrame");
            picCity = new CustomPicker();
            picCity.SetBinding(Picker.ItemsSourceProperty, "ClassCityMst");
            picCity.ItemDisplayBinding = new Binding("cityname");
            picCity.SetDynamicResource(StyleProperty, "ObjPicker");
            frmCity.Content = picCity;
            stkCity.Children.Add(frmCity);

            stkForm.Children.Add(stkCity);

            // Buttons
            StackLayout stkButtons = new StackLayout();
            stkButtons.Orientation = StackOrientation.Horizontal;
            stkButtons.Spacing = 5;
            stkButtons.HorizontalOptions = LayoutOptions.CenterAndExpand;
            stkButtons.Margin = new Thickness(0, 20, 0, 0);

            BtnSave = new Button();
            BtnSave.Text = "Submit";
            BtnSave.Clicked += BtnSave_Clicked;
            BtnSave.SetDynamicResource(StyleProperty, "ThemeButton");
            stkButtons.Children.Add(BtnSave);

            BtnClose = new Button();
            BtnClose.Text = "Close";
            BtnClose.Clicked += BtnClose_Clicked;
            BtnClose.SetDynamicResource(StyleProperty, "ThemeButton");
            stkButtons.Children.Add(BtnClose);

            stkForm.Children.Add(stkButtons);

            stkFormBack.Children.Add(stkForm);
            scrForm.Content = stkFormBack;
            AddEdit_Data.Content = scrForm;
            absMain.Children.Add(AddEdit_Data);

            // Waiting overlay
            overlay = new ContentView();
            overlay.IsVisible = false;
            overlay.SetDynamicResource(StyleProperty, "ThemeOverlayWaiting");

            StackLayout stkWaiting = new StackLayout();
            stkWaiting.Padding = new Thickness(10);
            stkWaiting.BackgroundColor = Color.White;
            stkWaiting.HorizontalOptions = LayoutOptions.Center;
            stkWaiting.VerticalOptions = LayoutOptions.Center;

            ActivityIndicator actWaiting = new ActivityIndicator();
            actWaiting.IsRunning = true;
            actWaiting.SetDynamicResource(StyleProperty, "ThemeActivityIndicator");
            stkWaiting.Children.Add(actWaiting);

            overlay.Content = stkWaiting;
            absMain.Children.Add(overlay);

            Content = absMain;
        }

        #region Private events        


        private async void PicCommunity_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Hides both loading layers before leaving, then replaces the whole main page with the
        /// login view instead of popping, so this page's navigation stack is dropped.
        /// </summary>
        private void BtnClose_Clicked(object sender, EventArgs e)
        {

            OverlayLoadingMessage.IsVisible = false;

            overlay.IsVisible = false;
            GC.Collect();

            App.Current.MainPage = new Views.LoginView();


        }


        /// <summary>
        /// Runs in two phases: field checks that stop at the first problem, then network and
        /// storage work behind the overlay.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Checked again here because the constructor may have returned early without a
                // token.
                if (Preferences.Get(Community.Services.Constants.gcmtoken, "") == "")
                {
                    await App.Current.MainPage.DisplayAlert("મહત્વપૂર્ણ", "તમારું ડિવાઇસ ગુગલ પ્લે સપોર્ટ કરતુ નથી. જેને લીધે, અમે તમને પુશ નોટિફિકેશન મોકલી શકતા નથી.", "ઠીક છે");
                    return;
                }

                // Checks run in a fixed order and only the first failure is shown; with FName and
                // LName both empty, only the first-name message appears.
                if (nativearea.Text == "" || nativearea.Text == null)
                {
                    await App.Current.MainPage.DisplayAlert(Resource.LabelError, "Please select native khadki.", Resource.LabelOk);
                    return;
                }

                if (FName.Text == "" || FName.Text == null)
                {
                    await App.Current.MainPage.DisplayAlert(Resource.LabelError, "Please enter firstname.", Resource.LabelOk);
                    return;
                }
                else if (MName.Text == "" || MName.Text == null)
                {
                    await App.Current.MainPage.DisplayAlert(Resource.LabelError, Resource.FName_Validation, Resource.LabelOk);
                    return;
                }
                else if (LName.Text == "" || LName.Text == null)
                {
                    await App.Current.MainPage.DisplayAlert(Resource.LabelError, Resource.SurName_Validation, Resource.LabelOk);
                    return;
                }
                else if (MobileNo.Text == null || MobileNo.Text == "")
                {
                    // MobileNo and EmailID are labels the user cannot type into, so their text
                    // must be set by code for these checks to pass.
                    await App.Current.MainPage.DisplayAlert(Resource.LabelError, Resource.Mobileno_Validation, Resource.LabelOk);
                    return;
                }
                else if (EmailID.Text == null || EmailID.Text == "")
                {
                    await App.Current.MainPage.DisplayAlert(Resource.LabelError, "Please enter emailid.", Resource.LabelOk);
                    return;
                }

                else if (picCity.SelectedIndex < 0)
                {
                    // A SelectedIndex of -1 means no city was chosen.
                    await App.Current.MainPage.DisplayAlert(Resource.LabelError, "Please select city.", Resource.LabelOk);
                    return;
                }

                else
                {
                    // Shown before any remote call; each failure branch below hides both layers
                    // again.
                    OverlayLoadingMessage.IsVisible = true;
                    overlay.IsVisible = true;

                    int pkeyid = 0;
                    int vayojoothino = 0;

                    try
                    {
                        AddressMst oAddressMst = new AddressMst();
                        AddressService oAddressService = new AddressService();

                        oAddressMst.sAddressStatus = "Pending";
                        oAddressMst.bIsTemporary = false;
                        oAddressMst.iAddressType = (int)Utility.AddressType.Residential;
                        oAddressMst.iAddressChangedBy = 0;
                        oAddressMst.sNativeAddress = nativearea.Text;
                        // The city is stored as SelectedItem.ToString(), not through the cityname
                        // display binding.
                        oAddressMst.sCityAddress = picCity.SelectedItem.ToString();
                        oAddressMst.iStateId = 0;
                        oAddressMst.iCountryID = 0;

                        // The returned key marks success when above zero.
                        pkeyid = await oAddressService.SaveAddressMst(oAddressMst);

                        // The key is copied in before the local save so the local row matches the
                        // server; this save runs even when the key is zero or less.
                        oAddressMst.iAddressMstPkeyId = pkeyid;
                        await oAddressService.SaveAddressMstSQLLite(oAddressMst);

                        if (pkeyid > 0)
                        {
                            UserMst oUserMst = new UserMst();
                            UserMstService oUserMstService = new UserMstService();

                            UserData oUserData = new UserData();

                            oUserMst.iAddressId = pkeyid;
                            oUserMst.sFirstName = FName.Text;
                            oUserMst.sMiddleName = MName.Text;
                            oUserMst.sLastName = LName.Text;

                            UserData UserMaster = new UserData();
                            // The stored push token goes with the user payload.
                            UserMaster.sFcmToken = Preferences.Get(Community.Services.Constants.gcmtoken, "");

                            UserMaster.FirstName = FName.Text;
                            UserMaster.SurName = LName.Text;

                            // vayojoothino is still 0 at this point, so the address list is
                            // attached on every submit.
                            if (vayojoothino == 0)
                            {
                                UserMaster.Address = new List<AddressData>();
                                AddressData _AddressData = new AddressData();
                                _AddressData.Id = pkeyid;
                                _AddressData.AddressType = (int)Utility.AddressType.Residential;
                                _AddressData.IsTemporary = false;
                                _AddressData.City = picCity.SelectedItem.ToString();
                                _AddressData.State = "";
                                _AddressData.Country = "";

                                UserMaster.Address.Add(_AddressData);
                            }


                            // A new GUID per submit gives each attempt its own request id.
                            string requestId = Guid.NewGuid().ToString();
                            // Only UserMaster is sent; oUserMst is filled for local storage after
                            // the reply.
                            string payload = JsonConvert.SerializeObject(UserMaster);

                            //for post json
                            System.Net.Http.HttpResponseMessage responseMessage = await OnlineService.PostData(Constants.GetRequestUrl("users"), requestId, payload);

                            //get output
                            if (responseMessage.IsSuccessStatusCode)
                            {
                                var jsonString = await responseMessage.Content.ReadAsStringAsync();
                                // The reply must hold data.affectedRows and data.record.Id; if
                                // data is missing, the indexing throws and the inner catch hides
                                // the overlay and records the error.
                                JObject valuePairs = JObject.Parse(jsonString);

                                // Success needs both a 2xx status and at least one affected row.
                                // If no rows are affected, the overlay is hidden and an error is
                                // shown.
                                if (Convert.ToInt32(valuePairs["data"]["affectedRows"]) > 0)
                                {
                                    //Clear all data for user data
                                    bool havedata = false;
                                    // Clears every local user row first; the new row is saved at
                                    // 493 only if this returned true.
                                    havedata = await oUserMstService.DeleteUserMst("All");

                                    // The record Id serves as both user key and sign-up number,
                                    // e.g. "42" gives 42 for each.
                                    string sSignNo = valuePairs["data"]["record"]["Id"].ToString();

                                    oUserMst.iUserMstPkeyId = Convert.ToInt32(sSignNo);
                                    oUserMst.sSignUpNo = Convert.ToInt32(sSignNo);
                                    // Joins native area and city, e.g. "Pol , Surat".
                                    oUserMst.sAddress = nativearea.Text + " , " + picCity.SelectedItem.ToString();
                                    oUserMst.sUserMobileNo = MobileNo.Text;
                                    oUserMst.sUserAlterMobileNo = "";// Not available
                                    oUserMst.sUserEmailId = EmailID.Text;
                                    oUserMst.sUserAlterEmailId = "";// Not available
                                    oUserMst.sUserStdCode = "";// Not available
                                    oUserMst.sUserLandline = "";// Not available
                                    // A new account starts in category 1, inactive, unapproved and
                                    // without a password.
                                    oUserMst.iUserCategory = 1;
                                    oUserMst.bIsActive = false;
                                    oUserMst.bIsApproved = false;
                                    oUserMst.bIsPasswordGenerated = false;

                                    if (havedata)
                                        await oUserMstService.SaveUserMstSQLLite(oUserMst);

                                    // Set even when the local save was skipped, so the next screen
                                    // can still read the user.
                                    App.UserMst = oUserMst;

                                    // Pushing first and then removing the bottom page keeps the
                                    // stack from emptying and stops back navigation to it.
                                    await Navigation.PushAsync(new VerifyScreen());
                                    Navigation.RemovePage(Navigation.NavigationStack[0]);
                                }
                                else
                                {
                                    // A 2xx reply with zero affected rows is treated as a failure.
                                    OverlayLoadingMessage.IsVisible = false;
                                    overlay.IsVisible = false;
                                    await App.Current.MainPage.DisplayAlert(Resource.LabelError, Resource.LabelErrorAddress, Resource.LabelOk);
                                }
                            }
                            else
                            {
                                OverlayLoadingMessage.IsVisible = false;
                                overlay.IsVisible = false;
                                await App.Current.MainPage.DisplayAlert(Resource.LabelError, Resource.LabelErrorAddress, Resource.LabelOk);
                            }
                        }
                        else
                        {
                            OverlayLoadingMessage.IsVisible = false;
                            overlay.IsVisible = false;
                            await App.Current.MainPage.DisplayAlert(Resource.LabelError, Resource.LabelErrorAddress, Resource.LabelOk);
                        }

                    }

                    catch (Exception ex)
                    {
                        OverlayLoadingMessage.IsVisible = false;
                        overlay.IsVisible = false;
                        // Errors in the network phase are saved offline and logged, but the user
                        // sees no alert.
                        App.SaveOfflineException(TAG, nameof(BtnSave_Clicked), ex.ToString());
                        Utility.Log(TAG, " error " + ex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches errors from the check phase, including failed alerts; these are saved
                // but not logged.
                OverlayLoadingMessage.IsVisible = false;
                overlay.IsVisible = false;
                App.SaveOfflineException(TAG, nameof(BtnSave_Clicked), ex.ToString());
            }

        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        /// <summary>
        /// Pull-to-refresh and search typing both go through RebindEvents.
        /// </summary>
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            RebindEvents();
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            RebindEvents();
        }
        #endregion Private events
    }
}

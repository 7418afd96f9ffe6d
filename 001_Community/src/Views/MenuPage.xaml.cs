/*
 * Builds the app's side menu page and its list of menu entries. The constructor binds the list
 * view to a nested view model and wires up tap handling. The handlers open the phone dialer, the
 * platform location settings, and a QR-code tap recognizer that is left for other code to handle.
 * The view model reads the global InitData values once, when it is constructed, and adds an entry
 * for each enabled feature in a fixed order. Entries that need the current login, a native record
 * or a web address carry those values in args.
 */
using Community.AppResources;
using Community.Models;
using Community.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Community.Views
{
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Static, so code outside the page can reach the menu list; each new MenuPage overwrites
        /// it with its own ListViewMenu.
        /// </summary>
        public static ListView listView = null;
        /// <summary>
        /// No Command or Tapped handler is set on this recognizer here, so a tap on ProfileQRCode
        /// does nothing until some handler is attached through this static field.
        /// </summary>
        public static TapGestureRecognizer gesture = null;
        
        /// <summary>
        /// The as-cast gives null when the application's main page is not a MainPage, rather than
        /// throwing.
        /// </summary>
        MainPage RootPage { get => Application.Current.MainPage as MainPage; }

        public MenuPage()
        {
            InitializeComponent();

             // The menu is built once, here, from InitData as it stands now; later changes to
             // InitData show only in a newly created MenuPage.
             BindingContext = new DashBoardMasterViewModel();
             listView = ListViewMenu;
            
            vername.Text = "Ver. : "+ InitData.AppVersion;
            CallUS.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Hands a tel: URI to the OS, which opens the dialer with the fixed number
                    // filled in; the returned task is not awaited.
                    Launcher.OpenAsync(new System.Uri("tel:+915550100123"));

                })
            });
            gesture = new TapGestureRecognizer();
            ProfileQRCode.GestureRecognizers.Add(gesture);
            
            // The image is loaded from an embedded resource in the Community assembly, so the
            // resource name must match the embedded file's manifest name exactly.
            Icon_LiveLocation.Source = ImageSource.FromResource("Community.Images.icon_settings.png");
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // Resolves the platform-specific ILocSettings implementation at tap time;
                // DependencyService.Get returns null when no implementation is registered for the
                // running platform.
                DependencyService.Get<ILocSettings>().OpenSettings();
            };
            Icon_LiveLocation.GestureRecognizers.Add(tapGestureRecognizer);
        }
        
        /// <summary>
        /// Exposes MenuItems for the page's list binding; every item is added in the constructor,
        /// before the page sets this object as its BindingContext.
        /// </summary>
        class DashBoardMasterViewModel : INotifyPropertyChanged
        {
            public ObservableCollection<HomeMenuItem> MenuItems { get; set; }
            
            public DashBoardMasterViewModel()
            {
                // The Id 0 entry has no TargetType and is always first; the display order of the
                // list is the order of the Add calls below.
                MenuItems = new ObservableCollection<HomeMenuItem>(new[]
                {
                    new HomeMenuItem {Id = 0, Title = AppResources.Resources.Menu01 }
                });
                if (InitData.income_expense)
                {
                    MenuItems.Add(new HomeMenuItem { Id = 1, Title = AppResources.Resources.Menu22, TargetType = typeof(ReceiptExpenses) });
                }
                MenuItems.Add(new HomeMenuItem { Id = 2, Title = AppResources.Resources.MenuMeetings, TargetType = typeof(Meetings) });
                if (InitData.isseller)
                {
                    // The entry carries the current LoginID in args, so the shop dashboard opens
                    // for the signed-in user.
                    MenuItems.Add(new HomeMenuItem { Id = 33, Title = AppResources.Resources.MyShop, TargetType = typeof(BusinessDashboard), args = new object[] { InitData.LoginID } });
                }
                // menuids is searched as plain text, so each code needs its trailing comma there;
                // for example, "04,12," enables the entries for codes 4 and 12, while "04,12"
                // enables only code 4.
                if (InitData.menuids.Contains("04,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 4, Title = AppResources.Resources.Menu03, TargetType = typeof(NativeMaster) });
                }
                if (InitData.menuids.Contains("05,"))
                {
                    // Passes the stored native id and name in args, so this entry opens on the
                    // user's own native record.
                    MenuItems.Add(new HomeMenuItem { Id = 5, Title = AppResources.Resources.Menu03, TargetType = typeof(FamilyMst), args = new object[] { InitData.NativeID, InitData.NativeName } });
                }
                if (InitData.menuids.Contains("06,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 6, Title = AppResources.Resources.Menu04, TargetType = typeof(NewSignup)  });
                }
                if (InitData.menuids.Contains("07,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 7, Title = AppResources.Resources.Menu21, TargetType = typeof(Community.Views.Missing.MissingTabbed) });
                }
                if (InitData.menuids.Contains("09,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 9, Title = AppResources.Resources.Menu10, TargetType = typeof(MatrimonialFair) });
                }
                if (InitData.menuids.Contains("10,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 10, Title = AppResources.Resources.Menu17, TargetType = typeof(Alerts) });
                }
                if (InitData.menuids.Contains("11,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 11, Title = AppResources.Resources.Menu11, TargetType = typeof(Community.Views.Events.Events) });
                }
                if (InitData.menuids.Contains("12,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 12, Title = AppResources.Resources.Menu06, TargetType = typeof(Advertisment) });
                }
                if (InitData.menuids.Contains("13,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 13, Title = AppResources.Resources.Menu07, TargetType = typeof(CityMst) });
                }
                if (InitData.menuids.Contains("14,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 14, Title = AppResources.Resources.Menu08, TargetType = typeof(AppUsers) });
                }
                // The three fee entries need both their menu code and the membershipfees flag;
                // with the flag off they stay hidden whatever menuids holds.
                if (InitData.menuids.Contains("15,") && InitData.membershipfees)
                {
                    MenuItems.Add(new HomeMenuItem { Id = 15, Title = AppResources.Resources.Menu19, TargetType = typeof(ListMyMembershipFees) });
                }
                if (InitData.menuids.Contains("16,") && InitData.membershipfees)
                {
                    MenuItems.Add(new HomeMenuItem { Id = 16, Title = AppResources.Resources.Menu25, TargetType = typeof(ListMemberFeesDuration) });
                }
                if (InitData.menuids.Contains("17,") && InitData.membershipfees)
                {
                    MenuItems.Add(new HomeMenuItem { Id = 17, Title = AppResources.Resources.Menu18, TargetType = typeof(PendingMemberFees) });
                }
                if (InitData.menuids.Contains("18,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 18, Title = AppResources.Resources.Menu26, TargetType = typeof(DonationMst) });
                }
                if (InitData.menuids.Contains("19,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 19, Title = "Names in English", TargetType = typeof(ListEnglishNames) });
                }
                if (InitData.menuids.Contains("20,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 20, Title = "GeoLocation Records", TargetType = typeof(GeoLocationRecords) });
                }
                if (InitData.menuids.Contains("21,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 21, Title = "Shops", TargetType = typeof(Community.Views.Shopping.ListShops) });
                }
                if (InitData.menuids.Contains("22,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 22, Title = "OTP Logs", TargetType = typeof(OTPLogs) });
                }
                if (InitData.menuids.Contains("23,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 23, Title = AppResources.Resources.MassWeddingTitle, TargetType = typeof(Community.Views.MassWedding.MassWeddingMst) });
                }
                if(InitData.menuids.Contains("25,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 25, Title = AppResources.Resources.MenuBirthdays, TargetType = typeof(Views.Birthdays) });
                }
                if(InitData.menuids.Contains("26,"))
                {
                    MenuItems.Add(new HomeMenuItem { Id = 24, Title = AppResources.Resources.Menu09, TargetType = typeof(WAMsg) });
                }
                // Export is decided by user type alone, not by menuids, so a type-0 user gets it
                // with any menu codes.
                if (InitData.UserType == 0)
                {

                    MenuItems.Add(new HomeMenuItem { Id = 23, Title = AppResources.Resources.Menu23, TargetType = typeof(ExportData) });
                }
                // The language entry and the opt-out entry at the end are added for every user
                // without conditions.
                MenuItems.Add(new HomeMenuItem { Id = 25, Title = AppResources.Resources.MenuLanguage, TargetType = typeof(ChangeLanguage) });
                // An empty string hides the entry; the comparison is with "" only, so a null value
                // would reach StartsWith and throw. The stored value stays as the server sent it, so
                // each new menu expands it for the language of that time.
                if (InitData.aboutappurl != "")
                {
                    // Working on a local copy keeps InitData.aboutappurl unchanged. For example,
                    // HelpURL "H/", a stored "/faq" and language "en" give "H/faq?language=en".
                    string aboutappurl = InitData.aboutappurl;
                    if (aboutappurl.StartsWith("/"))
                    {
                        // Substring(1) drops only the leading slash, so HelpURL must end in "/"
                        // for the two parts to join as a path.
                        aboutappurl = InitData.HelpURL + aboutappurl.Substring(1) + "?language=" + InitData.AppLanguage;
                    }
                    MenuItems.Add(new HomeMenuItem { Id = 26, Title = AppResources.Resources.AboutApp, TargetType = typeof(OpenWebView), args = new object[] { aboutappurl } });
                }
                if (InitData.abouturl != "")
                {
                    string abouturl = InitData.abouturl;
                    if (abouturl.StartsWith("/"))
                    {
                        // Same expansion as the about-app link, but rooted at InitData.URL rather
                        // than HelpURL.
                        abouturl = InitData.URL + abouturl.Substring(1) + "?language=" + InitData.AppLanguage;
                    }
                    // A value that does not start with "/" is passed through unchanged as the
                    // address.
                    MenuItems.Add(new HomeMenuItem { Id = 27, Title = "About", TargetType = typeof(OpenWebView), args = new object[] { abouturl } });
                }
                // Logout is offered only when mLoginID and LoginID differ; when they are equal the
                // entry is left out.
                if (InitData.mLoginID != InitData.LoginID)
                {
                    MenuItems.Add(new HomeMenuItem { Id = 32, Title = "Logout" , TargetType = typeof(Logout)});
                }
                MenuItems.Add(new HomeMenuItem { Id = 33, Title = AppResources.Resources.OptOut, TargetType = typeof(Optout) });
                
            }
            
            #region Footer

            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// CallerMemberName fills propertyName with the calling property's name when the
            /// argument is omitted, so a setter can raise the event without naming itself.
            /// </summary>
            void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
            {
                // Returning early when nothing has subscribed avoids invoking a null delegate.
                if (PropertyChanged == null)
                    return;

                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion
        }

    }
}

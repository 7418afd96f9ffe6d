using System;
using System.Globalization;
using System.Threading;
using Community.Services;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        // Set by the Android head before the app is loaded, in density-independent units.
        public static int ScreenHeight;
        public static int ScreenWidth;

        public App()
        {
            InitializeComponent();

            // The scheme of the Android deep-link filter; QR codes and shared links are built with it.
            InitData.DataScheme = "evralia";

            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, e) => InitData.FCMID = e.Token;
            // The dashboard opens the command when it next appears.
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, e) =>
            {
                foreach (var data in e.Data)
                {
                    if (data.Key.ToUpper() == "APPCOMMAND")
                        InitData.FCMCommand = data.Value.ToString();
                }
            };

            // Restored before the splash, whose theme request and background jobs use it.
            if (Properties.ContainsKey("LoginID"))
            {
                InitData.LoginID = InitData.mLoginID = (int)Properties["LoginID"];
            }
            MainPage = new Views.Loading();
        }

        protected override async void OnStart()
        {
            await InitData.GetTheme();
            InitData.SIMInfo = DependencyService.Get<IDeviceInfo>().GetPhoneNumbers();

            // A server error has already replaced the splash with the error page, which goes on by itself.
            if (!(MainPage is Views.Loading))
                return;

            if (InitData.LoginID > 0)
            {
                InitData.OpenDashboard(InitData.LoginID);
            }
            else if (Properties.ContainsKey("SignupID"))
            {
                // A sign-up waiting for approval: Signup reloads it from "SignupID" in the language it was made in.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo((string)Properties["Lang"]);
                AppResources.Resources.Culture = Thread.CurrentThread.CurrentUICulture;
                // Its country code picks the cities Signup offers, as Login's country does for a new one.
                var pending = await InitData.GetDataFromHostUrl(InitData.URL + "signup?signupid=" + Properties["SignupID"], "Get");
                if (pending == null) return;
                var rows = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<ClsNewSignUp>>(await pending.Content.ReadAsStringAsync());
                MainPage = new Views.Signup(rows.Count > 0 ? rows[0].countrycode : "");
            }
            else
            {
                MainPage = new Views.Launchers.Language();
            }
        }

        // evralia://profile/<encrypted person id>: the dashboard opens the profile as it does for a notification.
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            InitData.FCMCommand = "PROFILE:" + InitData.Decrypt(uri.PathAndQuery.Trim('/'));
        }
    }

    // The "value" converter of MemberNearMe.xaml: shows the bound text as it is.
    public class ValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }
}

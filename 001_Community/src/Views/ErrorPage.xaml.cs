/*
 * Shows an error page whose panel depends on the error code: code 1 shows the host-unavailable
 * panel and starts a ten-second countdown, and code 2 shows the maintenance panel. When the
 * countdown ends, the shared InitData server index moves on and the URL is switched. The app then
 * goes back to the language launcher if no login ID is set, or reloads the dashboard.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Community.Views.Launchers;
using Community.AppResources;
using Xamarin.Essentials;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorPage : ContentPage
    {
        public ErrorPage(int errorno, string errormsg)
        {
            InitializeComponent();

            // Both labels get the same message; codes other than 1 or 2 show neither panel.
            ERRMsg.Text = errormsg;
            ERRMsg1.Text = errormsg;
            switch (errorno)
            {
                case 1: //HostUnavailable
                    STK_HostUnavailable.IsVisible = true;
                    ChangeSrv();
                    break;
                case 2: //UnderMaintenance     
                    STK_Maintenance.IsVisible = true;
                    break;
            }
        }
        private void ChangeSrv()
        {
            int sec = 0;
            STK_Timer.IsVisible = true;
            bool retValue = true;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // cur holds sec before the increment. On tick 1, cur is 0 and the label reads
                // "wait 10 sec.". On tick 10, cur is 9 and sec is 10, so the timer stops and the
                // server switch runs.
                int cur = sec++;
                if (sec >= (10))
                {
                    retValue = false;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    LBLTimer.Text = string.Format("wait {0} sec. for connect using alternate.", (10 - cur));
                    if (cur + 1 >= (10))
                    {
                        LBLTimer.Text = "We are trying to connect another server.....";
                        LBLTimer.TextColor = Color.Red;
                        InitData.CurrentServer = InitData.CurrentServer + 1;
                        // The index is clamped, not wrapped. With 3 servers and index 2, the
                        // increment gives 3, which is set back to 2.
                        if (InitData.CurrentServer > (InitData.Servers.Length-1))
                        {
                            InitData.CurrentServer = (InitData.Servers.Length - 1);
                        }
                        InitData.URL = InitData.Servers[InitData.CurrentServer];
                        if (InitData.LoginID == 0)
                        {
                            Application.Current.MainPage = new Launchers.Language();
                        }
                        else
                        {
                            InitData.ReloadDashboard = true;
                            if (InitData.themeClass == null)
                            {
                                // The theme load is not awaited, so OpenDashboard runs without
                                // waiting for it.
                                LoadThemeFromInit();
                            }
                            InitData.OpenDashboard(InitData.LoginID);
                        }
                        retValue = false;
                    }
                });
                return retValue;
            });
        }
        private async void LoadThemeFromInit()
        {
            await InitData.GetTheme();
        }
    }
}

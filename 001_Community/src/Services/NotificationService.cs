/*
 * Turns a push-notification command string into navigation from the given page. ShowNotification
 * checks the command against several prefixes, ignoring case: "PREFIX:number" commands open the
 * profile, story or sign-up page for that id, an http command opens YouTube links externally and
 * other links in an in-app web view, and LOGOUT clears the stored login and returns to the Login
 * page. The checks are separate ifs, not else-ifs.
 */
using Community.Views;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Community.Services
{
    public class NotificationService
    {
        private string mFCMCommand;

        private Page currentpage;
        public NotificationService(Page CurrentPage, string FCMCommand)
        {
            mFCMCommand = FCMCommand;
            currentpage = CurrentPage;
        }
        //************** Notification Action
        public void ShowNotification()
        {

            if (mFCMCommand.ToUpper().StartsWith("PROFILE"))
            {
                // Takes the text after the first colon, so "PROFILE:42" opens person 42; int.Parse
                // throws if that text is not a whole number.
                int personid = int.Parse(mFCMCommand.Split(":")[1].ToString());
                currentpage.Navigation.PushAsync(new PersonDetails(personid, "NOTI", true));
            }

            if (mFCMCommand.ToUpper().StartsWith("STORYID"))
            {
                int _storyid = int.Parse(mFCMCommand.Split(":")[1].ToString());
                currentpage.Navigation.PushAsync(new StoryBoard(_storyid));
            }

            // NEWSIGNUP and REFSIGNUP both open the same sign-up details page.
            if (mFCMCommand.ToUpper().StartsWith("NEWSIGNUP"))
            {
                int Signupid = int.Parse(mFCMCommand.Split(":")[1].ToString());
                currentpage.Navigation.PushAsync(new SignupInfo(Signupid));
            }

            if (mFCMCommand.ToUpper().StartsWith("REFSIGNUP"))
            {
                int Signupid = int.Parse(mFCMCommand.Split(":")[1].ToString());
                currentpage.Navigation.PushAsync(new SignupInfo(Signupid));
            }

            if (mFCMCommand.ToUpper().StartsWith("HTTP"))
            {
                var url = mFCMCommand;
                if (url != "")
                {
                    // Links containing youtube or youtu.be go to the system launcher; all other
                    // links open inside the app.
                    if (url.ToUpper().Contains("YOUTUBE") || url.ToUpper().Contains("YOUTU.BE"))
                    {
                        try
                        {
                            Launcher.OpenAsync(new System.Uri(url));
                        }
                        catch (System.Exception ex)
                        {
                            currentpage.DisplayAlert("Not Installed", "YouTube Not Installed...!\n" + ex.Message, "ok");
                        }
                    }
                    else
                    {
                        currentpage.Navigation.PushAsync(new OpenWebView(url));
                    }
                }
            }

            if (mFCMCommand.ToUpper().StartsWith("LOGOUT"))
            {
                // LoginID is removed and saved before MainPage is replaced, so the stored login is
                // also gone on the next start.
                Application.Current.Properties.Remove("LoginID");
                Application.Current.SavePropertiesAsync();

                Application.Current.MainPage = new Login();
            }
        }
    }
}

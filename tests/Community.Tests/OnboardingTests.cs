using Community.Views;
using Xunit;

namespace Community.Tests
{
    // Onboarding and account jobs (J01-J11): first run, login, sign-up, opt out, the dashboard.
    public class OnboardingTests
    {
        // First run: English on the language page, then the mobile number of a member.
        static TestApp LoginPage(string mobile = null)
        {
            var app = new TestApp();
            app.Page<Views.Launchers.Language>();
            app.Do("tap English");
            app.Do("tap BtnSubmit");
            app.Page<Login>();
            app.Phone.Settle();
            if (mobile != null) app.Do("type txtMobile " + mobile);
            return app;
        }

        static string Otp(TestApp app, string kind, string mobile) =>
            app.Sql("select code from outbox where kind = @kind and mobileno = @mobile order by smsid desc", ("@kind", kind), ("@mobile", mobile));

        [Fact]
        public void J01_Choose_language_on_first_run_shows_Login_in_that_language()
        {
            using var app = new TestApp();
            app.Page<Views.Launchers.Language>();
            app.Do("tap हिन्दी");
            app.Do("tap BtnSubmit");
            app.Page<Login>();
            Assert.Contains("अन्य विकल्प", app.Phone.Settle());
        }

        [Fact]
        public void J02_Log_in_with_mobile_number_and_OTP_opens_the_dashboard()
        {
            using var app = LoginPage("9800000002");
            app.Do("type txtOTP " + Otp(app, "OTP", "9800000002"));
            app.Do("tap SW_Agree");
            app.Do("tap BtnSubmit");
            app.Page<DashBoard>();
            Assert.Equal(2, app.Phone.Run(() => (int)Xamarin.Forms.Application.Current.Properties["LoginID"]));
        }

        [Fact]
        public void A_wrong_OTP_does_not_log_in()
        {
            using var app = LoginPage("9800000002");
            var otp = Otp(app, "OTP", "9800000002");
            app.Do("type txtOTP " + (otp == "1111" ? "2222" : "1111"));
            app.Do("tap SW_Agree");
            Assert.Contains("Wrong OTP", app.Do("tap BtnSubmit"));
            Assert.IsType<Login>(app.Phone.CurrentPage);
        }

        [Fact]
        public void J03_Call_customer_care_from_Login_dials_the_community()
        {
            using var app = LoginPage();
            app.Do("tap CallUS");
            Assert.Contains("tel:+919800000099", app.Do("item ListCallUs 0"));
        }

        [Fact]
        public void An_unknown_number_opens_sign_up()
        {
            using var app = LoginPage("9811111111");
            app.Page<Signup>();
        }

        [Fact]
        public void A_blocked_user_gets_BlockedUser()
        {
            using var app = LoginPage("9800000004");
            app.Do("type txtOTP " + Otp(app, "OTP", "9800000004"));
            app.Do("tap SW_Agree");
            app.Do("tap BtnSubmit");
            app.Page<BlockedUser>();
        }
    }
}

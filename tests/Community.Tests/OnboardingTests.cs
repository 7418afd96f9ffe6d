using System.Collections.Generic;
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

        // Login with an unknown number, then the community in the Signup pickers.
        static TestApp SignupPage(int community)
        {
            var app = LoginPage("9811111111");
            app.Page<Signup>();
            app.Phone.Settle();
            app.Do("pick PicCommunity " + community);
            return app;
        }

        [Fact]
        public void J04_Sign_up_as_a_new_member_waits_for_approval()
        {
            using var app = SignupPage(0);
            foreach (var command in new[] { "pick picNative 0", "type nativearea Station Road", "pick picCity 0", "type FName Kiran",
                "type MName Ramesh", "type LName Patel", "type EmailID kiran@mail.example", "tap SW_Agree", "tap BtnSave" })
                app.Do(command);
            app.Do("type txtOTP " + Otp(app, "SIGNUP", "9811111111"));
            app.Page<UnderProcess>();
            Assert.Equal("Kiran Patel 1 2", app.Sql("select fname || ' ' || lname || ' ' || nativeid || ' ' || percityid from signup where mobileno = '9811111111'"));
        }

        [Fact]
        public void J05_Request_a_new_community_from_sign_up()
        {
            using var app = SignupPage(1);
            app.Page<SignUpCommunity>();
            foreach (var command in new[] { "type communityname Example Samaj of Surat", "type contactperson Kiran Patel", "type nativename Navsari",
                "type cityname Surat", "type emailid kiran@mail.example", "tap SW_Agree" })
                app.Do(command);
            Assert.Contains("Successfully", app.Do("tap BtnSave"));
            app.Do("answer Ok");
            app.Page<Login>();
            Assert.Equal("Kiran Patel 9811111111", app.Sql("select contactperson || ' ' || custcareno from communitysignup where communityname = 'Example Samaj of Surat'"));
        }

        [Fact]
        public void A_duplicate_mobile_is_refused_at_sign_up()
        {
            // A phone with a sign-up waiting for approval opens at the Signup page, its number open to change.
            using var app = new TestApp(properties: new Dictionary<string, object> { ["SignupID"] = 1, ["Lang"] = "en" });
            app.Page<Signup>();
            Assert.Contains("Mobile No. is already registered", app.Do("type MobileNo 9800000001"));
            app.Do("answer Ok");
            Assert.Contains("MobileNo: \"\"", app.Phone.Screen());
        }

        [Fact]
        public void J06_A_newer_store_version_requires_the_update()
        {
            using var app = new TestApp(loginId: 1);
            app.Page<DashBoard>();
            app.Sql("update theme set ver_android = '1.5', verdiff = 10");
            app.Restart();
            app.Page<UpdateAppsRequired>();
            Assert.Contains("New Version 1.5 is available on Store", app.Phone.Settle());
        }
    }
}
/*
 * Runs the onboarding and account flows from a fresh start or a saved login: first-run language
 * choice, OTP login, sign-up and community requests, forced updates, language change, opt out,
 * logging in as another member, help pages and the dashboard's location handling. LoginPage and
 * SignupPage are the shared ways to the login and sign-up pages. Otp reads the code the app queued
 * in its outbox table, so tests finish an OTP step without any SMS. One opt-out test runs the app
 * as a separate Launcher process, sends it commands on standard input and reads its database file
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;
using Community.Views;
using Xunit;

namespace Community.Tests
{
    // Onboarding and account jobs (J01-J11): first run, login, sign-up, opt out, the dashboard.
    public class OnboardingTests
    {
        // First run: English on the language page, then the mobile number of a member.
        static TestApp LoginPage(string mobile = null, string sql = null)
        {
            // sql is given to the new TestApp, so its change is already in the data the login page
            // reads.
            var app = new TestApp(sql: sql);
            app.Page<Views.Launchers.Language>();
            app.Do("tap English");
            app.Do("tap BtnSubmit");
            app.Page<Login>();
            // Settling lets the login page finish loading before any number is typed.
            app.Phone.Settle();
            // Typing a member's full number is what queues the OTP that Otp then reads; a null
            // mobile leaves the field empty.
            if (mobile != null) app.Do("type txtMobile " + mobile);
            return app;
        }

        /// <summary>
        /// order by smsid desc puts the latest code for that kind and number first; the J02 country
        /// test expects null when none was queued.
        /// </summary>
        static string Otp(TestApp app, string kind, string mobile) =>
            app.Sql("select code from outbox where kind = @kind and mobileno = @mobile order by smsid desc", ("@kind", kind), ("@mobile", mobile));

        /// <summary>
        /// Choosing Hindi on the language page shows the login page's text in Hindi.
        /// </summary>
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

        /// <summary>
        /// LoginID is read from Application.Current.Properties inside Phone.Run, so the 2 checked
        /// is the app's own saved login.
        /// </summary>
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

        /// <summary>
        /// An eleventh digit is taken back, leaving the 10-digit number in the field. The outbox
        /// still holds a single code for that number, so retyping sends no second one.
        /// </summary>
        [Fact]
        public void J02_A_digit_too_many_is_taken_back_and_sends_no_second_code()
        {
            using var app = LoginPage("98000000012");
            app.Do("type txtMobile 9800000001");
            Assert.Contains("txtMobile: \"9800000001\"", app.Do("type txtMobile 98000000012"));
            Assert.Equal("1", app.Sql("select count(*) from outbox where mobileno = '9800000001'"));
        }

        /// <summary>
        /// With country code 91 deleted, typing the number queues no OTP. After a country is
        /// picked, the number is typed again, 9 digits and then 10, and the lookup lands on Signup.
        /// </summary>
        [Fact]
        public void J02_Without_India_in_the_country_list_the_number_waits_for_a_country()
        {
            using var app = LoginPage("9800000002", "delete from country where countrycode = '91'");
            Assert.Null(Otp(app, "OTP", "9800000002"));
            app.Do("pick PicCountryCode 0");
            app.Do("type txtMobile 980000000");
            app.Do("type txtMobile 9800000002");
            app.Page<Signup>();
        }

        [Fact]
        public void J02_With_an_SMS_centre_a_phone_without_the_member_s_SIM_lists_its_numbers()
        {
            // COMMUNITY_SIM is process-wide, so the finally clears it for the tests that follow.
            Environment.SetEnvironmentVariable("COMMUNITY_SIM", "+919800000077");
            try
            {
                using var app = LoginPage();
                // An SMS centre plus otprequired 0 takes login down the SIM route: submitting
                // lists the number from COMMUNITY_SIM as row 0.
                app.Sql("update settings set value = '+919800000090' where name = 'smscenter'; update community set otprequired = 0");
                app.Do("type txtMobile 9800000002");
                app.Do("tap SW_Agree");
                Assert.Contains("ListSIMDetail: list\n  0. 0 | +919800000077", app.Do("tap BtnSubmit"));
            }
            finally { Environment.SetEnvironmentVariable("COMMUNITY_SIM", null); }
        }

        [Fact]
        public void A_wrong_OTP_does_not_log_in()
        {
            using var app = LoginPage("9800000002");
            var otp = Otp(app, "OTP", "9800000002");
            // 1111 is typed unless the real code is 1111, in which case 2222 is typed, so the code
            // entered always differs from the real one.
            app.Do("type txtOTP " + (otp == "1111" ? "2222" : "1111"));
            app.Do("tap SW_Agree");
            Assert.Contains("Wrong OTP", app.Do("tap BtnSubmit"));
            Assert.IsType<Login>(app.Phone.CurrentPage);
        }

        /// <summary>
        /// The Call Us list shows the community with its care number; opening row 0 dials it as a
        /// tel: link.
        /// </summary>
        [Fact]
        public void J03_Call_customer_care_from_Login_dials_the_community()
        {
            using var app = LoginPage();
            Assert.Contains("0. Example Samaj, Ahmedabad | +919800000099", app.Do("tap CallUS"));
            Assert.Contains("tel:+919800000099", app.Do("item ListCallUs 0"));
        }

        /// <summary>
        /// An unknown number goes straight to Signup and queues no OTP for it.
        /// </summary>
        [Fact]
        public void An_unknown_number_opens_sign_up()
        {
            using var app = LoginPage("9811111111");
            app.Page<Signup>();
            Assert.Null(app.Sql("select code from outbox where kind = 'OTP' and mobileno = '9811111111'"));
        }

        /// <summary>
        /// A correct OTP for this number still ends at BlockedUser rather than the dashboard.
        /// </summary>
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
            // The community index picks the next page: 0 stays on the Signup form (J04), 1 opens
            // the community request form (J05).
            var app = LoginPage("9811111111");
            app.Page<Signup>();
            app.Phone.Settle();
            app.Do("pick PicCommunity " + community);
            return app;
        }

        /// <summary>
        /// Picker index 0 for native and city is stored as nativeid 1 and percityid 2. After the
        /// sign-up OTP the phone waits at UnderProcess.
        /// </summary>
        [Fact]
        public void J04_Sign_up_as_a_new_member_waits_for_approval()
        {
            using var app = SignupPage(0);
            foreach (var command in new[] { "pick picNative 0", "type nativearea Station Road", "pick picCity 0", "type FName Kiran",
                "type MName Ramesh", "type LName Patel", "type EmailID kiran@mail.example" })
                Assert.Null(app.Phone.Do(command));
            app.Do("tap SW_Agree");
            app.Do("tap BtnSave");
            app.Do("type txtOTP " + Otp(app, "SIGNUP", "9811111111"));
            app.Page<UnderProcess>();
            Assert.Equal("Kiran Patel 1 2", app.Sql("select fname || ' ' || lname || ' ' || nativeid || ' ' || percityid from signup where mobileno = '9811111111'"));
            // Opened again while it waits, the sign-up shows its choices.
            app.Restart();
            app.Page<Signup>();
            // WaitFor polls because the pickers show their restored values only some time after
            // Page<Signup> passes.
            Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains("picCity: Ahmedabad ")), app.Phone.Screen());
            Assert.Contains("PicCommunity: Ahmedabad ", app.Phone.Screen());
            Assert.Contains("picNative: Vadnagar ", app.Phone.Screen());
        }

        [Fact]
        public void J05_Request_a_new_community_from_sign_up()
        {
            using var app = SignupPage(1);
            app.Page<SignUpCommunity>();
            foreach (var command in new[] { "type communityname Example Samaj of Surat", "type contactperson Kiran Patel", "type nativename Navsari",
                "type cityname Surat", "type emailid kiran@mail.example", "tap SW_Agree" })
                Assert.Null(app.Phone.Do(command));
            // Both the request and the login number are stored, the latter as custcareno, before
            // the app returns to Login.
            Assert.Contains("Successfully", app.Do("tap BtnSave"));
            app.Do("answer Ok");
            app.Page<Login>();
            Assert.Equal("Kiran Patel 9811111111", app.Sql("select contactperson || ' ' || custcareno from communitysignup where communityname = 'Example Samaj of Surat'"));
        }

        [Fact]
        public void A_duplicate_mobile_is_refused_at_sign_up()
        {
            // A phone with a sign-up waiting for approval opens at the Signup page, its number open to change.
            using var app = new TestApp(properties: new Dictionary<string, object> { ["SignupID"] = 1, ["Lang"] = "en" },
                sql: "insert into signup (signupid, communityid, fname, mname, lname, countrycode, mobileno, nativeid, percityid) values (1, 1, 'Kiran', 'Ramesh', 'Patel', '91', '9811111111', 1, 2)");
            app.Page<Signup>();
            Assert.Contains("MobileNo: \"9811111111\"", app.Phone.Settle());
            // 9800000001 belongs to an existing member, so the change is refused and, after Ok,
            // the field is empty again.
            Assert.Contains("Mobile No. is already registered", app.Do("type MobileNo 9800000001"));
            app.Do("answer Ok");
            Assert.Contains("MobileNo: \"\"", app.Phone.Screen());
        }

        /// <summary>
        /// Store version 1.5 with verdiff 10 starts a logged-in app at UpdateAppsRequired instead
        /// of the dashboard.
        /// </summary>
        [Fact]
        public void J06_A_newer_store_version_requires_the_update()
        {
            using var app = new TestApp(loginId: 1, sql: "update theme set ver_android = '1.5', verdiff = 10");
            app.Page<UpdateAppsRequired>();
            Assert.Contains("New Version 1.5 is available on Store", app.Phone.Settle());
        }

        /// <summary>
        /// Row 1 of the language list switches to Hindi at once: the page text, the stored langcode
        /// hi and the about link's language parameter all follow.
        /// </summary>
        [Fact]
        public void J07_Change_language_from_the_menu()
        {
            using var app = new TestApp(loginId: 1);
            app.Page<DashBoard>();
            app.Do("tap ≡");
            app.Do("tap Language");
            app.Page<ChangeLanguage>();
            Assert.Contains("मोबाइल नंबर +919800000001", app.Do("item ListDetail 1"));
            Assert.Equal("hi", app.Sql("select langcode from familydetails where personid = 1"));
            app.Do("tap ≡");
            Assert.Contains("/help/aboutapp?language=hi)", app.Do("tap एप के बारे में"));
        }

        [Fact]
        public void J08_Opt_out_blocks_the_family_and_closes_the_app()
        {
            // The app ends its own process when the family has opted out: this phone is the launcher in a process of its own,
            // with the saved login of Ramesh, head of family 1.
            var data = Path.Combine(Path.GetTempPath(), "community-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            // Writing LoginID 1 to PropertyStore.forms with DataContractSerializer gives the
            // launcher a saved login, so it starts at the dashboard.
            using (var stream = File.Create(Path.Combine(data, "PropertyStore.forms")))
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object> { ["LoginID"] = 1 });
            // Standard input carries the commands and standard output the screens; COMMUNITY_DATA
            // points the app at the temporary folder.
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Launcher.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["COMMUNITY_DATA"] = data;
            var screen = new StringBuilder();
            using var phone = Process.Start(start);
            // Output lines arrive on another thread, so every read and write of screen takes its
            // lock.
            phone.OutputDataReceived += (s, e) => { lock (screen) screen.AppendLine(e.Data); };
            phone.BeginOutputReadLine();
            bool Shows(string text) { lock (screen) return screen.ToString().Contains(text); }
            string Sql(string query)
            {
                // The test only reads; Pooling=False makes each Dispose close the file instead of
                // keeping a pooled connection open on it.
                using var connection = new SqliteConnection("Data Source=" + Path.Combine(data, "community.db") + ";Mode=ReadOnly;Pooling=False");
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = query;
                return command.ExecuteScalar()?.ToString();
            }
            try
            {
                // The screen is printed once settled; a cold start may settle on the splash: look again until the dashboard is up.
                for (var watch = Stopwatch.StartNew(); !Shows("(Community.Views.DashBoard)") && watch.Elapsed.TotalSeconds < 30; Thread.Sleep(300))
                    phone.StandardInput.WriteLine("show");
                foreach (var command in new[] { "tap ≡", "tap Opt Out", "tap BtnSubmit1" }) phone.StandardInput.WriteLine(command);
                string code = null;
                // Polls for up to 30 seconds for the OPTOUT code the app queues after BtnSubmit1.
                for (var watch = Stopwatch.StartNew(); code == null && watch.Elapsed.TotalSeconds < 30; Thread.Sleep(100))
                    try { code = Sql("select code from outbox where kind = 'OPTOUT'"); } catch (SqliteException) { } // not made yet
                foreach (var command in new[] { "answer Ok", "type txtOTP " + code, "tap BtnSubmit" }) phone.StandardInput.WriteLine(command);
                // The app must exit by itself within 30 seconds with code 0, leaving family 1
                // blocked.
                Assert.True(phone.WaitForExit(30000), "the app did not close:\n" + screen);
                Assert.Equal(0, phone.ExitCode);
                Assert.Equal("1", Sql("select isblocked from familymst where familyid = 1"));
            }
            finally
            {
                // Kill(true) ends the whole process tree if an assert failed while the app was
                // still running.
                if (!phone.HasExited) phone.Kill(true);
            }
        }

        /// <summary>
        /// With an SMS centre set, submitting the opt out lists the phone's SIM taken from
        /// COMMUNITY_SIM.
        /// </summary>
        [Fact]
        public void J08_With_an_SMS_centre_opt_out_offers_the_phone_s_SIMs()
        {
            Environment.SetEnvironmentVariable("COMMUNITY_SIM", "+919800000001");
            try
            {
                using var app = new TestApp(loginId: 1, sql: "update settings set value = '+919800000090' where name = 'smscenter'");
                app.Page<DashBoard>();
                app.Do("tap ≡");
                app.Do("tap Opt Out");
                app.Do("wait 6");
                Assert.Contains("ListSIMDetail: list\n  0. 0 | +919800000001", app.Do("tap BtnSubmit1"));
            }
            finally { Environment.SetEnvironmentVariable("COMMUNITY_SIM", null); }
        }

        /// <summary>
        /// The test gives person 2 a deviceinfo before App Users opens. Row 1's login-as action
        /// then shows her dashboard, Logout returns to member 1, and the menu no longer offers
        /// Logout.
        /// </summary>
        [Fact]
        public void J09_Return_from_login_as_another_member_to_my_own_account()
        {
            using var app = new TestApp(loginId: 1);
            app.Page<DashBoard>();
            app.Sql("update familydetails set deviceinfo = 'Phone' where personid = 2");
            app.Do("tap ≡");
            app.Do("tap App Users");
            Assert.Contains("Sita R Patel ( Native : Vadnagar )", app.Do("swipe ListDetail 1 icon_loginas.png"));
            app.Do("tap ≡");
            Assert.Contains("Ramesh K Patel ( Native : Vadnagar )", app.Do("tap Logout"));
            Assert.DoesNotContain("Logout", app.Do("tap ≡"));
        }

        /// <summary>
        /// The info icon and About App both open OpenWebView on help pages with language=en, the
        /// login's language.
        /// </summary>
        [Fact]
        public void J10_Help_and_about_pages_open_in_the_web_view()
        {
            using var app = new TestApp(loginId: 1);
            app.Page<DashBoard>();
            Assert.Contains("/help/?language=en)", app.Do("tap icon_info.png"));
            app.Do("tap ≡");
            Assert.Contains("/help/aboutapp?language=en)", app.Do("tap About App"));
            app.Page<OpenWebView>();
        }

        [Fact]
        public void J11_Dashboard_shows_me_my_tiles_saves_my_home_location_and_records_my_moves()
        {
            // Standing places the phone at 23.03,72.58 in Navrangpura for the test; the meeting is
            // set to run from an hour before now to an hour after, so it is on throughout.
            using var standing = TestApp.Standing("23.03,72.58", TestApp.Navrangpura);
            // Sita has no home location yet: the dashboard asks whether she is at home.
            using var app = new TestApp(loginId: 2, sql: "update meetings set startdate = datetime('now', 'localtime', '-1 hour'), enddate = datetime('now', 'localtime', '+1 hour')");
            app.Page<DashBoard>();
            var screen = app.Phone.Settle();
            Assert.Contains("Sita R Patel ( Native : Vadnagar )", screen);
            Assert.Contains("Current place: Navrangpura, Ahmedabad", screen);
            Assert.Contains("1. Family Book", screen);
            Assert.Contains("Save this place as your home location?", screen);
            app.Do("answer Yes");
            // Latitude, pin 380009, locality and country code are saved from the place Standing
            // gave once she answers Yes.
            Assert.Equal("23.03 380009 Ahmedabad IN", app.Sql("select latitude || ' ' || perpin || ' ' || home_locality || ' ' || home_countrycode from familydetails where personid = 2"));
            // She walks to the Samaj Hall while its meeting is on: the move is recorded and marks her present.
            Assert.Contains("Thank You", app.Do("go 23.0226,72.5714"));
            Assert.Equal("23.0226", app.Sql("select latitude from locationhistory where personid = 2"));
            Assert.Equal("1", app.Sql("select count(*) from meetingpresent where meetingid = 1 and personid = 2"));
        }
    }
}

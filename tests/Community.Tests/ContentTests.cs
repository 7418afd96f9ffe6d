/*
 * Drives the community content, event, meeting and money screens end to end through TestApp. Each
 * test starts the app with a saved login and reaches a page through a dashboard tile or the flyout
 * menu. It then acts with text commands such as tap, type, pick, swipe and camera, and checks both
 * the returned screen text and the rows the action left in the app's database. Tile and Menu are
 * the shared ways in. ProfileQR builds the code a scanner test feeds to the camera, and
 * PaymentForm reads the HTML the gateway page would post. Every test counts from the data of a
 * freshly seeded app, so figures such as one existing job, fair or donation are fixed starting
 * points.
 */
using Community.Views;
using Xunit;

namespace Community.Tests
{
    // Community content, events and meetings, money: jobs J36-J52 driven from the program's start.
    public class ContentTests
    {
        // The dashboard of a member who logged in before, then the tile of that title.
        static TestApp Tile(string title, int loginId = 1)
        {
            // Tile only opens the tile; each caller confirms the page it expects with Page<T>
            // afterwards.
            var app = TestApp.Dashboard(loginId);
            app.Do("tap " + title);
            return app;
        }

        // The menu of the flyout, then the item of that text.
        static TestApp Menu(string item, int loginId = 1) => Menu(new TestApp(loginId), item);

        /// <summary>
        /// Takes an app the caller already prepared, as J45, J46 and J49 do after inserting a row,
        /// so the change is in the data before the menu opens the page that reads it.
        /// </summary>
        static TestApp Menu(TestApp app, string item)
        {
            app.Page<DashBoard>();
            // Settling first lets the dashboard finish its start-up work, so the ≡ tap reaches a
            // page at rest rather than one still loading.
            app.Phone.Settle();
            app.Do("tap ≡");
            app.Do("tap " + item);
            return app;
        }

        // A member's profile QR code as his card shows it (MyQR).
        static string ProfileQR(int personId) => InitData.DataScheme + "://profile/" + InitData.Encrypt("0" + personId);

        /// <summary>
        /// Scanning member 3's profile code through meeting row 0's Scan action marks him present:
        /// the camera step answers with the Present message, the Present list names him, and
        /// meetingpresent holds personid 3 for meeting 1, the seeded meeting behind row 0.
        /// </summary>
        [Fact]
        public void J43_Meetings_scan_a_member_in_and_see_who_attended()
        {
            using var app = Menu("Meetings");
            app.Page<Meetings>();
            app.Do("swipe ListDetail 0 Scan");
            // ProfileQR(3) builds DataScheme + "://profile/" + Encrypt("03"), the "0" prefix
            // joined to the id, the same text the member's card carries.
            Assert.Contains("Present: Mahesh J Shah", app.Do("camera " + ProfileQR(3)));
            app.Do("answer Ok");
            var screen = app.Do("swipe ListDetail 0 Present");
            Assert.Contains("Mahesh J Shah,", screen);
            Assert.Equal("3", app.Sql("select personid from meetingpresent where meetingid = 1"));
        }

        /// <summary>
        /// Moving event 0's date to today puts the scanner on its event day. Scanning person 2
        /// shows her family's booking, 2 pax are served, and the scanner page comes back for the
        /// next guest.
        /// </summary>
        [Fact]
        public void J44_Events_on_the_event_day_a_scanned_member_is_served_his_family_booking()
        {
            using var app = Menu("Events");
            app.Page<Community.Views.Events.Events>();
            app.Do("swipe ListDetail 0 Edit");
            // yyyy-MM-dd is the text the date field accepts; DateTime.Today keeps the test on the
            // event day whenever it runs.
            app.Do("type eventdate " + System.DateTime.Today.ToString("yyyy-MM-dd"));
            Assert.Contains("Saved Successfully", app.Do("tap Save"));
            app.Do("answer Ok");
            app.Do("item ListDetail 0");
            var screen = app.Do("camera " + ProfileQR(2));
            Assert.Contains("Sita R Patel( Vadnagar )", screen);
            app.Do("type txtNoOfPax 2");
            app.Do("tap Save");
            app.Page<ZXing.Net.Mobile.Forms.ZXingScannerPage>();
            // presents holds the pax served at the door for family 1, the family of person 2.
            Assert.Equal("2", app.Sql("select presents from eventpresent where eventid = 1 and familyid = 1"));
            // The family's booking is served.
            Assert.Contains("No more dishes", app.Do("camera " + ProfileQR(1)));
        }

        /// <summary>
        /// A family with no answer is listed as pending with its head. The administrator's 3 pax is
        /// not written because it exceeds the family's members. 2 is saved, the family leaves the
        /// pending list, and Records falls to 0.
        /// </summary>
        [Fact]
        public void Events_RSVP_tabs_the_administrator_books_a_pending_family_up_to_its_members()
        {
            using var app = Menu("Events");
            app.Page<Community.Views.Events.Events>();
            app.Do("swipe ListDetail 0 Open");
            app.Page<Community.Views.Events.EventPending>();
            Assert.Contains("0. Mahesh J Shah |", app.Phone.Settle());
            app.Do("swipe ListDetail 0 Set Person");
            app.Do("type noofpax 3");
            app.Do("tap BtnSave");
            // Null here means nothing was stored for family 2, so the refused count left no trace.
            Assert.Null(app.Sql("select noofpax from eventpresent where familyid = 2"));
            app.Do("type noofpax 2");
            var screen = app.Do("tap BtnSave");
            Assert.Contains("Records 0", screen);
            Assert.DoesNotContain("Mahesh J Shah", screen);
            Assert.Equal("2", app.Sql("select noofpax from eventpresent where familyid = 2"));
        }

        /// <summary>
        /// The inserted NEW row stands for a member's own yes. Approving it moves it to APPROVED
        /// with approvedby 1, the logged-in organiser, and the counters in the list row follow each
        /// change down to the final delete.
        /// </summary>
        [Fact]
        public void J45_Mass_wedding_the_organiser_approves_a_new_participant()
        {
            using var app = new TestApp(loginId: 1);
            // Mahesh said yes to the mass wedding on his phone (J12).
            app.Sql("insert into massweddingmember (weddingid, personid, status, confirmby) values (1, 3, 'NEW', 3)");
            Menu(app, "Mass Wedding");
            app.Page<Community.Views.MassWedding.MassWeddingMst>();
            Assert.Contains("Approved : 0 | New : 1", app.Phone.Settle());
            // The Edit form shows the wedding's community picker; BtnClose leaves it without
            // saving, so the counters below are untouched.
            Assert.Contains("PicCommunity: Example Samaj, Ahmedabad ▾", app.Do("swipe ListDetail 0 Edit"));
            app.Do("tap BtnClose");
            Assert.Contains("Mahesh J Shah", app.Do("swipe ListDetail 0 New"));
            var screen = app.Do("swipe ListNew 0 Approve");
            Assert.Contains("Approved : 1 | New : 0", screen);
            // SQLite's || joins the columns with spaces, so one scalar checks the status and the
            // approver together.
            Assert.Equal("APPROVED 1", app.Sql("select status || ' ' || approvedby from massweddingmember where personid = 3"));
            Assert.Contains("0. Mahesh J Shah", app.Do("swipe ListDetail 0 Approved"));
            Assert.Contains("Approved : 0 | New : 0", app.Do("swipe ListApproved 0 Delete"));
        }

        /// <summary>
        /// A registrant with no reference counts as Unpaid. Typing a reference on the pending page
        /// records the fee the form proposes, 500, with receiver 1, and moves him to the Paid list.
        /// </summary>
        [Fact]
        public void J46_Matrimonial_fair_the_organiser_records_a_registrant_s_fee_paid_in_cash()
        {
            using var app = new TestApp(loginId: 1);
            // Mahesh registered for the fair on his phone (J12).
            app.Sql("insert into fairmember (fairid, personid, registerby) values (1, 3, 3)");
            Menu(app, "Matrimonial Fair");
            app.Page<MatrimonialFair>();
            Assert.Contains("Paid : 0 | Unpaid : 1", app.Phone.Settle());
            app.Do("swipe ListDetail 0 UnPaid");
            app.Page<MatrimonialFairPending>();
            var screen = app.Do("item ListDetail 0");
            // The amount is filled in by the page, not typed; the test only adds the reference.
            Assert.Contains("amount: \"500\"", screen);
            app.Do("type refno CASH-21");
            Assert.Contains("Saved Successfully", app.Do("tap BtnSave"));
            // amount comes back as 500.0 because the stored value is a real, and recdby is the
            // logged-in organiser.
            Assert.Equal("500.0 CASH-21 1", app.Sql("select amount || ' ' || refno || ' ' || recdby from fairmember where personid = 3"));
            app.Do("answer Ok");
            // The < button returns to the fair list, whose Paid action then lists the payment with
            // its reference.
            app.Do("tap <");
            Assert.Contains("0. Mahesh J Shah | Rs. 500 | Unmarried ( Service ) | Ref. No. | CASH-21", app.Do("swipe ListDetail 0 Paid"));
            app.Do("swipe ListDetail 0 Remove");
            app.Do("answer Yes");
            // count(refno) skips NULLs, so 0 holds whether Remove cleared the reference or deleted
            // the row.
            Assert.Equal("0", app.Sql("select count(refno) from fairmember where personid = 3"));
        }

        /// <summary>
        /// Only the address and remarks are filled, so both fees are stored as 0.0. The new fair
        /// takes fairid 2 after the one seeded, and answering the save message returns to a list of
        /// 2.
        /// </summary>
        [Fact]
        public void A_fair_saved_without_fees_is_free_and_keeps_the_fair_list()
        {
            using var app = Menu("Matrimonial Fair");
            app.Page<MatrimonialFair>();
            app.Do("tap icon_add.png");
            app.Do("type address Town Hall, Surat");
            app.Do("type remarks Bring two photos and a copy of the birth certificate.");
            app.Do("tap BtnSave");
            Assert.Contains("Records 2", app.Do("answer Ok"));
            Assert.Equal("0.0 0.0", app.Sql("select maleamount || ' ' || femaleamount from matrimonialfair where fairid = 2"));
        }

        /// <summary>
        /// The donor picks the second family member (picker index 1) and 251 under the default
        /// head. Next lists the pending donation with today's year in its created date, and the
        /// administrator's reference on that entry saves it as paid with rectype Cheque.
        /// </summary>
        [Fact]
        public void J47_Donate_offline_for_a_family_member_and_the_administrator_records_the_receipt()
        {
            using var app = new TestApp(loginId: 1);
            app.Page<DashBoard>();
            // The dashboard adds its Donation item once the community's settings have loaded.
            Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains("[Donation]")), app.Phone.Screen());
            app.Do("tap Donation");
            app.Page<Donation>();
            app.Do("tap icon_add.png");
            app.Do("pick personid1 1");
            app.Do("type Amount 251");
            // The pattern leaves the amount and date text open and pins only the year, so it
            // matches on any day the test runs.
            Assert.Matches(@"0\. Sita R Patel \| Food donation \| .* \| Created Date \| .*" + System.DateTime.Today.Year, app.Do("tap Next"));
            Assert.Contains("Sita R Patel", app.Do("item ListDetail 0"));
            app.Do("type RefNo CHQ-4411");
            app.Do("tap BtnSave");
            Assert.Equal("251.0 CHQ-4411 1 Cheque", app.Sql("select amount || ' ' || refno || ' ' || ispaid || ' ' || rectype from donation where personid = 2"));
        }

        /// <summary>
        /// A merchant id and transaction URL let the community take online payments. Answering Yes
        /// to paying online stops on the gateway page, with 501 as TXN_AMOUNT and the community's
        /// URL as the form action.
        /// </summary>
        [Fact]
        public void Donate_online_stops_at_the_payment_gateway_with_the_amount()
        {
            using var app = new TestApp(loginId: 1);
            // The community has a payment gateway account.
            app.Sql("update community set merchantid = 'MID-1', transactionurl = 'https://pay.example/process' where communityid = 1");
            // The restart starts the app again over the updated community row before the dashboard
            // is used.
            app.Restart();
            app.Page<DashBoard>();
            // The dashboard adds its Donation item once the community's settings have loaded.
            Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains("[Donation]")), app.Phone.Screen());
            app.Do("tap Donation");
            app.Page<Donation>();
            app.Do("tap icon_add.png");
            app.Do("pick personid1 0");
            app.Do("pick PicDonationMst 1");
            app.Do("type Amount 501");
            Assert.Contains("Do you want to pay online ?", app.Do("tap Next"));
            app.Do("answer Yes");
            var html = PaymentForm(app);
            Assert.Contains("name=\"TXN_AMOUNT\" value=\"501\"", html);
            Assert.Contains("action=\"https://pay.example/process\"", html);
            // Null: choosing online payment writes no donation row at this point.
            Assert.Null(app.Sql("select donationid from donation where personid = 1 and amount = 501"));
        }

        /// <summary>
        /// 50 is below the default head's minimum of 101, so Next shows the minimum message and the
        /// donation table keeps its single seeded row.
        /// </summary>
        [Fact]
        public void Donate_refuses_less_than_the_head_s_minimum()
        {
            using var app = new TestApp(loginId: 1);
            app.Page<DashBoard>();
            // The dashboard adds its Donation item once the community's settings have loaded.
            Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains("[Donation]")), app.Phone.Screen());
            app.Do("tap Donation");
            app.Page<Donation>();
            app.Do("tap icon_add.png");
            app.Do("pick personid1 0");
            app.Do("type Amount 50");
            Assert.Contains("Minimum Amount 101", app.Do("tap Next"));
            Assert.Equal("1", app.Sql("select count(*) from donation"));
        }

        // The payment form the gateway page posts.
        static string PaymentForm(TestApp app)
        {
            // Page<PaymentPaytm> returns the gateway page itself; its Content is cast to the
            // WebView whose HtmlWebViewSource holds the form. The read runs inside Phone.Run, as
            // the other reads of the app's live objects in these tests do.
            var page = app.Page<PaymentPaytm>();
            return app.Phone.Run(() => ((Xamarin.Forms.HtmlWebViewSource)((Xamarin.Forms.WebView)page.Content).Source).Html);
        }

        /// <summary>
        /// A head takes a local name, an English name and a minimum. It is saved as id 3 after the
        /// two seeded heads, listed as row 2 with 1001, and stored active.
        /// </summary>
        [Fact]
        public void J48_Donation_heads_add_a_head()
        {
            using var app = Menu("Donation Types");
            app.Page<DonationMst>();
            app.Do("tap icon_add.png");
            app.Do("type donationname શિષ્યવૃતિ");
            app.Do("type donationname_en Scholarship");
            app.Do("type minamount 1001");
            app.Do("tap BtnSave");
            Assert.Contains("2. શિષ્યવૃતિ | 1001", app.Do("answer Ok"));
            Assert.Equal("Scholarship 1001.0 1", app.Sql("select donationname_en || ' ' || minamount || ' ' || isactive from donationmst where id = 3"));
        }

        /// <summary>
        /// Logged in as person 2, the member sees one row per fee year. The current year's seeded
        /// receipt R-1 shows as PAID. The inserted year, which for a run in year Y spans Y-1-01-01
        /// to Y-1-12-31, is unpaid at row 1, so tapping it opens the gateway for its 200 with order
        /// id 1-2.
        /// </summary>
        [Fact]
        public void J49_My_membership_fees_show_the_paid_year_and_an_unpaid_year_opens_the_gateway()
        {
            // Sita, a member of family 1.
            using var app = new TestApp(loginId: 2);
            // The committee set the fees of last year too (J50).
            app.Sql("insert into feesyear (communityid, startdate, enddate, feesamount, createby) values (1, date('now', 'start of year', '-1 year'), date('now', 'start of year', '-1 day'), 200, 1)");
            Menu(app, "Membership Fees");
            app.Page<ListMyMembershipFees>();
            var screen = app.Phone.Settle();
            Assert.Contains("| PAID | Rec. Date |", screen);
            Assert.Contains("| R-1 |", screen);
            app.Do("item ListDetail 1");
            var form = PaymentForm(app);
            Assert.Contains("name=\"TXN_AMOUNT\" value=\"200\"", form);
            Assert.Contains("name=\"ORDER_ID\" value=\"1-2\"", form);
            // Still only the one seeded receipt: opening the gateway does not record a payment.
            Assert.Equal("1", app.Sql("select count(*) from feesreceipt"));
        }

        /// <summary>
        /// The new year runs January to December of Today.Year + 1, so it cannot overlap the seeded
        /// current year. Saving lists it by its dd-MMM-yyyy range and stores feesamount 300 as
        /// yearid 2.
        /// </summary>
        [Fact]
        public void J50_Fee_years_define_a_year_and_see_a_year_s_receipts()
        {
            using var app = Menu("Member Fees Duration");
            app.Page<ListMemberFeesDuration>();
            app.Do("tap icon_add.png");
            var year = System.DateTime.Today.Year + 1;
            app.Do($"type startdate {year}-01-01");
            app.Do($"type enddate {year}-12-31");
            app.Do("type feesamount 300");
            app.Do("tap BtnSave");
            Assert.Contains($"01-Jan-{year} to 31-Dec-{year}", app.Do("answer Ok"));
            Assert.Equal("300", app.Sql("select feesamount from feesyear where yearid = 2"));
            // year - 1 is the current year, so this taps the seeded year's range and opens its
            // receipts.
            app.Do($"tap 01-Jan-{year - 1} to 31-Dec-{year - 1}");
            app.Page<ListFeesReceiptFY>();
            Assert.Contains("0. Ramesh K Patel |", app.Phone.Settle());
        }

        /// <summary>
        /// Family 2 has no receipt for the current year, so its head is pending. Paying offline
        /// with rectype picker index 1 and a cheque number writes rectype 2 with 250.0, an amount
        /// the page supplies rather than one typed. The pending list then empties.
        /// </summary>
        [Fact]
        public void J51_Pending_fees_the_collector_writes_a_receipt()
        {
            using var app = Menu("Pending Member Fees");
            app.Page<PendingMemberFees>();
            Assert.Contains("0. Mahesh J Shah |", app.Phone.Settle());
            app.Do("swipe ListDetail 0 Pay Offline");
            app.Do("pick rectype 1");
            app.Do("type refno CHQ-778");
            app.Do("tap BtnSave");
            var screen = app.Phone.Settle();
            Assert.Contains("Records 0", screen);
            Assert.Equal("2 2 CHQ-778 250.0", app.Sql("select familyid || ' ' || rectype || ' ' || refno || ' ' || amount from feesreceipt where familyid = 2"));
        }

        /// <summary>
        /// Receipts are reached from row 0 of the summary page. After the failed first save, recfor
        /// picker index 1 and type picker index 0 store recfor 2 and trantype 1. recby holds the
        /// logged-in member's name.
        /// </summary>
        [Fact]
        public void J52_Income_and_expenses_enter_a_receipt()
        {
            using var app = Menu("Receipts and Expenses");
            app.Page<ReceiptExpenses>();
            app.Do("item ListDetail 0");
            app.Page<Receipts>();
            app.Do("tap icon_add.png");
            app.Do("type recfrom Sita R Patel");
            app.Do("type recremarks Annadaan for Navratri");
            app.Do("type recamount 1100");
            // Saved before saying what it is for: the error shows and the form keeps what was typed.
            Assert.Contains("+-- Error", app.Do("tap BtnSave"));
            Assert.Contains("recfrom: \"Sita R Patel\"", app.Do("answer Ok"));
            app.Do("pick picRecFor 1");
            app.Do("pick picRecType 0");
            Assert.Contains("Saved Successfully", app.Do("tap BtnSave"));
            var screen = app.Do("answer Ok");
            Assert.Contains("2 રેકોર્ડ", screen);
            Assert.Contains("Sita R Patel |", screen);
            Assert.Equal("2 1 1100.0 Ramesh K Patel", app.Sql("select recfor || ' ' || trantype || ' ' || recamount || ' ' || recby from receipts where recfrom = 'Sita R Patel'"));
            app.Do("tap <");
            app.Page<ReceiptExpenses>();
            // The Receipts total of 3100 is the seeded 2000 plus the 1100 just entered.
            Assert.Contains("0. Receipts | 3100", app.Phone.Settle());
        }

        /// <summary>
        /// The first story attaches a picture through the gallery button; after the upload message
        /// is closed it has a .png media row in folder storydata. The second has no picture: the
        /// YouTube link in its text becomes its media name, and the list shows it first with the
        /// community name.
        /// </summary>
        [Fact]
        public void J36_Story_board_posts_a_story_with_a_photo_and_one_with_its_YouTube_link()
        {
            using var app = Tile("Story Board");
            app.Page<StoryBoard>();
            app.Do("tap icon_add.png");
            app.Do("photo " + app.Picture());
            app.Do("tap icongallery");
            app.Do("type txtStoryDescription Rangoli at the Samaj Hall");
            Assert.Contains("Image Upload MSG", app.Do("tap Save"));
            app.Do("answer Close");
            // max(storyid) selects the most recent story, the one just saved.
            Assert.Equal("storydata", app.Sql("select folder from media where storyid = (select max(storyid) from story) and medianame like '%.png'"));
            app.Do("tap icon_add.png");
            app.Do("type txtStoryDescription Holi at the Samaj Hall https://youtu.be/abc123");
            var screen = app.Do("tap Save");
            Assert.Contains("0. Ramesh K Patel | Example Samaj | [...] |", screen);
            Assert.Contains("Holi at the Samaj Hall https://youtu.be/abc123", screen);
            Assert.Equal("https://youtu.be/abc123", app.Sql("select medianame from media where storyid = (select max(storyid) from story)"));
        }

        /// <summary>
        /// Category picker index 2 shows on the list as Sales. Jobs created by member 1 count 2
        /// because one of his is seeded.
        /// </summary>
        [Fact]
        public void J37_Jobs_board_posts_an_opening()
        {
            using var app = Tile("Jobs");
            app.Page<Jobs>();
            app.Do("tap icon_add.png");
            app.Do("pick categoryname 2");
            app.Do("type txtcompname Shah Electronics Ltd");
            app.Do("type txtcompaddress 4 Bazar, Maninagar, Ahmedabad");
            app.Do("type txtemailid hr@shah.example");
            app.Do("type txtrequirement Sales executive for our showroom, two years of experience in retail");
            var screen = app.Do("tap Save");
            Assert.Contains("Saved Successfully", screen);
            Assert.Contains("0. Sales | Shah Electronics Ltd | Sales executive for our showroom", screen);
            Assert.Equal("2", app.Sql("select count(*) from jobs where createby = 1"));
        }

        /// <summary>
        /// A short company name and a short description each raise their own message in one save.
        /// The valid email raises none, and the one seeded job stays the only one.
        /// </summary>
        [Fact]
        public void Jobs_board_refuses_an_opening_with_short_details()
        {
            using var app = Tile("Jobs");
            app.Page<Jobs>();
            app.Do("tap icon_add.png");
            app.Do("type txtcompname Shah");
            app.Do("type txtcompaddress 4 Bazar");
            app.Do("type txtemailid hr@shah.example");
            app.Do("type txtrequirement Sales executive");
            var screen = app.Do("tap Save");
            Assert.Contains("Company Name is to short...!", screen);
            Assert.Contains("Description is to short....!", screen);
            Assert.DoesNotContain("Correct Email id", screen);
            Assert.Equal("1", app.Sql("select count(*) from jobs"));
        }

        /// <summary>
        /// Opening the recipe once raises viewcount to 1. The edit renames it but keeps its
        /// ingredients, and the list shows the new name as row 0.
        /// </summary>
        [Fact]
        public void J38_Recipes_share_a_recipe_and_open_it()
        {
            using var app = Tile("Recipe");
            app.Page<Recipe>();
            app.Do("tap icon_add.png");
            app.Do("type recipename Dhokla");
            app.Do("type ingredients Rice, urad dal, curd, salt");
            app.Do("type wayofrecipe Soak, grind, ferment overnight, steam for 20 minutes.");
            Assert.Contains("Saved Successfully", app.Do("tap Save"));
            app.Do("answer Ok");
            var screen = app.Do("item ListDetail 0");
            Assert.Contains("Ramesh K Patel", screen);
            Assert.Contains("Soak, grind, ferment overnight", screen);
            // This overload of Sql binds @name as a parameter, as Otp does in the onboarding
            // tests.
            Assert.Equal("1", app.Sql("select viewcount from recipe where recipename = @name", ("@name", "Dhokla")));
            app.Do("tap btnClose_View");
            app.Do("swipe ListDetail 0 Edit");
            app.Do("type recipename Khaman dhokla");
            Assert.Contains("0. Khaman dhokla", app.Do("tap BtnSave"));
            Assert.Equal("Rice, urad dal, curd, salt", app.Sql("select ingredients from recipe where recipename = 'Khaman dhokla'"));
        }

        /// <summary>
        /// The custom is stored under communityid 1, the logged-in member's community, and the
        /// list's count line reads 2 together with the seeded one.
        /// </summary>
        [Fact]
        public void J39_Traditions_add_a_custom()
        {
            using var app = Tile("Traditional");
            app.Page<Traditional>();
            app.Do("tap icon_add.png");
            app.Do("type title Wedding: Pithi");
            app.Do("type traditionaldetails Turmeric paste is applied to the bride and groom a day before.");
            var screen = app.Do("tap Save");
            Assert.Contains("2 રેકોર્ડ", screen);
            Assert.Contains("Wedding: Pithi", screen);
            Assert.Equal("1", app.Sql("select communityid from traditional where title = 'Wedding: Pithi'"));
        }

        /// <summary>
        /// The search box filters as text is typed. A word found in no custom leaves 0 rows, while
        /// part of the seeded title keeps that custom as row 0.
        /// </summary>
        [Fact]
        public void J39_A_search_lists_only_the_customs_that_match()
        {
            using var app = Tile("Traditional");
            app.Page<Traditional>();
            Assert.Contains("0 રેકોર્ડ", app.Do("type SearchinListView Diwali"));
            Assert.Contains("0. Wedding: Mameru", app.Do("type SearchinListView Mam"));
        }

        /// <summary>
        /// Details of two words are refused with a message, and the count of customs stays at the
        /// seeded 1.
        /// </summary>
        [Fact]
        public void Traditions_refuse_short_details()
        {
            using var app = Tile("Traditional");
            app.Page<Traditional>();
            app.Do("tap icon_add.png");
            app.Do("type title Pithi");
            app.Do("type traditionaldetails Turmeric paste");
            Assert.Contains("Information is to short", app.Do("tap Save"));
            Assert.Equal("1", app.Sql("select count(*) from traditional"));
        }

        /// <summary>
        /// After the confirmation the review is listed under its writer and stored against personid
        /// 1.
        /// </summary>
        [Fact]
        public void J40_Reviews_send_a_review()
        {
            using var app = Tile("My Review");
            app.Page<MyReview>();
            app.Do("tap icon_add.png");
            app.Do("type review The birthday list is very handy.");
            app.Do("tap Send Message");
            var screen = app.Do("answer Ok");
            Assert.Contains("Ramesh K Patel | The birthday list is very handy.", screen);
            Assert.Equal("The birthday list is very handy.", app.Sql("select review from review where personid = 1"));
        }

        [Fact]
        public void J40_The_first_review_can_be_written()
        {
            // The extra SQL empties review before the dashboard opens, so the send writes into an
            // empty table and exactly one row must result.
            using var app = TestApp.Dashboard(1, "delete from review");
            app.Do("tap My Review");
            app.Do("tap icon_add.png");
            app.Do("type review The birthday list is very handy.");
            app.Do("tap Send Message");
            app.Do("answer Ok");
            Assert.Equal("1", app.Sql("select count(*) from review"));
        }

        /// <summary>
        /// The list row joins each video's title and description. Tapping the description text
        /// opens OpenWebView on that video's watch URL.
        /// </summary>
        [Fact]
        public void J41_YouTube_lists_the_playlist_and_a_video_opens_its_watch_page()
        {
            using var app = Tile("YouTube");
            Assert.Contains("0. Annual meeting 2024 | Highlights of the annual meeting.", app.Phone.Settle());
            app.Do("tap Highlights of the annual meeting.");
            app.Page<OpenWebView>();
            Assert.Contains("(web page: https://www.youtube.com/watch?v=dQw4w9WgXcQ)", app.Phone.Settle());
        }

        /// <summary>
        /// Member 2 adds a ticket with +; it is saved against personid 2 and listed under her
        /// reported problems. Edit then BtnDeleteMessage removes it, leaving her no tickets.
        /// </summary>
        [Fact]
        public void J42_Troubleshooting_a_member_reports_a_problem()
        {
            using var app = Tile("Troubleshooting", loginId: 2);
            app.Page<Troubleshooting>();
            app.Do("tap +");
            app.Do("type troublesubject Cannot see events");
            app.Do("type trouble The events page stays empty after login.");
            Assert.Contains("Saved Successfully", app.Do("tap BtnSendMessage"));
            var screen = app.Do("answer Ok");
            Assert.Contains("My reported problems", screen);
            Assert.Contains("0. Cannot see events", screen);
            Assert.Equal("2", app.Sql("select personid from trouble where troublesubject = 'Cannot see events'"));
            app.Do("swipe ListDetail 0 Edit");
            Assert.Contains("Deleted Successfully", app.Do("tap BtnDeleteMessage"));
            Assert.Equal("0", app.Sql("select count(*) from trouble where personid = 2"));
        }

        /// <summary>
        /// The administrator opening ticket 1 logs a read by 1 in troublereadlogs. The note saved
        /// through btnMyNotes is stored with notesby 1, opens in the notes log, and the Views list
        /// leads to the reader's person page titled with his name.
        /// </summary>
        [Fact]
        public void Troubleshooting_the_administrator_reading_a_ticket_marks_it_read_and_notes_it()
        {
            using var app = Tile("Troubleshooting");
            app.Page<Troubleshooting>();
            Assert.Contains("My photo does not show after saving.", app.Do("item ListDetail 0"));
            app.Do("tap btnMyNotes");
            app.Do("type troubleshootingnotes Fixed on the server, please save the photo again.");
            Assert.Contains("Saved Successfully", app.Do("tap BtnSaveNotes"));
            app.Do("answer Ok");
            app.Do("item ListDetail 0");
            app.Do("tap Fixed on the server, please save the photo again.");
            // The notes log shows its Close button above the note text, hence the newline in the
            // expected screen.
            Assert.Contains("[Close] (btnViewNotesLogs_Close)\nFixed on the server", app.Do("item ListNotesLogs 0"));
            app.Do("tap Views");
            app.Do("item ListReadLogs 0");
            Assert.Equal("Ramesh K Patel", app.Page<PersonDetails>().Title);
            Assert.Equal("1", app.Sql("select readby from troublereadlogs where id = 1"));
            Assert.Equal("Fixed on the server, please save the photo again.", app.Sql("select notes from troublenotes where troubleid = 1 and notesby = 1"));
        }
    }
}

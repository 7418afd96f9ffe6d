/*
 * Drives the app through its text commands (tap, type, pick, answer, item, swipe, camera, wait and
 * others) and checks what comes back two ways: the returned or settled screen text, and rows read
 * back with app.Sql. Every test builds its own app in a using declaration, logged in as a given
 * person and optionally seeded with extra SQL, so no test sees another's changes. The only state
 * the tests share is the two SQL constants below. When a test writes to the database, it usually
 * asserts the saved row as well as the screen, so a screen that looks right but saves nothing
 * still fails.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Community.Views;
using Xamarin.Forms;
using Xunit;

namespace Community.Tests
{
    // Jobs J12-J35: start-up notices, notifications, QR, family and people, family book, matrimonial,
    // committee, birthdays, switching community. Person 1 Ramesh is the administrator (family 1 with
    // Sita); person 3 Mahesh heads family 2 (with his sister Nita) and gets the start-up prompts.
    public class FamilyTests
    {
        /// <summary>
        /// Has no where clause, so it accepts every row in relative. Person 3 then lands on the
        /// dashboard instead of PendingRelationRequest, which is the page the J12 and J22 tests
        /// without this constant expect.
        /// </summary>
        const string NoRelationRequest = "update relative set status = 'ACCEPTED'";
        // Kavya, Ramesh's unmarried daughter of 26.
        const string Kavya = @"insert into familydetails (personid, familyid, profileid, fname, mname, lname, membername, dob, gender, matstatus,
            relation_id, relation, percityid, countrycode, mobileno, ismain, usertype, langcode, education_type, residentid, update_dt)
            values (6, 1, 'P0006', 'Kavya', 'R', 'Patel', 'Kavya R Patel', '2000-04-10T00:00:00', 1, 1, 5, 'Daughter', 2, '91', '9800000006', 0, 1, 'en', 'Graduate', 1, '2026-01-01T00:00:00')";

        /// <summary>
        /// Person 3's start-up dialogs come in a fixed order: an event notice, then the
        /// mass-wedding question, then a dinner notice with a head count. Each answer below is
        /// written for the dialog that is showing at that point, so adding or reordering a start-up
        /// prompt breaks this test.
        /// </summary>
        [Fact]
        public void J12_Start_up_notices_take_the_event_booking_and_the_mass_wedding_answer()
        {
            using var app = TestApp.Dashboard(3, NoRelationRequest);
            Assert.Contains("Samaj Hall, Navrangpura", app.Phone.Screen());
            app.Do("answer Close");
            Assert.Contains("Thank you for registering", app.Do("answer Yes"));
            // Answering Yes is expected to store status NEW for person 3; the pending-relations
            // test below expects NOINTEREST after No.
            Assert.Equal("NEW", app.Sql("select status from massweddingmember where personid = 3"));
            Assert.Contains("Dinner at the Samaj Hall", app.Do("answer Close"));
            app.Do("type noofpax 2");
            app.Do("tap EventSubmit");
            // The head count is stored against family 2, the family person 3 heads, and not
            // against his person id.
            Assert.Equal("2", app.Sql("select noofpax from eventpresent where eventid = 1 and familyid = 2"));
        }

        [Fact]
        public void J12_Start_up_notice_with_pending_relations_opens_the_requests()
        {
            // No relation request is accepted here, so login lands on the requests page; the two
            // start-up dialogs still appear and are answered over it.
            using var app = new TestApp(loginId: 3);
            app.Page<PendingRelationRequest>();
            app.Phone.Settle();
            app.Do("answer Close");
            app.Do("answer No");
            Assert.Equal("NOINTEREST", app.Sql("select status from massweddingmember where personid = 3"));
        }

        [Fact]
        public void J13_A_notification_opens_its_profile_and_is_marked_read()
        {
            using var app = TestApp.Dashboard();
            Assert.Contains("has updated his profile", app.Do("tap icon_notification_bw.png"));
            app.Do("item ListDetail 0");
            Assert.Equal("Mahesh J Shah", app.Page<PersonDetails>().Title);
            // Opening the notification flips isread to 1 for person 1's log row, not for the
            // profile that was opened.
            Assert.Equal("1", app.Sql("select isread from logs_notification where personid = 1"));
        }

        [Fact]
        public void J13_Tapping_a_push_opens_its_profile()
        {
            using var app = TestApp.Dashboard();
            // The administrator sends a push to his own phone from App users, to open Mahesh's profile.
            app.Do("tap ≡");
            app.Do("tap App Users");
            app.Do("swipe ListDetail 0 icon_notification.png");
            app.Do("type noti_title Profile updated");
            app.Do("type noti_body Mahesh has a new photo");
            // The command PROFILE:3 names the person id whose profile the push must open.
            app.Do("type appcommand PROFILE:3");
            app.Do("tap Send");
            // The pushes listing numbers each push; "open 0" below opens the first one.
            Assert.Contains("0. Profile updated: Mahesh has a new photo (PROFILE:3)", app.Do("pushes"));
            app.Do("open 0");
            Assert.Equal("Mahesh J Shah", app.Page<PersonDetails>().Title);
        }

        [Fact]
        public void J14_Scanning_a_member_QR_card_opens_his_profile()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap ≡");
            // The regex takes the first run of non-space characters after "(QR code: " on the card
            // screen; that payload is what the camera is then shown.
            var card = Regex.Match(app.Do("tap ProfileQRCode"), @"\(QR code: (\S+)\)").Groups[1].Value;
            // QR Scan is a dashboard tile, so the test goes back to the dashboard through the side
            // menu before scanning.
            app.Do("tap ≡");
            app.Do("tap Dashboard");
            app.Do("tap QR Scan");
            app.Do("camera " + card);
            Assert.Equal("Ramesh K Patel", app.Page<PersonDetails>().Title);
        }

        [Fact]
        public void J14_Scanning_a_meeting_QR_marks_me_present()
        {
            // Moves meeting 1 to run from an hour ago to an hour ahead in local time. Without this
            // the meeting is not running, as the next test shows, and no attendance row is
            // written.
            using var app = TestApp.Dashboard(sql: "update meetings set startdate = datetime('now', 'localtime', '-1 hour'), enddate = datetime('now', 'localtime', '+1 hour')");
            app.Do("tap QR Scan");
            Assert.Contains("Present: Ramesh K Patel", app.Do("camera MeetingID:1"));
            // Exactly one meetingpresent row is expected for person 1, so scanning marks him once.
            Assert.Equal("1", app.Sql("select count(*) from meetingpresent where meetingid = 1 and personid = 1"));
        }

        [Fact]
        public void J14_A_meeting_that_is_not_running_takes_no_attendance()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap QR Scan");
            Assert.Contains("The meeting is not running now", app.Do("camera MeetingID:1"));
            // Counts all meetingpresent rows, not just person 1's: a refused scan must write
            // nothing at all.
            Assert.Equal("0", app.Sql("select count(*) from meetingpresent"));
        }

        [Fact]
        public void J14_A_QR_code_that_is_no_command_is_refused()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap QR Scan");
            // A payload that is not a known command, such as plain text, gets the refusal rather
            // than a profile lookup.
            Assert.Contains("Wrong QR Code", app.Do("camera hello"));
        }

        [Fact]
        public void J15_My_QR_card_shows_my_name_and_is_shared_as_a_picture()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap ≡");
            Assert.Contains("Name: Ramesh K Patel", app.Do("tap ProfileQRCode"));
            // The shared picture is named after the logged-in person's id, here 1.
            Assert.Contains("QRCode_1.png", app.Do("tap icon_toolbar_forward.png"));
        }

        [Fact]
        public void J16_Sharing_the_app_sends_the_invitation_with_my_name()
        {
            using var app = TestApp.Dashboard();
            var screen = app.Do("tap Share App");
            // The phone records what it was asked to open; the share text carries the invitation,
            // and the next check finds the sender's name and number in it.
            Assert.Contains("(the phone opened: share:Join Example Samaj: https://play.google.com/store/apps/details?id=com.zaldazo.x22gam", screen);
            Assert.Contains("from Ramesh K Patel +919800000001", screen);
        }

        [Fact]
        public void J17_The_advertisement_pops_up_at_start_and_every_five_minutes_for_its_seconds()
        {
            // Gives the advertisment row an image, so the advertisement page opens at start. The
            // waits then trace its timing: 5 seconds on screen, back to the dashboard, and up
            // again 300 seconds later.
            using var app = new TestApp(1, sql: "update advertisment set advtimage = 'iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=='");
            app.Page<AdvertismentViewV2>();
            app.Do("wait 5");
            app.Page<DashBoard>();
            app.Do("wait 300");
            app.Page<AdvertismentViewV2>();
        }

        [Fact]
        public void J18_Adding_a_member_to_my_family_saves_her()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap My Family");
            app.Do("tap icon_add.png");
            app.Do("type firstname Priya");
            app.Do("type midname Ramesh");
            // In the pickers below, relation index 9 is expected to show Daughter-in-law, gender
            // index 1 Female and marital index 2 Married, as the saved row's summary line shows.
            app.Do("type lastname Patel");
            app.Do("pick PicRelation 9");
            app.Do("pick PicGender 1");
            app.Do("type PicDOB 1998-01-01");
            app.Do("pick PicMatStatus 2");
            app.Do("type maternalhome Mehsana");
            Assert.Contains("Priya Ramesh Patel | Married ( Student ) | Maternal Home | : Mehsana | Female ( Daughter-in-law )", app.Do("tap BtnSave"));
            // The member joins family 1, the logged-in administrator's family. The SQL
            // concatenates the family id, marital status and maternal home, so all three are
            // checked in one string.
            Assert.Equal("1 2 Mehsana", app.Sql("select familyid || ' ' || matstatus || ' ' || maternalhome from familydetails where fname = 'Priya'"));
        }

        [Fact]
        public void J18_Editing_a_member_keeps_her_occupation()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap My Family");
            // List item 1 is person 2; her edit form must open with her stored occupation already
            // selected, or saving would overwrite it.
            Assert.Contains("PicOccupation: Housewife ▾", app.Do("item ListDetail 1"));
            app.Do("type midname Ramesh");
            app.Do("type maternalhome Mehsana");
            Assert.Contains("Sita Ramesh Patel | Married ( Housewife )", app.Do("tap BtnSave"));
            // Checks both occupation_id and the occupation text, so saving keeps the id and the
            // name together.
            Assert.Equal("1 Housewife", app.Sql("select occupation_id || ' ' || occupation from familydetails where personid = 2"));
        }

        [Fact]
        public void J19_A_member_s_ID_card_is_downloaded()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap My Family");
            app.Do("swipe ListDetail 1 ICard");
            app.Page<ICard>();
            // The card draws asynchronously, so the test waits for the Download button; the screen
            // text is passed as the failure message.
            Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains("[Download]")), app.Phone.Screen());
            app.Do("tap Download");
            Assert.Contains("Saved in Gallary", app.Do("answer Ok"));
            // The saved card sits under storage/Pictures in the app's data folder and is named
            // after person id 2; its width is expected to be 856 pixels.
            using var card = SkiaSharp.SKBitmap.Decode(System.IO.Path.Combine(app.Data, "storage", "Pictures", "ICard_2.png"));
            Assert.Equal(856, card.Width);
        }

        [Fact]
        public void J18_A_member_with_too_short_a_middle_name_is_not_saved()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap My Family");
            app.Do("tap icon_add.png");
            app.Do("type firstname Priya");
            app.Do("type midname Ram");
            app.Do("type lastname Patel");
            app.Do("pick PicRelation 9");
            app.Do("pick PicMatStatus 2");
            app.Do("type maternalhome Mehsana");
            // Three letters are refused and the field is shown red, while the six-letter Ramesh in
            // the test above is accepted. The count below confirms no row was written.
            Assert.Contains("midname: \"Ram\" (red)", app.Do("tap BtnSave"));
            Assert.Equal("0", app.Sql("select count(*) from familydetails where fname = 'Priya'"));
        }

        [Fact]
        public void J18_A_height_that_is_no_number_is_refused()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap My Family");
            app.Do("tap icon_add.png");
            app.Do("type firstname Priya");
            app.Do("type midname Ramesh");
            app.Do("type lastname Patel");
            app.Do("pick PicRelation 9");
            app.Do("pick PicMatStatus 1");
            // "5..4" does not parse as a number, so a weight alone does not satisfy the rule that
            // both are required.
            app.Do("type height 5..4");
            app.Do("type weight 52");
            Assert.Contains("Height and weight are required", app.Do("tap BtnSave"));
        }

        [Fact]
        public void J20_A_matrimonial_profile_takes_a_message_and_a_favourite()
        {
            // Kavya is unmarried and of the opposite gender to person 3, so she is the one match
            // the matrimonial search returns.
            using var app = TestApp.Dashboard(3, NoRelationRequest + ";" + Kavya);
            app.Do("answer Close");
            app.Do("answer No");
            app.Do("tap EventClose");
            app.Do("tap Matrimonial");
            app.Do("tap BtnSearch");
            app.Do("item ListDetail 0");
            Assert.Equal("Kavya R Patel", app.Page<PersonDetails>().Title);
            // Waits for the profile page to finish loading before tapping its buttons.
            app.Phone.Settle();
            app.Do("tap btnMessage");
            app.Do("type txtMessage Namaste, may our families meet?");
            Assert.Contains("Message sent", app.Do("tap Send Message"));
            // Sender 3 to person 6.
            Assert.Equal("Namaste, may our families meet?", app.Sql("select messagetext from messages where sender = 3 and messagefor = 6"));
            app.Do("answer Ok");
            app.Do("tap btnFavorite");
            // Both the favourite and the view of the profile are logged with the source MAT, the
            // matrimonial route in.
            Assert.Equal("MAT", app.Sql("select favoritefrom from favorite where personid = 3 and favorite = 6"));
            Assert.Equal("MAT", app.Sql("select viewfrom from viewlogs where personid = 6 and viewby = 3"));
        }

        [Fact]
        public void J20_The_administrator_turns_a_profile_photo_clockwise()
        {
            // Mahesh's photo: a red pixel left of a blue one.
            using var app = TestApp.Dashboard(sql: "update familydetails set photoimage = 'iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAIAAAB7QOjdAAAADUlEQVR4nGP4zwAE/wEHAAH/4iOeWQAAAABJRU5ErkJggg==' where personid = 3");
            // The favourites list opens person 3's profile, the one whose photo was replaced.
            app.Do("tap Favorites");
            app.Do("item ListDetail 0");
            app.Page<PersonDetails>();
            app.Phone.Settle();
            app.Do("tap btnSettings");
            app.Do("tap Rotate 90");
            using var photo = SkiaSharp.SKBitmap.Decode(System.Convert.FromBase64String(app.Sql("select photoimage from familydetails where personid = 3")));
            // Turning a two-pixel-wide, one-pixel-high photo clockwise makes it one wide and two
            // high, and moves the left pixel to the top. The saved photo is read back from the
            // database and decoded to check that.
            Assert.Equal((1, 2, SkiaSharp.SKColors.Red, SkiaSharp.SKColors.Blue), (photo.Width, photo.Height, photo.GetPixel(0, 0), photo.GetPixel(0, 1)));
        }

        [Fact]
        public void J20_Liking_a_profile_is_recorded_for_my_family()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap Family Book");
            app.Do("tap Vadnagar");
            app.Do("item ListDetail 1");
            app.Page<PersonDetails>();
            // Settle returns the loaded screen, which must offer Like before the tap; the tap then
            // swaps the button to Liked.
            Assert.Contains("[Like] (BTNLike)", app.Phone.Settle());
            Assert.Contains("[Liked] (BTNLiked)", app.Do("tap BTNLike"));
            // The like is stored for person 5 against family 1, the liker's family, not against
            // the liking person.
            Assert.Equal("LIKE", app.Sql("select likingstatus from liking where personid = 5 and likingfamilyid = 1"));
        }

        [Fact]
        public void J20_The_administrator_keeps_notes_and_uploads_a_photo_on_a_profile()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap Family Book");
            app.Do("tap Vadnagar");
            app.Do("item ListDetail 1");
            app.Page<PersonDetails>();
            app.Phone.Settle();
            app.Do("tap btnMyNotes");
            app.Do("type profilenotes Sings at every Navratri.");
            app.Do("tap Save"); // the notes panel's, not the comments' under it
            // Notes are keyed by the profile (person 5) and the family that wrote them (family 1).
            Assert.Equal("Sings at every Navratri.", app.Sql("select profilenotes from profilenotes where personid = 5 and notesfamilyid = 1"));
            app.Do("tap btnSettings");
            var picture = app.Picture();
            app.Do("photo " + picture);
            app.Do("tap Upload Photo");
            // The stored photo must be the file's exact bytes in base64, so the upload does not
            // re-encode the picture.
            Assert.Equal(System.Convert.ToBase64String(System.IO.File.ReadAllBytes(picture)), app.Sql("select photoimage from familydetails where personid = 5"));
        }

        [Fact]
        public void J21_A_profile_opens_its_whole_family()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap Favorites");
            app.Do("item ListDetail 0");
            app.Page<PersonDetails>();
            app.Phone.Settle();
            app.Do("tap btnFamilyTreeIcon");
            app.Page<ViewFamilyDetails>();
            // Settle returns the screen once the family page has loaded.
            var screen = app.Phone.Settle();
            Assert.Contains("Mahesh J Shah", screen);
            // Nita, married, born on 15 March 1985: her age in years and months.
            var today = System.DateTime.Today;
            // Counts whole months from a birth on the 15th of the third month of that year, less
            // one if today's day is before the 15th. For example, 40 years and 2 months past the
            // birth month with today's day under 15 gives 40*12+2-1 = 481 months, shown as 40 Yrs
            // 1 Months.
            var months = (today.Year - 1985) * 12 + today.Month - 3 - (today.Day < 15 ? 1 : 0);
            Assert.Contains($"નીતા જે શાહ | Female ( Sister ) | Maternal Home :  | Married ( Housewife ) | Age : {months / 12} Yrs {months % 12} Months", screen);
        }

        [Fact]
        public void J22_Accepting_a_relation_request_records_the_relation()
        {
            using var app = new TestApp(loginId: 3);
            app.Page<PendingRelationRequest>();
            app.Phone.Settle();
            app.Do("answer Close");
            app.Do("answer No");
            app.Do("item ListDetail 0");
            // Picker index 8 is expected to store relation id 9, as the assertion below shows.
            app.Do("pick relation2 8");
            app.Do("tap BtnAccept");
            Assert.Equal("ACCEPTED 9", app.Sql("select status || ' ' || relationid from relative where id = 1"));
            // No request is left: the dashboard, with its tiles.
            app.Page<DashBoard>();
            // The 22nd tile, listed as index 21, appears only once the dashboard has loaded fully;
            // the padding in the string is part of the expected line.
            Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains("  21. Near Me")), app.Phone.Screen());
        }

        [Fact]
        public void J22_Accepting_without_a_relation_is_refused()
        {
            using var app = new TestApp(loginId: 3);
            app.Page<PendingRelationRequest>();
            app.Phone.Settle();
            app.Do("answer Close");
            app.Do("answer No");
            app.Do("item ListDetail 0");
            // Without a relation picked, the request must stay PENDING, as checked below.
            Assert.Contains("Select Your relation", app.Do("tap BtnAccept"));
            Assert.Equal("PENDING", app.Sql("select status from relative where id = 1"));
        }

        [Fact]
        public void J23_Family_book_by_native_place_lists_its_families()
        {
            using var app = TestApp.Dashboard();
            // Each native place shows a count of families and of people.
            Assert.Contains("Vadnagar | Families : 2 | Population : 4", app.Do("tap Family Book"));
            Assert.Contains("0. Vadnagar", app.Do("type SearchinNativeView vad"));
            var screen = app.Do("tap Vadnagar");
            Assert.Contains("-- Mahesh J Shah", screen);
            Assert.Contains("Sita R Patel | Female ( Wife )", screen);
            // The list filter by name drops person 3's family heading along with him.
            screen = app.Do("search SearchinListView Sita");
            Assert.DoesNotContain("Mahesh J Shah", screen);
            app.Do("item ListDetail 0");
            Assert.Equal("Sita R Patel", app.Page<PersonDetails>().Title);
        }

        [Fact]
        public void A_member_cannot_open_the_profile_of_an_unmarried_member_of_her_gender()
        {
            // Logs in as person 2 and marks person 5 unmarried; person 5 is item 1 of the Vadnagar
            // list below, so the test exercises the same-gender, unmarried rule.
            using var app = TestApp.Dashboard(2, "update familydetails set matstatus = 1 where personid = 5");
            app.Do("tap Family Book");
            app.Do("tap Vadnagar");
            Assert.Contains("The profile of an unmarried person of the same gender cannot be seen", app.Do("item ListDetail 1"));
            // After the refusal the app stays on the family book page instead of opening a
            // profile.
            app.Page<SearchParivar>();
        }

        [Fact]
        public void J24_Family_book_by_resident_city_lists_its_families()
        {
            // Mahesh lives in Surat, his sister (no blood group given) in Ahmedabad.
            using var app = TestApp.Dashboard(sql: "insert into citymst (cityid, communityid, cityname, isresident) values (3, 1, 'Surat', 1); update familydetails set percityid = 3 where personid = 3");
            app.Do("tap Family Book");
            var cities = app.Do("tap Residents");
            // Moving person 3 to Surat leaves Ahmedabad with two families and three people, and
            // gives Surat one of each.
            Assert.Contains("Ahmedabad | Families : 2 | Population : 3", cities);
            Assert.Contains("Surat | Families : 1 | Population : 1", cities);
            Assert.Contains("0. Ahmedabad", app.Do("type SearchinCityView ahm"));
            var screen = app.Do("item ListCity 0");
            Assert.Contains("3 Records", screen);
            Assert.Contains("Ramesh K Patel | Male ( Self )", screen);
            // Typing "Sit" filters the three Ahmedabad records down to one.
            Assert.Contains("1 Records", app.Do("type SearchinListView Sit"));
        }

        [Fact]
        public void J25_Favourites_list_my_favourite_profiles()
        {
            using var app = TestApp.Dashboard();
            Assert.Contains("Mahesh J Shah | Male", app.Do("tap Favorites"));
            app.Do("item ListDetail 0");
            // Settle returns the loaded profile, which must show profile id P0003.
            Assert.Contains("P0003", app.Phone.Settle());
            // He has no second number.
            Assert.False(app.Phone.Run(() => app.Page<PersonDetails>().ToolbarItems.Single(t => t.Text == "Call 2").IsEnabled));
        }

        [Fact]
        public void J26_Replying_to_a_message_sends_it_to_its_sender()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap Messages");
            // My own message: no reply, and my reading it marks nothing.
            Assert.DoesNotContain("btnReply", app.Do("item ListDetail 0"));
            app.Do("tap btnClose_View");
            // Item 1 is the message from person 3; only that message offers a reply.
            app.Do("item ListDetail 1");
            app.Do("tap btnReply");
            app.Do("type ReplyMessage I will bring the sweets.");
            Assert.Contains("Message sent", app.Do("tap BtnSendMessage"));
            // Orders by messageid descending so that the newest message from 1 to 3 is the one
            // read; only its start is compared.
            Assert.StartsWith("I will bring the sweets.", app.Sql("select messagetext from messages where sender = 1 and messagefor = 3 order by messageid desc"));
            // Opening message 1 records the reader in readby; the next check expects message 2,
            // person 1's own, to be left unread.
            Assert.Equal("1", app.Sql("select readby from messages where messageid = 1"));
            Assert.Equal("1", app.Sql("select readby is null from messages where messageid = 2"));
        }

        [Fact]
        public void J26_A_reply_of_ten_characters_or_less_is_not_sent()
        {
            using var app = TestApp.Dashboard();
            app.Do("tap Messages");
            app.Do("item ListDetail 1");
            app.Do("tap btnReply");
            // "Thank you!" is exactly ten characters, so it is the longest reply still refused;
            // the count stays at the two seeded messages.
            app.Do("type ReplyMessage Thank you!");
            app.Do("tap BtnSendMessage");
            Assert.Equal("2", app.Sql("select count(*) from messages"));
        }

        [Fact]
        public void J27_Residents_near_me_are_listed_by_distance()
        {
            // Puts the phone at 23.03, 72.58 for the life of the standing object, which is
            // disposed after the app.
            using var standing = TestApp.Standing("23.03,72.58");
            // Mahesh's phone logged its place just now.
            using var app = TestApp.Dashboard(sql: "update familydetails set last_latitude = 23.031, last_longitude = 72.581, last_logtime = strftime('%Y-%m-%dT%H:%M:%S', 'now') where personid = 3");
            app.Do("answer No");
            var screen = app.Do("tap Near Me");
            Assert.Contains("2 Records", screen);
            Assert.Contains("Ramesh K Patel | Native : Vadnagar | Married ( Business ) | Ahmedabad | Distance | 1212.45 mtr", screen);
            screen = app.Do("search SearchinListView Mahesh");
            Assert.Contains("1 Records", screen);
            Assert.DoesNotContain("Ramesh K Patel", screen);
            app.Do("item ListDetail 0");
            Assert.Equal("Mahesh J Shah", app.Page<PersonDetails>().Title);
            // Goes back from the profile to the list page before opening the second near-me view.
            app.Do("tap <");
            Assert.Contains("0. Mahesh J Shah | 151.12 mtr", app.Do("tap Members Near Me"));
        }

        [Fact]
        public void J28_Blood_donors_of_a_group_in_a_city()
        {
            using var app = TestApp.Dashboard();
            var screen = app.Do("tap Blood Donor");
            Assert.Contains("0. A+", screen);
            Assert.Contains("1. B+", screen);
            // Item 1 is the B+ group, the second in the list.
            app.Do("item ListDetail 1");
            Assert.Contains("0. Ahmedabad", app.Do("tap Residents"));
            Assert.Contains("Ramesh K Patel | Example Samaj", app.Do("item ListDetail 0"));
            app.Do("item ListDetail 0");
            Assert.Equal("Ramesh K Patel", app.Page<PersonDetails>().Title);
        }

        [Fact]
        public void J29_Matrimonial_search_finds_profiles_for_my_unmarried_member()
        {
            using var app = TestApp.Dashboard(3, NoRelationRequest + ";" + Kavya);
            app.Do("answer Close");
            app.Do("answer No");
            app.Do("tap EventClose");
            // The search is for person 3's family's unmarried member, and he is picked by default.
            Assert.Contains("PicViewFor: Mahesh J Shah", app.Do("tap Matrimonial"));
            Assert.Contains("Kavya R Patel | 10-Apr-2000", app.Do("tap BtnSearch"));
        }

        [Fact]
        public void J29_An_education_unticked_in_the_filter_is_left_out_of_the_search()
        {
            using var app = TestApp.Dashboard(3, NoRelationRequest + ";" + Kavya);
            app.Do("answer Close");
            app.Do("answer No");
            app.Do("tap EventClose");
            app.Do("tap Matrimonial");
            app.Do("tap PicEducation_Type");
            // Unticking Graduate leaves the other four education types in the filter; Kavya's
            // education_type is Graduate, so she drops out of the search.
            Assert.Contains("PicEducation_Type: \"Primary,Secondary,Post graduate,Doctorate\"", app.Do("answer [x] Graduate"));
            Assert.DoesNotContain("Kavya R Patel", app.Do("tap BtnSearch"));
        }

        [Fact]
        public void J29_A_family_with_no_one_to_marry_cannot_search()
        {
            using var app = TestApp.Dashboard();
            // Family 1 has no one to search for, and the app asks for the declaration instead of
            // opening the search.
            Assert.Contains("Character declaration is required", app.Do("tap Matrimonial"));
        }

        [Fact]
        public void J29_A_name_typed_in_the_search_box_before_any_search_finds_no_one()
        {
            using var app = TestApp.Dashboard(3, NoRelationRequest + ";" + Kavya);
            app.Do("answer Close");
            app.Do("answer No");
            app.Do("tap EventClose");
            app.Do("tap Matrimonial");
            // Before a search runs, the list is empty, so filtering by name finds nothing.
            Assert.DoesNotContain("Kavya R Patel", app.Do("type SearchinListView Kavya"));
        }

        [Fact]
        public void J30_Registering_for_the_fair_leads_to_paying_its_fee()
        {
            // Gives the community a merchant id and a transaction address, which the payment page
            // uses to build its form.
            using var app = TestApp.Dashboard(3, NoRelationRequest + "; update community set merchantid = 'EXAMPLE01', transactionurl = 'https://pay.example/order'");
            app.Do("answer Next");
            app.Page<MatrimonialFairPresent>();
            app.Do("answer No");
            app.Do("item ListDetail 0");
            app.Do("type height 5.8");
            app.Do("type weight 70");
            // Registering is expected to leave the entry UNPAID; the row keeps the typed height
            // and weight.
            Assert.Contains("UNPAID", app.Do("tap BtnRegister"));
            Assert.Equal("5.8 70", app.Sql("select height || ' ' || weight from fairmember where personid = 3"));
            app.Do("item ListDetail 0");
            // The payment page's content is a WebView fed an HTML source; its form must carry an
            // amount of 500.
            var html = app.Phone.Run(() => ((HtmlWebViewSource)((WebView)app.Page<PaymentPaytm>().Content).Source).Html);
            Assert.Contains("name=\"TXN_AMOUNT\" value=\"500\"", html);
            // Opening the payment form alone records no payment date.
            Assert.Equal("0", app.Sql("select count(*) from fairmember where paiddate is not null"));
        }

        [Fact]
        public void J30_Registering_needs_a_height_and_a_weight()
        {
            using var app = TestApp.Dashboard(3, NoRelationRequest);
            app.Do("answer Next");
            app.Page<MatrimonialFairPresent>();
            app.Do("answer No");
            app.Do("item ListDetail 0");
            // With neither field typed, registering is refused and no fairmember row is written.
            Assert.Contains("Wrong Height or Weight", app.Do("tap BtnRegister"));
            Assert.Equal("0", app.Sql("select count(*) from fairmember"));
        }
    

        [Fact]
        public void J31_Updated_records_since_a_date_a_name_search_and_a_home_set_where_I_stand()
        {
            // Puts the phone at the given point, with TestApp.Navrangpura passed as the second
            // argument; the home set below is expected to take this latitude and the pin 380009.
            using var standing = TestApp.Standing("23.0225,72.5714", TestApp.Navrangpura);
            // Marks person 3 as updated a day ago, well inside the 30-day window typed below.
            using var app = TestApp.Dashboard(sql: "update familydetails set update_dt = strftime('%Y-%m-%dT%H:%M:%S', 'now', '-1 day') where personid = 3");
            app.Do("tap Updated Records");
            app.Do("type PicDate " + System.DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd"));
            var screen = app.Do("tap icon_dashboard_search.png");
            Assert.Contains("4 Records", screen);
            Assert.Contains("0. Mahesh J Shah | Male ( Self )", screen);
            Assert.Contains("1 Records", app.Do("search SearchinListView Mahesh"));
            app.Do("swipe ListDetail 0 Set Home");
            app.Do("tap icon_location.png");
            Assert.Contains("Navrangpura, Ahmedabad, Gujarat, India-380009", app.Do("tap Close"));
            app.Do("answer Yes");
            // Setting home stores the latitude, pin and country code together on person 3.
            Assert.Equal("23.0225 380009 IN", app.Sql("select latitude || ' ' || perpin || ' ' || home_countrycode from familydetails where personid = 3"));
            app.Do("answer Ok");
            app.Do("swipe ListDetail 0 Edit");
            app.Do("type membername mahesh jayantilal shah");
            // The typed lower-case name is saved with each word capitalised.
            Assert.Contains("Name saved: Mahesh Jayantilal Shah", app.Do("tap BtnSave"));
        }

        [Fact]
        public void J32_Committee_members_by_post_and_a_call()
        {
            using var app = TestApp.Dashboard();
            var screen = app.Do("tap Committee");
            Assert.Contains("-- Secretary", screen);
            // Item 1 dials person 3's number with the country code in front.
            Assert.Contains("(the phone opened: tel:+919800000003)", app.Do("item ListDetail 1"));
        }

        [Fact]
        public void J33_New_committee_grouped_by_native_place()
        {
            using var app = TestApp.Dashboard();
            var screen = app.Do("tap New Committee");
            Assert.Contains("-- Vadnagar", screen);
            // Lines group the committee members under native-place headings, with their post at
            // the end.
            Assert.Contains("Mahesh J Shah | Bazar | Resident |  : Ahmedabad | Secretary", screen);
        }

        [Fact]
        public void J34_Birthdays_are_greeted_on_WhatsApp()
        {
            // Born in a leap year: Asha's birthday was yesterday, Ravi's is in six days.
            using var app = TestApp.Dashboard(sql: @"insert into familydetails (personid, familyid, membername, dob, gender, percityid, countrycode, mobileno) values
                (6, 1, 'Asha R Patel', strftime('2000-%m-%dT00:00:00', 'now', '-1 day'), 1, 2, '91', '9800000006'),
                (7, 1, 'Ravi R Patel', strftime('2000-%m-%dT00:00:00', 'now', '+6 days'), 0, 2, '91', '9800000007')");
            app.Do("tap ≡");
            var screen = app.Do("tap Birthdays");
            Assert.Contains("Sita R Patel | Ahmedabad", screen);
            Assert.Contains("Ravi R Patel | Ahmedabad", screen);
            // Yesterday's birthday is left out while one six days ahead is listed, so only coming
            // birthdays appear.
            Assert.DoesNotContain("Asha", screen);
            // The greeting link carries the member's number and a URL-encoded greeting with her
            // name.
            Assert.Contains("whatsapp://send/?phone=+919800000002&text=Happy%20birthday%20Sita%20R%20Patel", app.Do("swipe ListDetail 0 icon_whatsapp.png"));
        }

        [Fact]
        public void J35_Switching_community_shows_its_dashboard()
        {
            // Seeds a second community with one dashboard tile, one native city, one family and
            // one person, enough to show its dashboard and its family book.
            using var app = TestApp.Dashboard(sql: @"insert into community (communityid, communitygroup, communityname, communityalias, appsid, defaultlang, communitylanguage, communityarea, languages, appsids)
                values (2, 1, 'Example Mandal', 'Surat', 'com.zaldazo.x22gam', 'en', 'gu', 'Gujarat', '[]', '[]');
                insert into dashboard (communityid, id, sortorder, title, iconfile) values (2, 2, 1, 'Mandal Book', 'familybook.png');
                insert into citymst (cityid, communityid, cityname, isnative) values (3, 2, 'Navsari', 1);
                insert into familymst (familyid, communityid, nativeid, cityid) values (4, 2, 3, 3);
                insert into familydetails (personid, familyid, membername, gender, ismain, relation) values (6, 4, 'Kiran B Desai', 0, 1, 'Self')");
            Assert.Contains("Example Mandal | Surat", app.Do("tap Change Community"));
            app.Do("item ListDetail 0");
            app.Page<DashBoard>();
            // Waits for the new community's own tile to appear, which shows the dashboard was
            // rebuilt for it.
            Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains("Mandal Book")), app.Phone.Screen());
            Assert.Contains("Navsari | Families : 1 | Population : 1", app.Do("tap Mandal Book"));
            Assert.Contains("Kiran B Desai", app.Do("tap Navsari"));
        }
    }
}

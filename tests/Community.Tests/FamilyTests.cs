using System.Linq;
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
        const string NoRelationRequest = "update relative set status = 'ACCEPTED'";

        static TestApp Dashboard(int loginId = 1, string sql = null)
        {
            var app = new TestApp(loginId, sql: sql);
            app.Page<DashBoard>();
            app.Phone.Settle();
            return app;
        }

        [Fact]
        public void J12_Start_up_notices_take_the_event_booking_and_the_mass_wedding_answer()
        {
            using var app = Dashboard(3, NoRelationRequest);
            Assert.Contains("Samaj Hall, Navrangpura", app.Phone.Screen());
            app.Do("answer Close");
            Assert.Contains("Thank you for registering", app.Do("answer Yes"));
            Assert.Equal("NEW", app.Sql("select status from massweddingmember where personid = 3"));
            Assert.Contains("Dinner at the Samaj Hall", app.Do("answer Close"));
            app.Do("type noofpax 2");
            app.Do("tap EventSubmit");
            Assert.Equal("2", app.Sql("select noofpax from eventpresent where eventid = 1 and familyid = 2"));
        }

        [Fact]
        public void J12_Start_up_notice_with_pending_relations_opens_the_requests()
        {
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
            using var app = Dashboard();
            Assert.Contains("has updated his profile", app.Do("tap icon_notification_bw.png"));
            app.Do("item ListDetail 0");
            Assert.Equal("Mahesh J Shah", app.Page<PersonDetails>().Title);
            Assert.Equal("1", app.Sql("select isread from logs_notification where personid = 1"));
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
            app.Do("pick relation2 8");
            app.Do("tap BtnAccept");
            Assert.Equal("ACCEPTED 9", app.Sql("select status || ' ' || relationid from relative where id = 1"));
            Assert.Contains("0 ", app.Phone.Screen());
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
            Assert.Contains("Select Your relation", app.Do("tap BtnAccept"));
            Assert.Equal("PENDING", app.Sql("select status from relative where id = 1"));
        }

        [Fact]
        public void J23_Family_book_by_native_place_lists_its_families()
        {
            using var app = Dashboard();
            Assert.Contains("Vadnagar | Families : 2 | Population : 5", app.Do("tap Family Book"));
            var screen = app.Do("tap Vadnagar");
            Assert.Contains("-- Mahesh J Shah", screen);
            Assert.Contains("Sita R Patel | Female ( Wife )", screen);
            app.Do("item ListDetail 0");
            Assert.Equal("Mahesh J Shah", app.Page<PersonDetails>().Title);
        }

        [Fact]
        public void J24_Family_book_by_resident_city_lists_its_families()
        {
            using var app = Dashboard();
            app.Do("tap Family Book");
            Assert.Contains("Ahmedabad | Families : 2 | Population : 4", app.Do("tap Residents"));
            var screen = app.Do("item ListCity 0");
            Assert.Contains("4 Records", screen);
            Assert.Contains("Ramesh K Patel | Male ( Self )", screen);
        }

        [Fact]
        public void J25_Favourites_list_my_favourite_profiles()
        {
            using var app = Dashboard();
            Assert.Contains("Mahesh J Shah | Male", app.Do("tap Favorites"));
            app.Do("item ListDetail 0");
            Assert.Contains("P0003", app.Phone.Settle());
        }

        [Fact]
        public void J26_Replying_to_a_message_sends_it_to_its_sender()
        {
            using var app = Dashboard();
            app.Do("tap Messages");
            app.Do("item ListDetail 1");
            app.Do("tap btnReply");
            app.Do("type ReplyMessage I will bring the sweets.");
            Assert.Contains("Message sent", app.Do("tap BtnSendMessage"));
            Assert.StartsWith("I will bring the sweets.", app.Sql("select messagetext from messages where sender = 1 and messagefor = 3 order by messageid desc"));
            Assert.Equal("1", app.Sql("select readby from messages where messageid = 1"));
        }

        [Fact]
        public void J26_A_reply_of_ten_characters_or_less_is_not_sent()
        {
            using var app = Dashboard();
            app.Do("tap Messages");
            app.Do("item ListDetail 1");
            app.Do("tap btnReply");
            app.Do("type ReplyMessage Thank you!");
            app.Do("tap BtnSendMessage");
            Assert.Equal("2", app.Sql("select count(*) from messages"));
        }

        [Fact]
        public void J30_Registering_for_the_fair_leads_to_paying_its_fee()
        {
            using var app = Dashboard(3, NoRelationRequest + "; update community set merchantid = 'EXAMPLE01', transactionurl = 'https://pay.example/order'");
            app.Do("answer Next");
            app.Page<MatrimonialFairPresent>();
            app.Do("answer No");
            app.Do("item ListDetail 0");
            app.Do("type height 5.8");
            app.Do("type weight 70");
            Assert.Contains("UNPAID", app.Do("tap BtnRegister"));
            Assert.Equal("5.8 70", app.Sql("select height || ' ' || weight from fairmember where personid = 3"));
            app.Do("item ListDetail 0");
            var html = app.Phone.Run(() => ((HtmlWebViewSource)((WebView)app.Page<PaymentPaytm>().Content).Source).Html);
            Assert.Contains("name=\"TXN_AMOUNT\" value=\"500\"", html);
            Assert.Equal("0", app.Sql("select count(*) from fairmember where paiddate is not null"));
        }

        [Fact]
        public void J30_Registering_needs_a_height_and_a_weight()
        {
            using var app = Dashboard(3, NoRelationRequest);
            app.Do("answer Next");
            app.Page<MatrimonialFairPresent>();
            app.Do("answer No");
            app.Do("item ListDetail 0");
            Assert.Contains("Wrong Height or Weight", app.Do("tap BtnRegister"));
            Assert.Equal("0", app.Sql("select count(*) from fairmember"));
        }
    }
}

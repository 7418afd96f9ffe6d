using Community.Views;
using Xunit;

namespace Community.Tests
{
    // Community content, events and meetings, money: jobs J36-J52 driven from the program's start.
    public class ContentTests
    {
        // The dashboard of a member who logged in before, then the tile at that place (the tiles
        // are in the seed's sort order: 0 My Family ... 21 Near Me).
        static TestApp Tile(int index, int loginId = 1)
        {
            var app = new TestApp(loginId);
            app.Page<DashBoard>();
            app.Phone.Settle();
            app.Do("item CollectionView_Dashboard " + index);
            return app;
        }

        [Fact]
        public void J36_Story_board_posts_a_story_with_its_YouTube_link()
        {
            using var app = Tile(11);
            app.Page<StoryBoard>();
            app.Do("tap icon_add.png");
            app.Do("type txtStoryDescription Holi at the Samaj Hall https://youtu.be/abc123");
            var screen = app.Do("tap Save");
            Assert.Contains("0. Ramesh K Patel | Example Samaj | [...] |", screen);
            Assert.Contains("Holi at the Samaj Hall https://youtu.be/abc123", screen);
            Assert.Equal("https://youtu.be/abc123", app.Sql("select medianame from media where storyid = (select max(storyid) from story)"));
        }

        [Fact]
        public void J37_Jobs_board_posts_an_opening()
        {
            using var app = Tile(7);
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

        [Fact]
        public void Jobs_board_refuses_an_opening_with_short_details()
        {
            using var app = Tile(7);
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

        [Fact]
        public void J38_Recipes_share_a_recipe_and_open_it()
        {
            using var app = Tile(8);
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
            Assert.Equal("1", app.Sql("select viewcount from recipe where recipename = @name", ("@name", "Dhokla")));
        }

        [Fact]
        public void J39_Traditions_add_a_custom()
        {
            using var app = Tile(15);
            app.Page<Traditional>();
            app.Do("tap icon_add.png");
            app.Do("type title Wedding: Pithi");
            app.Do("type traditionaldetails Turmeric paste is applied to the bride and groom a day before.");
            var screen = app.Do("tap Save");
            Assert.Contains("2 રેકોર્ડ", screen);
            Assert.Contains("Wedding: Pithi", screen);
            Assert.Equal("1", app.Sql("select communityid from traditional where title = 'Wedding: Pithi'"));
        }

        [Fact]
        public void Traditions_refuse_short_details()
        {
            using var app = Tile(15);
            app.Page<Traditional>();
            app.Do("tap icon_add.png");
            app.Do("type title Pithi");
            app.Do("type traditionaldetails Turmeric paste");
            Assert.Contains("Information is to short", app.Do("tap Save"));
            Assert.Equal("1", app.Sql("select count(*) from traditional"));
        }

        [Fact]
        public void J40_Reviews_send_a_review()
        {
            using var app = Tile(12);
            app.Page<MyReview>();
            app.Do("tap icon_add.png");
            app.Do("type review The birthday list is very handy.");
            app.Do("tap Send Message");
            var screen = app.Do("answer Ok");
            Assert.Contains("Ramesh K Patel | The birthday list is very handy.", screen);
            Assert.Equal("The birthday list is very handy.", app.Sql("select review from review where personid = 1"));
        }

        [Fact]
        public void J41_YouTube_lists_the_playlist_and_a_video_opens_its_watch_page()
        {
            using var app = Tile(16);
            Assert.Contains("0. Annual meeting 2024 | Highlights of the annual meeting.", app.Phone.Settle());
            app.Do("tap Highlights of the annual meeting.");
            app.Page<OpenWebView>();
            Assert.Contains("(web page: https://www.youtube.com/watch?v=dQw4w9WgXcQ)", app.Phone.Settle());
        }

        [Fact]
        public void J42_Troubleshooting_a_member_reports_a_problem()
        {
            using var app = Tile(19, loginId: 2);
            app.Page<Troubleshooting>();
            app.Do("tap +");
            app.Do("type troublesubject Cannot see events");
            app.Do("type trouble The events page stays empty after login.");
            Assert.Contains("Saved Successfully", app.Do("tap BtnSendMessage"));
            var screen = app.Do("answer Ok");
            Assert.Contains("My reported problems", screen);
            Assert.Contains("0. Cannot see events", screen);
            Assert.Equal("2", app.Sql("select personid from trouble where troublesubject = 'Cannot see events'"));
        }

        [Fact]
        public void Troubleshooting_the_administrator_reading_a_ticket_marks_it_read_and_notes_it()
        {
            using var app = Tile(19);
            app.Page<Troubleshooting>();
            Assert.Contains("My photo does not show after saving.", app.Do("item ListDetail 0"));
            app.Do("tap btnMyNotes");
            app.Do("type troubleshootingnotes Fixed on the server, please save the photo again.");
            Assert.Contains("Saved Successfully", app.Do("tap BtnSaveNotes"));
            Assert.Equal("1", app.Sql("select readby from troublereadlogs where id = 1"));
            Assert.Equal("Fixed on the server, please save the photo again.", app.Sql("select notes from troublenotes where troubleid = 1 and notesby = 1"));
        }
    }
}

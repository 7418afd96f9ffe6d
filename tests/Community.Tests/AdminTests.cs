/*
 * Drives the app the way a user does and checks both the screen and the database after each job.
 * Admin logs in as person 1 and opens a side-menu entry, and Do runs one screen command and fails
 * the test at once if the command could not be done. Each test builds its own TestApp inside a
 * using block. Screens are checked as the text that Phone.Settle or Phone.Screen returns, and
 * stored rows are read back through app.Sql. Where a result may only appear after the screen
 * settles, Phone.WaitFor polls a condition instead of checking it once.
 */
using Community.Views;
using Xunit;

namespace Community.Tests
{
    // Business, shopping and the administration menu (jobs J53-J69), driven from the program's
    // start as a user does. Person 1 (Ramesh) is the administrator and the seller of the seed's
    // shop; person 2 (Sita) is a member.
    public class AdminTests
    {
        /// <summary>
        /// Opens one entry of the side menu as person 1. The optional sql goes to TestApp together
        /// with the login; J54 uses it to close the shop before the dashboard is reached.
        /// </summary>
        static TestApp Admin(string menu, string sql = null)
        {
            var app = new TestApp(loginId: 1, sql: sql);
            app.Page<DashBoard>();
            // The menu has to be open before the entry can be tapped, and tapping ≡ here opens it
            // for every caller.
            app.Do("tap ≡");
            // An entry given as an "item …" command is run as it stands, and any other entry is
            // tapped by its text. For example, Admin("Shops") runs "tap Shops", and Admin("item
            // ListViewMenu 5") runs that item command unchanged.
            Do(app, menu.StartsWith("item ") ? menu : "tap " + menu);
            return app;
        }

        // Does one command, which must be possible on the screen, and returns the settled screen.
        static string Do(TestApp app, string command)
        {
            // A null answer means the phone could do the command; any other answer is its reason
            // for refusing.
            var answer = app.Phone.Do(command);
            // The failure message carries the command, the phone's answer and the whole screen, so
            // a refused step shows where the run stopped.
            Assert.True(answer == null, command + ": " + answer + "\n" + app.Phone.Screen());
            // Returns the settled screen so that callers can assert on what the command led to.
            return app.Phone.Settle();
        }

        [Fact]
        public void J53_Business_directory_lists_the_businesses_of_a_category()
        {
            // Tile 2 of the member's dashboard is the one the next line expects to open the
            // Business page.
            using var app = TestApp.Dashboard(2);
            Do(app, "item CollectionView_Dashboard 2");
            app.Page<Business>();
            Assert.Contains("Patel Provision Store", Do(app, "item ListDetail 0"));
            app.Page<BusinessData>();
            // Search results are numbered from 0, so "0. " marks the first match of the filter.
            Assert.Contains("0. Patel Provision Store", Do(app, "type SearchinListView provision"));
            // Another member's business: neither Edit nor Shop.
            Assert.Contains("has no swipe item", app.Phone.Do("swipe ListDetail 0 Edit"));
        }

        [Fact]
        public void J53_A_new_category_is_chosen_for_my_business_on_the_family_form()
        {
            using var app = TestApp.Dashboard(1);
            Do(app, "item CollectionView_Dashboard 2");
            Do(app, "tap icon_add.png");
            Do(app, "type categoryname Dairy and Sweets");
            Do(app, "tap PicCategoryType");
            // Answers the type dialog by choosing the unticked Wholesale option.
            Do(app, "answer [ ] Wholesale");
            Do(app, "tap BtnSave");
            Do(app, "answer Ok");
            Do(app, "tap ≡");
            Do(app, "tap Dashboard");
            Do(app, "tap My Family");
            var form = Do(app, "item ListDetail 0");
            Assert.Contains("[x] CHK_SkipBusinessInfo", form);
            Assert.Contains("businessname: \"Patel Provision Store\"", form);
            // The picker lists the categories by name, so the newly added category sits at index 0
            // and the next pick chooses it.
            Assert.Contains("PicCategory: Grocery ▾ [0 Dairy and Sweets | 1 Grocery | 2 Textiles]", form);
            Do(app, "pick PicCategory 0");
            Do(app, "type midname Kantilal");
            Do(app, "tap BtnSave");
            // Polls the database because the save may land after the screen settles. The expected
            // "Retail,Wholesale" shows that the new category kept Retail and gained the Wholesale
            // ticked for it.
            Assert.True(app.Phone.WaitFor(() => app.Sql(@"select k.categoryname || ' ' || k.categorytype from business b
                join businesscategory k using (categoryid) where b.personid = 1") == "Dairy and Sweets Retail,Wholesale"), app.Phone.Screen());
        }

        [Fact]
        public void Business_categories_an_edited_category_keeps_its_type()
        {
            using var app = TestApp.Dashboard(1);
            Do(app, "item CollectionView_Dashboard 2");
            // The edit form at index 1 must open with the category's stored type filled in; saving
            // it without change must then leave Textiles as Wholesale.
            Assert.Contains("PicCategoryType: \"Wholesale\"", Do(app, "swipe ListDetail 1 Edit"));
            Do(app, "tap BtnSave");
            Assert.Equal("Wholesale", app.Sql("select categorytype from businesscategory where categoryname = 'Textiles'"));
        }

        [Fact]
        public void J54_My_shop_opens_the_closed_shop_and_adds_a_product()
        {
            // The sql closes every shop before the test, so tapping the switch must set isselling
            // of business 1 from 0 to 1.
            using var app = Admin("My Shop", "update business set isselling = 0");
            app.Page<BusinessDashboard>();
            Do(app, "tap Chk_BusinessOnOff");
            Assert.True(app.Phone.WaitFor(() => app.Sql("select isselling from business where id = 1") == "1"));
            Do(app, "tap Product Master");
            app.Page<ProductMang>();
            Do(app, "tap icon_add.png");
            Do(app, "type txtItemName Chana dal");
            Do(app, "type txtBrand Desi");
            Assert.Contains("Chana dal", Do(app, "tap Save"));
            Assert.Contains("0. Chana dal", Do(app, "type SearchinListView chana"));
            Assert.Equal("Desi", app.Sql("select brandname from item where itemname = 'Chana dal' and businessid = 1"));
            // Its first variant, with a picture from the gallery.
            Do(app, "tap Chana dal");
            app.Page<AddEditVariants>();
            Do(app, "tap icon_add.png");
            Do(app, "type txtVariantName 1 kg pack");
            Do(app, "type txtUnitQty 1");
            Do(app, "pick PicSubUnit 0");
            Do(app, "type txtMRP 120");
            Do(app, "type txtSellingPrice 110");
            // The picture is queued on the phone before the gallery button is tapped, so the
            // gallery pick returns that file.
            Do(app, "photo " + app.Picture());
            Do(app, "tap icongallery");
            Do(app, "tap Save");
            // The test passes only when exactly one media row in folder productdata belongs to the
            // new variant of the new product.
            Assert.True(app.Phone.WaitFor(() => app.Sql(@"select count(*) from media m join variant v using (variantid) join item i using (itemid)
                where i.itemname = 'Chana dal' and v.variantname = '1 kg pack' and m.folder = 'productdata'") == "1"), app.Phone.Screen());
        }

        [Fact]
        public void J55_A_member_orders_from_a_seller_through_the_cart()
        {
            using var app = TestApp.Dashboard(2);
            Do(app, "item CollectionView_Dashboard 9");
            app.Page<ShoppingDashboard>();
            Do(app, "item CollectionView_OnSale 1");
            app.Page<ProductDetails>();
            Do(app, "type txtQTY 2");
            Do(app, "tap Add");
            // The cart badge shows the count of lines, which becomes (1) once the item of quantity
            // 2 is added.
            Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains("[CartItems (1)]")), app.Phone.Screen());
            Do(app, "tap CartItems");
            Assert.Contains("1198.00", Do(app, "tap BTNNext"));
            Assert.Contains("Thank You for Order.", Do(app, "tap Checkout"));
            Do(app, "answer Close");
            app.Page<DashBoard>();
            // Waits for the dashboard list to fill after the close returns to DashBoard, before
            // the database is read.
            Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains("  21. Near Me")), app.Phone.Screen());
            Assert.Equal("1198", app.Sql("select netamount from orders where buyerid = 2 and orderfor = 1"));
        }

        [Fact]
        public void J56_Shops_list_opens_a_shop()
        {
            using var app = Admin("Shops");
            // "show" returns the current screen without acting on it.
            Assert.Contains("Pending Orders 1", Do(app, "show"));
            Do(app, "item ListDetail 0");
            Assert.Contains("Patel Provision Store", app.Phone.Screen());
            app.Page<BusinessDashboard>();
        }

        [Fact]
        public void J57_A_new_community_request_is_confirmed()
        {
            using var app = TestApp.Dashboard(1);
            Do(app, "item CollectionView_Dashboard 17");
            app.Page<ChangeCommunity>();
            Do(app, "swipe ListDetail 0 View New");
            app.Page<ListCommunitySignUp>();
            Do(app, "item ListDetail 0");
            Assert.Contains("Community created", Do(app, "tap BtnActive"));
            Do(app, "answer Ok");
            // "<" is the back button; it returns to the community list, which must now hold both
            // communities.
            Do(app, "tap <");
            var communities = Do(app, "show");
            Assert.Contains("Example Mandal", communities);
            Assert.Contains("Example Samaj", communities);
            // Confirming the request also stores the new community's native city.
            Assert.Equal("Visnagar", app.Sql("select cityname from citymst join community c using (communityid) where c.communityname = 'Example Mandal' and isnative = 1"));
        }

        [Fact]
        public void J58_Family_master_adds_a_family_after_the_mobile_OTP()
        {
            using var app = Admin("item ListViewMenu 5");
            app.Page<FamilyMst>();
            Do(app, "tap icon_add.png");
            Do(app, "type membername Kiran Bhailal Desai");
            Do(app, "type nativearea Tower Road");
            Do(app, "type mobileno 9800000031");
            Do(app, "tap Save");
            Do(app, "answer Close");
            // The code is read from the outbox row the app wrote for this number, so the test
            // types the code that was sent.
            var otp = app.Sql("select code from outbox where kind = 'MOBILE' and mobileno = '9800000031'");
            // The new family's row, with the name of the one who made it.
            Assert.Matches(@"0\. Kiran Bhailal Desai \|.* \| Ramesh K Patel\n", Do(app, "type txtOTP " + otp));
            Assert.Equal("Tower Road", app.Sql("select nativearea from familymst where mobileno = '9800000031'"));
        }

        [Fact]
        public void J59_A_new_member_sign_up_is_accepted()
        {
            using var app = new TestApp(loginId: 1);
            // The sign-up row is inserted before the dashboard opens, so the New Sign-ups list
            // already holds it.
            app.Sql("insert into signup (communityid, fname, mname, lname, countrycode, mobileno, nativeid, nativearea, percityid) values (1, 'Hetal', 'P', 'Joshi', '91', '9800000041', 1, 'Tower Road', 2)");
            app.Page<DashBoard>();
            Do(app, "tap ≡");
            Assert.Contains("Hetal", Do(app, "tap New Sign-ups"));
            Assert.Contains("Hetal P Joshi of Tower Road, Vadnagar, living in Ahmedabad", Do(app, "swipe ListDetail 0 View"));
            app.Page<SignupInfo>();
            Do(app, "tap BTN_Yes");
            Assert.Contains("Activated Successfully", Do(app, "answer Yes"));
            // An accepted sign-up becomes the main member of a new family.
            Assert.Equal("1", app.Sql("select ismain from familydetails where mobileno = '9800000041'"));
        }

        [Fact]
        public async System.Threading.Tasks.Task J59_The_push_of_a_new_sign_up_opens_it()
        {
            // Posts the same form fields to the test server's signup address; the push it causes
            // is then read from the phone.
            using var app = TestApp.Dashboard(1);
            // Hetal signs up on her phone, which posts the form as the Signup page does.
            using (var http = new System.Net.Http.HttpClient())
                await http.PostAsync(app.Server.Url + "signup", new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>
                {
                    ["communityid"] = "1", ["fname"] = "Hetal", ["mname"] = "P", ["lname"] = "Joshi", ["mobileno"] = "9800000041", ["emailid"] = "",
                    ["nativeid"] = "1", ["nativearea"] = "Tower Road", ["percityid"] = "2", ["refid"] = "0"
                }));
            // The push text carries the kind NEWSIGNUP and the sign-up's id 1, and "open 0" opens
            // this first push.
            Assert.Contains("0. New sign-up: Hetal Joshi asks to join (NEWSIGNUP:1)", app.Do("pushes"));
            Do(app, "open 0");
            app.Page<SignupInfo>();
            Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains("Hetal")), app.Phone.Screen());
        }

        [Fact]
        public void J60_Inactive_members_are_listed_for_a_reminder()
        {
            using var app = Admin("Missing Details");
            Assert.Contains("Mahesh J Shah", Do(app, "tap Inactive Members"));
            Do(app, "swipe ListDetail 0 icon_whatsapp.png");
            // The phone records the address it was asked to open instead of leaving the app.
            Assert.Contains("(the phone opened: whatsapp://", app.Phone.Screen());
        }

        [Fact]
        public void J61_The_community_alert_is_changed()
        {
            using var app = Admin("Alerts");
            Do(app, "type alert Hall closed for repairs this week.");
            Do(app, "tap BtnSave");
            Assert.Equal("Hall closed for repairs this week.", app.Sql("select alert from alert where communityid = 1"));
        }

        [Fact]
        public void J62_An_advert_is_added_with_its_picture()
        {
            using var app = Admin("Advertisements");
            Do(app, "tap icon_add.png");
            Do(app, "type description Shah Textiles: wedding sale");
            Do(app, "tap advtimage");
            var picture = app.Picture();
            Do(app, "photo " + picture);
            Do(app, "tap Capture from Camera");
            Do(app, "tap BtnSave");
            Assert.Equal("1", app.Sql("select ondashboard from advertisment where description = 'Shah Textiles: wedding sale'"));
            // The image is stored as the Base64 text of the file's bytes, so the stored text must
            // equal the encoded file.
            Assert.Equal(System.Convert.ToBase64String(System.IO.File.ReadAllBytes(picture)), app.Sql("select advtimage from advertisment where description = 'Shah Textiles: wedding sale'"));
            Do(app, "answer Ok");
            Do(app, "item ListDetail 0");
            // Saving the opened advert without changes must leave the seeded description of advert
            // 1 as it was.
            Do(app, "tap BtnSave");
            Assert.Equal("Patel Provision Store: Diwali offers", app.Sql("select description from advertisment where advtid = 1"));
        }

        [Fact]
        public void J63_City_master_adds_a_resident_city_of_the_first_country()
        {
            using var app = Admin("Cities");
            Do(app, "tap icon_add.png");
            // The country picker has "Select" at index 0, so index 1 is the first real country.
            Assert.Contains("[0 Select | 1 India | 2 United Kingdom]", Do(app, "pick country 1"));
            Do(app, "type statename Maharashtra");
            Do(app, "type cityname Pune");
            Do(app, "tap isResident");
            Do(app, "tap BtnSave");
            // "1 India" joins isresident, which the tap set to 1, and the chosen country.
            Assert.Equal("1 India", app.Sql("select isresident || ' ' || country from citymst where cityname = 'Pune' and communityid = 1"));
        }

        [Fact]
        public void J64_App_users_gives_a_member_new_rights()
        {
            using var app = Admin("App Users");
            Do(app, "item ListDetail 0");
            Do(app, "pick usertype 2");
            Do(app, "tap BtnSave");
            Assert.Equal("2", app.Sql("select usertype from familydetails where personid = 1"));
        }

        [Fact]
        public void J65_A_member_name_is_saved_in_English()
        {
            using var app = Admin("Names in English");
            Do(app, "item ListDetail 0");
            Do(app, "type firstname Nita");
            Do(app, "type midname Jayantilal");
            Do(app, "type lastname Shah");
            Assert.Contains("Name saved: Nita Jayantilal Shah", Do(app, "tap BtnSave"));
            Assert.Equal("Nita Jayantilal Shah", app.Sql("select membername from familydetails where personid = 5"));
        }

        [Fact]
        public void J65_A_two_part_name_opened_after_a_three_part_one_has_no_last_name()
        {
            // The sql gives person 2 a two-part name. Opening the three-part name first and then
            // this one checks that its last name is blank and not kept from the earlier form.
            using var app = Admin("Names in English", "update familydetails set membername = 'સીતા પટેલ' where personid = 2");
            Do(app, "item ListDetail 0");
            Do(app, "tap BtnClose");
            Assert.Contains("lastname: \"\"", Do(app, "item ListDetail 1"));
        }

        [Fact]
        public void J66_Geo_location_records_since_a_date_and_a_home_set_where_I_stand()
        {
            // The phone stands at these coordinates for as long as standing lives, which spans the
            // whole test.
            using var standing = TestApp.Standing("23.0225,72.5714", TestApp.Navrangpura);
            using var app = Admin("GeoLocation Records");
            // The date is a week before today, in the yyyy-MM-dd form that the date field takes.
            Do(app, "type PicDate " + System.DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd"));
            var screen = Do(app, "tap icon_dashboard_search.png");
            Assert.Contains("Ramesh K Patel", screen);
            Assert.Contains("Mahesh J Shah", screen);
            Do(app, "swipe ListDetail 1 icon_homelocation.png");
            Do(app, "tap icon_location.png");
            Assert.Contains("Navrangpura, Ahmedabad, Gujarat,\nIndia - 380009", Do(app, "tap Close"));
            Do(app, "answer Yes");
            // Latitude 23.0225 comes from the standing position and the pin code from the resolved
            // address, and both are stored for person 3, the entry at index 1.
            Assert.Equal("23.0225 380009 IN", app.Sql("select latitude || ' ' || perpin || ' ' || home_countrycode from familydetails where personid = 3"));
        }

        [Fact]
        public void J67_OTP_logs_resend_an_OTP_by_SMS()
        {
            using var app = Admin("OTP Logs");
            Do(app, "swipe ListDetail 0 SMS");
            // The SMS address carries the member's number with the 91 country prefix and the
            // logged code as its body.
            Assert.Contains("(the phone opened: smsto:+919800000003?body=4321", app.Phone.Screen());
        }

        [Fact]
        public void J68_WhatsApp_message_to_a_member()
        {
            using var app = Admin("WhatsApp Message");
            Do(app, "type WAMessage Meeting on Sunday");
            // The message is URL-encoded in the opened address, so each space becomes %20.
            Assert.Contains("(the phone opened: whatsapp://send/?phone=+919800000003&text=Meeting%20on%20Sunday)", Do(app, "item ListDetail 0"));
        }

        [Fact]
        public void J69_The_phone_book_is_exported_by_email()
        {
            using var app = Admin("Export Data");
            Do(app, "type txtEmailID office@samaj.example");
            Do(app, "tap BtnSend");
            // The exported phone book is sent as an email whose text lists the members.
            Assert.Contains("Mahesh J Shah", app.Sql("select txtmessage from outbox where kind = 'EMAIL' and emailid = 'office@samaj.example'"));
        }

        // ---- the rules and error paths these jobs rest on ----

        [Fact]
        public void A_member_without_rights_has_no_administration_menu()
        {
            using var app = new TestApp(loginId: 2);
            app.Page<DashBoard>();
            var menu = app.Do("tap ≡");
            Assert.Contains("Language", menu);
            // Each of these entries needs administrator rights, so none may appear for person 2.
            foreach (var item in new[] { "My Shop", "Family Register", "New Sign-ups", "Alerts", "Cities", "App Users", "Shops", "OTP Logs", "Export Data" })
                Assert.DoesNotContain(item, menu);
        }

        [Fact]
        public void A_seller_moves_an_order_to_the_status_he_sets()
        {
            using var app = Admin("My Shop");
            Do(app, "tap Orders");
            Do(app, "item ListDetail 0");
            Do(app, "item ListDetail 0");
            // Text that is not a number is refused, so the charge field still reads "0" after "4o"
            // is typed.
            Assert.Contains("LBLDeliveryCharges: \"0\"", Do(app, "type LBLDeliveryCharges 4o"));
            Do(app, "pick pic_orderstatus 1");
            // Moving the order to status 1 takes it off the list, so the count drops to 0.
            Assert.Contains("Records 0", Do(app, "tap Update"));
            Assert.Equal("1", app.Sql("select orderstatus from orders where orderid = 1"));
        }

        [Fact]
        public void A_product_needs_a_name_of_three_letters()
        {
            using var app = Admin("My Shop");
            Do(app, "tap Product Master");
            Do(app, "tap icon_add.png");
            Do(app, "type txtItemName Da");
            Assert.Contains("Item Name minimum 3 character required", Do(app, "tap Save"));
            // The rejected name leaves business 1 with its two seeded items.
            Assert.Equal("2", app.Sql("select count(*) from item where businessid = 1"));
        }

        [Fact]
        public void A_product_gets_a_variant_with_its_prices()
        {
            using var app = Admin("My Shop");
            Do(app, "tap Product Master");
            Do(app, "item ListDetail 1");
            app.Page<AddEditVariants>();
            Do(app, "tap icon_add.png");
            Do(app, "type txtVariantName 500 g");
            Do(app, "type txtUnitQty 500");
            Do(app, "pick PicSubUnit 1");
            Do(app, "type txtMRP 140");
            Do(app, "type txtSellingPrice 125");
            Do(app, "tap Save");
            Assert.True(app.Phone.WaitFor(() => app.Sql("select sellingprice from variant where itemid = 2 and variantname = '500 g'") == "125"));
        }

        [Fact]
        public void Shopping_search_finds_the_products_of_a_word()
        {
            using var app = TestApp.Dashboard(2);
            Do(app, "item CollectionView_Dashboard 9");
            Do(app, "type SearchinListView turmeric");
            // Typing in the shopping search opens SearchProduct, and the results are read from
            // there once the screen settles.
            app.Page<Community.Views.Shopping.SearchProduct>();
            var found = app.Phone.Settle();
            Assert.Contains("Turmeric powder 200 g", found);
            Assert.DoesNotContain("Basmati", found);
        }

        [Fact]
        public void A_new_community_request_can_be_rejected()
        {
            using var app = TestApp.Dashboard(1);
            Do(app, "item CollectionView_Dashboard 17");
            Do(app, "swipe ListDetail 0 View New");
            Do(app, "item ListDetail 0");
            Assert.Contains("Request rejected", Do(app, "tap BtnDelete"));
            // Rejecting the request emails its sender and stores no community.
            Assert.Equal("Example Mandal was not accepted", app.Sql("select txtmessage from outbox where kind = 'EMAIL' and emailid = 'anil@mail.example'"));
            Assert.Null(app.Sql("select 1 from community where communityname = 'Example Mandal'"));
        }

        [Fact]
        public void Family_master_refuses_a_wrong_OTP()
        {
            using var app = Admin("item ListViewMenu 5");
            Do(app, "tap icon_add.png");
            Do(app, "type membername Kiran Bhailal Desai");
            Do(app, "type nativearea Tower Road");
            Do(app, "type mobileno 9800000031");
            Do(app, "tap Save");
            Do(app, "answer Close");
            // The typed code always differs from the one sent: if "1111" was sent, "2222" is
            // typed, and otherwise "1111" is typed.
            var wrong = app.Sql("select code from outbox where kind = 'MOBILE' and mobileno = '9800000031'") == "1111" ? "2222" : "1111";
            Assert.Contains("Wrong OTP", Do(app, "type txtOTP " + wrong));
            Assert.Null(app.Sql("select 1 from familymst where mobileno = '9800000031'"));
        }

        [Fact]
        public void Family_master_refuses_a_mobile_number_already_registered()
        {
            using var app = Admin("item ListViewMenu 5");
            Do(app, "tap icon_add.png");
            // The number check runs as the number is typed, before any save.
            Assert.Contains("Duplicate Mobile No.", Do(app, "type mobileno 9800000002"));
        }

        [Fact]
        public void A_rejected_sign_up_makes_no_member()
        {
            using var app = new TestApp(loginId: 1);
            app.Sql("insert into signup (communityid, fname, mname, lname, countrycode, mobileno, nativeid, nativearea, percityid) values (1, 'Hetal', 'P', 'Joshi', '91', '9800000041', 1, 'Tower Road', 2)");
            app.Page<DashBoard>();
            app.Do("tap ≡");
            Do(app, "tap New Sign-ups");
            Do(app, "swipe ListDetail 0 View");
            Do(app, "tap BTN_No");
            Assert.Contains("Rejected", Do(app, "answer Yes"));
            // isactivate 2 marks the sign-up as rejected, and no member row is made from it.
            Assert.Equal("2", app.Sql("select isactivate from signup where mobileno = '9800000041'"));
            Assert.Null(app.Sql("select 1 from familydetails where mobileno = '9800000041'"));
        }

        [Fact]
        public void An_English_name_needs_a_middle_name_of_five_letters()
        {
            using var app = Admin("Names in English");
            Do(app, "item ListDetail 0");
            Do(app, "type firstname Nita");
            Do(app, "type midname J");
            Do(app, "type lastname Shah");
            Assert.Contains("Atleast 5 Character Mid Name Required", Do(app, "tap BtnSave"));
            // The refused save leaves the stored name in its original script.
            Assert.Equal("નીતા જે શાહ", app.Sql("select membername from familydetails where personid = 5"));
        }

        [Fact]
        public void App_users_sends_a_push_message_and_logs_a_phone_out()
        {
            using var app = Admin("App Users");
            Do(app, "swipe ListDetail 0 icon_notification.png");
            Do(app, "type noti_title Meeting");
            Do(app, "type noti_body Samaj Hall at 6 pm");
            Assert.Contains("Send Success", Do(app, "tap BtnSend"));
            // The push is addressed to the notification_id of person 1, and its body is stored as
            // txtmessage.
            Assert.Equal("Samaj Hall at 6 pm", app.Sql("select txtmessage from outbox where kind = 'PUSH' and sendto = (select notification_id from familydetails where personid = 1) and title = 'Meeting'"));
            Do(app, "answer Ok");
            Do(app, "swipe ListDetail 0 icon_logout.png");
            // Logging a phone out sends a push titled Logout whose code is LOGOUT.
            Assert.Equal("LOGOUT", app.Sql("select code from outbox where kind = 'PUSH' and sendto = (select notification_id from familydetails where personid = 1) and title = 'Logout'"));
        }
    }
}

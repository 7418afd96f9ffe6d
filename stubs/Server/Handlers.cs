// Stands in for the community's web API: the table of paths the app calls (lower case; a key
// "get x" / "post x" wins over "x") and the stored procedures its raw SQL names.
namespace Community.Server
{
    using Row = Dictionary<string, object>;

    sealed partial class Api
    {
        const string Age = "(cast(strftime('%Y','now') as integer) - cast(strftime('%Y', p.dob) as integer) - (strftime('%m-%d','now') < strftime('%m-%d', p.dob)))";
        const string PersonCommunity = "(select f.communityid from familydetails p join familymst f using (familyid) where p.personid = @personid)";
        const string NativeCommunity = "(select communityid from citymst where cityid = @nativeid)";
        const string LoginName = "(select membername from familydetails where personid = @loginid)";

        static readonly Dictionary<string, (string[] args, string sql)> Procedures = new(StringComparer.OrdinalIgnoreCase)
        {
            ["GetAllCountryCode"] = (new[] { "appsid" },
                "select countrycode, country, mobiledigit, mapcountrycode from country order by country"),
            ["checkduplicatemobile"] = (new[] { "mobileno", "personid", "countrycode" },
                @"select 'Mobile No. ' || mobileno || ' is registered to ' || membername as msg from familydetails
                  where isdeleted = 0 and (mobileno = @mobileno or alternateno = @mobileno)
                  and personid <> coalesce(@personid, 0) and (@countrycode is null or countrycode = @countrycode)"),
            ["sp_getnativeidfromMobileNo"] = (new[] { "mobileno", "nativeid", "cityid", "communityid" },
                @"select f.nativeid, p.percityid, p.personid, f.communityid from familydetails p join familymst f using (familyid)
                  where p.isdeleted = 0 and (p.mobileno = @mobileno or p.alternateno = @mobileno) and f.communityid = @communityid limit 1"),
            // As the city's list (searchparivar/city): members living in the city, and their families.
            ["GET_FamilyCountCityWise"] = (new[] { "communityid" },
                @"select m.cityid, m.cityname, m.cityid as nativeid, m.cityname as nativename, m.cityinfo,
                  count(distinct p.familyid) as familys, count(distinct p.familyid) as counts, count(p.personid) as population
                  from citymst m left join (familydetails p join familymst f on f.familyid = p.familyid and f.isblocked = 0
                    and f.communityid = @communityid) on p.percityid = m.cityid and p.isdeleted = 0
                  where m.communityid = @communityid and m.isresident = 1 group by m.cityid order by m.cityname"),
            ["move_to_anothercommunity"] = (new[] { "familyid", "communityid", "nativeid", "cityid" },
                "update familymst set communityid = @communityid, nativeid = @nativeid, cityid = @cityid where familyid = @familyid"),
            ["GETMatrimonialStatus"] = (new[] { "lang" }, "select statusid, statusname, detailsrequired from matstatusmst order by statusid"),
            ["GetCommunityArea"] = (new[] { "loginid" },
                "select distinct communityarea from community where isactive = 1 and communityarea is not null order by communityarea"),
            ["GetVariantPicker"] = (new[] { "itemid" },
                @"select (select json_group_array(json_object('subunitid', s.subunitid, 'unitid', s.unitid, 'subunitname', s.subunitname))
                  from subunit s join item i on i.unitid = s.unitid where i.itemid = @itemid) as subunit"),
            ["GetItemMasterPicker"] = (new string[0],
                @"select (select json_group_array(json_object('groupid', groupid, 'groupname', groupname)) from itemgroup) as itemgroupmaster,
                  (select json_group_array(json_object('unitid', unitid, 'unitname', unitname)) from unitmaster) as unitmaster"),
            ["GetBusinessCategoryPicker"] = (new string[0],
                @"select json_array(json_object('categorytype', 'Retail'), json_object('categorytype', 'Wholesale'),
                  json_object('categorytype', 'Service'), json_object('categorytype', 'Manufacturing')) as businesscategory"),
            ["GetOrderStatusMst"] = (new string[0], "select statusid, statusname from orderstatusmst order by statusid"),
            ["GetUserTypeMst"] = (new[] { "loginid" },
                "select usertype, usertypename from usertypemst where usertype >= (select usertype from familydetails where personid = @loginid) order by usertype"),
        };

        static readonly Dictionary<string, Func<Call, object>> Handlers = new()
        {
            // Raw SQL gateways
            ["sql"] = c => Sql(c, false),
            ["sql/getjsonresult"] = c => Sql(c, true),

            // Login, token, theme, language. isselling: the member has a business, open or closed (the app's "is a seller": My Shop).
            ["login/login_v2"] = c =>
            {
                if (c["DeviceInfo"] != null)
                    c.Exec("update familydetails set deviceinfo = @deviceinfo, notification_id = @devicetoken, logintime = strftime('%Y-%m-%dT%H:%M:%S','now') where personid = @id");
                return RowsOrEmpty(c.Rows(@"select p.countrycode, p.mobileno, p.usertype, coalesce(u.menuids, '') as menuids, p.gender,
                    p.membername, f.nativeid, n.cityname as nativename, p.profileid, p.familyid, c.communityid, c.communityname,
                    c.communityalias, c.communitygroup, c.communityarea, c.appsid, c.notificationgroup, p.tiny_photoimage, c.storeurl,
                    c.sharelinktitle, c.sharelinktext, coalesce(nullif(p.langcode, ''), c.defaultlang) as defaultlang, p.fullview,
                    c.getdonation, c.membershipfees, c.merchantid, c.merchantkey, c.transactionurl, c.transactionstatusurl,
                    c.transactionwebsite, c.industrytype, c.abouturl, c.aboutappurl, c.income_expense, c.allrelation, c.youtubelink,
                    0 as notification, p.deviceinfo, p.notification_id, c.communitylanguage,
                    exists (select 1 from business b where b.personid = p.personid) as isselling, c.isgotra,
                    p.latitude, p.longitude, p.perpin
                    from familydetails p join familymst f using (familyid) join community c using (communityid)
                    left join citymst n on n.cityid = f.nativeid left join usertypemst u on u.usertype = p.usertype
                    where p.personid = @id and p.isdeleted = 0 and f.isblocked = 0 and c.isactive = 1"));
            },
            ["login/checkexistinglogin"] = c => c.Rows(@"select p.personid, p.familyid, p.countrycode, p.mobileno, p.alternateno,
                p.emailid, p.usertype, p.membername, c.otprequired, (select value from settings where name = 'smscenter') as smscenter
                from familydetails p join familymst f using (familyid) join community c using (communityid)
                where p.isdeleted = 0 and p.countrycode = @countrycode and (p.mobileno = @mobileno or p.alternateno = @mobileno)"),
            ["login/sendotp"] = c =>
            {
                if (c.Text("select 1 from familydetails where isdeleted = 0 and countrycode = @countrycode and (mobileno = @mobileno or alternateno = @mobileno)") == "")
                    return "";
                var otp = NewCode(4);
                // No SMS leaves this server: the code is only written as an OTP row to the outbox
                // table, which it never delivers. misc/getotplogs reads that table back, and the
                // reply carries the same four digits.
                c.Exec("insert into outbox (kind, countrycode, mobileno, code, txtmessage) values ('OTP', @countrycode, @mobileno, @otp, @otp || ' is your OTP to log in')", ("otp", otp));
                return otp;
            },
            ["login/loadstartapp"] = c => new[]
            {
                new Row
                {
                    ["alert"] = c.Rows($@"select id, communityid, alert, startdate, enddate from alert where communityid = {PersonCommunity}
                        and date('now') between date(startdate) and date(enddate) order by id"),
                    // Events whose registration is open and the family has not answered.
                    ["events"] = c.Rows(@"select 0 as presentid, e.eventid, e.notes, 0 as noofpax, e.amountperpax,
                        (select count(*) from familydetails m where m.familyid = p.familyid and m.isdeleted = 0) as persons
                        from familydetails p join familymst f using (familyid) join events e on e.communityid = f.communityid
                        where p.personid = @personid and date('now') between date(e.startdate) and date(e.enddate)
                        and not exists (select 1 from eventpresent x where x.eventid = e.eventid and x.familyid = p.familyid)
                        order by e.eventdate"),
                    ["pendingrelations"] = c.Rows(RelationPending + @" join familydetails me on me.personid = @personid
                        where t.familyid = me.familyid and x.status = 'PENDING'"),
                    // Open fairs of the community while the family has an unmarried member of age not registered.
                    ["matrimonialfairs"] = c.Rows($@"select x.*, cm.communityname from matrimonialfair x join community cm using (communityid)
                        where x.communityid = {PersonCommunity} and date('now') between date(x.startdate) and date(x.enddate)
                        and exists (select 1 from familydetails me join familydetails p on p.familyid = me.familyid and p.isdeleted = 0
                          and p.matstatus = 1 where me.personid = @personid and {Age} >= 18
                          and not exists (select 1 from fairmember m where m.fairid = x.fairid and m.personid = p.personid))"),
                    // Open mass weddings for the family's unmarried members of age (girls 18, boys 21) not yet asked.
                    ["masswedding"] = c.Rows($@"select null as id, p.personid, w.weddingid, w.weddingdate, w.details,
                        (select dispname from communityview o where o.communityid = w.organizedby) as organizedby,
                        p.membername, 'Will ' || p.membername || ' take part in this mass wedding?' as msg
                        from familydetails me join familydetails p on p.familyid = me.familyid and p.isdeleted = 0 and p.matstatus = 1
                        join familymst f on f.familyid = p.familyid join masswedding w on w.communityid = f.communityid
                        where me.personid = @personid and date('now') between date(w.startdate) and date(w.enddate)
                        and ((p.gender = 1 and w.allow_girls = 1 and {Age} >= 18) or (p.gender = 0 and w.allow_boys = 1 and {Age} >= 21))
                        and not exists (select 1 from massweddingmember m where m.weddingid = w.weddingid and m.personid = p.personid)"),
                }
            },
            ["token/getsmscenter"] = c => c.Text("select value from settings where name = 'smscenter'"),
            ["token/verifytokenv3"] = c =>
                c.Text("select 1 from smsinbox where mobileno = @reqmobileno and txtmessage = 'community:' || @tokenkey") == "" ? "false" : "true",
            ["misc/gettheme"] = c => c.Rows(@"select * from theme where appidentityname = @appidentityname
                order by thememode = @thememode desc, thememode = 'LIGHT' desc limit 1"),
            ["language/list"] = c => c.Rows("select langcode, lang from language order by sortorder"),
            ["language/languagechange"] = c => { c.Exec("update familydetails set langcode = @langcode where personid = @personid"); return ""; },

            // Community, dashboard, share
            ["get community"] = c => c.Rows(@"select *, case when eulalink like 'http%' then eulalink else @baseurl || eulalink end as eulalink
                from communityview where isactive = 1 and (@all = 1 or appsid = @appsid) and (@issignup is not 1 or issignup = 1)
                order by communityname"),
            ["community/{id}"] = c => c.Rows("select * from communityview where communityid = @id"),
            ["community/geteula"] = c => c.Rows(@"select communityid, communityname, communityalias, appsid, custcareno, defaultlang, dispname,
                case when eulalink like 'http%' then eulalink else @baseurl || eulalink end as eulalink
                from communityview where appsid = @appsid and isactive = 1 order by communityid limit 1"),
            ["community/getdashboard"] = c =>
            {
                var rows = c.Rows("select * from communityview where communityid = @communityid");
                foreach (var row in rows)
                    row["dashboard"] = c.Rows(@"select row_number() over (order by sortorder) as recordno, id, sortorder, title, iconfile
                        from dashboard where communityid = @communityid order by sortorder");
                return rows;
            },
            ["community/getshareapps"] = c => c.Rows($"select shareappmsg as msg from community where communityid = {PersonCommunity}"),
            ["community/getgrouparea"] = c => c.Rows(@"select distinct communitygrouparea from communityview
                where appsid = @appsid and isactive = 1 and issignup = 1 order by communitygrouparea"),
            ["community/getcommunitygroupname"] = c => c.Rows(@"select distinct communitygroupname from communityview
                where appsid = @appsid and communitygrouparea = @grouparea and isactive = 1 and issignup = 1 order by communitygroupname"),
            ["community/getgrouptitle"] = c => c.Rows(@"select distinct communitygrouptitle, helpurl from communityview
                where appsid = @appsid and communitygrouparea = @grouparea and communitygroupname = @communitygroupname
                and isactive = 1 and issignup = 1 order by communitygrouptitle"),
            // The last row (id 0) is the choice to ask for a new community.
            ["community/getcommunity"] = c => c.Rows(@"select * from (select communityid, communityname, communityalias, appsid, custcareno,
                defaultlang, dispname from communityview where appsid = @appsid and communitygrouparea = @communitygrouparea
                and communitygrouptitle = @groupname and isactive = 1 and issignup = 1 order by communityname)
                union all select 0, 'New community', 'New community', @appsid, '', 'en', 'New community'"),
            ["community/newsignup"] = c =>
            {
                c.Exec(@"insert into communitysignup (communityname, contactperson, appsid, adminemail, custcareno, nativename, cityname, estddate)
                    values (@communityname, @contactperson, @appsid, @adminemail, @custcareno, @nativename, @cityname, @estddate)");
                return "Request for new community sent Successfully";
            },

            // City / native master
            ["city/getcity"] = c => c.Rows(@"select cityid, communityid, communityid as communiyid, isnative, cityname, statename, country,
                countrycode, cityinfo, mobiledigit, isresident, issignup, smsenable,
                (select count(*) from familymst f where f.cityid = m.cityid) as familycount,
                (select count(*) from familydetails p where p.percityid = m.cityid and p.isdeleted = 0) as personscount
                from citymst m where communityid = @communityid and (@native is not 1 or isnative = 1)
                and (@resident is not 1 or isresident = 1)
                and (@signup is not 1 or (issignup = 1 and (@countrycode is null or countrycode = @countrycode)))
                order by country, cityname"),

            // Member sign-up
            ["signup/sendotp"] = c =>
            {
                var otp = NewCode(4);
                // As with the login code, the sign-up code is only stored as a SIGNUP outbox row
                // and returned in the reply. No SMS or e-mail is sent.
                c.Exec(@"insert into outbox (kind, countrycode, mobileno, emailid, code, txtmessage)
                    values ('SIGNUP', @countrycode, @mobileno, @email, @otp, @otp || ' is your OTP to sign up')", ("otp", otp));
                return otp;
            },
            ["get signup"] = c => SignupRow(c, c["signupid"]),
            ["post signup"] = c =>
            {
                if (c["signupid"] is null or "0")
                {
                    if (c.Text("select 1 from familydetails where isdeleted = 0 and (mobileno = @mobileno or alternateno = @mobileno)") != "")
                        return "ERROR: Mobile No. is already registered";
                    var id = c.Text(@"insert into signup (communityid, fname, mname, lname, countrycode, mobileno, emailid, nativeid,
                        nativearea, percityid, refid) values (@communityid, @fname, @mname, @lname,
                        (select countrycode from citymst where cityid = @percityid), @mobileno, @emailid, @nativeid, @nativearea,
                        @percityid, nullif(@refid, 0)) returning signupid");
                    // The PUSH row for the community's notification group is not delivered. The
                    // app sees the notice only through the logs_notification rows written in the
                    // same batch, which misc/getlistnotifications lists, one for each member of
                    // user type 0 or 2.
                    c.Exec(@"insert into outbox (kind, sendto, title, txtmessage, code) select 'PUSH', notificationgroup, 'New sign-up',
                        @fname || ' ' || @lname || ' asks to join', 'NEWSIGNUP:' || @id from community where communityid = @communityid;
                        insert into logs_notification (personid, title, body, appcommand)
                        select p.personid, 'New sign-up', @fname || ' ' || @lname || ' asks to join', 'NEWSIGNUP:' || @id
                        from familydetails p join familymst f using (familyid)
                        where f.communityid = @communityid and p.usertype in (0, 2) and p.isdeleted = 0", ("id", id));
                    return SignupRow(c, id);
                }
                c.Exec(@"update signup set communityid = @communityid, fname = @fname, mname = @mname, lname = @lname, mobileno = @mobileno,
                    emailid = @emailid, nativeid = @nativeid, nativearea = @nativearea, percityid = @percityid where signupid = @signupid");
                return "";
            },

            // Opt out
            ["optout/getfirstperson"] = c => c.Rows(@"select h.countrycode, h.mobileno, h.emailid, h.familyid from familydetails p
                join familydetails h on h.familyid = p.familyid and h.ismain = 1 and h.isdeleted = 0 where p.personid = @personid"),
            ["optout/sendcode"] = c =>
            {
                var rows = c.Rows(@"select h.countrycode, h.mobileno, h.emailid, h.familyid from familydetails p
                    join familydetails h on h.familyid = p.familyid and h.ismain = 1 and h.isdeleted = 0 where p.personid = @personid");
                foreach (var row in rows)
                {
                    row["optoutcode"] = NewCode(6);
                    // Each opt-out code goes no further than an OPTOUT outbox row. The caller
                    // learns it only from the optoutcode field this loop adds to the row it
                    // returns.
                    c.Exec(@"insert into outbox (kind, countrycode, mobileno, emailid, code, txtmessage)
                        values ('OPTOUT', @countrycode, @mobileno, @emailid, @code, @code || ' is your code to opt out')",
                        ("countrycode", row["countrycode"]), ("mobileno", row["mobileno"]), ("emailid", row["emailid"]), ("code", row["optoutcode"]));
                }
                return rows;
            },
            ["optout"] = c =>
            {
                c.Exec("update familymst set isblocked = 1, logs = 'Opted out by ' || @membername where familyid = @familyid");
                return c.Rows("select isblocked from familymst where familyid = @familyid");
            },

            // Notifications
            ["misc/getlistnotifications"] = c => RowsOrEmpty(c.Rows(@"select notificationid, personid, title, body, appcommand,
                notificationdate, isread from logs_notification where personid = @personid order by notificationdate desc, notificationid desc")),

            // Events, meetings, mass wedding (start-up notices, QR scans)
            ["events/geteventinvitation"] = c => c.Rows(@"select coalesce(x.presentid, 0) as presentid, e.eventid, e.notes,
                coalesce(x.noofpax, 0) as noofpax, e.amountperpax,
                (select count(*) from familydetails m where m.familyid = p.familyid and m.isdeleted = 0) as persons
                from events e join familydetails p on p.personid = @personid
                left join eventpresent x on x.eventid = e.eventid and x.familyid = p.familyid where e.eventid = @eventid"),
            ["events/setpresent"] = c =>
            {
                c.Exec(@"insert into eventpresent (eventid, familyid, noofpax, updateby) values (@eventid, @familyid, @noofpax, @updateby)
                    on conflict (eventid, familyid) do update set noofpax = excluded.noofpax, updateby = excluded.updateby,
                    updatedt = strftime('%Y-%m-%dT%H:%M:%S','now')");
                return "";
            },
            ["meeting/addpresent"] = c =>
            {
                var running = c.Text(@"select datetime('now', 'localtime') between datetime(startdate) and datetime(enddate)
                    from meetings where meetingid = @meetingid");
                if (running == "") return "Meeting not found";
                if (running == "0" && c["bypassrule"] != "True") return "The meeting is not running now";
                if (c.Text("select 1 from meetingpresent where meetingid = @meetingid and personid = @personid") != "")
                    return "Already marked present";
                c.Exec("insert into meetingpresent (meetingid, personid, bypassrule) values (@meetingid, @personid, @bypassrule)");
                return "Present: " + c.Text("select membername from familydetails where personid = @personid");
            },
            ["events/addmassweddingconfirmation"] = c =>
            {
                c.Exec("insert into massweddingmember (weddingid, personid, status, confirmby) values (@weddingid, @personid, 'NEW', @confirmby)");
                return "SUCCESS";
            },
            ["events/nomassweddingconfirmation"] = c =>
            {
                c.Exec("insert into massweddingmember (weddingid, personid, status, confirmby) values (@weddingid, @personid, 'NOINTEREST', @confirmby)");
                return "";
            },
            ["familydetails/getpersonqrinfo"] = c => c.Rows(@"select i.*, p.personid, p.profileid, p.membername, p.gender, c.communityname,
                c.communityid, n.cityname as nativename, p.dob, u.usertypename as membertype, p.photoimage, null as qrcode
                from familydetails p join familymst f using (familyid) join community c using (communityid)
                left join citymst n on n.cityid = f.nativeid left join usertypemst u on u.usertype = p.usertype
                left join idcard i on i.communityid = c.communityid where p.personid = @personid"),

            // Family and people
            // The family form (ModelFamilyDetails): "" for text not given, which it trims and searches.
            // Each member with a business carries it as businessdata (a list of one), as the form shows and saves it.
            ["familydetails/getfamilydetails"] = c => c.Rows($@"select p.*, {Texts("p", FormTexts)}, g.gender as gendername, s.statusname, r.cityname,
                {Age} as age, {AgeMonths} / 12 as ageyear, {AgeMonths} % 12 as agemonth,
                coalesce(f.nativearea, '') as nativearea, coalesce(v.fullview, 1) as fullview, cm.communitylanguage, 'MICROSOFT' as translateservice,
                1 as showicard, 1 as editcityid, coalesce({CanEdit} and p.ismain = 0 and coalesce(p.deletelock, 0) = 0, 0) as btndelete,
                coalesce({CanEdit} and p.ismain = 0, 0) as issetmain, coalesce(v.usertype in (0, 2), 0) as ismove,
                coalesce({CanEdit} and p.ismain = 0, 0) as isseperate,
                coalesce({CanEdit} and p.matstatus <> 2 and exists (select 1 from matrimonialfair x where x.communityid = f.communityid
                  and date('now') between date(x.startdate) and date(x.enddate)), 0) as addinfair
                from familydetails p join familymst f using (familyid) join community cm using (communityid)
                left join gendermst g on g.genderid = p.gender left join matstatusmst s on s.statusid = p.matstatus
                left join citymst r on r.cityid = p.percityid left join familydetails v on v.personid = @personid
                where p.familyid = @familyid and p.isdeleted = 0 order by p.ismain desc, p.dob").Select(p =>
                {
                    var business = c.Rows("select * from business where personid = @id order by id limit 1", ("id", p["personid"]));
                    if (business.Count > 0) p["businessdata"] = business;
                    return p;
                }).ToList(),
            ["familydetails/getpickerdata"] = c => new[]
            {
                new Row
                {
                    ["businesscategory"] = c.Rows("select categoryid, categoryname, categorytype, 0 as counts from businesscategory where communityid = @communityid or communityid is null order by categoryname"),
                    ["businesscity"] = c.Rows("select * from citymst where communityid = @communityid and isresident = 1 order by cityname"),
                    ["residenttype"] = c.Rows("select residentid, residenttype from residentmst order by residentid"),
                    ["educationtype"] = c.Rows("select eduid, edutype from educationtype order by eduid"),
                    ["bloodgrouptype"] = c.Rows("select bloodgroup from bloodgroupmst order by sortorder"),
                    ["gendertype"] = c.Rows("select genderid, gender from gendermst order by genderid"),
                    ["matstatusmst"] = c.Rows("select statusid, statusname, detailsrequired from matstatusmst order by statusid"),
                    ["relationmst"] = c.Rows("select relationid, relation from relationmst order by relationid"),
                    ["occupationmst"] = c.Rows("select occuid, occupation, isbusiness from occupationmst order by occuid"),
                    ["matrimonial_country"] = c.Rows("select country, countrycode from country order by country"),
                    ["businessarea"] = c.Rows(@"select 'All' as cityname union all select * from (select distinct cityname from citymst
                        where communityid = @communityid and isresident = 1 order by cityname)"),
                    ["communitygrouptitle"] = c.Rows("select distinct communitygrouptitle from communityview where isactive = 1 order by communitygrouptitle"),
                }
            },
            ["familydetails"] = SavePerson,
            // A profile as the viewer (@viewby) sees it; an empty list when the person or the family is blocked.
            ["familydetails/person"] = c =>
            {
                c.Exec(@"insert into viewlogs (personid, viewby, viewfrom) select @personid, @viewby, @viewfrom
                    where (select familyid from familydetails where personid = @viewby) <> (select familyid from familydetails where personid = @personid)
                    on conflict (personid, viewby) do update set viewcounts = viewcounts + 1, viewfrom = excluded.viewfrom, lastview = excluded.lastview");
                return c.Rows($@"select p.*, p.mobileno as mobileno_actual, p.countrycode as countrycoderesi,
                f.nativearea, f.hidecontacts, n.cityname as nativename, r.cityname, cm.communityid, cm.communityname,
                h.membername as headperson, g.gender as gendername, s.statusname, rs.residenttype, {Age} as age,
                {AgeMonths} / 12 as ageyear, {AgeMonths} % 12 as agemonth,
                coalesce(o.isbusiness, 0) as isbusiness, cm.communitylanguage, 'MICROSOFT' as translateservice,
                'tel:+' || p.countrycode || p.mobileno as callingurl, {CallingUrl2},
                exists (select 1 from favorite x where x.personid = @viewby and x.favorite = p.personid) as isfavorite,
                (select coalesce(sum(viewcounts), 0) from viewlogs x where x.personid = p.personid) as viewcounts,
                coalesce((select likingstatus from liking x where x.personid = p.personid and x.likingfamilyid = v.familyid), '') as likingstatus,
                (select profilenotesid from profilenotes x where x.personid = p.personid and x.notesfamilyid = v.familyid) as profilenotesid,
                (select profilenotes from profilenotes x where x.personid = p.personid and x.notesfamilyid = v.familyid) as profilenotes,
                (select json_group_array(json_object('id', x.id, 'commentsfor', x.commentsfor, 'commentsby', x.commentsby,
                  'commentson', x.commentson, 'ispublic', json(iif(x.ispublic, 'true', 'false')), 'comments', x.comments,
                  'comments_by', b.membername, 'display', b.membername || ', ' || substr(x.commentson, 1, 10),
                  'canpublish', json(iif({CanEdit}, 'true', 'false'))))
                  from comments x join familydetails b on b.personid = x.commentsby
                  where x.commentsfor = p.personid and (x.ispublic = 1 or x.commentsby = @viewby or {CanEdit})) as comments,
                nullif((select json_group_array(json_object('categoryname', k.categoryname, 'businessname', b.businessname,
                  'description', b.description, 'businessaddress', b.businessaddress, 'businessarea', b.businessarea,
                  'cityname', bc.cityname, 'latitude', b.latitude, 'longitude', b.longitude)) from business b
                  left join businesscategory k on k.categoryid = b.categoryid left join citymst bc on bc.cityid = b.cityid
                  where b.personid = p.personid), '[]') as businessinfo,
                exists (select 1 from business b where b.personid = p.personid) as isbusinessvalid,
                coalesce({CanEdit}, 0) as isedit, {ViewProfile} as viewprofile, 1 as btnqrcode, coalesce(v.usertype = 0, 0) as btnsettings,
                coalesce(v.usertype in (0, 2), 0) as btnaddcommittee, coalesce(v.usertype = 0, 0) as btnchangecommunity,
                coalesce(v.usertype = 0, 0) as btnchangerights, coalesce({CanEdit}, 0) as updateinfo, 1 as canaddcomments,
                coalesce(v.usertype in (0, 2) and p.last_latitude is not null, 0) as islastlocation, coalesce(v.fullview, 1) as fullview,
                (select json_group_array(json_object('personid', m.personid, 'familyid', m.familyid, 'membername', m.membername,
                  'relation', m.relation, 'gender', m.gender, 'mobileno', m.mobileno, 'countrycode', m.countrycode,
                  'viewprofile', json(iif({ViewProfile.Replace("p.", "m.")}, 'true', 'false'))))
                  from familydetails m where m.familyid = p.familyid and m.isdeleted = 0 and m.personid <> p.personid) as familypersons,
                nullif((select json_group_array(json_object('presentid', x.presentid, 'eventid', e.eventid, 'noofpax', x.noofpax,
                  'presents', x.presents, 'updatedt', x.updatedt, 'eventdate', e.eventdate, 'title', e.title, 'communityname', cm.communityname))
                  from eventpresent x join events e using (eventid) where x.familyid = p.familyid), '[]') as eventhistory
                from familydetails p join familymst f using (familyid) join community cm using (communityid)
                left join familydetails h on h.familyid = p.familyid and h.ismain = 1 and h.isdeleted = 0
                left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = p.percityid
                left join gendermst g on g.genderid = p.gender left join matstatusmst s on s.statusid = p.matstatus
                left join residentmst rs on rs.residentid = p.residentid left join occupationmst o on o.occuid = p.occupation_id
                left join familydetails v on v.personid = @viewby
                where p.personid = @personid and p.isdeleted = 0 and f.isblocked = 0");
            },
            ["familydetails/saveimage"] = c =>
            {
                c.Exec("update familydetails set photoimage = @photoimage, tiny_photoimage = @photoimage, update_by = @update_by, update_dt = strftime('%Y-%m-%dT%H:%M:%S','now') where personid = @personid");
                return "SUCCESS";
            },
            ["familydetails/deleteperson"] = c =>
            {
                var p = c.Rows("select ismain, coalesce(deletelock, 0) as deletelock from familydetails where personid = @personid and isdeleted = 0");
                if (p.Count == 0) return "Member not found";
                if ((long)p[0]["ismain"] == 1) return "The head of the family can not be deleted";
                if ((long)p[0]["deletelock"] == 1) return "This member is locked";
                c.Exec("update familydetails set isdeleted = 1, deleteon = strftime('%Y-%m-%dT%H:%M:%S','now'), update_by = @update_by where personid = @personid");
                return "Deleted Successfully";
            },
            ["familydetails/sendotp"] = c =>
            {
                var otp = NewCode(4);
                // The verification code for a new mobile number is only kept as a MOBILE outbox
                // row and handed back in the reply. Nothing is sent to the number.
                c.Exec(@"insert into outbox (kind, countrycode, mobileno, emailid, code, txtmessage)
                    values ('MOBILE', @countrycode, @mobileno, @emailid, @otp, @otp || ' is your OTP to verify this mobile number')", ("otp", otp));
                return otp;
            },
            ["familydetails/setismain"] = c =>
            {
                c.Exec(@"update familydetails set ismain = (personid = @personid) where familyid = (select familyid from familydetails where personid = @personid);
                    update familymst set mobileno = (select mobileno from familydetails where personid = @personid),
                    emailid = (select emailid from familydetails where personid = @personid)
                    where familyid = (select familyid from familydetails where personid = @personid)");
                return "SUCCESS";
            },
            ["familydetails/seperate"] = c =>
            {
                var id = c.Text(@"insert into familymst (communityid, nativeid, nativearea, cityid, mobileno, emailid, createdby)
                    select f.communityid, f.nativeid, f.nativearea, coalesce(p.percityid, f.cityid), p.mobileno, p.emailid, p.membername
                    from familydetails p join familymst f using (familyid) where p.personid = @personid returning familyid");
                c.Exec("update familydetails set familyid = @familyid, ismain = 1 where personid = @personid", ("familyid", id));
                return "Separated as a new family";
            },
            ["familydetails/movetoanotherfamily"] = c =>
            {
                c.Exec("update familydetails set familyid = @familyid, ismain = 0 where personid = @personid");
                return "Moved Successfully";
            },
            ["get family"] = c => c.Rows(FamilyList),
            ["family/getfamilymst"] = c => c.Rows(FamilyList),
            ["city/native"] = c => c.Rows(@"select m.cityid as nativeid, m.cityname as nativename, m.cityid, m.cityname, m.communityid,
                m.isnative, m.statename, m.country, m.countrycode, m.mobiledigit, m.cityinfo,
                (select count(*) from familymst f where f.nativeid = m.cityid and f.isblocked = 0) as counts,
                (select count(*) from familymst f where f.nativeid = m.cityid and f.isblocked = 0) as familys,
                (select count(*) from familydetails p join familymst f using (familyid) where f.nativeid = m.cityid and p.isdeleted = 0
                  and f.isblocked = 0) as population
                from citymst m where m.communityid = @communityid and m.isnative = 1 order by m.cityname"),

            // Adverts, location
            ["advertisment/getadvt_v3"] = c => RowsOrEmpty(c.Rows(@"select advtid, advtimage, seconds from advertisment
                where communityid = @communityid and date(expdate) >= date('now') and (@dashboard is not 1 or ondashboard = 1)
                and (@familydetails is not 1 or onfamilydetails = 1) and (@matrimonial is not 1 or onmatrimonial = 1)
                order by random() limit 1")),
            ["misc/addlocationhistory"] = c =>
            {
                c.Exec(@"insert into locationhistory (personid, latitude, longitude) values (@personid, @latitude, @longitude);
                    update familydetails set last_latitude = @latitude, last_longitude = @longitude,
                    last_logtime = strftime('%Y-%m-%dT%H:%M:%S','now') where personid = @personid");
                // Being within range of a running meeting of one's community marks one present.
                var meeting = c.Text($@"select meetingid from meetings m where communityid = {PersonCommunity}
                    and datetime('now', 'localtime') between datetime(startdate) and datetime(enddate)
                    and distance(@latitude, @longitude, coalesce(m.latitude, 0), coalesce(m.longitude, 0)) <= m.rangeinmtr
                    and not exists (select 1 from meetingpresent x where x.meetingid = m.meetingid and x.personid = @personid)");
                if (meeting == "") return "";
                c.Exec("insert into meetingpresent (meetingid, personid) values (@meetingid, @personid)", ("meetingid", meeting));
                return "LocationPresentSuccess";
            },
            ["misc/sethomelocation"] = c =>
            {
                c.Exec(@"update familydetails set latitude = @latitude, longitude = @longitude, perpin = coalesce(@perpin, ''),
                    home_featurename = @featurename, home_locality = @locality, home_adminarea = @adminarea, home_countryname = @countryname,
                    home_countrycode = @countrycode, home_dt = strftime('%Y-%m-%dT%H:%M:%S','now') where personid = @loginid");
                return "SUCCESS";
            },

            // Profile: views, favourites, likes, notes, comments, messages
            ["matrimonial/viewlogs"] = c => c.Rows(@"select v.personid as viewerid, p.personid, p.membername as viewby_membername, p.familyid,
                n.cityname as nativename, r.cityname, cm.communityname, cm.communityalias, v.viewcounts, v.lastview
                from viewlogs v join familydetails p on p.personid = v.viewby join familymst f on f.familyid = p.familyid
                join community cm on cm.communityid = f.communityid left join citymst n on n.cityid = f.nativeid
                left join citymst r on r.cityid = p.percityid where v.personid = @personid order by v.lastview desc"),
            // Toggles: a second tap removes the favourite.
            ["familydetails/addupdatefavorite"] = c =>
            {
                if (c.Exec("delete from favorite where personid = @personid and favorite = @favorite") == 0)
                    c.Exec("insert into favorite (personid, favorite, favoritefrom) values (@personid, @favorite, @favoritefrom)");
                return "";
            },
            ["familydetails/getmyfavorite"] = c => c.Rows($@"select l.*, x.favoritefrom from ({PersonList}) l
                join favorite x on x.favorite = l.personid and x.personid = @personid order by l.membername"),
            ["familydetails/addupdateliking"] = c =>
            {
                c.Exec(@"insert into liking (personid, likingfamilyid, likingstatus, loginid) values (@personid, @likingfamilyid, @likingstatus, @loginid)
                    on conflict (personid, likingfamilyid) do update set likingstatus = excluded.likingstatus, loginid = excluded.loginid");
                return "";
            },
            ["familydetails/saveprofilenotes"] = c =>
            {
                c.Exec(@"insert into profilenotes (personid, notesfamilyid, profilenotes) values (@personid, @notesfamilyid, @profilenotes)
                    on conflict (personid, notesfamilyid) do update set profilenotes = excluded.profilenotes");
                return "";
            },
            ["familydetails/savecomments"] = c =>
            {
                c.Exec("insert into comments (commentsfor, commentsby, comments) values (@personid, @commentsby, @comments)");
                return "";
            },
            ["familydetails/publiccomments"] = c => { c.Exec("update comments set ispublic = 1 where id = @id"); return ""; },
            ["familydetails/savemessage"] = c =>
            {
                // The message itself is stored in messages. The PUSH row to the recipient's
                // notification_id is only written to the outbox and not delivered.
                c.Exec(@"insert into messages (sender, messagefor, messagetext) values (@sender, @messagefor, @messagetext);
                    insert into outbox (kind, sendto, title, txtmessage) select 'PUSH', r.notification_id, 'Message from ' || s.membername, @messagetext
                    from familydetails r join familydetails s on s.personid = @sender where r.personid = @messagefor");
                return "Message sent"; // both callers show the reply, and the list reloads only on one
            },
            // Messages to or from anyone of the viewer's family; "Received" when sent to the family, else "Send".
            ["messages/getlist"] = c => c.Rows(@"select cast(m.messageid as text) as messageid, m.messagedate, t.familyid,
                case when t.familyid = me.familyid then 'Received' else 'Send' end as messagetype, m.sender, m.messagefor, m.messagetext,
                m.readby, m.readon, s.membername as sendby, s.gender as sendgender, t.membername as toname, t.gender as togender,
                case when t.familyid = me.familyid then s.membername else t.membername end as displayname,
                case when t.familyid = me.familyid then s.gender else t.gender end as displaygender,
                rb.membername as read_membername, rb.gender as readgender, cm.communityname, n.cityname as nativename
                from messages m join familydetails s on s.personid = m.sender join familydetails t on t.personid = m.messagefor
                join familydetails me on me.personid = @personid join familymst sf on sf.familyid = s.familyid
                join community cm on cm.communityid = sf.communityid left join citymst n on n.cityid = sf.nativeid
                left join familydetails rb on rb.personid = m.readby
                where t.familyid = me.familyid or s.familyid = me.familyid order by m.messagedate desc, m.messageid desc"),
            ["messages/addreadmark"] = c =>
            {
                // Only the recipient's family reads a message.
                c.Exec(@"update messages set readby = @readby, readon = strftime('%Y-%m-%dT%H:%M:%S','now') where messageid = @messageid and readby is null
                    and (select familyid from familydetails where personid = messagefor) = (select familyid from familydetails where personid = @readby)");
                return "";
            },
            // Turns the member's stored photo (id) by Angle degrees clockwise.
            ["familydetails/rotateimage"] = c =>
            {
                var stored = c.Text("select coalesce(photoimage, '') from familydetails where personid = @id");
                using var photo = Photo(stored);
                if (photo == null) return "There is no photo to turn";
                var turned = Convert.ToBase64String(Turn(photo, int.TryParse(c["angle"], out var angle) ? angle : 0,
                    stored.StartsWith("iVBOR") ? SkiaSharp.SKEncodedImageFormat.Png : SkiaSharp.SKEncodedImageFormat.Jpeg));
                c.Exec("update familydetails set photoimage = @photo, tiny_photoimage = @photo where personid = @id", ("photo", turned));
                return "SUCCESS";
            },

            // Relations, family book
            ["relation/getrelationmst"] = c => c.Rows("select relationid as id, relation from relationmst order by relationid"),
            // None left: "", which the page reads as done.
            ["relation/getpending"] = c => RowsOrEmpty(c.Rows(RelationPending + " where t.familyid = @familyid and x.status = 'PENDING' order by x.id")),
            ["relation/acceptrelation"] = c =>
            {
                c.Exec("update relative set status = 'ACCEPTED', relationid = @relationid where id = @id");
                return "";
            },
            ["relation/rejectrelation"] = c => { c.Exec("update relative set status = 'REJECTED' where id = @id"); return ""; },
            ["city/getcityinfo"] = c => c.Rows(@"select cityid as nativeid, cityname as nativename, cityid, cityname, cityinfo
                from citymst where cityid = @cityid"),
            ["searchparivar/native"] = c => c.Rows(PersonList + $@" and f.nativeid = @nativeid and f.communityid = {NativeCommunity}
                order by h.membername, p.familyid, p.ismain desc, p.dob"),
            ["searchparivar/city"] = c => c.Rows(PersonList + @" and p.percityid = @cityid and f.communityid = @communityid
                order by h.membername, p.familyid, p.ismain desc, p.dob"),

            // Matrimonial fair: a family registers its unmarried members
            ["events/getmymatrimonialmember"] = c => c.Rows($@"select p.personid, p.membername, p.profileid, p.birthtime, {Age} as age,
                p.education, n.cityname as nativename, p.maternalhome, p.gender, g.gender as gendername, p.relation,
                case when m.paiddate is not null then 'Paid' when m.fairid is not null then 'Registered' else 'Unregistered' end as status,
                p.occupation, s.statusname, coalesce(cast(coalesce(m.height, p.height) as real), 0) as height,
                coalesce(cast(coalesce(m.weight, p.weight) as real), 0) as weight, p.photoimage, p.tiny_photoimage,
                coalesce(m.fairid, 0) as fairid, m.amount, m.refno, m.paiddate,
                case when p.gender = 1 then x.femaleamount else x.maleamount end as fairamount, x.organizedby,
                cm.merchantid, cm.merchantkey, cm.industrytype, cm.transactionurl, cm.transactionwebsite, cm.transactionstatusurl
                from familydetails p join familymst f using (familyid) join community cm using (communityid)
                join matrimonialfair x on x.fairid = @fairid left join fairmember m on m.fairid = x.fairid and m.personid = p.personid
                left join citymst n on n.cityid = f.nativeid left join gendermst g on g.genderid = p.gender
                left join matstatusmst s on s.statusid = p.matstatus
                where p.familyid = @familyid and p.isdeleted = 0 and p.matstatus <> 2 order by p.dob"),
            // fairid 0: the open fair of the member's community.
            ["events/registermatrimonialmember"] = c =>
            {
                var fair = c.Text($@"select fairid from matrimonialfair where (fairid = @fairid or (coalesce(@fairid, '0') = '0'
                    and communityid = {PersonCommunity} and date('now') between date(startdate) and date(enddate))) order by fairdate limit 1");
                if (fair == "") return "No matrimonial fair is open for registration";
                if (c.Text("select 1 from fairmember where fairid = @fair and personid = @personid", ("fair", fair)) != "") return "Already registered";
                c.Exec(@"insert into fairmember (fairid, personid, height, weight, registerby) values (@fair, @personid, @height, @weight, @registerby);
                    update familydetails set height = @height, weight = @weight where personid = @personid", ("fair", fair));
                return "";
            },

            // Near me, blood donors
            ["misc/getnearme"] = c => RowsOrEmpty(c.Rows($@"select l.*, distance(@latitude, @longitude, l.latitude, l.longitude) as distance_mtr,
                coalesce(v.usertype in (0, 2) or v.familyid = l.familyid, 0) as showclear from ({PersonList}) l
                join familydetails v on v.personid = @loginid where l.latitude <> 0 and l.longitude <> 0
                and distance(@latitude, @longitude, l.latitude, l.longitude) <= @distance order by distance_mtr")),
            // Members whose live location was logged within the last @min minutes and @distance km.
            ["misc/getmembernearme"] = c => RowsOrEmpty(c.Rows($@"select l.*, l.last_latitude as latitude, l.last_longitude as longitude,
                distance(@latitude, @longitude, l.last_latitude, l.last_longitude) as distance_mtr from ({PersonList}) l
                where l.personid <> @loginid and l.last_latitude is not null
                and l.last_logtime >= strftime('%Y-%m-%dT%H:%M:%S', 'now', '-' || @min || ' minutes')
                and distance(@latitude, @longitude, l.last_latitude, l.last_longitude) <= @distance * 1000 order by distance_mtr")),
            ["misc/getblooddonergroup"] = c => c.Rows($@"select distinct p.bloodgroup from familydetails p join familymst f using (familyid)
                join bloodgroupmst b on b.bloodgroup = p.bloodgroup where p.donateblood = 1 and p.isdeleted = 0 and f.isblocked = 0
                and f.communityid = {PersonCommunity} order by b.sortorder"),
            ["misc/getblooddonercity"] = c => c.Rows($@"select distinct r.cityname from familydetails p join familymst f using (familyid)
                join citymst r on r.cityid = p.percityid where p.donateblood = 1 and p.isdeleted = 0 and f.isblocked = 0
                and f.communityid = {PersonCommunity} and p.bloodgroup = @bloodgroup order by r.cityname", ("bloodgroup", BloodGroup(c))),
            // CityName NA: all the donors, nearest first when a position is given.
            ["misc/getblooddonerlist"] = c => RowsOrEmpty(c.Rows($@"select l.*, case when @latitude is not null and l.latitude <> 0
                then distance(@latitude, @longitude, l.latitude, l.longitude) end as distance_mtr from ({PersonList}) l
                where l.donateblood = 1 and l.bloodgroup = @bloodgroup and l.communityid = {PersonCommunity}
                and (@cityname = 'NA' or l.cityname = @cityname) order by distance_mtr, l.membername",
                ("bloodgroup", BloodGroup(c)))),

            // Matrimonial search
            ["matrimonial/getmarriageable"] = c => RowsOrEmpty(c.Rows($@"select p.personid, p.membername, {Age} as age, p.gender,
                case when p.gender = 1 then 18 else 21 end as minage, 65 as maxage, min({Age} + 5, 65) as agerange, p.matstatus, p.preferredcountry,
                cm.communityarea, p.education_type from familydetails me join familydetails p on p.familyid = me.familyid and p.isdeleted = 0
                join familymst f on f.familyid = p.familyid join community cm on cm.communityid = f.communityid
                where me.personid = @loginid and p.matstatus <> 2 and {Age} >= case when p.gender = 1 then 18 else 21 end order by p.dob")),
            // agerange: the upper age the search starts with (the slider's value; its lower end is minage).
            // Members of the other sex than the one searched for (srhMFType), within the filters; empty filters match all.
            ["matrimonial/getmatrimoniallist"] = c => RowsOrEmpty(c.Rows($@"select p.personid, f.communityid, p.profileid, p.familyid,
                p.membername, p.maternalhome, r.cityname, p.dob, {Age} as age, p.gender, p.education, n.cityname as nativename,
                'MAT' as viewfrom, p.photoimage, (select coalesce(sum(viewcounts), 0) from viewlogs x where x.personid = p.personid) as viewcounts,
                coalesce(cast(p.height as real), 0) as height, coalesce(cast(p.weight as real), 0) as weight, {ViewProfile} as viewprofile,
                coalesce((select likingstatus from liking x where x.personid = p.personid and x.likingfamilyid = v.familyid), '') as likingstatus
                from familydetails p join familymst f using (familyid) join communityview cm using (communityid)
                join familydetails v on v.personid = @personid left join citymst r on r.cityid = p.percityid
                left join citymst n on n.cityid = f.nativeid left join residentmst rs on rs.residentid = p.residentid
                where p.isdeleted = 0 and f.isblocked = 0 and p.matrimonialhide = 0 and p.familyid <> v.familyid
                and p.gender <> @srhmftype and p.matstatus = @statusid and {Age} between @minage and @maxage
                and (coalesce(@edutype, '') = '' or instr(@edutype, p.education_type) > 0)
                and (coalesce(@country, 'All') = 'All' or r.country = @country)
                and (coalesce(@communityarea, '') = '' or instr(@communityarea, cm.communityarea) > 0)
                and (coalesce(@residenttype, '') = '' or instr(@residenttype, rs.residenttype) > 0)
                and (coalesce(@communitygrouptitle, '') = '' or instr(@communitygrouptitle, cm.communitygrouptitle) > 0)
                order by age")),
            ["get matrimonial/allcountry"] = c => c.Rows(@"select 'All' as country, '' as countrycode
                union all select * from (select distinct country, countrycode from citymst where communityid = @communityid order by country)"),
            ["matrimonial/getcommunityareagroup"] = c => c.Rows(@"select distinct communitygrouptitle from communityview
                where isactive = 1 and (coalesce(@communityarea, '') = '' or instr(@communityarea, communityarea) > 0) order by communitygrouptitle"),

            // Updated records, names
            ["misc/updatedrecords"] = c => RowsOrEmpty(c.Rows(PersonList + $@" and f.communityid = {PersonCommunity}
                and p.update_dt >= @date order by p.update_dt desc", ("date", Iso(c["date"])))),
            ["misc/searchrecords"] = c => RowsOrEmpty(c.Rows(PersonList + $@" and f.communityid = {PersonCommunity}
                and (p.membername like '%' || @search || '%' or p.mobileno like '%' || @search || '%' or p.profileid = @search)
                order by p.membername")),
            // Translation is an outside service: the request is kept and the text comes back as it is.
            ["microsoftapi/translate"] = c =>
            {
                c.Exec("insert into outbox (kind, code, txtmessage) values ('TRANSLATE', @translate_to, @text)");
                return c["text"] ?? "";
            },
            // The same for the translation the app asks of Google's service itself (InitData.TranslateURL), in its reply's shape.
            ["get translate_a/single"] = c =>
            {
                c.Exec("insert into outbox (kind, code, txtmessage) values ('TRANSLATE', @tl, @q)");
                return System.Text.Json.JsonSerializer.Serialize(new[] { new[] { new[] { c["q"] ?? "", c["q"] ?? "" } } }, Json);
            },
            // The reply is the message the pages show.
            ["familydetails/updatemembername"] = c => c.Exec(@"update familydetails set membername = @membername, update_by = @update_by,
                update_dt = strftime('%Y-%m-%dT%H:%M:%S','now') where personid = @personid and isdeleted = 0") == 1
                ? "Name saved: " + c["membername"] : "Member not found",

            // Committee, birthdays, rights
            ["committee/getcommittee"] = c => c.Rows(Committee + " order by t.sortorder, p.membername"),
            ["committee/getnewcommittee"] = c => c.Rows($@"select row_number() over (order by n.cityname, t.sortorder, p.membername) as recordno,
                l.*, 1 as iswamsg, (select count(*) from familydetails m where m.familyid = p.familyid and m.logintime is not null) as activation_count
                from ({Committee}) l join familydetails p using (personid) join committeetype t using (membertypeid)
                join familymst f on f.familyid = p.familyid left join citymst n on n.cityid = f.nativeid order by recordno"),
            ["committee/getcommitteetype"] = c => c.Rows("select membertypeid, membertypename from committeetype where communityid = @communityid order by sortorder"),
            ["committee/setcommitteetype"] = c => { c.Exec("update committee set membertypeid = @membertypeid where personid = @personid"); return ""; },
            ["committee/deletecommitteemember"] = c => { c.Exec("delete from committee where personid = @personid"); return ""; },
            ["committee/addmembers"] = c =>
            {
                c.Exec($@"insert or ignore into committee (personid, membertypeid) select @personid, membertypeid from committeetype
                    where communityid = {PersonCommunity} order by sortorder desc limit 1");
                return "";
            },
            ["misc/getbirthdate"] = c => new[]
            {
                new Row
                {
                    ["msg"] = c.Text("select birthdaymsg from community where communityid = @communityid"),
                    // Birthdays of the coming week (today and the six days after), with the age on the day.
                    ["birthdays"] = c.Rows($@"select row_number() over (order by l.nextbirthday, l.membername) as recordno, l.*,
                        cast(strftime('%Y', l.nextbirthday) as integer) - cast(strftime('%Y', l.dob) as integer) as age
                        from (select f.communityid, p.familyid, p.personid, p.membername, p.dob, n.cityname as nativename, r.cityname,
                        p.countrycode, p.mobileno, f.createdate, {NextBirthday} as nextbirthday from familydetails p join familymst f using (familyid)
                        left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = p.percityid
                        where f.communityid = @communityid and p.isdeleted = 0 and f.isblocked = 0 and p.dob is not null) l
                        where julianday(l.nextbirthday) - julianday(date('now')) < 7 order by recordno"),
                }
            },
            ["post appusers"] = c =>
            {
                c.Exec("update familydetails set usertype = @usertype where personid = @personid");
                return "Rights updated";
            },

            // Story board: anyone but a plain member (user type 1) adds stories
            ["storyboard/getstory"] = c =>
            {
                var rows = c.Rows(@"select s.storyid, s.storyby, s.storydescription, s.countlike,
                    (select count(*) from media m where m.storyid = s.storyid) as noofmedia, s.storydate, p.membername, cm.communityname,
                    p.tiny_photoimage, coalesce(s.storyby = v.personid or v.usertype in (0, 2), 0) as isedit, v.usertype <> 1 as isadd,
                    s.communityarea, s.communityareagroup from story s join familydetails p on p.personid = s.storyby
                    join familymst f on f.familyid = p.familyid join community cm on cm.communityid = f.communityid
                    join familydetails v on v.personid = @personid join familymst vf on vf.familyid = v.familyid
                    join communityview vc on vc.communityid = vf.communityid
                    where (coalesce(@storyid, 0) = 0 or s.storyid = @storyid)
                    and (s.communityarea = '' or instr(s.communityarea, vc.communityarea) > 0 or s.storyby = v.personid)
                    and (s.communityareagroup = '' or instr(s.communityareagroup, vc.communitygrouptitle) > 0 or s.storyby = v.personid)
                    order by s.storydate desc, s.storyid desc");
                foreach (var row in rows)
                    row["media"] = c.Rows(@"select mediaid, medianame,
                        medialocation, 0 as isdeleted from media where storyid = @id order by mediaid", ("id", row["storyid"]));
                // No story: "", where the page decides the Add button by the user type itself.
                return RowsOrEmpty(rows);
            },
            // The reply is the story's id, which the app sends with its media.
            ["storyboard/addeditstory"] = c =>
            {
                if (c["storyid"] is null or "0")
                    return c.Text(@"insert into story (storyby, storydescription, communityarea, communityareagroup)
                        values (@storyby, @storydescription, coalesce(@communityarea, ''), coalesce(@communityareagroup, '')) returning storyid");
                c.Exec(@"update story set storydescription = @storydescription, communityarea = coalesce(@communityarea, ''),
                    communityareagroup = coalesce(@communityareagroup, '') where storyid = @storyid");
                return c["storyid"];
            },
            // A link found in the text is kept as the story's YouTube media.
            ["storyboard/addyoutubemedia"] = c =>
            {
                var link = System.Text.RegularExpressions.Regex.Match(c["medianame"] ?? "", @"https?://\S*youtu\S*").Value;
                if (link != "") c.Exec("insert into media (folder, medianame, storyid, medialocation) values ('youtube', @link, @storyid, 'YouTube')", ("link", link));
                return "";
            },
            ["storyboard/addmedia"] = c => SaveFile(c, "storydata", ("storyid", c["storyid"]), ("variantid", null)) + " saved",
            ["storyboard/deletestory"] = c =>
            {
                c.Exec("delete from media where storyid = @storyid; delete from story where storyid = @storyid");
                return "SUCCESS";
            },

            // Jobs, recipes, traditions, reviews
            ["jobs/getlist"] = c => c.Rows($@"select cast(j.jobsid as text) as jobsid, cast(j.categoryid as text) as categoryid, j.createby,
                j.createdate, j.compname, j.compaddress, j.cityid, j.emailid, j.requirement, j.lastdate, k.categoryname, f.communityid,
                cm.communityname, n.cityname as nativename, p.membername, r.cityname, p.countrycode, p.mobileno, p.alternateno,
                (select count(*) from jobsviewlogs x where x.jobsid = j.jobsid) as viewcount
                from jobs j join familydetails p on p.personid = j.createby join familymst f on f.familyid = p.familyid
                join community cm on cm.communityid = f.communityid left join jobscategory k on k.categoryid = j.categoryid
                left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = j.cityid
                where f.communityid = {PersonCommunity} and (date(j.lastdate) >= date('now') or j.createby = @personid)
                order by j.createdate desc"),
            ["jobs/category"] = c => c.Rows("select cast(categoryid as text) as categoryid, categoryname from jobscategory order by categoryname"),
            ["jobs/addedit"] = c =>
            {
                c.Args["lastdate"] = Iso(c["lastdate"]);
                if (string.IsNullOrEmpty(c["jobsid"]) || c["jobsid"] == "0")
                    c.Exec(@"insert into jobs (categoryid, createby, compname, compaddress, cityid, emailid, requirement, lastdate)
                        values (@categoryid, @createby, @compname, @compaddress, @cityid, @emailid, @requirement, @lastdate)");
                else
                    c.Exec(@"update jobs set categoryid = @categoryid, compname = @compname, compaddress = @compaddress, cityid = @cityid,
                        emailid = @emailid, requirement = @requirement, lastdate = @lastdate where jobsid = @jobsid");
                return "Saved Successfully";
            },
            ["jobs/deletejobs"] = c => { c.Exec("delete from jobs where jobsid = @jobsid"); return "Deleted Successfully"; },
            ["jobs/addjobsviewlogs"] = c => { c.Exec("insert or ignore into jobsviewlogs values (@jobsid, @personid)"); return ""; },
            ["recipe/getlist"] = c => RowsOrEmpty(c.Rows(@"select cast(r.recipeid as text) as recipeid, r.createby, p.membername, r.updatedt,
                r.recipename, r.ingredients, r.wayofrecipe, r.keywords, p.gender, r.viewcount
                from recipe r join familydetails p on p.personid = r.createby
                where coalesce(@keywords, '') = '' or r.recipename like '%' || @keywords || '%' or r.keywords like '%' || @keywords || '%'
                or r.ingredients like '%' || @keywords || '%' order by r.updatedt desc")),
            ["recipe/addviewcouter"] = c => { c.Exec("update recipe set viewcount = viewcount + 1 where recipeid = @recipeid"); return ""; },
            ["recipe/save"] = c =>
            {
                if (string.IsNullOrEmpty(c["recipeid"]) || c["recipeid"] == "0")
                    c.Exec(@"insert into recipe (createby, recipename, ingredients, wayofrecipe, keywords)
                        values (@personid, @recipename, @ingredients, @wayofrecipe, @keywords)");
                else
                    c.Exec(@"update recipe set recipename = @recipename, ingredients = @ingredients, wayofrecipe = @wayofrecipe,
                        keywords = @keywords, updatedt = strftime('%Y-%m-%dT%H:%M:%S','now') where recipeid = @recipeid");
                return "Saved Successfully";
            },
            ["recipe/delete"] = c => { c.Exec("delete from recipe where recipeid = @recipeid"); return "Deleted Successfully"; },
            // Administrators add and edit the community's traditions.
            ["traditional/getnewlist"] = c =>
            {
                var admin = c.Text("select usertype in (0, 2) from familydetails where personid = @personid") == "1";
                return new[] { new Row { ["addedit"] = admin, ["traditional"] = c.Rows(@"select t.id, t.title, t.traditionaldetails,
                    g.communitygrouptitle, @admin as addedit from traditional t left join communityview g on g.communityid = t.communityid
                    where t.communityid = @communityid and (coalesce(@keywords, '') = '' or t.title like '%' || @keywords || '%'
                    or t.traditionaldetails like '%' || @keywords || '%') order by t.title", ("admin", admin ? 1 : 0)) } };
            },
            ["traditional/save"] = c =>
            {
                if (c["id"] is null or "" or "0")
                    c.Exec("insert into traditional (personid, communityid, title, traditionaldetails) values (@personid, @communityid, @title, @traditionaldetails)");
                else
                    c.Exec("update traditional set title = @title, traditionaldetails = @traditionaldetails, personid = @personid where id = @id");
                return "Saved Successfully";
            },
            ["traditional/delete"] = c => { c.Exec("delete from traditional where id = @id"); return "Deleted Successfully"; },
            ["misc/getreview"] = c => c.Rows($@"select cast(r.id as text) as id, r.review, r.reviewdate, r.personid, cm.communityname, p.membername,
                p.gender, p.countrycode, p.mobileno from review r join familydetails p using (personid) join familymst f on f.familyid = p.familyid
                join community cm on cm.communityid = f.communityid where f.communityid = {PersonCommunity} order by r.reviewdate desc"),
            ["misc/savereview"] = c =>
            {
                if (string.IsNullOrEmpty(c["id"]) || c["id"] == "0")
                    c.Exec("insert into review (personid, review) values (@personid, @review)");
                else
                    c.Exec("update review set review = @review, reviewdate = strftime('%Y-%m-%dT%H:%M:%S','now') where id = @id");
                return "Saved Successfully";
            },
            ["misc/deletereview"] = c => { c.Exec("delete from review where id = @id"); return "Deleted Successfully"; },

            // YouTube playlists of the community
            ["get youtube/getplaylist"] = c => c.Rows(@"select playlistid, title, description, publishedat from youtubeplaylist
                where communityid = @communityid order by publishedat"),
            ["youtube/getvideoidsfromplaylistidasync"] = c => c.Rows(@"select videoid as videoId, title as Title, description as Description,
                channeltitle as ChannelTitle, 'https://i.ytimg.com/vi/' || videoid || '/default.jpg' as DefaultThumbnailUrl,
                'https://i.ytimg.com/vi/' || videoid || '/mqdefault.jpg' as MediumThumbnailUrl,
                'https://i.ytimg.com/vi/' || videoid || '/hqdefault.jpg' as HighThumnailUrl, publishedat as PublishedAt,
                viewcount as ViewCount, likecount as LikeCount, 'https://i.ytimg.com/vi/' || videoid || '/hqdefault.jpg' as ThumbnailURL
                from youtubevideo where playlistid = @playlistid order by publishedat desc"),

            // Troubleshooting: a member sees his own tickets, an administrator all of the community's
            ["troubleshooting/getlist"] = c =>
            {
                var admin = c.Text("select usertype = 0 from familydetails where personid = @personid") == "1";
                return new[] { new Row { ["heading"] = admin ? "Problems reported by members" : "My reported problems", ["isadmin"] = admin,
                    ["troubleshooting"] = c.Rows($@"select t.id, t.personid, t.troublesubject, t.trouble, t.createdate,
                    l.readby, l.readdatetime, t.resolved, t.resolvedate, p.membername, p.gender, rb.membername as membername_readby,
                    p.countrycode, p.mobileno, (select notes from troublenotes n where n.troubleid = t.id order by notesid desc limit 1) as lastnotes,
                    (select count(*) from troublereadlogs x where x.id = t.id) as viewcounts,
                    (select count(*) from troublenotes n where n.troubleid = t.id) as notescount, t.personid = @personid as isedit
                    from trouble t join familydetails p on p.personid = t.personid join familymst f on f.familyid = p.familyid
                    left join troublereadlogs l on l.logs_id = (select min(logs_id) from troublereadlogs x where x.id = t.id and x.readby <> t.personid)
                    left join familydetails rb on rb.personid = l.readby
                    where (t.personid = @personid or (@admin = 1 and f.communityid = {PersonCommunity})) order by t.resolved, t.createdate desc",
                    ("admin", admin ? 1 : 0)) } };
            },
            ["troubleshooting/addreadmark"] = c => { c.Exec("insert into troublereadlogs (id, readby) values (@id, @readby)"); return ""; },
            ["troubleshooting/save"] = c =>
            {
                if (c["id"] is null or "" or "0")
                    c.Exec("insert into trouble (personid, troublesubject, trouble) values (@personid, @troublesubject, @trouble)");
                else
                    c.Exec("update trouble set troublesubject = @troublesubject, trouble = @trouble where id = @id");
                return "Saved Successfully";
            },
            ["troubleshooting/delete"] = c =>
            {
                c.Exec("delete from troublenotes where troubleid = @id; delete from troublereadlogs where id = @id; delete from trouble where id = @id");
                return "Deleted Successfully";
            },
            ["troubleshooting/getreadlogs"] = c => c.Rows(@"select l.logs_id, l.id, l.readby, l.readdatetime, p.membername, n.cityname as nativename,
                r.cityname from troublereadlogs l join familydetails p on p.personid = l.readby join familymst f on f.familyid = p.familyid
                left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = p.percityid where l.id = @id order by l.logs_id desc"),
            ["troubleshooting/savenotes"] = c =>
            {
                c.Exec(@"insert into troublenotes (troubleid, notesby, notes) values (@troubleid, @notesby, @notes);
                    update trouble set resolved = @resolved, resolvedate = case when @resolved = 1 then strftime('%Y-%m-%dT%H:%M:%S','now') end
                    where id = @troubleid");
                return "Saved Successfully";
            },
            ["troubleshooting/getnotes"] = c => c.Rows(@"select n.notesid, n.troubleid, n.notesdate, n.notesby, n.notes, p.membername,
                nn.cityname as nativename, r.cityname from troublenotes n join familydetails p on p.personid = n.notesby
                join familymst f on f.familyid = p.familyid left join citymst nn on nn.cityid = f.nativeid
                left join citymst r on r.cityid = p.percityid where n.troubleid = @id order by n.notesid"),

            // Meetings
            ["meeting/getmeetings"] = c => new[]
            {
                new Row
                {
                    ["addmeetings"] = c.Text("select usertype in (0, 2) from familydetails where personid = @personid") == "1",
                    ["meetings"] = c.Rows(@"select cast(m.meetingid as text) as meetingid, t.meetingname, m.startdate, m.enddate, m.place,
                        m.agenda, coalesce(v.usertype in (0, 2) and datetime('now', 'localtime') < datetime(m.startdate), 0) as agendaedit,
                        m.minutesinfo, m.meetingtype, (select count(*) from meetingpresent x where x.meetingid = m.meetingid) as present,
                        coalesce(v.usertype in (0, 2) and datetime('now', 'localtime') >= datetime(m.startdate), 0) as minutesinfoedit,
                        m.personid, m.startdate as createdate,
                        datetime('now', 'localtime') between datetime(m.startdate) and datetime(m.enddate) as ismeetinglive,
                        m.latitude, m.longitude, m.rangeinmtr
                        from meetings m left join meetingtype t using (meetingtype) left join familydetails v on v.personid = @personid
                        where m.communityid = @communityid order by m.startdate desc"),
                }
            },
            ["get meeting/meetingtype"] = c => c.Rows("select meetingtype, meetingname, selectedmember from meetingtype order by meetingtype"),
            ["meeting/save"] = c =>
            {
                c.Args["startdate"] = Iso(c["startdate"]);
                c.Args["enddate"] = Iso(c["enddate"]);
                if (string.IsNullOrEmpty(c["meetingid"]) || c["meetingid"] == "0")
                    c.Args["meetingid"] = c.Text(@"insert into meetings (communityid, meetingtype, startdate, enddate, place, minutesinfo, personid,
                        agenda, latitude, longitude, rangeinmtr, sendnotification) values (@communityid, @meetingtype, @startdate, @enddate,
                        @place, @minutesinfo, @personid, @agenda, @latitude, @longitude, @rangeinmtr, @sendnotification) returning meetingid");
                else
                    c.Exec(@"update meetings set meetingtype = @meetingtype, startdate = @startdate, enddate = @enddate, place = @place,
                        minutesinfo = @minutesinfo, agenda = @agenda, latitude = @latitude, longitude = @longitude, rangeinmtr = @rangeinmtr
                        where meetingid = @meetingid");
                // With sendnotification "True", the meeting notice becomes a PUSH outbox row for
                // the community's notification group. No push is delivered from here.
                if (c["sendnotification"] == "True")
                    c.Exec(@"insert into outbox (kind, sendto, title, txtmessage) select 'PUSH', notificationgroup, 'Meeting on ' || @startdate,
                        @place || ': ' || @agenda from community where communityid = @communityid");
                return "Saved Successfully";
            },
            ["meeting/deletemeeting"] = c =>
            {
                c.Exec("delete from meetingpresent where meetingid = @meetingid; delete from meetings where meetingid = @meetingid");
                return "SUCCESS";
            },
            ["meeting/getmeetingspresent"] = c => c.Rows(@"select x.id as presentid, cast(x.meetingid as text) as meetingid, x.presenton as presenttime,
                x.personid, f.communityid, cm.communityname, p.membername, r.cityname, n.cityname as nativename,
                count(*) over (partition by f.nativeid) as nativecount
                from meetingpresent x join familydetails p using (personid) join familymst f on f.familyid = p.familyid
                join community cm on cm.communityid = f.communityid left join citymst n on n.cityid = f.nativeid
                left join citymst r on r.cityid = p.percityid where x.meetingid = @meetingid order by n.cityname, p.membername"),

            // Events: registration window startdate..enddate, the event itself on eventdate
            ["events/getall"] = c =>
            {
                var admin = c.Text("select usertype in (0, 2) from familydetails where personid = @personid") == "1";
                return new[] { new Row { ["isadmin"] = admin, ["eventsmst"] = c.Rows(@"select e.eventid, e.communityid, cm.communityname,
                    cm.communityalias, e.startdate, e.title, e.notes, e.enddate, e.eventdate,
                    (select coalesce(sum(noofpax), 0) from eventpresent x where x.eventid = e.eventid) as paxcount,
                    (select coalesce(sum(presents), 0) from eventpresent x where x.eventid = e.eventid) as presentcount, e.amountperpax,
                    @admin as addguest, @admin and date(e.eventdate) >= date('now') as isedit, @admin as isadmin, @admin as showconfirmation,
                    @admin as showpending, @admin and date(e.eventdate) = date('now') as startpresent,
                    date(e.eventdate) = date('now') as showqrcode, date('now') between date(e.startdate) and date(e.enddate) as showinvitation,
                    @admin as showopen, @admin as showcounts
                    from events e join community cm using (communityid) where e.communityid = @communityid order by e.eventdate desc",
                    ("admin", admin ? 1 : 0)) } };
            },
            ["events/addupdateevent"] = c =>
            {
                Numbers(c, "amountperpax");
                foreach (var d in new[] { "eventdate", "startdate", "enddate" }) c.Args[d] = Iso(c[d]);
                if (c["eventid"] is null or "" or "0")
                    c.Exec(@"insert into events (communityid, eventdate, startdate, enddate, title, notes, amountperpax, personid)
                        values (@communityid, @eventdate, @startdate, @enddate, @title, @notes, @amountperpax, @personid)");
                else
                    c.Exec(@"update events set eventdate = @eventdate, startdate = @startdate, enddate = @enddate, title = @title, notes = @notes,
                        amountperpax = @amountperpax where eventid = @eventid");
                return "Saved Successfully";
            },
            ["events/delete"] = c =>
            {
                c.Exec("delete from eventpresent where eventid = @tid; delete from events where eventid = @tid");
                return "Deleted Successfully";
            },
            // The scanned member's family: its booked servings (noofpax) and those served (presents); none left: "".
            ["events/geteventperson"] = c => RowsOrEmpty(c.Rows(@"select p.personid, p.membername, n.cityname as nativename, x.noofpax, x.presents
                from familydetails p join familymst f using (familyid) join eventpresent x on x.familyid = p.familyid and x.eventid = @eventid
                left join citymst n on n.cityid = f.nativeid where p.personid = @personid and x.presents < x.noofpax")),
            ["events/addeventperson_v2"] = c => c.Exec(@"update eventpresent set presents = presents + @noofperson, updatedt = strftime('%Y-%m-%dT%H:%M:%S','now')
                where eventid = @eventid and familyid = (select familyid from familydetails where personid = @personid)
                and presents + @noofperson <= noofpax") == 1 ? "SUCCESS" : "No more servings are booked for this family",
            ["events/geteventpending"] = c => c.Rows(@"select f.communityid, n.cityname as nativename, r.cityname, h.membername, f.familyid,
                (select count(*) from familydetails m where m.familyid = f.familyid and m.isdeleted = 0) as personcount, h.logintime,
                h.countrycode, h.mobileno, h.alternateno, h.fullview, coalesce(v.usertype in (0, 2), 0) as showsetperson
                from events e join familymst f on f.communityid = e.communityid and f.isblocked = 0
                join familydetails h on h.familyid = f.familyid and h.ismain = 1 and h.isdeleted = 0
                left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = f.cityid
                left join familydetails v on v.personid = @personid
                where e.eventid = @eventid and not exists (select 1 from eventpresent x where x.eventid = e.eventid and x.familyid = f.familyid)
                order by n.cityname, h.membername"),
            ["events/geteventpresents_v2"] = c => c.Rows(EventFamilies + " and x.noofpax > 0 order by n.cityname, h.membername"),
            ["events/geteventnotpresents"] = c => c.Rows(EventFamilies + " and x.noofpax = 0 order by n.cityname, h.membername"),
            // After the event: families that booked more servings than were served.
            ["events/geteventabsent"] = c => c.Rows($@"select l.*, l.noofpax as noofperson, l.noofpax - l.presents as absents
                from ({EventFamilies}) l join events e using (eventid) where l.presents < l.noofpax and date(e.eventdate) <= date('now')"),
            ["events/deleteeventpresent"] = c => { c.Exec("delete from eventpresent where presentid = @tid"); return "Deleted Successfully"; },

            // Mass wedding administration
            ["events/getmassweddingmst"] = c =>
            {
                var admin = c.Text("select usertype in (0, 2) from familydetails where personid = @personid") == "1";
                return new[] { new Row { ["addedit"] = admin,
                    ["issuperadmin"] = c.Text("select usertype = 0 from familydetails where personid = @personid") == "1",
                    ["massweddingmst"] = c.Rows(@"select w.weddingid, w.weddingdate, w.communityid, w.startdate, w.enddate, w.details,
                    cm.communityname, w.allow_girls, w.allow_boys, w.organizedby, o.dispname as organized, @admin as addedit,
                    (select count(*) from massweddingmember m where m.weddingid = w.weddingid and m.status = 'NEW') as newmembers,
                    (select count(*) from massweddingmember m where m.weddingid = w.weddingid and m.status = 'NOINTEREST') as nointerest,
                    (select count(*) from massweddingmember m where m.weddingid = w.weddingid and m.status = 'APPROVED') as approvedmembers
                    from masswedding w join community cm using (communityid) left join communityview o on o.communityid = w.organizedby
                    where w.communityid = @communityid order by w.weddingdate desc",
                    ("admin", admin ? 1 : 0)) } };
            },
            ["events/savemassweddingmst"] = c =>
            {
                foreach (var d in new[] { "weddingdate", "startdate", "enddate" }) c.Args[d] = Iso(c[d]);
                if (c["weddingid"] is null or "" or "0")
                    c.Exec(@"insert into masswedding (communityid, startdate, enddate, details, weddingdate, allow_girls, allow_boys, organizedby)
                        values (@communityid, @startdate, @enddate, @details, @weddingdate, @allow_girls, @allow_boys, @organizedby)");
                else
                    c.Exec(@"update masswedding set startdate = @startdate, enddate = @enddate, details = @details, weddingdate = @weddingdate,
                        allow_girls = @allow_girls, allow_boys = @allow_boys, organizedby = @organizedby where weddingid = @weddingid");
                return "Saved Successfully";
            },
            ["events/deletemassweddingmst"] = c =>
            {
                c.Exec("delete from massweddingmember where weddingid = @tid; delete from masswedding where weddingid = @tid");
                return "Deleted Successfully";
            },
            ["events/getmassweddingnew"] = c => c.Rows(WeddingMembers, ("status", "NEW")),
            ["events/getmassweddingapproved"] = c => c.Rows(WeddingMembers, ("status", "APPROVED")),
            ["events/getmassweddingnointerest"] = c => c.Rows(WeddingMembers, ("status", "NOINTEREST")),
            ["events/massweddingaproved"] = c =>
            {
                c.Exec(@"update massweddingmember set status = 'APPROVED', approvedby = @approvedby, updatedt = strftime('%Y-%m-%dT%H:%M:%S','now')
                    where weddingid = @weddingid and personid = @personid");
                return "";
            },
            ["events/massweddingdeleteperson"] = c =>
            {
                c.Exec("delete from massweddingmember where weddingid = @weddingid and personid = @personid");
                return "";
            },

            // Matrimonial fair administration
            ["events/getallmatrimonialfair"] = c => c.Rows(@"select x.fairid, x.communityid, cm.communityname, o.dispname as organized,
                x.startdate, x.remarks, x.enddate, x.fairdate, x.address,
                (select count(*) from fairmember m where m.fairid = x.fairid and m.paiddate is null) as count_unpaid,
                (select count(*) from fairmember m where m.fairid = x.fairid and m.paiddate is not null) as count_paid,
                x.maleamount, x.femaleamount, coalesce(v.usertype in (0, 2), 0) as canedit, x.organizedby
                from matrimonialfair x join community cm using (communityid) left join communityview o on o.communityid = x.organizedby
                left join familydetails v on v.personid = @personid where x.communityid = @communityid order by x.fairdate desc"),
            ["events/savematrimonialfair"] = c =>
            {
                Numbers(c, "maleamount", "femaleamount");
                foreach (var d in new[] { "fairdate", "startdate", "enddate" }) c.Args[d] = Iso(c[d]);
                if (c["fairid"] is null or "" or "0")
                    c.Exec(@"insert into matrimonialfair (communityid, startdate, enddate, fairdate, address, remarks, maleamount, femaleamount, organizedby)
                        values (@communityid, @startdate, @enddate, @fairdate, @address, @remarks, @maleamount, @femaleamount, @organizedby)");
                else
                    c.Exec(@"update matrimonialfair set startdate = @startdate, enddate = @enddate, fairdate = @fairdate, address = @address,
                        remarks = @remarks, maleamount = @maleamount, femaleamount = @femaleamount, organizedby = @organizedby where fairid = @fairid");
                return "Saved Successfully";
            },
            ["get events/deletematrimonialfair"] = c =>
            {
                if (c.Text("select 1 from fairmember where fairid = @tid") != "") return "Members are registered for this fair";
                c.Exec("delete from matrimonialfair where fairid = @tid");
                return "Deleted Successfully";
            },
            ["events/getmatrimonialfairpaid"] = c => c.Rows(FairMembers + " and m.paiddate is not null order by p.gender, p.membername"),
            ["events/getmatrimonialfairpending"] = c => c.Rows(FairMembers + " and m.paiddate is null order by p.gender, p.membername"),
            // A fee the organiser received (cash, cheque) and records by hand.
            ["events/savematrimonialfees"] = c =>
            {
                Numbers(c, "amount");
                c.Exec(@"update fairmember set paiddate = @paiddate, refno = @refno, amount = @amount, remarks = @remarks, recdby = @recdby
                    where fairid = @fairid and personid = @personid", ("paiddate", Iso(c["paiddate"])));
                return "Saved Successfully";
            },
            ["events/matrimonialfairfeesremove"] = c =>
            {
                c.Exec("update fairmember set paiddate = null, refno = null, amount = null where fairid = @fairid and personid = @personid");
                return "";
            },
            ["events/deletematrimonialfairmember"] = c =>
            {
                c.Exec("delete from fairmember where fairid = @fairid and personid = @personid");
                return "Deleted Successfully";
            },

            // What the payment gateway posts back: kept as it came, nothing is marked paid here.
            ["paytm/eventcallback"] = PaymentCallback,
            ["paytm/eventpaymentcallback"] = PaymentCallback,
            ["paytm/matrimonialcallback"] = PaymentCallback,
            ["paytm/donationcallback"] = PaymentCallback,
            ["paytm/memberfeescallback"] = PaymentCallback,

            // Donations: a pledge stays unpaid until the community records its receipt
            ["donation/getdonationmst"] = c => c.Rows(@"select id, communityid, case when @lang = 'en' then donationname_en else donationname end
                as donationname, donationname_en, minamount, isactive from donationmst where communityid = @communityid and isactive = 1 order by id"),
            ["donation/getdonations"] = c => c.Rows("select * from donationmst where communityid = @communityid order by id"),
            ["donation/savedonations"] = c =>
            {
                Numbers(c, "minamount");
                if (c["id"] is null or "" or "0")
                    c.Exec(@"insert into donationmst (communityid, donationname, donationname_en, minamount, isactive)
                        values (@communityid, @donationname, @donationname_en, @minamount, @isactive)");
                else
                    c.Exec(@"update donationmst set donationname = @donationname, donationname_en = @donationname_en, minamount = @minamount,
                        isactive = @isactive where id = @id");
                return "Saved Successfully";
            },
            ["donation/deletedonations"] = c =>
            {
                if (c.Text("select 1 from donation where donationfor = @id") != "") c.Exec("update donationmst set isactive = 0 where id = @id");
                else c.Exec("delete from donationmst where id = @id");
                return "";
            },
            // The family's donations; a treasurer or administrator sees the community's.
            ["donation/getdonationlist"] = c => c.Rows(@"select d.communityid, d.personid, p.membername, n.cityname as nativename, r.cityname,
                d.donationid, cast(d.donationfor as text) as donationfor,
                case when @lang = 'en' then m.donationname_en else m.donationname end as donationname, d.amount, d.donationdate,
                d.paiddate, d.refno, d.remarks, d.rectype, d.ispaid, p.tiny_photoimage
                from donation d join familydetails p using (personid) join familymst f on f.familyid = p.familyid
                left join donationmst m on m.id = d.donationfor left join citymst n on n.cityid = f.nativeid
                left join citymst r on r.cityid = p.percityid join familydetails v on v.personid = @personid
                where d.communityid = @communityid and (p.familyid = v.familyid or v.usertype in (0, 2, 3, 4))
                order by d.donationdate desc"),
            ["donation/offlinebymembers"] = c =>
            {
                var min = c.Text("select minamount from donationmst where id = @donationfor");
                if (double.TryParse(c["amount"], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var a)
                    && double.TryParse(min, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var m) && a < m)
                    return "The minimum amount is " + min;
                c.Exec("insert into donation (communityid, personid, donationfor, amount) values (@communityid, @personid, @donationfor, @amount)");
                return "";
            },
            ["donation/offlinereceipt"] = c =>
            {
                // The form asks for a "Cheque/Ref. No." and a "Bank Name": without a number the money came in cash.
                c.Exec(@"update donation set refno = @refno, remarks = @remarks, ispaid = 1,
                    rectype = case when coalesce(@refno, '') = '' then 'Cash' else 'Cheque' end,
                    paiddate = strftime('%Y-%m-%dT%H:%M:%S','now') where donationid = @id");
                return "";
            },
            ["donation/deleteunpaid"] = c => { c.Exec("delete from donation where donationid = @id and ispaid = 0"); return ""; },
            ["relation/getmyfamily"] = c => c.Rows("select personid, membername from familydetails where familyid = @familyid and isdeleted = 0 order by ismain desc, dob"),

            // Membership fees
            ["memberfees/getyears"] = c => c.Rows("select yearid, communityid, startdate, enddate, feesamount from feesyear where communityid = @communityid order by startdate desc"),
            ["memberfees/saveyear"] = c =>
            {
                Numbers(c, "feesamount");
                c.Args["startdate"] = Iso(c["startdate"]);
                c.Args["enddate"] = Iso(c["enddate"]);
                if (c["yearid"] is null or "" or "0")
                    c.Exec("insert into feesyear (communityid, startdate, enddate, feesamount, createby) values (@communityid, @startdate, @enddate, @feesamount, @createby)");
                else
                    c.Exec("update feesyear set startdate = @startdate, enddate = @enddate, feesamount = @feesamount where yearid = @yearid");
                return "Saved Successfully";
            },
            ["memberfees/listfeesreceipt"] = c => c.Rows(@"select r.recid, r.familyid, substr(y.startdate, 1, 4) || '-' || substr(y.enddate, 1, 4) as feesyear,
                r.recdate, t.rectype as rectypename, r.refno, r.remarks, h.membername, r.amount
                from feesreceipt r join feesyear y using (yearid) left join rectypemst t on t.rectypeid = r.rectype
                left join familydetails h on h.familyid = r.familyid and h.ismain = 1 and h.isdeleted = 0
                where r.communityid = @communityid and r.yearid = @yearid order by r.recdate desc"),
            ["memberfees/listmymembershipfees"] = c => c.Rows(@"select f.communityid, f.familyid, h.membername, h.countrycode, h.mobileno,
                h.alternateno, n.cityname as nativename, y.yearid, y.startdate, y.enddate, y.feesamount, coalesce(r.recid, 0) as recid,
                r.recdate, r.rectype, r.refno, r.remarks, h.membername as headperson, r.amount, cm.currencysymbol
                from familymst f join community cm using (communityid) join feesyear y on y.communityid = f.communityid
                left join feesreceipt r on r.familyid = f.familyid and r.yearid = y.yearid
                left join familydetails h on h.familyid = f.familyid and h.ismain = 1 and h.isdeleted = 0
                left join citymst n on n.cityid = f.nativeid where f.familyid = @familyid order by y.startdate desc"),
            ["memberfees/getpending"] = c => c.Rows(@"select f.communityid, f.familyid, y.yearid, h.membername, y.startdate, y.enddate, y.feesamount,
                n.cityname as nativename, h.countrycode, h.mobileno, h.alternateno
                from familymst f join feesyear y on y.communityid = f.communityid
                join familydetails h on h.familyid = f.familyid and h.ismain = 1 and h.isdeleted = 0 left join citymst n on n.cityid = f.nativeid
                where f.communityid = @communityid and f.isblocked = 0 and date(y.startdate) <= date('now')
                and not exists (select 1 from feesreceipt r where r.familyid = f.familyid and r.yearid = y.yearid) order by n.cityname, h.membername"),
            ["memberfees/getrectype"] = c => c.Rows("select rectypeid, rectype from rectypemst order by rectypeid"),
            // A receipt the community's collector wrote out.
            ["post memberfees"] = c =>
            {
                Numbers(c, "amount");
                if (c.Text("select 1 from feesreceipt where familyid = @familyid and yearid = @yearid") != "") return "The fees of this year are already received";
                c.Exec(@"insert into feesreceipt (communityid, familyid, yearid, recdate, rectype, refno, remarks, recby, amount)
                    values (@communityid, @familyid, @yearid, @recdate, @rectype, @refno, @remarks, @recby, @amount)", ("recdate", Iso(c["recdate"])));
                return "Saved Successfully";
            },

            // Income and expenses
            ["recexp/getrecexp"] = c => c.Rows(@"select 1 as recexpid, 'Receipts' as recexptype, coalesce(sum(recamount), 0) as netamount
                from receipts where communityid = @communityid
                union all select 11, 'Payments', coalesce(sum(payamount), 0) from payments where communityid = @communityid"),
            ["recexp/receipts"] = c => c.Rows(@"select r.id, r.recdate, r.recfor, f.recfor as recfor_name, r.trantype, t.trantype as trantype_name,
                r.recfrom, r.recremarks, r.recamount from receipts r left join receiptfor f on f.id = r.recfor
                left join trantype t on t.id = r.trantype where r.communityid = @communityid order by r.recdate desc"),
            ["get recexp/receiptfor"] = c => c.Rows("select id, recfor from receiptfor order by id"),
            ["get recexp/rectype"] = c => c.Rows("select id, trantype from trantype order by id"),
            ["recexp/recsave"] = c =>
            {
                Numbers(c, "recamount");
                if (c["id"] is null or "" or "0")
                    c.Exec(@"insert into receipts (communityid, recfor, trantype, recfrom, recremarks, recamount, recby)
                        values (@communityid, @recfor, @trantype, @recfrom, @recremarks, @recamount, @recby)");
                else
                    c.Exec(@"update receipts set recfor = @recfor, trantype = @trantype, recfrom = @recfrom, recremarks = @recremarks,
                        recamount = @recamount, recby = @recby where id = @id");
                return "Saved Successfully";
            },
            ["recexp/recdelete"] = c => { c.Exec("delete from receipts where id = @id"); return "Deleted Successfully"; },
            ["recexp/payments"] = c => c.Rows(@"select p.id, p.paydate, p.trantype, t.trantype as trantype_name, p.payto, p.payremarks, p.payamount
                from payments p left join trantype t on t.id = p.trantype where p.communityid = @communityid order by p.paydate desc"),
            ["recexp/paysave"] = c =>
            {
                Numbers(c, "payamount");
                if (c["id"] is null or "" or "0")
                    c.Exec(@"insert into payments (communityid, trantype, payto, payremarks, payamount, payby)
                        values (@communityid, @trantype, @payto, @payremarks, @payamount, @payby)");
                else
                    c.Exec(@"update payments set trantype = @trantype, payto = @payto, payremarks = @payremarks, payamount = @payamount,
                        payby = @payby where id = @id");
                return "Saved Successfully";
            },
            ["recexp/paydelete"] = c => { c.Exec("delete from payments where id = @id"); return "Deleted Successfully"; },

            // Business directory
            ["business"] = c => c.Rows(@"select k.categoryid, k.categoryname, k.categorytype,
                (select count(*) from business b where b.categoryid = k.categoryid and b.communityid = @communityid) as counts
                from businesscategory k where k.communityid = @communityid or k.communityid is null order by k.categoryname"),
            // A new category has no community in the request, so it is offered to all of them.
            ["business/category"] = c =>
            {
                if (c["categoryid"] is null or "" or "0")
                    c.Exec("insert into businesscategory (categoryname, categorytype) values (@categoryname, @categorytype)");
                else
                    c.Exec("update businesscategory set categoryname = @categoryname, categorytype = @categorytype where categoryid = @categoryid");
                return "Saved Successfully";
            },
            ["business/category/delete"] = c =>
            {
                if (c.Text("select 1 from business where categoryid = @tid") != "") return "Businesses use this category";
                c.Exec("delete from businesscategory where categoryid = @tid");
                return "Deleted Successfully";
            },
            // With a form: saves a business; with the query only: the businesses of a category.
            ["business/data"] = c =>
            {
                if (c["businessname"] == null)
                    return c.Rows(BusinessList + " where b.communityid = @communityid and b.categoryid = @categoryid order by b.businessname");
                if (c["id"] is null or "" or "0")
                    c.Exec(@"insert into business (personid, categoryid, communityid, businessname, description, businessaddress, businessarea,
                        gstno, sellingarea, cityid, createby) values (@personid, @categoryid, @communityid, @businessname, @description,
                        @businessaddress, @businessarea, @gstno, @sellingarea, @cityid, @createby)");
                else
                    c.Exec(@"update business set categoryid = @categoryid, businessname = @businessname, description = @description,
                        businessaddress = @businessaddress, businessarea = @businessarea, gstno = @gstno, sellingarea = @sellingarea,
                        cityid = @cityid, updatedt = strftime('%Y-%m-%dT%H:%M:%S','now') where id = @id");
                return "Saved Successfully";
            },
            ["business/datadelete"] = c =>
            {
                if (c.Text("select 1 from item where businessid = @tid") != "") return "Remove the products of this business first";
                c.Exec("delete from business where id = @tid");
                return "Deleted Successfully";
            },
            ["searchparivar/getbusiness"] = c => c.Rows(BusinessList + " where b.personid = @personid order by b.businessname"),
            ["city/resident"] = c => c.Rows(@"select cityid, communityid, communityid as communiyid, isnative, cityname, statename, country,
                countrycode, mobiledigit, isresident, issignup, smsenable, cityinfo from citymst
                where communityid = @communityid and isresident = 1 order by cityname"),
            ["business/getbusinesscitynames"] = c => c.Rows($@"select 'All' as cityname union all select * from (select cityname from citymst
                where communityid = {PersonCommunity} and isresident = 1 order by cityname)"),

            // My shop
            ["business/getbusinessinfo"] = c => RowsOrEmpty(c.Rows("select id, businessname, isselling, communityid from business where personid = @personid order by id limit 1")),
            ["business/changebusinessstatus"] = c => { c.Exec("update business set isselling = @status where personid = @personid"); return ""; },
            ["business/getitemmaster"] = c => RowsOrEmpty(c.Rows(@"select i.*, (select count(*) from variant v where v.itemid = i.itemid) as variantcount
                from item i where i.businessid = @businessid order by i.itemname")),
            // "" when saved.
            ["business/addedititem"] = c =>
            {
                if (c["itemid"] is null or "" or "0")
                    c.Exec(@"insert into item (businessid, groupid, brandname, itemname, itemdescription, unitid)
                        values (@businessid, @groupid, @brandname, @itemname, @itemdescription, @unitid)");
                else
                    c.Exec(@"update item set groupid = @groupid, brandname = @brandname, itemname = @itemname, itemdescription = @itemdescription,
                        unitid = @unitid where itemid = @itemid");
                return "";
            },
            ["business/deleteitem"] = c =>
            {
                if (c.Text("select 1 from variant where itemid = @itemid") != "") return "Remove the variants of this product first";
                c.Exec("delete from item where itemid = @itemid");
                return "SUCCESS";
            },
            ["business/getitemvariant"] = c =>
            {
                var rows = c.Rows("select variantid, itemid, variantname, subunitid, unitqty, mrp, sellingprice, instock from variant where itemid = @itemid order by variantid");
                foreach (var row in rows)
                    row["itemimages"] = c.Rows(@"select mediaid as imageid, variantid, medianame as imagename, medialocation, 0 as isdeleted
                        from media where folder = 'productdata' and variantid = @id order by mediaid", ("id", row["variantid"]));
                return RowsOrEmpty(rows);
            },
            // The reply is the variant's id, which the app sends with its images.
            ["business/addeditvariant"] = c =>
            {
                Numbers(c, "unitqty", "mrp", "sellingprice");
                if (c["variantid"] is null or "" or "0")
                    return c.Text(@"insert into variant (itemid, variantname, subunitid, unitqty, mrp, sellingprice, instock, updateby)
                        values (@itemid, @variantname, @subunitid, @unitqty, @mrp, @sellingprice, @instock, @updateby) returning variantid");
                c.Exec(@"update variant set variantname = @variantname, subunitid = @subunitid, unitqty = @unitqty, mrp = @mrp,
                    sellingprice = @sellingprice, instock = @instock, updateby = @updateby, updatedt = strftime('%Y-%m-%dT%H:%M:%S','now')
                    where variantid = @variantid");
                return c["variantid"];
            },
            ["business/deletevariant"] = c =>
            {
                if (c.Text("select 1 from orderdtl where variantid = @variantid") != "")
                {
                    c.Exec("update variant set instock = 0 where variantid = @variantid");
                    return "Ordered before: marked out of stock - SUCCESS";
                }
                c.Exec("delete from media where folder = 'productdata' and variantid = @variantid; delete from variant where variantid = @variantid");
                return "SUCCESS";
            },
            ["business/addmedia"] = c => "SUCCESS " + SaveFile(c, "productdata", ("storyid", null), ("variantid", c["variantid"])),
            ["business/deleteitemimage"] = c => { c.Exec("delete from media where folder = 'productdata' and mediaid = @imageid"); return ""; },
            ["business/getshops"] = c => RowsOrEmpty(c.Rows($@"select cm.communitygroup, b.communityid, p.familyid, p.personid, p.membername,
                n.cityname as nativename, r.cityname, p.countrycode, p.mobileno, b.id as businessid, b.businessname, b.isselling,
                (select count(*) from item i where i.businessid = b.id) as noofitems,
                (select count(*) from variant v join item i using (itemid) where i.businessid = b.id) as noofvariants,
                (select max(v.updatedt) from variant v join item i using (itemid) where i.businessid = b.id) as lastupdateon,
                (select count(*) from orders o where o.orderfor = b.id and o.orderstatus = 0) as neworders,
                (select max(o.orderdate) from orders o where o.orderfor = b.id) as lastorderdate,
                (select count(*) from orders o where o.orderfor = b.id and o.orderstatus = 3) as deliveredorders
                from business b join familydetails p using (personid) join familymst f on f.familyid = p.familyid
                join community cm on cm.communityid = b.communityid left join citymst n on n.cityid = f.nativeid
                left join citymst r on r.cityid = b.cityid where b.communityid = {PersonCommunity} and exists
                (select 1 from item i where i.businessid = b.id) order by b.businessname")),

            // Shopping: products of open shops that sell in the buyer's city
            ["business/getshoppingdashboard"] = c => new[]
            {
                new Row
                {
                    ["lastorders"] = c.Text($@"select json_group_array(json(o)) from (select {DashboardItem} as o from ({Products}) l
                        where l.variantid in (select d.variantid from orderdtl d join orders x using (orderid) where x.buyerid = @personid)
                        order by l.variantid desc limit 10)"),
                    ["onsale"] = c.Text($@"select json_group_array(json(o)) from (select {DashboardItem} as o from ({Products}) l
                        where l.sellingprice < l.mrp order by (l.mrp - l.sellingprice) / l.mrp desc limit 10)"),
                    ["newitems"] = c.Text($"select json_group_array(json(o)) from (select {DashboardItem} as o from ({Products}) l order by l.updatedt desc limit 10)"),
                    ["topsales"] = c.Text($@"select json_group_array(json(o)) from (select {DashboardItem} as o from ({Products}) l
                        order by (select coalesce(sum(orderqty), 0) from orderdtl d where d.variantid = l.variantid) desc limit 10)"),
                    ["topviews"] = c.Text($"select json_group_array(json(o)) from (select {DashboardItem} as o from ({Products}) l order by l.viewcount desc limit 10)"),
                }
            },
            ["business/getvariantdetails"] = c =>
            {
                c.Exec("update variant set viewcount = viewcount + 1 where variantid = @variantid");
                var rows = c.Rows($"select * from ({Products.Replace("where b.isselling = 1", "where 1")}) l where l.variantid = @variantid");
                foreach (var row in rows)
                    row["images"] = c.Rows("select medianame as imagename from media where folder = 'productdata' and variantid = @variantid order by mediaid");
                return rows;
            },
            ["shopping/searchproducts"] = c => RowsOrEmpty(c.Rows($@"select * from ({Products}) l where l.itemname like '%' || @searchword || '%'
                or l.brandname like '%' || @searchword || '%' or l.itemdescription like '%' || @searchword || '%' or l.variantname like '%' || @searchword || '%'
                order by l.itemname, l.sellingprice")),
            // The cart (JSON list): one order for each shop, at the shop's present prices.
            ["orders/saveneworder"] = c =>
            {
                var cart = System.Text.Json.JsonDocument.Parse(c["body"]).RootElement.EnumerateArray()
                    .Select(i => (shop: i.GetProperty("orderfor").GetInt32(), buyer: i.GetProperty("buyerid").GetInt32(),
                        variant: i.GetProperty("variantid").GetInt32(), qty: i.GetProperty("orderqty").GetInt32())).ToList();
                if (cart.Count == 0) return "The cart is empty";
                foreach (var shop in cart.GroupBy(i => (i.shop, i.buyer)))
                {
                    var id = c.Text("insert into orders (buyerid, orderfor) values (@buyer, @shop) returning orderid", ("buyer", shop.Key.buyer), ("shop", shop.Key.shop));
                    foreach (var i in shop)
                        c.Exec(@"insert into orderdtl (orderid, variantid, orderqty, sellingprice, itemamount)
                            select @id, variantid, @qty, sellingprice, sellingprice * @qty from variant where variantid = @variant",
                            ("id", id), ("qty", i.qty), ("variant", i.variant));
                    // The seller's "New order" push is only an outbox row. The order is visible to
                    // the shop only through orders/getbusinessorders.
                    c.Exec(@"update orders set grossamount = (select sum(itemamount) from orderdtl where orderid = @id),
                        netamount = (select sum(itemamount) from orderdtl where orderid = @id) where orderid = @id;
                        insert into outbox (kind, sendto, title, txtmessage) select 'PUSH', p.notification_id, 'New order',
                        'Order ' || @id || ' for ' || b.businessname from business b join familydetails p using (personid) where b.id = @shop",
                        ("id", id), ("shop", shop.Key.shop));
                }
                return "SUCCESS";
            },
            ["orders/getcustomerorders"] = c => RowsOrEmpty(c.Rows(OrderList + " where o.buyerid = @personid order by o.orderdate desc")),
            ["orders/getbusinessorders"] = c => RowsOrEmpty(c.Rows(OrderList + " where o.orderfor = @businessid and o.orderstatus = @orderstatus order by o.orderdate desc")),
            ["orders/getorderview"] = c =>
            {
                var rows = c.Rows(@"select o.orderid, o.orderdate, o.grossamount, o.shippingcharges, o.netamount, o.deliverytypename, o.paymenttype,
                    o.orderstatus, s.statusname, s.goahead from orders o left join orderstatusmst s on s.statusid = o.orderstatus where o.orderid = @orderid");
                foreach (var row in rows)
                {
                    row["orderdetails"] = c.Rows(@"select d.orderdtlid, d.orderid, i.brandname, i.itemname, v.variantname,
                        i.itemname || ' ' || v.variantname as _itemname, d.orderqty, d.sellingprice, d.itemamount, d.isdelete
                        from orderdtl d join variant v using (variantid) join item i using (itemid) where d.orderid = @orderid and d.isdelete = 0");
                    row["orderstatusmst"] = c.Rows("select statusid, statusname, goahead from orderstatusmst order by statusid");
                }
                return rows;
            },
            // "" when saved.
            ["orders/updateorder"] = c =>
            {
                Numbers(c, "shippingcharges");
                // The buyer's status push is only an outbox row. Its text is the statusname read
                // after the update, so it names the new status.
                c.Exec(@"update orders set shippingcharges = @shippingcharges, orderstatus = @orderstatus,
                    netamount = grossamount + @shippingcharges where orderid = @orderid;
                    insert into outbox (kind, sendto, title, txtmessage) select 'PUSH', p.notification_id, 'Your order ' || o.orderid,
                    s.statusname from orders o join familydetails p on p.personid = o.buyerid join orderstatusmst s on s.statusid = o.orderstatus
                    where o.orderid = @orderid");
                return "";
            },
            ["orders/deleteitem"] = c =>
            {
                c.Exec(@"update orderdtl set isdelete = 1 where orderdtlid = @orderdtlid;
                    update orders set grossamount = (select coalesce(sum(itemamount), 0) from orderdtl d where d.orderid = orders.orderid and d.isdelete = 0),
                    netamount = shippingcharges + (select coalesce(sum(itemamount), 0) from orderdtl d where d.orderid = orders.orderid and d.isdelete = 0)
                    where orderid = (select orderid from orderdtl where orderdtlid = @orderdtlid)");
                return "";
            },

            // Community administration
            ["post community"] = c =>
            {
                if (c["communitygroup"] is { } g && g != "" && g != "0" && c.Text("select 1 from communitygroup where communitygroup = @communitygroup") != "")
                    c.Exec(@"update communitygroup set communitygrouparea = @communitygrouparea, communitygroupname = @communitygroupname,
                        communitygrouptitle = @communitygrouptitle where communitygroup = @communitygroup");
                else
                    c.Args["communitygroup"] = c.Text(@"insert into communitygroup (communitygrouparea, communitygroupname, communitygrouptitle)
                        values (@communitygrouparea, @communitygroupname, @communitygrouptitle) returning communitygroup");
                if (c["communityid"] is null or "" or "0")
                    c.Args["communityid"] = c.Text(@"insert into community (communitygroup, communityname, communityalias, appsid, adminemail, custcareno, notificationgroup,
                        storeurl, isactive, sharelinktitle, merchantid, merchantkey, transactionwebsite, industrytype, communityarea, issignup,
                        usegroupcity, defaultlang, abouturl, aboutappurl, isgotra) values (@communitygroup, @communityname, @communityalias, @appsid,
                        @adminemail, @custcareno, @notificationgroup, @storeurl, @isactive, @sharelinktitle, coalesce(@merchantid, ''),
                        coalesce(@merchantkey, ''), coalesce(@transactionwebsite, ''), coalesce(@industrytype, ''), @communityarea, @issignup,
                        @usegroupcity, @defaultlang, coalesce(@abouturl, ''), coalesce(@aboutappurl, ''), @isgotra) returning communityid");
                else
                    c.Exec(@"update community set communitygroup = @communitygroup, communityname = @communityname, communityalias = @communityalias,
                        appsid = @appsid, adminemail = @adminemail, custcareno = @custcareno, notificationgroup = @notificationgroup,
                        storeurl = @storeurl, isactive = @isactive, sharelinktitle = @sharelinktitle, merchantid = coalesce(@merchantid, ''),
                        merchantkey = coalesce(@merchantkey, ''), transactionwebsite = coalesce(@transactionwebsite, ''),
                        industrytype = coalesce(@industrytype, ''), communityarea = @communityarea, issignup = @issignup,
                        usegroupcity = @usegroupcity, defaultlang = @defaultlang, abouturl = coalesce(@abouturl, ''),
                        aboutappurl = coalesce(@aboutappurl, ''), isgotra = @isgotra where communityid = @communityid");
                c.Exec(CommunityChoices, ("id", c["communityid"]));
                return "Saved Successfully";
            },
            ["community/getcommunityinfo"] = c => c.Text("select coalesce(communityinfo, '') from community where communityid = @communityid"),
            ["community/getcommunitygroupinfo"] = c => c.Text("select coalesce(groupinfo, '') from communitygroup where communitygrouptitle = @communitygrouptitle"),
            ["community/getnotificationcounter"] = c => c.Rows(@"select f.communityid,
                count(case when p.notification_id is not null and p.deviceinfo not like '%iOS%' and p.deviceinfo not like '%iPhone%' then 1 end) as android,
                count(case when p.notification_id is not null and (p.deviceinfo like '%iOS%' or p.deviceinfo like '%iPhone%') then 1 end) as iphone
                from familydetails p join familymst f using (familyid) where f.communityid = @communityid and p.isdeleted = 0"),
            ["community/sendnotification"] = c =>
            {
                // Only the logs_notification rows reach members here, through
                // misc/getlistnotifications. The PUSH outbox row, with url kept as its code, is
                // not sent.
                c.Exec(@"insert into outbox (kind, sendto, title, txtmessage, code) select 'PUSH', notificationgroup, @title, @body, nullif(@url, '')
                    from community where communityid = @communityid;
                    insert into logs_notification (personid, title, body, appcommand) select p.personid, @title, @body, nullif(@url, '')
                    from familydetails p join familymst f using (familyid) where f.communityid = @communityid and p.isdeleted = 0 and f.isblocked = 0");
                return "";
            },
            ["community/deletecommunity"] = c =>
            {
                if (c.Text("select 1 from familymst where communityid = @communityid") != "") return "Families are registered in this community";
                c.Exec("delete from dashboard where communityid = @communityid; delete from citymst where communityid = @communityid; delete from community where communityid = @communityid");
                return "SUCCESS";
            },
            ["community/getsignuplist"] = c => c.Rows("select id, communityname, contactperson, custcareno, signupon, nativename, cityname from communitysignup order by signupon desc"),
            // A confirmed request becomes a community of its app, with its native and resident city.
            ["community/confirmsignup"] = c =>
            {
                var id = c.Text(@"insert into community (communitygroup, communityname, communityalias, appsid, adminemail, custcareno, defaultlang, communitylanguage)
                    select (select min(communitygroup) from communitygroup), communityname, cityname, appsid, adminemail, custcareno, 'en', 'en'
                    from communitysignup where id = @id returning communityid");
                if (id == "") return "Request not found";
                // The "Community registered" e-mail to adminemail is only an EMAIL outbox row. The
                // request row is deleted in the same batch, so the e-mail text is read from it
                // first.
                c.Exec(@"insert into citymst (communityid, cityname, country, countrycode, mobiledigit, isnative) select @community, nativename, 'India', '91', 10, 1 from communitysignup where id = @id;
                    insert into citymst (communityid, cityname, country, countrycode, mobiledigit, isresident, issignup) select @community, cityname, 'India', '91', 10, 1, 1 from communitysignup where id = @id;
                    insert into dashboard (communityid, id, sortorder, title, iconfile) select @community, id, sortorder, title, iconfile from dashboard where communityid = 1;
                    insert into outbox (kind, emailid, title, txtmessage) select 'EMAIL', adminemail, 'Community registered', communityname || ' is registered' from communitysignup where id = @id;
                    delete from communitysignup where id = @id", ("community", id));
                c.Exec(CommunityChoices, ("id", id));
                return "Community created";
            },
            ["community/rejectsignup"] = c =>
            {
                c.Exec(@"insert into outbox (kind, emailid, title, txtmessage) select 'EMAIL', adminemail, 'Community request', communityname || ' was not accepted' from communitysignup where id = @id;
                    delete from communitysignup where id = @id");
                return "Request rejected";
            },

            // Family master
            ["post family"] = c =>
            {
                if (c["familyid"] is null or "" or "0")
                {
                    var id = c.Text($@"insert into familymst (communityid, nativeid, nativearea, cityid, mobileno, emailid, adminpoint, hidecontacts, isblocked, createdby)
                        values (@communityid, @nativeid, @nativearea, @cityid, @mobileno, @emailid, coalesce(@adminpoint, 0), @hidecontacts, @isblocked,
                        {LoginName})
                        returning familyid");
                    c.Exec(@"insert into familydetails (familyid, membername, fname, countrycode, mobileno, emailid, percityid, ismain, relation_id, relation, update_by)
                        values (@id, @membername, @membername, (select countrycode from citymst where cityid = @cityid), @mobileno, @emailid, @cityid, 1, 1, 'Self', @loginid);
                        update familydetails set profileid = printf('P%04d', personid) where familyid = @id", ("id", id));
                    return "Saved Successfully";
                }
                c.Exec(@"update familymst set nativeid = @nativeid, nativearea = @nativearea, cityid = @cityid, mobileno = @mobileno, emailid = @emailid,
                    adminpoint = coalesce(@adminpoint, 0), hidecontacts = @hidecontacts, isblocked = @isblocked where familyid = @familyid;
                    update familydetails set membername = @membername where familyid = @familyid and ismain = 1");
                return "Saved Successfully";
            },
            ["get family/delete"] = c =>
            {
                if (c.Text("select 1 from familydetails where familyid = @tid and isdeleted = 0") != "") return "Remove the members of this family first";
                c.Exec("delete from familydetails where familyid = @tid; delete from familymst where familyid = @tid");
                return "Deleted Successfully";
            },
            ["family/gettrashperson"] = c => c.Rows("select familyid, personid, membername, deleteon from familydetails where familyid = @familyid and isdeleted = 1 order by deleteon desc"),
            ["family/restoreperson"] = c => { c.Exec("update familydetails set isdeleted = 0, deleteon = null where personid = @personid"); return ""; },
            ["family/deletetrash"] = c => { c.Exec("delete from familydetails where personid = @personid and isdeleted = 1"); return ""; },

            // Member sign-up requests
            ["signup/getnewsignup"] = c => c.Rows(@"select row_number() over (order by s.createon desc) as recordno, s.signupid, s.communityid,
                cm.communityname, cm.communityalias, s.fname, s.mname, s.lname, s.mobileno, s.countrycode, r.cityname, s.nativeid, s.nativearea,
                s.percityid, n.cityname as nativename, s.createon, s.emailid, 'tel:+' || s.countrycode || s.mobileno as callingurl,
                coalesce(v.usertype in (0, 2), 0) as iseditvisible
                from signup s join community cm using (communityid) left join citymst r on r.cityid = s.percityid
                left join citymst n on n.cityid = s.nativeid left join familydetails v on v.personid = @personid
                where s.communityid = @communityid and s.isactivate = 0 order by recordno"),
            ["signup/getsignupinfo"] = c => c.Rows(@"select s.signupid, s.communityid, s.fname, s.mname, s.lname, s.mobileno, s.emailid, s.nativeid,
                s.familyid, s.isactivate, s.percityid, s.refid as createby, s.nativearea, n.cityname as nativename, r.cityname,
                'tel:+' || s.countrycode || s.mobileno as callingurl from signup s left join citymst r on r.cityid = s.percityid
                left join citymst n on n.cityid = s.nativeid where s.signupid = @signupid"),
            // Accepting makes the request a new family headed by the member, who can then log in.
            ["signup/active"] = c =>
            {
                if (c.Text("select 1 from signup where signupid = @signupid and isactivate = 0") == "") return "This request is already handled";
                if (c.Text("select 1 from familydetails p join signup s on s.signupid = @signupid where p.isdeleted = 0 and p.mobileno = s.mobileno") != "")
                    return "Mobile No. is already registered";
                var family = c.Text($@"insert into familymst (communityid, nativeid, nativearea, cityid, mobileno, emailid, createdby)
                    select communityid, nativeid, nativearea, percityid, mobileno, emailid,
                    {LoginName} from signup where signupid = @signupid returning familyid");
                var person = c.Text(@"insert into familydetails (familyid, fname, mname, lname, membername, countrycode, mobileno, emailid, percityid,
                    ismain, relation_id, relation, update_by) select @family, fname, mname, lname, trim(fname || ' ' || coalesce(mname, '') || ' ' || coalesce(lname, '')),
                    countrycode, mobileno, emailid, percityid, 1, 1, 'Self', @loginid from signup where signupid = @signupid returning personid", ("family", family));
                // The acceptance SMS is only an SMS outbox row, which misc/getotplogs lists among
                // the messages to the community's numbers.
                c.Exec(@"update familydetails set profileid = printf('P%04d', personid) where personid = @person;
                    update signup set isactivate = 1, familyid = @family, personid = @person where signupid = @signupid;
                    insert into outbox (kind, countrycode, mobileno, txtmessage) select 'SMS', countrycode, mobileno,
                    'Your registration is accepted: log in with this mobile number' from signup where signupid = @signupid",
                    ("family", family), ("person", person));
                return "Activated Successfully";
            },
            ["signup/reject"] = c => { c.Exec("update signup set isactivate = 2 where signupid = @signupid"); return "Rejected"; },

            // Missing details, alert, adverts, city master
            ["misc/getsinglename_v2"] = c => new[]
            {
                new Row
                {
                    ["msg"] = c.Text("select singlenamemsg from community where communityid = @communityid"),
                    ["singlename"] = c.Rows(MemberRows + @" and (select count(*) from familydetails m where m.familyid = f.familyid and m.isdeleted = 0) = 1"),
                }
            },
            ["misc/getinactivemembers"] = c => new[]
            {
                new Row
                {
                    ["msg"] = c.Text("select inactivemsg from community where communityid = @communityid"),
                    ["inactive"] = c.Rows(MemberRows + " and p.logintime is null and p.ismain = 1"),
                }
            },
            ["alert/edit"] = c => c.Rows("select id, communityid, alert, startdate, enddate from alert where communityid = @communityid order by id desc limit 1"),
            ["post alert"] = c =>
            {
                foreach (var d in new[] { "startdate", "enddate" }) c.Args[d] = Iso(c[d]);
                if (c.Exec("update alert set alert = @alert, startdate = @startdate, enddate = @enddate where id = coalesce(@id, (select max(id) from alert where communityid = @communityid))") == 0)
                    c.Exec("insert into alert (communityid, alert, startdate, enddate) values (@communityid, @alert, @startdate, @enddate)");
                return "Saved Successfully";
            },
            ["advertisment/getall"] = c => c.Rows(@"select advtid, advtid as setadvtid, communityid, communityid as setcommunityid, description, expdate,
                tiny_advtimage, ondashboard, onfamilydetails, onmatrimonial, seconds from advertisment where communityid = @communityid order by expdate desc"),
            ["advertisment/getadvtimage"] = c => c.Rows("select advtid, advtimage, seconds from advertisment where advtid = @advtid"),
            ["post advertisment"] = c =>
            {
                c.Args["setexpdate"] = Iso(c["setexpdate"]);
                if (c["setadvtid"] is null or "" or "0")
                    c.Args["setadvtid"] = c.Text(@"insert into advertisment (communityid, description, expdate, ondashboard, onfamilydetails, onmatrimonial, seconds)
                        values (coalesce(nullif(@setcommunityid, 0), @communityid), @description, @setexpdate, @ondashboard, @onfamilydetails,
                        @onmatrimonial, @seconds) returning advtid");
                else
                    c.Exec(@"update advertisment set description = @description, expdate = @setexpdate, ondashboard = @ondashboard,
                        onfamilydetails = @onfamilydetails, onmatrimonial = @onmatrimonial, seconds = @seconds where advtid = @setadvtid");
                if (!string.IsNullOrEmpty(c["advtimage"]))
                    c.Exec("update advertisment set advtimage = @advtimage, tiny_advtimage = @advtimage where advtid = @setadvtid");
                return "Saved Successfully";
            },
            ["advertisment/delete"] = c => { c.Exec("delete from advertisment where advtid = @advtid"); return "Deleted Successfully"; },
            // The country list starts with a none-chosen row: CityMst takes position 0 as no country.
            ["city/citymasters"] = c => c.Rows(@"select usertype in (0, 2) as isaddedit, usertype = 0 as nativeedit, usertype = 0 as isdelete,
                (select json_group_array(json_object('country', country, 'countrycode', countrycode, 'mobiledigit', cast(mobiledigit as text)))
                from (select 'Select' as country, '' as countrycode, '' as mobiledigit union all select country, countrycode, mobiledigit from country))
                as countrys from familydetails where personid = @loginid")
                .Select(r => { r["countrys"] = System.Text.Json.JsonDocument.Parse((string)r["countrys"]).RootElement.Clone(); return r; }).ToList(),
            ["post city"] = c =>
            {
                if (c["cityid"] is null or "" or "0")
                    c.Exec(@"insert into citymst (cityname, statename, country, countrycode, communityid, isnative, isresident, issignup, cityinfo, mobiledigit)
                        values (@cityname, @statename, @country, @countrycode, @communityid, @isnative, @isresident, @issignup, @cityinfo, @mobiledigit)");
                else
                    c.Exec(@"update citymst set cityname = @cityname, statename = @statename, country = @country, countrycode = @countrycode,
                        isnative = @isnative, isresident = @isresident, issignup = @issignup, cityinfo = @cityinfo, mobiledigit = @mobiledigit
                        where cityid = @cityid");
                return "Saved Successfully";
            },
            ["get city/delete"] = c =>
            {
                if (c.Text("select 1 from familymst where nativeid = @tid or cityid = @tid union select 1 from familydetails where percityid = @tid") != "")
                    return "Families use this city";
                c.Exec("delete from citymst where cityid = @tid");
                return "Deleted Successfully";
            },

            // App users: rights, push, remote logout
            ["appusers/getusers"] = c => c.Rows(@"select p.personid, f.communityid, p.familyid, p.membername, p.usertype, p.countrycode, p.mobileno,
                p.deviceinfo, p.notification_id, p.logintime, n.cityname as nativename, r.cityname, u.usertypename,
                (select count(*) from familydetails m where m.familyid = p.familyid and m.isdeleted = 0) as members, p.fullview,
                v.usertype = 0 and p.personid <> v.personid as loginas, p.logintime is not null as logout
                from familydetails p join familymst f using (familyid) left join citymst n on n.cityid = f.nativeid
                left join citymst r on r.cityid = p.percityid left join usertypemst u on u.usertype = p.usertype
                join familydetails v on v.personid = @loginid
                where f.communityid = @communityid and p.isdeleted = 0 and (p.deviceinfo is not null or p.usertype <> 1)
                order by p.usertype, p.membername"),
            ["get notification/send"] = c =>
            {
                // The push goes no further than the outbox. The logs_notification rows are matched
                // by notification_id equal to @to, so a token held by no member logs nothing.
                c.Exec(@"insert into outbox (kind, sendto, title, txtmessage, code) values ('PUSH', @to, @title, @body, @appcommand);
                    insert into logs_notification (personid, title, body, appcommand) select personid, @title, @body, @appcommand
                    from familydetails where notification_id = @to");
                return "SUCCESS";
            },
            ["misc/sendlogout"] = c =>
            {
                // The LOGOUT push is only an outbox row. What logs the member out is the cleared
                // logintime, which also drops the logout flag in appusers/getusers.
                c.Exec(@"insert into outbox (kind, sendto, title, code) select 'PUSH', notification_id, 'Logout', 'LOGOUT' from familydetails where personid = @personid;
                    update familydetails set logintime = null where personid = @personid");
                return "SUCCESS";
            },
            ["misc/sendbulklogout"] = c =>
            {
                var n = c.Exec($@"insert into outbox (kind, sendto, title, code) select 'PUSH', p.notification_id, 'Logout', 'LOGOUT'
                    from familydetails p join familymst f using (familyid) where f.communityid = {PersonCommunity} and p.personid <> @personid
                    and p.logintime < @logintime", ("logintime", Iso(c["logintime"])));
                c.Exec($@"update familydetails set logintime = null where personid <> @personid and logintime < @logintime
                    and familyid in (select familyid from familymst where communityid = {PersonCommunity})", ("logintime", Iso(c["logintime"])));
                return $"SUCCESS: {n} logged out";
            },

            // Names, locations, OTP log, phone book
            ["misc/getenglishname"] = c => RowsOrEmpty(c.Rows(@"select row_number() over (order by p.membername) as recordno, f.communityid, p.personid,
                p.familyid, p.membername, n.cityname as nativename, r.cityname, cm.communityname || ', ' || cm.communityalias as communityfullname,
                'MICROSOFT' as translateservice, cm.communitylanguage from familydetails p join familymst f using (familyid)
                join community cm using (communityid) left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = p.percityid
                where f.communityid = @communityid and p.isdeleted = 0 and p.membername glob '*[^ -~]*' order by recordno")),
            ["misc/getgeolocation"] = c => RowsOrEmpty(c.Rows($@"select row_number() over (order by p.home_dt desc) as recordno, f.communityid,
                cm.communityname, p.personid, p.membername, n.cityname as nativename, p.peraddr, p.perarea, r.cityname, p.perpin, p.countrycode,
                p.mobileno, p.fullview, g.gender as gendername, p.relation, p.occupation, p.husbandname, p.inlaw_native,
                p.gender = 1 and p.matstatus <> 1 as view_inlaw_native, 1 as updateinfo, p.home_dt as update_dt, u.membername as updateby,
                s.statusname, p.latitude, p.longitude, {ViewProfile} as viewprofile, p.home_featurename, p.home_locality, p.home_adminarea,
                p.perpin as home_postalcode, p.home_countryname, p.home_countrycode
                from familydetails p join familymst f using (familyid) join community cm using (communityid)
                left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = p.percityid
                left join gendermst g on g.genderid = p.gender left join matstatusmst s on s.statusid = p.matstatus
                left join familydetails u on u.personid = p.update_by left join familydetails v on v.personid = @personid
                where f.communityid = {PersonCommunity} and p.isdeleted = 0 and p.latitude <> 0 and p.home_dt >= @updatedate order by recordno",
                ("updatedate", Iso(c["updatedate"])))),
            ["misc/removehomelocation"] = c =>
            {
                c.Exec(@"update familydetails set latitude = 0, longitude = 0, home_featurename = null, home_locality = null, home_adminarea = null,
                    home_countryname = null, home_countrycode = null, home_dt = strftime('%Y-%m-%dT%H:%M:%S','now') where personid = @personid");
                return "Home location removed";
            },
            ["misc/getotplogs"] = c => c.Rows($@"select smsid, senton, countrycode, mobileno, txtmessage from outbox
                where kind in ('OTP', 'SIGNUP', 'MOBILE', 'OPTOUT', 'SMS') and (mobileno in (select p.mobileno from familydetails p
                join familymst f using (familyid) where f.communityid = {PersonCommunity.Replace("@personid", "@loginid")})
                or mobileno in (select mobileno from signup where communityid = {PersonCommunity.Replace("@personid", "@loginid")}))
                order by smsid desc limit 200"),
            ["get phonebook/waphonebook"] = c => c.Rows(PhoneBook),
            // The phone book goes by e-mail (kept in the outbox); the reply is the same list.
            ["misc/exportdata"] = c =>
            {
                var rows = c.Rows(PhoneBook);
                c.Exec("insert into outbox (kind, emailid, title, txtmessage) values ('EMAIL', @emailid, 'Phone book', @list)",
                    ("list", string.Join("\n", rows.Select(r => $"{r["membername"]}, {r["nativename"]}, {r["cityname"]}, +{r["countrycode"]} {r["mobileno"]}"))));
                return rows;
            },
        };

        /// <summary>Community @id's lists the community page offers (ModelCommunity.languages, appsids), where it has none:
        /// the app's languages and the apps of the communities.</summary>
        const string CommunityChoices = @"update community set
            languages = coalesce(nullif(languages, ''), (select json_group_array(json_object('langcode', langcode, 'lang', lang))
              from (select langcode, lang from language order by sortorder))),
            appsids = coalesce(nullif(appsids, ''), (select json_group_array(json_object('appsid', appsid))
              from (select distinct appsid from community where coalesce(appsid, '') <> '' order by appsid)))
            where communityid = @id";

        /// <summary>The viewer (v, from @personid) may edit family p: an administrator or one of the family.</summary>
        const string CanEdit = "(v.usertype in (0, 2) or v.familyid = p.familyid)";

        /// <summary>The viewer (v) may open p's profile: the profile of an unmarried person of the viewer's gender is
        /// not seen (ERRProfileNotSeenUnmarried), except by an administrator or one of the family.</summary>
        const string ViewProfile = "coalesce(" + CanEdit + " or p.matstatus <> 1 or p.gender <> v.gender, 0)";

        /// <summary>p's birthday this year if it is today or later, else next year's (29 February: 1 March in other years).</summary>
        const string NextBirthday = @"case when date(strftime('%Y', 'now') || strftime('-%m-%d', p.dob), '+0 days') >= date('now')
            then date(strftime('%Y', 'now') || strftime('-%m-%d', p.dob), '+0 days')
            else date((strftime('%Y', 'now') + 1) || strftime('-%m-%d', p.dob), '+0 days') end";

        /// <summary>Whole months since p's birth (ageyear, agemonth).</summary>
        const string AgeMonths = @"((cast(strftime('%Y','now') as integer) - cast(strftime('%Y', p.dob) as integer)) * 12
            + cast(strftime('%m','now') as integer) - cast(strftime('%m', p.dob) as integer) - (strftime('%d','now') < strftime('%d', p.dob)))";

        /// <summary>The second number to call, "" for none.</summary>
        const string CallingUrl2 = "case when p.alternateno <> '' then 'tel:+' || p.countrycode || p.alternateno else '' end as callingurl2";

        /// <summary>Members (ClsPrivar rows) of unblocked families as the viewer (v: @loginid, else @personid) sees
        /// them; callers add "and ..." conditions.</summary>
        const string PersonList = $@"select p.personid, p.familyid, p.profileid, p.fname, p.mname, p.lname, p.membername, p.dob,
            p.birthplace, p.gender, g.gender as gendername, p.matstatus, s.statusname, p.relation, p.education, p.education_type,
            p.occupation, p.occupation_id, p.jobcompany, p.jobdesignation, p.maternalhome, p.husbandname, p.inlaw_native, p.height,
            p.weight, coalesce(p.bloodgroup, '') as bloodgroup, p.donateblood, p.countrycode, p.countrycode as countrycoderesi,
            coalesce(p.mobileno, '') as mobileno, coalesce(p.alternateno, '') as alternateno, p.emailid, p.peraddr, p.perarea, p.perpin,
            p.percityid, p.ismain, p.notes, p.photoimage, p.tiny_photoimage, p.latitude,
            p.longitude, p.last_latitude, p.last_longitude, p.last_logtime, p.update_dt, p.logintime, p.deviceinfo, p.usertype,
            p.matrimonialhide, p.preferredcountry, p.gotra, f.nativearea, f.hidecontacts, n.cityname as nativename, r.cityname,
            cm.communityid, cm.communityname, cm.communityalias, h.membername as headperson, {Age} as age, {AgeMonths} / 12 as ageyear,
            {AgeMonths} % 12 as agemonth, 'tel:+' || p.countrycode || p.mobileno as callingurl, {CallingUrl2},
            {ViewProfile} as viewprofile, p.fullview, coalesce({CanEdit}, 0) as isedit, 'MICROSOFT' as translateservice,
            cm.communitylanguage, co.mapcountrycode
            from familydetails p join familymst f using (familyid) join community cm using (communityid)
            left join familydetails v on v.personid = coalesce(@loginid, @personid)
            left join familydetails h on h.familyid = p.familyid and h.ismain = 1 and h.isdeleted = 0
            left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = p.percityid
            left join gendermst g on g.genderid = p.gender left join matstatusmst s on s.statusid = p.matstatus
            left join country co on co.countrycode = p.countrycode
            where p.isdeleted = 0 and f.isblocked = 0";

        /// <summary>Committee members of a community (@communityid) as the viewer (@personid) sees them.</summary>
        const string Committee = @"select p.personid, f.communityid, p.familyid, p.membername, p.countrycode, p.mobileno, f.nativearea,
            n.cityname as nativename, r.cityname, t.membertypename, t.membertypeid, p.gender, coalesce(v.usertype in (0, 2), 0) as isedit,
            p.tiny_photoimage from committee x join familydetails p using (personid) join familymst f on f.familyid = p.familyid
            join committeetype t on t.membertypeid = x.membertypeid left join citymst n on n.cityid = f.nativeid
            left join citymst r on r.cityid = p.percityid left join familydetails v on v.personid = @personid
            where f.communityid = @communityid and p.isdeleted = 0";

        /// <summary>Families that answered event @eventid (x), with their head (h); callers add "and ..." conditions.</summary>
        const string EventFamilies = @"select x.presentid, n.cityname as nativename, r.cityname, h.personid, h.membername, x.eventid,
            x.familyid, (select count(*) from familydetails m where m.familyid = x.familyid and m.isdeleted = 0) as personcount,
            (select count(*) from familydetails m where m.familyid = x.familyid and m.isdeleted = 0) as totalperson, x.noofpax,
            x.presents, e.amountperpax, x.paidamount, x.remarks, x.updatedt, coalesce(v.usertype in (0, 2), 0) as isdelete,
            coalesce(v.usertype in (0, 2), 0) as isedit, x.paiddate is not null as ispaid, x.noofpax > 0 as showdigitalpass,
            h.countrycode, h.mobileno, u.membername as updateby_member, h.fullview
            from eventpresent x join events e using (eventid) join familymst f on f.familyid = x.familyid
            left join familydetails h on h.familyid = x.familyid and h.ismain = 1 and h.isdeleted = 0
            left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = f.cityid
            left join familydetails u on u.personid = x.updateby left join familydetails v on v.personid = @personid
            where x.eventid = @eventid";

        /// <summary>Members who answered mass wedding @weddingid with @status.</summary>
        const string WeddingMembers = @"select m.weddingid, m.personid, p.membername, n.cityname as nativename, r.cityname, m.approvedby,
            case when m.status = 'APPROVED' then m.updatedt end as approvedon, a.membername as ap_membername,
            an.cityname as ap_nativename, ar.cityname as ap_cityname
            from massweddingmember m join familydetails p using (personid) join familymst f on f.familyid = p.familyid
            left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = p.percityid
            left join familydetails a on a.personid = m.approvedby left join familymst af on af.familyid = a.familyid
            left join citymst an on an.cityid = af.nativeid left join citymst ar on ar.cityid = a.percityid
            where m.weddingid = @weddingid and m.status = @status order by p.membername";

        /// <summary>Members registered for fair @fairid; callers add "and ..." conditions.</summary>
        const string FairMembers = $@"select p.personid, p.membername, p.profileid, p.birthtime, {Age} as age, p.education,
            n.cityname as nativename, p.maternalhome, p.gender, g.gender as gendername, p.relation,
            case when m.paiddate is not null then 'Paid' else 'Registered' end as status, p.occupation,
            s.statusname, p.countrycode, p.mobileno, p.alternateno, p.photoimage, p.tiny_photoimage, m.fairid,
            coalesce(v.usertype in (0, 2), 0) as canpay, case when p.gender = 1 then x.femaleamount else x.maleamount end as fairamount,
            m.amount, m.refno, m.remarks, m.registeron, m.paiddate, cm.merchantid, cm.merchantkey, cm.industrytype, cm.transactionurl,
            cm.transactionwebsite, cm.transactionstatusurl
            from fairmember m join matrimonialfair x using (fairid) join familydetails p on p.personid = m.personid
            join familymst f on f.familyid = p.familyid join community cm on cm.communityid = x.communityid
            left join citymst n on n.cityid = f.nativeid left join gendermst g on g.genderid = p.gender
            left join matstatusmst s on s.statusid = p.matstatus left join familydetails v on v.personid = @personid
            where m.fairid = @fairid";

        /// <summary>Businesses (b) with their owner (ModelBusinessData) as the viewer (@personid) may change them; callers
        /// add the where clause.</summary>
        const string BusinessList = @"select row_number() over (order by b.businessname) as recordno, b.id, b.categoryid, b.communityid,
            b.personid, p.familyid, p.membername, b.businessname, b.description, b.businessaddress, b.businessarea, b.cityid, r.cityname,
            p.countrycode, b.latitude, b.longitude, p.mobileno, b.createby, b.id as businessid, b.gstno, b.pincode, b.sellingarea,
            b.isselling, exists (select 1 from item i where i.businessid = b.id) as isshop,
            coalesce(b.personid = v.personid or v.usertype in (0, 2), 0) as isedit
            from business b join familydetails p using (personid) left join citymst r on r.cityid = b.cityid
            left join familydetails v on v.personid = @personid";

        /// <summary>In-stock variants of open shops of the buyer's (@personid) community selling in the buyer's city.</summary>
        const string Products = $@"select b.id as businessid, b.businessname, i.itemid, v.variantid, i.itemname, i.brandname, i.itemdescription,
            v.variantname, s.subunitname, v.mrp, v.sellingprice, v.viewcount, v.updatedt,
            (select medianame from media m where m.folder = 'productdata' and m.variantid = v.variantid order by mediaid limit 1) as imagename
            from variant v join item i using (itemid) join business b on b.id = i.businessid left join subunit s on s.subunitid = v.subunitid
            where b.isselling = 1 and v.instock = 1 and b.communityid = {PersonCommunity}
            and (coalesce(b.sellingarea, 'All') like '%All%' or instr(b.sellingarea, (select r.cityname from familydetails p
              join citymst r on r.cityid = p.percityid where p.personid = @personid)) > 0)";

        const string DashboardItem = @"json_object('businessid', l.businessid, 'variantid', l.variantid, 'brandname', l.brandname,
            'itemname', l.itemname, 'itemdescription', l.itemdescription, 'variantname', l.variantname, 'mrp', l.mrp,
            'sellingprice', l.sellingprice, 'imagename', l.imagename)";

        /// <summary>Orders (o) with the shop's and the buyer's details, for either side's list.</summary>
        const string OrderList = @"select o.orderid, o.orderdate, o.buyerid, o.orderfor, o.grossamount, o.shippingcharges, o.netamount,
            o.orderstatus, s.statusname, b.personid, b.businessname, br.cityname as sellercity, sp.countrycode as seller_countrycode,
            sp.mobileno as seller_mobileno, sp.mobileno as _mobileno, u.membername as buyername, ur.cityname as buyercity,
            u.countrycode as buyer_countrycode, u.mobileno as buyer_mobileno, 1 as callvisible
            from orders o join business b on b.id = o.orderfor join familydetails sp on sp.personid = b.personid
            join familydetails u on u.personid = o.buyerid left join citymst br on br.cityid = b.cityid
            left join citymst ur on ur.cityid = u.percityid left join orderstatusmst s on s.statusid = o.orderstatus";

        /// <summary>Members of community @communityid (ModelSingleNames / ModelInActiveNames); callers add "and ..." conditions.</summary>
        const string MemberRows = @"select row_number() over (order by n.cityname, p.membername) as recordno, f.communityid, p.familyid,
            p.personid, cm.communityname, cm.communityalias, cm.communityname || ', ' || cm.communityalias as communityfullname, p.membername,
            n.cityname as nativename, f.nativearea, r.cityname, p.countrycode, p.mobileno, p.alternateno, f.createdate, f.createdby,
            p.logintime, p.deviceinfo, (select count(*) from familydetails m where m.familyid = f.familyid and m.isdeleted = 0) as counts, f.point
            from familydetails p join familymst f using (familyid) join community cm using (communityid)
            left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = p.percityid
            where f.communityid = @communityid and p.isdeleted = 0 and f.isblocked = 0";

        /// <summary>Members with a mobile number in community @communityid (ClsPhoneBook).</summary>
        const string PhoneBook = @"select f.communityid, p.familyid, p.personid, p.membername, n.cityname as nativename, r.cityname,
            p.countrycode, p.mobileno, p.alternateno, p.fullview from familydetails p join familymst f using (familyid)
            left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = p.percityid
            where f.communityid = @communityid and p.isdeleted = 0 and f.isblocked = 0 and coalesce(p.mobileno, '') <> ''
            order by n.cityname, p.membername";

        /// <summary>Relation requests (x) to member t, from member q.</summary>
        const string RelationPending = @"select x.id, q.membername as requestfrom, t.membername as requestto, m.relation,
            n.cityname as nativename, r.cityname, cm.communityname, q.tiny_photoimage
            from relative x join familydetails q on q.personid = x.personid1 join familydetails t on t.personid = x.personid2
            join familymst qf on qf.familyid = q.familyid join community cm on cm.communityid = qf.communityid
            left join relationmst m on m.relationid = x.relationid left join citymst n on n.cityid = qf.nativeid
            left join citymst r on r.cityid = q.percityid";

        /// <summary>Families of a native place (in its community), with their head, as the viewer (@loginid) may change them.</summary>
        const string FamilyList = $@"select f.*, h.personid, h.membername, n.cityname as nativename, r.cityname,
            (select count(*) from familydetails m where m.familyid = f.familyid and m.isdeleted = 0) as counts,
            v.usertype in (0, 2) as isedit, v.usertype = 0 as isdelete, v.usertype in (0, 2) as showtrash
            from familymst f join familydetails v on v.personid = @loginid
            left join familydetails h on h.familyid = f.familyid and h.ismain = 1 and h.isdeleted = 0
            left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = f.cityid
            where f.nativeid = @nativeid and f.communityid = {NativeCommunity} order by h.membername";

        static readonly string[] PersonColumns = ("fname mname lname membername dob birthplace birthtime gender matstatus inlaw_native husbandname " +
            "height weight relation relation_id maternalhome education_type education occupation occupation_id jobcompany jobdesignation " +
            "peraddr perarea percityid perpin bloodgroup notes mobileno alternateno emailid residentid deletelock preferredcountry " +
            "donateblood preferredcommunity gotra latitude longitude update_by").Split(' ');

        /// <summary>familydetails (JSON ModelFamilyDetailsSet): adds (personid 0) or updates a member.</summary>
        static object SavePerson(Call c)
        {
            if (!string.IsNullOrEmpty(c["mobileno"]))
            {
                var taken = c.Text("select membername from familydetails where isdeleted = 0 and personid <> @personid and (mobileno = @mobileno or alternateno = @mobileno)");
                if (taken != "") return "Mobile No. " + c["mobileno"] + " is already registered to " + taken;
            }
            foreach (var (name, format) in new[] { ("dob", "yyyy-MM-dd'T'00:00:00"), ("birthtime", "'0001-01-01T'HH:mm:ss") })
                if (DateTime.TryParse(c[name], System.Globalization.CultureInfo.InvariantCulture, out var d)) c.Args[name] = d.ToString(format);
            var id = c["personid"];
            if (id is null or "0")
                id = c.Text($@"insert into familydetails (familyid, countrycode, profileid, {string.Join(", ", PersonColumns)})
                    values (@familyid, (select countrycode from familydetails where familyid = @familyid and ismain = 1), null,
                    {string.Join(", ", PersonColumns.Select(n => "@" + n))}) returning personid");
            else
                c.Exec($"update familydetails set {string.Join(", ", PersonColumns.Select(n => n + " = @" + n))} where personid = @personid");
            c.Exec("update familydetails set profileid = coalesce(profileid, printf('P%04d', personid)), update_dt = strftime('%Y-%m-%dT%H:%M:%S','now') where personid = @id", ("id", id));
            if (!string.IsNullOrEmpty(c["photoimage"]))
                c.Exec("update familydetails set photoimage = @photoimage, tiny_photoimage = @photoimage where personid = @id", ("id", id));
            // The member's business, entered on the same form.
            if (c["isbusiness"] == "True" && !string.IsNullOrEmpty(c["businessname"]))
            {
                var b = c.Text("select id from business where personid = @id order by id limit 1", ("id", id));
                c.Exec(b == "" ? @"insert into business (personid, categoryid, communityid, businessname, description, businessaddress,
                        businessarea, gstno, sellingarea, cityid, latitude, longitude, createby) values (@id, @categoryid,
                        (select communityid from familymst where familyid = @familyid), @businessname, @description, @businessaddress,
                        @businessarea, @gstno, coalesce(@sellingarea, 'All'), @businesscityid, @blatitude, @blongitude, @update_by)"
                    : @"update business set categoryid = @categoryid, businessname = @businessname, description = @description,
                        businessaddress = @businessaddress, businessarea = @businessarea, gstno = @gstno, sellingarea = coalesce(@sellingarea, 'All'),
                        cityid = @businesscityid, latitude = @blatitude, longitude = @blongitude where id = @b", ("id", id), ("b", b));
            }
            return "SUCCESS";
        }

        const string FormTexts = @"fname mname lname birthplace maternalhome inlaw_native husbandname height weight education jobcompany
            jobdesignation peraddr perarea perpin notes mobileno alternateno emailid gotra preferredcountry preferredcommunity";

        /// <summary>Text columns of alias as "" where they are null.</summary>
        static string Texts(string alias, string names) =>
            string.Join(", ", names.Split(' ', '\n').Select(n => n.Trim()).Where(n => n != "").Select(n => $"coalesce({alias}.{n}, '') as {n}"));

        /// <summary>Numbers typed in the app: an entry left empty is 0, as the real database's number columns take it
        /// (text stored in one would fail every list that reads it).</summary>
        static void Numbers(Call c, params string[] names)
        {
            foreach (var name in names)
                if (c.Args.ContainsKey(name) && string.IsNullOrWhiteSpace(c[name])) c.Args[name] = 0;
        }

        /// <summary>A date the app sent (e.g. "05-Mar-2024") as ISO text; other text as it is.</summary>
        static string Iso(string s) => DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out var d) ? d.ToString("yyyy-MM-dd'T'HH:mm:ss") : s;

        /// <summary>The blood group from the query, where an unescaped "+" arrives as a space.</summary>
        static string BloodGroup(Call c) => c["bloodgroup"]?.Replace(' ', '+').Trim();

        /// <summary>A picture turned clockwise by angle degrees on a canvas that holds it whole, in format (a PNG stays a PNG).</summary>
        static byte[] Turn(SkiaSharp.SKBitmap picture, int angle, SkiaSharp.SKEncodedImageFormat format)
        {
            double r = angle * Math.PI / 180, cos = Math.Abs(Math.Round(Math.Cos(r), 6)), sin = Math.Abs(Math.Round(Math.Sin(r), 6));
            using var turned = new SkiaSharp.SKBitmap((int)Math.Round(picture.Width * cos + picture.Height * sin),
                (int)Math.Round(picture.Width * sin + picture.Height * cos));
            using (var canvas = new SkiaSharp.SKCanvas(turned))
            {
                canvas.Clear(SkiaSharp.SKColors.White);
                canvas.Translate(turned.Width / 2f, turned.Height / 2f);
                canvas.RotateDegrees(angle);
                canvas.DrawBitmap(picture, -picture.Width / 2f, -picture.Height / 2f);
            }
            using var data = turned.Encode(format, 90);
            return data.ToArray();
        }

        /// <summary>Keeps the uploaded part "File" under folder (served again as folder/name); returns the name.</summary>
        static string SaveFile(Call c, string folder, params (string name, object value)[] owner)
        {
            // The upload is kept as bytes in the media table's data column, not as a file on disk.
            // Its name gets a new GUID, so two uploads with the same prefix and file name never
            // share a medianame.
            var file = c.Http.Request.Form.Files.GetFile("File");
            using var bytes = new MemoryStream();
            file.CopyTo(bytes);
            var name = $"{c["prefix"]}_{Guid.NewGuid():N}{Path.GetExtension(file.FileName)}".ToLowerInvariant();
            c.Exec("insert into media (folder, medianame, data, storyid, variantid) values (@folder, @name, @data, @storyid, @variantid)",
                owner.Concat(new (string, object)[] { ("folder", folder), ("name", name), ("data", bytes.ToArray()) }).ToArray());
            return name;
        }

        /// <summary>paytm/*CallBack: keeps what the gateway posted (query and form) for the billing side.</summary>
        static object PaymentCallback(Call c)
        {
            c.Exec("insert into paymentcallback (path, orderid, posted) values (@path, @orderid, @posted)",
                ("path", c.Http.Request.Path.Value), ("posted", System.Text.Json.JsonSerializer.Serialize(c.Args.Where(a => a.Key != "baseurl").ToDictionary())));
            return "";
        }

        static object SignupRow(Call c, string signupid) => c.Rows(@"select s.signupid, s.communityid as samajid, s.communityid, s.fname,
            s.mname, s.lname, s.countrycode, s.mobileno, s.emailid, s.nativeid, s.nativearea, s.percityid, s.percityid as cityid,
            s.familyid, s.isactivate, s.personid, c.custcareno, c.communityname, c.communityalias, c.defaultlang
            from signup s left join community c using (communityid) where s.signupid = @signupid", ("signupid", signupid));
    }
}

// Stands in for the community's web API: the table of paths the app calls (lower case; a key
// "get x" / "post x" wins over "x") and the stored procedures its raw SQL names.
namespace Community.Server
{
    using Row = Dictionary<string, object>;

    sealed partial class Api
    {
        const string Age = "(cast(strftime('%Y','now') as integer) - cast(strftime('%Y', p.dob) as integer) - (strftime('%m-%d','now') < strftime('%m-%d', p.dob)))";
        const string PersonCommunity = "(select f.communityid from familydetails p join familymst f using (familyid) where p.personid = @personid)";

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
            ["GetUserTypeMst"] = (new[] { "loginid" },
                "select usertype, usertypename from usertypemst where usertype >= (select usertype from familydetails where personid = @loginid) order by usertype"),
        };

        static readonly Dictionary<string, Func<Call, object>> Handlers = new()
        {
            // Raw SQL gateways
            ["sql"] = c => Sql(c, false),
            ["sql/getjsonresult"] = c => Sql(c, true),

            // Login, token, theme, language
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
                    0 as notification, p.deviceinfo, p.notification_id, c.communitylanguage, 0 as isselling, c.isgotra,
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
                    ["pendingrelations"] = new List<Row>(),
                    ["matrimonialfairs"] = new List<Row>(),
                    // Open mass weddings for the family's unmarried members of age (girls 18, boys 21) not yet asked.
                    ["masswedding"] = c.Rows($@"select null as id, p.personid, w.weddingid, w.weddingdate, w.details, w.organizedby,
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
                    c.Exec(@"insert into outbox (kind, sendto, title, txtmessage) select 'PUSH', notificationgroup, 'New sign-up',
                        'NEWSIGNUP:' || @id from community where communityid = @communityid;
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
            ["familydetails/getfamilydetails"] = c => c.Rows($@"select p.*, g.gender as gendername, s.statusname, r.cityname,
                f.nativearea, coalesce(v.fullview, 1) as fullview, cm.communitylanguage, 'MICROSOFT' as translateservice,
                1 as showicard, 1 as editcityid, coalesce({CanEdit} and p.ismain = 0 and coalesce(p.deletelock, 0) = 0, 0) as btndelete,
                coalesce({CanEdit} and p.ismain = 0, 0) as issetmain, coalesce(v.usertype in (0, 2), 0) as ismove,
                coalesce({CanEdit} and p.ismain = 0, 0) as isseperate, 0 as addinfair
                from familydetails p join familymst f using (familyid) join community cm using (communityid)
                left join gendermst g on g.genderid = p.gender left join matstatusmst s on s.statusid = p.matstatus
                left join citymst r on r.cityid = p.percityid left join familydetails v on v.personid = @personid
                where p.familyid = @familyid and p.isdeleted = 0 order by p.ismain desc, p.dob"),
            ["familydetails/getpickerdata"] = c => new[]
            {
                new Row
                {
                    ["businesscategory"] = c.Rows("select categoryid, categoryname, categorytype, 0 as counts from businesscategory where communityid = @communityid order by categoryname"),
                    ["businesscity"] = c.Rows("select * from citymst where communityid = @communityid and isresident = 1 order by cityname"),
                    ["residenttype"] = c.Rows("select residentid, residenttype from residentmst order by residentid"),
                    ["educationtype"] = c.Rows("select eduid, edutype from educationtype order by eduid"),
                    ["bloodgrouptype"] = c.Rows("select bloodgroup from bloodgroupmst order by sortorder"),
                    ["gendertype"] = c.Rows("select genderid, gender from gendermst order by genderid"),
                    ["matstatusmst"] = c.Rows("select statusid, statusname, detailsrequired from matstatusmst order by statusid"),
                    ["relationmst"] = c.Rows("select relationid, relation from relationmst order by relationid"),
                    ["occupationmst"] = c.Rows("select occuid, occupation, isbusiness from occupationmst order by occuid"),
                    ["matrimonial_country"] = c.Rows("select country, countrycode from country order by country"),
                    ["businessarea"] = c.Rows("select distinct cityname from citymst where communityid = @communityid and isresident = 1 order by cityname"),
                    ["communitygrouptitle"] = c.Rows("select distinct communitygrouptitle from communityview where isactive = 1 order by communitygrouptitle"),
                }
            },
            ["familydetails"] = SavePerson,
            // A profile as the viewer (@viewby) sees it; an empty list when the person or the family is blocked.
            ["familydetails/person"] = c => c.Rows($@"select p.*, p.mobileno as mobileno_actual, p.countrycode as countrycoderesi,
                f.nativearea, f.hidecontacts, n.cityname as nativename, r.cityname, cm.communityid, cm.communityname,
                h.membername as headperson, g.gender as gendername, s.statusname, rs.residenttype, {Age} as age,
                coalesce(o.isbusiness, 0) as isbusiness, cm.communitylanguage, 'MICROSOFT' as translateservice,
                'tel:+' || p.countrycode || p.mobileno as callingurl,
                case when p.alternateno <> '' then 'tel:' || p.alternateno end as callingurl2, 0 as isfavorite, 0 as viewcounts,
                coalesce({CanEdit}, 0) as isedit, 1 as viewprofile, 1 as btnqrcode, coalesce(v.usertype = 0, 0) as btnsettings,
                coalesce(v.usertype in (0, 2), 0) as btnaddcommittee, coalesce(v.usertype = 0, 0) as btnchangecommunity,
                coalesce(v.usertype = 0, 0) as btnchangerights, coalesce({CanEdit}, 0) as updateinfo, 1 as canaddcomments,
                coalesce(v.usertype in (0, 2) and p.last_latitude is not null, 0) as islastlocation, coalesce(v.fullview, 1) as fullview,
                (select json_group_array(json_object('personid', m.personid, 'familyid', m.familyid, 'membername', m.membername,
                  'relation', m.relation, 'gender', m.gender, 'mobileno', m.mobileno, 'countrycode', m.countrycode))
                  from familydetails m where m.familyid = p.familyid and m.isdeleted = 0 and m.personid <> p.personid) as familypersons,
                (select json_group_array(json_object('presentid', x.presentid, 'eventid', e.eventid, 'noofpax', x.noofpax,
                  'presents', x.presents, 'updatedt', x.updatedt, 'eventdate', e.eventdate, 'title', e.title, 'communityname', cm.communityname))
                  from eventpresent x join events e using (eventid) where x.familyid = p.familyid) as eventhistory
                from familydetails p join familymst f using (familyid) join community cm using (communityid)
                left join familydetails h on h.familyid = p.familyid and h.ismain = 1 and h.isdeleted = 0
                left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = p.percityid
                left join gendermst g on g.genderid = p.gender left join matstatusmst s on s.statusid = p.matstatus
                left join residentmst rs on rs.residentid = p.residentid left join occupationmst o on o.occuid = p.occupation_id
                left join familydetails v on v.personid = @viewby
                where p.personid = @personid and p.isdeleted = 0 and f.isblocked = 0"),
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
                    select f.communityid, f.nativeid, f.nativearea, coalesce(p.percityid, f.cityid), p.mobileno, p.emailid, p.personid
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
                (select count(*) from familydetails p join familymst f using (familyid) where f.nativeid = m.cityid and p.isdeleted = 0) as population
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
                c.Exec("update familydetails set latitude = @latitude, longitude = @longitude, perpin = coalesce(@perpin, '') where personid = @loginid");
                return "SUCCESS";
            },
        };

        /// <summary>The viewer (v, from @personid) may edit family p: an administrator or one of the family.</summary>
        const string CanEdit = "(v.usertype in (0, 2) or v.familyid = p.familyid)";

        /// <summary>Families of a native place in the viewer's (@loginid) community, with their head.</summary>
        const string FamilyList = @"select f.*, h.personid, h.membername, n.cityname as nativename, r.cityname,
            (select count(*) from familydetails m where m.familyid = f.familyid and m.isdeleted = 0) as counts,
            v.usertype in (0, 2) as isedit, v.usertype = 0 as isdelete, v.usertype in (0, 2) as showtrash
            from familymst f join familydetails v on v.personid = @loginid
            join familymst vf on vf.familyid = v.familyid and vf.communityid = f.communityid
            left join familydetails h on h.familyid = f.familyid and h.ismain = 1 and h.isdeleted = 0
            left join citymst n on n.cityid = f.nativeid left join citymst r on r.cityid = f.cityid
            where f.nativeid = @nativeid order by h.membername";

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
            return "SUCCESS";
        }

        static object SignupRow(Call c, string signupid) => c.Rows(@"select s.signupid, s.communityid as samajid, s.communityid, s.fname,
            s.mname, s.lname, s.countrycode, s.mobileno, s.emailid, s.nativeid, s.nativearea, s.percityid, s.percityid as cityid,
            s.familyid, s.isactivate, s.personid, c.custcareno, c.communityname, c.communityalias, c.defaultlang
            from signup s left join community c using (communityid) where s.signupid = @signupid", ("signupid", signupid));
    }
}

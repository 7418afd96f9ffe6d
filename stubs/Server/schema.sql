-- Tables of the community web API stand-in. Column names are the JSON field names the app's
-- model classes read, so most replies are a plain select.

create table settings (name text primary key, value text);

create table country (
  countrycode text primary key, country text, mobiledigit integer, mapcountrycode text);

create table language (langcode text primary key, lang text, sortorder integer);

create table theme (
  appidentityname text, thememode text, ver_android text, ver_ios text, appleid text, verdiff integer,
  splashlabel text, splashimage text, navigationprimary text, navbartextcolor text, dashboard01 text,
  dashboard02 text, listviewevenrow text, listviewoddrow text, edittextcolor text, editbackground text,
  darktextcolor text, lighttextcolor text, lightgraycolor text, inversetextcolor text, buttoncolor text,
  groupheadercolor text, menubackground text, menutextcolor text, searchbackground text,
  dashboardtextcolor text, smallfontsize integer, mediumfontsize integer, largefontsize integer,
  extralargefontsize integer);

create table communitygroup (
  communitygroup integer primary key, communitygrouparea text, communitygroupname text,
  communitygrouptitle text, helpurl text, groupinfo text);

create table community (
  communityid integer primary key, communitygroup integer references communitygroup,
  communityname text, communityalias text, appsid text, adminemail text, custcareno text,
  notificationgroup text, storeurl text, sharelinktitle text, sharelinktext text, shareappmsg text,
  isactive integer default 1, issignup integer default 1, usegroupcity integer default 0,
  income_expense integer default 0, membershipfees integer default 0, getdonation integer default 0,
  allrelation integer default 0, isgotra integer default 0, changecommunity integer default 0,
  matrimonial_showmynative integer default 0, otprequired integer default 1,
  merchantid text default '', merchantkey text default '', transactionurl text default '',
  transactionstatusurl text default '', transactionwebsite text default '', industrytype text default '',
  currencysymbol text, defaultlang text, communitylanguage text, communityarea text,
  languages text, appsids text, abouturl text default '', aboutappurl text default '',
  youtubelink text default '', eulalink text, communityinfo text,
  birthdaymsg text, inactivemsg text, singlenamemsg text);

create table dashboard (
  communityid integer, id integer, sortorder integer, title text, iconfile text,
  primary key (communityid, id));

create table citymst (
  cityid integer primary key, communityid integer, cityname text, statename text, country text,
  countrycode text, mobiledigit integer, isnative integer default 0, isresident integer default 0,
  issignup integer default 0, smsenable integer default 0, cityinfo text);

create table usertypemst (usertype integer primary key, usertypename text, menuids text);

create table familymst (
  familyid integer primary key, communityid integer, nativeid integer, nativearea text,
  cityid integer, mobileno text, emailid text, point integer default 0, adminpoint integer default 0,
  hidecontacts integer default 0, isblocked integer default 0, logs text,
  createdate text default (strftime('%Y-%m-%dT%H:%M:%S','now')), createdby text);

create table familydetails (
  personid integer primary key, familyid integer references familymst, profileid text,
  fname text, mname text, lname text, membername text, dob text, birthtime text, birthplace text,
  gender integer default 0, matstatus integer default 0, husbandname text, inlaw_native text,
  maternalhome text, relation_id integer, relation text, education_type text, education text,
  occupation_id integer, occupation text, jobcompany text, jobdesignation text, height text,
  weight text, bloodgroup text, donateblood integer default 0, gotra text, peraddr text,
  perarea text, percityid integer, perpin text default '', residentid integer, countrycode text,
  mobileno text, alternateno text default '', emailid text, photoimage text, tiny_photoimage text,
  ismain integer default 0, deletelock integer default 0, notes text, preferredcountry text,
  preferredcommunity text, matrimonialhide integer default 0, latitude real default 0,
  longitude real default 0, last_latitude real, last_longitude real, last_logtime text,
  usertype integer default 1, fullview integer default 1, langcode text, deviceinfo text,
  notification_id text, logintime text, isdeleted integer default 0, deleteon text,
  home_featurename text, home_locality text, home_adminarea text, home_countryname text, home_countrycode text, home_dt text,
  update_by integer, update_dt text);

-- A member's own sign-up request (signup), and a request to add a new community.
create table signup (
  signupid integer primary key, communityid integer, fname text, mname text, lname text,
  countrycode text, mobileno text, emailid text, nativeid integer, nativearea text,
  percityid integer, refid integer, isactivate integer default 0, familyid integer,
  personid integer, createon text default (strftime('%Y-%m-%dT%H:%M:%S','now')));

create table communitysignup (
  id integer primary key, communityname text, contactperson text, appsid text, adminemail text,
  custcareno text, nativename text, cityname text, estddate text,
  signupon text default (strftime('%Y-%m-%dT%H:%M:%S','now')));

create table alert (
  id integer primary key, communityid integer, alert text, startdate text, enddate text);

-- What the real server would send onward (OTP and SMS, push, e-mail): kept here, not sent.
create table outbox (
  smsid integer primary key, senton text default (strftime('%Y-%m-%dT%H:%M:%S','now')),
  kind text, countrycode text, mobileno text, emailid text, sendto text, code text, title text,
  txtmessage text);

-- SMS the SMS centre received from phones (a login token is "community:<token>").
create table smsinbox (
  id integer primary key, receivedon text default (strftime('%Y-%m-%dT%H:%M:%S','now')),
  mobileno text, txtmessage text);

create table webpage (path text primary key, title text, body text);

create table advertisment (
  advtid integer primary key, communityid integer, description text, expdate text, advtimage text,
  tiny_advtimage text, ondashboard integer default 0, onfamilydetails integer default 0,
  onmatrimonial integer default 0, seconds integer default 5);

create table locationhistory (
  id integer primary key, personid integer, latitude real, longitude real,
  logtime text default (strftime('%Y-%m-%dT%H:%M:%S','now')));

-- A community with its group and the counts several screens show.
create view communityview as
select c.*, g.communitygrouparea, g.communitygroupname, g.communitygrouptitle, g.helpurl,
  c.communityname || ', ' || c.communityalias as dispname,
  (select count(*) from familymst f where f.communityid = c.communityid and f.isblocked = 0) as familys,
  (select count(*) from familydetails p join familymst f using (familyid)
    where f.communityid = c.communityid and p.isdeleted = 0 and f.isblocked = 0) as population
from community c left join communitygroup g using (communitygroup);

-- Events with a registration window (startdate..enddate) and each family's reply.
create table events (
  eventid integer primary key, communityid integer, eventdate text, startdate text, enddate text,
  title text, notes text, amountperpax real default 0, personid integer);
create table eventpresent (
  presentid integer primary key, eventid integer, familyid integer, noofpax integer, presents integer default 0,
  paiddate text, paidamount real, remarks text, updateby integer, updatedt text default (strftime('%Y-%m-%dT%H:%M:%S','now')),
  unique (eventid, familyid));

create table meetings (
  meetingid integer primary key, communityid integer, meetingtype integer, startdate text, enddate text,
  place text, minutesinfo text, personid integer, agenda text, latitude real, longitude real,
  rangeinmtr integer default 100, sendnotification integer default 0);
create table meetingpresent (
  id integer primary key, meetingid integer, personid integer,
  presenton text default (strftime('%Y-%m-%dT%H:%M:%S','now')), bypassrule integer default 0);

create table masswedding (
  weddingid integer primary key, communityid integer, startdate text, enddate text, details text,
  weddingdate text, allow_girls integer default 1, allow_boys integer default 1, organizedby integer);
-- status: NEW (said yes), APPROVED, NOINTEREST (said no).
create table massweddingmember (
  id integer primary key, weddingid integer, personid integer, status text, confirmby integer,
  approvedby integer, updatedt text default (strftime('%Y-%m-%dT%H:%M:%S','now')));

create table matstatusmst (statusid integer primary key, statusname text, detailsrequired integer default 0);

create table logs_notification (
  notificationid integer primary key, personid integer, title text, body text, appcommand text,
  notificationdate text default (strftime('%Y-%m-%dT%H:%M:%S','now')), isread integer default 0);

-- ID card layout per community (files under idcard/).
create table idcard (
  communityid integer primary key, headerimage text, footerimage text, inverstextcolor text, textcolor text,
  titletextcolor text, communityfontsize integer, memberfontsize integer, nativefontsize integer,
  idfontsize integer, qrcodesize integer);

-- Masters for the member form's pickers.
create table gendermst (genderid integer primary key, gender text);
create table relationmst (relationid integer primary key, relation text);
create table occupationmst (occuid integer primary key, occupation text, isbusiness integer default 0);
create table educationtype (eduid integer primary key, edutype text);
create table bloodgroupmst (bloodgroup text primary key, sortorder integer);
create table residentmst (residentid integer primary key, residenttype text);
create table businesscategory (
  categoryid integer primary key, communityid integer, categoryname text, categorytype text);

-- A profile's views, favourites, likes (per family), private notes (per family) and comments.
create table viewlogs (
  personid integer, viewby integer, viewfrom text, viewcounts integer default 1,
  lastview text default (strftime('%Y-%m-%dT%H:%M:%S','now')), primary key (personid, viewby));
create table favorite (personid integer, favorite integer, favoritefrom text, primary key (personid, favorite));
create table liking (
  personid integer, likingfamilyid integer, likingstatus text, loginid integer, primary key (personid, likingfamilyid));
create table profilenotes (
  profilenotesid integer primary key, personid integer, notesfamilyid integer, profilenotes text,
  unique (personid, notesfamilyid));
create table comments (
  id integer primary key, commentsfor integer, commentsby integer, comments text,
  commentson text default (strftime('%Y-%m-%dT%H:%M:%S','now')), ispublic integer default 0);

create table messages (
  messageid integer primary key, messagedate text default (strftime('%Y-%m-%dT%H:%M:%S','now')),
  sender integer, messagefor integer, messagetext text, readby integer, readon text);

-- Relation requests between members (status PENDING, ACCEPTED, REJECTED).
create table relative (
  id integer primary key, personid1 integer, personid2 integer, relationid integer, status text default 'PENDING');

create table matrimonialfair (
  fairid integer primary key, communityid integer, startdate text, enddate text, fairdate text, address text,
  remarks text, maleamount real default 0, femaleamount real default 0, organizedby integer);
-- A member registered for a fair; paiddate is set when a fee is recorded.
create table fairmember (
  fairid integer, personid integer, height text, weight text, registerby integer,
  registeron text default (strftime('%Y-%m-%dT%H:%M:%S','now')), amount real, refno text, paiddate text,
  remarks text, recdby integer, primary key (fairid, personid));

-- Committee posts per community, and the members holding one.
create table committeetype (membertypeid integer primary key, communityid integer, membertypename text, sortorder integer);
create table committee (personid integer primary key, membertypeid integer);

-- Files uploaded by the app (story and product images), served again under their folder.
create table media (
  mediaid integer primary key, folder text, medianame text, data blob, storyid integer, variantid integer,
  medialocation text default 'Server', unique (folder, medianame));

create table story (
  storyid integer primary key, storyby integer, storydescription text, countlike integer default 0,
  storydate text default (strftime('%Y-%m-%dT%H:%M:%S','now')), communityarea text default '', communityareagroup text default '');

create table jobscategory (categoryid integer primary key, categoryname text);
create table jobs (
  jobsid integer primary key, categoryid integer, createby integer,
  createdate text default (strftime('%Y-%m-%dT%H:%M:%S','now')), compname text, compaddress text, cityid integer,
  emailid text, requirement text, lastdate text);
create table jobsviewlogs (jobsid integer, personid integer, primary key (jobsid, personid));

create table recipe (
  recipeid integer primary key, createby integer, recipename text, ingredients text, wayofrecipe text, keywords text,
  updatedt text default (strftime('%Y-%m-%dT%H:%M:%S','now')), viewcount integer default 0);

create table traditional (id integer primary key, personid integer, communityid integer, title text, traditionaldetails text);

create table review (
  id integer primary key, personid integer, review text, reviewdate text default (strftime('%Y-%m-%dT%H:%M:%S','now')));

-- The community's YouTube playlists and their videos, as the YouTube service lists them.
create table youtubeplaylist (playlistid text primary key, communityid integer, title text, description text, publishedat text);
create table youtubevideo (
  videoid text, playlistid text, title text, description text, channeltitle text, publishedat text,
  viewcount integer, likecount integer, primary key (playlistid, videoid));

create table trouble (
  id integer primary key, personid integer, troublesubject text, trouble text,
  createdate text default (strftime('%Y-%m-%dT%H:%M:%S','now')), resolved integer default 0, resolvedate text);
create table troublereadlogs (
  logs_id integer primary key, id integer, readby integer, readdatetime text default (strftime('%Y-%m-%dT%H:%M:%S','now')));
create table troublenotes (
  notesid integer primary key, troubleid integer, notesdate text default (strftime('%Y-%m-%dT%H:%M:%S','now')),
  notesby integer, notes text);

create table meetingtype (meetingtype integer primary key, meetingname text, selectedmember integer default 0);

-- What the payment gateway posted to a callback path; nothing is marked paid from it here.
create table paymentcallback (
  id integer primary key, path text, orderid text, posted text,
  receivedon text default (strftime('%Y-%m-%dT%H:%M:%S','now')));

-- Donation heads, and donations: ispaid is set from a receipt the community recorded.
create table donationmst (
  id integer primary key, communityid integer, donationname text, donationname_en text, minamount real default 0, isactive integer default 1);
create table donation (
  donationid integer primary key, communityid integer, personid integer, donationfor integer, amount real,
  donationdate text default (strftime('%Y-%m-%dT%H:%M:%S','now')), paiddate text, refno text, remarks text, rectype text,
  ispaid integer default 0);

-- Membership fee years and the receipts of each family.
create table feesyear (yearid integer primary key, communityid integer, startdate text, enddate text, feesamount real, createby integer);
create table rectypemst (rectypeid integer primary key, rectype text);
create table feesreceipt (
  recid integer primary key, communityid integer, familyid integer, yearid integer, recdate text, rectype integer, refno text,
  remarks text, recby integer, amount real, unique (familyid, yearid));

-- The community's income (receipts) and expenses (payments).
create table receiptfor (id integer primary key, recfor text);
create table trantype (id integer primary key, trantype text);
create table receipts (
  id integer primary key, communityid integer, recdate text default (strftime('%Y-%m-%dT%H:%M:%S','now')), recfor integer,
  trantype integer, recfrom text, recremarks text, recamount real, recby text);
create table payments (
  id integer primary key, communityid integer, paydate text default (strftime('%Y-%m-%dT%H:%M:%S','now')), trantype integer,
  payto text, payremarks text, payamount real, payby text);

-- Businesses (shops when isselling), their products (items with variants) and orders.
create table business (
  id integer primary key, personid integer, categoryid integer, communityid integer, businessname text, description text,
  businessaddress text, businessarea text, gstno text, sellingarea text default 'All', cityid integer, pincode text,
  latitude real default 0, longitude real default 0, isselling integer default 0, createby integer,
  updatedt text default (strftime('%Y-%m-%dT%H:%M:%S','now')));
create table itemgroup (groupid integer primary key, groupname text);
create table unitmaster (unitid integer primary key, unitname text);
create table subunit (subunitid integer primary key, unitid integer, subunitname text);
create table item (
  itemid integer primary key, businessid integer, groupid integer, brandname text, itemname text, itemdescription text, unitid integer);
create table variant (
  variantid integer primary key, itemid integer, variantname text, subunitid integer, unitqty integer, mrp real, sellingprice real,
  instock integer default 1, updateby integer, viewcount integer default 0,
  updatedt text default (strftime('%Y-%m-%dT%H:%M:%S','now')));
create table orderstatusmst (statusid integer primary key, statusname text, goahead integer default 1);
create table orders (
  orderid integer primary key, orderdate text default (strftime('%Y-%m-%dT%H:%M:%S','now')), buyerid integer, orderfor integer,
  grossamount real default 0, shippingcharges real default 0, netamount real default 0, orderstatus integer default 0,
  deliverytypename text default 'Home delivery', paymenttype text default 'Cash on delivery');
create table orderdtl (
  orderdtlid integer primary key, orderid integer, variantid integer, orderqty integer, sellingprice real, itemamount real,
  isdelete integer default 0);

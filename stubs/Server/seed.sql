-- One small example community for the web API stand-in.

insert into settings values ('smscenter', '');

insert into country values ('91', 'India', 10, 'IN'), ('44', 'United Kingdom', 10, 'GB');

insert into language values ('gu', 'ગુજરાતી', 1), ('hi', 'हिन्दी', 2), ('en', 'English', 3);

insert into theme values
 ('com.zaldazo.x22gam', 'LIGHT', '1.0', '1.0', '0', 10, 'Example Samaj', '',
  '#1565C0', '#FFFFFF', '#E3F2FD', '#BBDEFB', '#FFFFFF', '#F5F5F5', '#000000', '#FFFFFF',
  '#212121', '#FFFFFF', '#9E9E9E', '#FFFFFF', '#1565C0', '#90CAF9', '#FFFFFF', '#212121',
  '#EEEEEE', '#0D47A1', 12, 14, 18, 22),
 ('com.zaldazo.x22gam', 'DARK', '1.0', '1.0', '0', 10, 'Example Samaj', '',
  '#0D47A1', '#FFFFFF', '#263238', '#37474F', '#212121', '#303030', '#FFFFFF', '#424242',
  '#FFFFFF', '#000000', '#757575', '#000000', '#1976D2', '#455A64', '#212121', '#FFFFFF',
  '#424242', '#FFFFFF', 12, 14, 18, 22);

insert into communitygroup values
 (1, 'Gujarat', 'Example Group', 'Example Samaj', 'help/samaj', 'The Example Samaj group of Gujarat.');

insert into community (communityid, communitygroup, communityname, communityalias, appsid, adminemail,
  custcareno, notificationgroup, storeurl, sharelinktitle, sharelinktext, shareappmsg, currencysymbol,
  defaultlang, communitylanguage, communityarea, languages, appsids, abouturl, aboutappurl, eulalink,
  communityinfo)
values
 (1, 1, 'Example Samaj', 'Ahmedabad', 'com.zaldazo.x22gam', 'admin@samaj.example', '+919800000099',
  'EXAMPLESAMAJ', 'https://play.google.com/store/apps/details?id=com.zaldazo.x22gam', 'Example Samaj',
  'Our community app', 'Join {appname}: {storeurl}' || char(10) || 'from {sendername} {sendermobile}', '₹',
  'en', 'gu', 'Gujarat', '[{"langcode":"gu","lang":"ગુજરાતી"},{"langcode":"en","lang":"English"}]',
  '[{"appsid":"com.zaldazo.x22gam"}]', '/home/about', '/aboutapp', 'home/appeula',
  'Example Samaj of Ahmedabad: families from Vadnagar.');

insert into dashboard (communityid, id, sortorder, title, iconfile) values
 (1, 1, 1, 'My Family', 'family.png'), (1, 2, 2, 'Family Book', 'familybook.png'),
 (1, 3, 3, 'Business', 'business.png'), (1, 4, 4, 'Matrimonial', 'matrimonial.png'),
 (1, 5, 5, 'Favorites', 'favorites.png'), (1, 6, 6, 'QR Scan', 'qrscan.png'),
 (1, 7, 7, 'Messages', 'messages.png'), (1, 8, 8, 'Jobs', 'jobs.png'),
 (1, 9, 9, 'Recipe', 'recipe.png'), (1, 10, 10, 'Shopping', 'shopping.png'),
 (1, 11, 11, 'Blood Donor', 'blooddonor.png'), (1, 12, 12, 'Story Board', 'storyboard.png'),
 (1, 13, 13, 'My Review', 'review.png'), (1, 14, 14, 'Committee', 'committee.png'),
 (1, 15, 15, 'Share App', 'share.png'), (1, 16, 16, 'Traditional', 'traditional.png'),
 (1, 17, 17, 'YouTube', 'youtube.png'), (1, 18, 18, 'Change Community', 'community.png'),
 (1, 19, 19, 'New Committee', 'newcommittee.png'), (1, 20, 20, 'Troubleshooting', 'trouble.png'),
 (1, 21, 21, 'Updated Records', 'updated.png'), (1, 22, 22, 'Near Me', 'nearme.png');

insert into citymst (cityid, communityid, cityname, statename, country, countrycode, mobiledigit,
  isnative, isresident, issignup, cityinfo) values
 (1, 1, 'Vadnagar', 'Gujarat', 'India', '91', 10, 1, 0, 0, 'Vadnagar, native place of the Samaj.'),
 (2, 1, 'Ahmedabad', 'Gujarat', 'India', '91', 10, 0, 1, 1, 'Ahmedabad, where most families live.');

insert into usertypemst values
 (0, 'Administrator', '01,02,03,04,05,06,07,08,09,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,'),
 (1, 'Member', '15,'),
 (2, 'Community Admin', '04,05,06,10,11,13,25,');

insert into familymst (familyid, communityid, nativeid, nativearea, cityid, mobileno, emailid, isblocked, logs, createdby) values
 (1, 1, 1, 'Station Road', 2, '9800000001', 'ramesh@mail.example', 0, '', 'Ramesh K Patel'),
 (2, 1, 1, 'Bazar', 2, '9800000003', 'mahesh@mail.example', 0, '', 'Ramesh K Patel'),
 (3, 1, 1, 'Bazar', 2, '9800000004', '', 1, 'Blocked by the committee', 'Ramesh K Patel');

insert into familydetails (personid, familyid, profileid, fname, mname, lname, membername, dob, gender,
  relation_id, relation, peraddr, perarea, percityid, countrycode, mobileno, emailid, ismain, usertype, langcode)
values
 (1, 1, 'P0001', 'Ramesh', 'K', 'Patel', 'Ramesh K Patel', '1970-05-12T00:00:00', 0, 1, 'Self', '12 Station Road', 'Navrangpura', 2, '91', '9800000001', 'ramesh@mail.example', 1, 0, 'en'),
 (2, 1, 'P0002', 'Sita', 'R', 'Patel', 'Sita R Patel', '1974-08-02T00:00:00', 1, 2, 'Wife', '12 Station Road', 'Navrangpura', 2, '91', '9800000002', '', 0, 1, 'en'),
 (3, 2, 'P0003', 'Mahesh', 'J', 'Shah', 'Mahesh J Shah', '1982-01-20T00:00:00', 0, 1, 'Self', '4 Bazar', 'Maninagar', 2, '91', '9800000003', 'mahesh@mail.example', 1, 1, 'gu'),
 (4, 3, 'P0004', 'Suresh', 'M', 'Mehta', 'Suresh M Mehta', '1965-11-30T00:00:00', 0, 1, 'Self', '9 Bazar', 'Paldi', 2, '91', '9800000004', '', 1, 1, 'en');

insert into webpage values
 ('help', 'Help', 'How to use the app: log in with your mobile number, open your family from the dashboard.'),
 ('help/aboutapp', 'About the app', 'The Example Samaj app: family directory, events and more.'),
 ('help/optout', 'Opt out', 'Opting out blocks your family from the app.'),
 ('home/about', 'About the Samaj', 'Example Samaj, Ahmedabad.'),
 ('home/appeula', 'End user licence agreement', 'Use of the app is subject to the rules of the community.');

-- The family form saves a status picker's index as its id (the ids start at 0), and asks for the
-- matrimonial details (birth, height, weight) where detailsrequired is set.
insert into matstatusmst values (0, 'Engaged', 0), (1, 'Unmarried', 1), (2, 'Married', 0), (3, 'Widowed', 0), (4, 'Divorced', 0);
update familydetails set matstatus = 2 where personid in (1, 2);
update familydetails set matstatus = 1 where personid in (3, 4);

insert into idcard values (1, 'header.png', 'footer.png', '#FFFFFF', '#000000', '#0D47A1', 18, 16, 14, 12, 160);

insert into gendermst values (0, 'Male'), (1, 'Female');
insert into relationmst values (1, 'Self'), (2, 'Wife'), (3, 'Husband'), (4, 'Son'), (5, 'Daughter'), (6, 'Father'),
 (7, 'Mother'), (8, 'Brother'), (9, 'Sister'), (10, 'Daughter-in-law'), (11, 'Grandson'), (12, 'Granddaughter');
-- The family form takes an occupation's picker position as its id (ids 0, 1, 2... in order): 3 asks for the
-- company and designation, 10 posts jobs.
insert into occupationmst values (0, 'Student', 0), (1, 'Housewife', 0), (2, 'Business', 1), (3, 'Service', 0), (4, 'Retired', 0),
 (5, 'Doctor', 0), (6, 'Engineer', 0), (7, 'Teacher', 0), (8, 'Farming', 0), (9, 'Other', 0), (10, 'Employer / HR', 0);
insert into educationtype values (1, 'Primary'), (2, 'Secondary'), (3, 'Graduate'), (4, 'Post graduate'), (5, 'Doctorate');
insert into bloodgroupmst values ('A+', 1), ('A-', 2), ('B+', 3), ('B-', 4), ('AB+', 5), ('AB-', 6), ('O+', 7), ('O-', 8);
insert into residentmst values (1, 'Own house'), (2, 'Rented');
insert into businesscategory values (1, 1, 'Grocery', 'Retail'), (2, 1, 'Textiles', 'Wholesale');
update familydetails set occupation_id = 2, occupation = 'Business', education_type = 'Graduate', bloodgroup = 'B+', residentid = 1 where personid = 1;
update familydetails set occupation_id = 1, occupation = 'Housewife', education_type = 'Secondary', bloodgroup = 'O+', residentid = 1 where personid = 2;
update familydetails set occupation_id = 3, occupation = 'Service', education_type = 'Graduate', bloodgroup = 'A+', residentid = 2 where personid in (3, 4);

insert into favorite values (1, 3, 'SRH');
insert into liking values (3, 1, 'LIKE', 1);
insert into comments (commentsfor, commentsby, comments, ispublic) values (3, 1, 'Helpful and kind, always ready to help.', 1);
insert into viewlogs (personid, viewby, viewfrom, viewcounts) values (3, 1, 'MAT', 2);
insert into messages (sender, messagefor, messagetext) values
 (3, 1, 'Namaste, the community hall is booked for Sunday.'), (1, 3, 'Thank you, see you there.');
insert into relative (personid1, personid2, relationid) values (2, 3, 8);
insert into matrimonialfair (communityid, startdate, enddate, fairdate, address, remarks, maleamount, femaleamount, organizedby) values
 (1, date('now', '-5 days'), date('now', '+30 days'), datetime(date('now', '+35 days'), '+10 hours'), 'Samaj Hall, Navrangpura',
  'Bring two photos.', 500, 300, 1);

update community set birthdaymsg = 'Happy birthday {membername}! Best wishes from {sendername} ({sendermobile}), {appname}: {storeurl}',
  inactivemsg = 'Dear {membername}, please install {appname}: {storeurl} - {sendername} {sendermobile}',
  singlenamemsg = 'Dear {membername}, please add your family members in {appname}: {storeurl} - {sendername} {sendermobile}';
update familydetails set donateblood = 1 where personid in (1, 3);
update familydetails set latitude = 23.0225, longitude = 72.5714, perpin = '380009' where personid = 1;
update familydetails set latitude = 23.0300, longitude = 72.5800, perpin = '380008' where personid = 3;
update familydetails set dob = strftime('%Y', 'now', '-52 years') || strftime('-%m-%dT00:00:00', 'now', '+2 days') where personid = 2;
insert into committeetype values (1, 1, 'President', 1), (2, 1, 'Secretary', 2), (3, 1, 'Treasurer', 3), (4, 1, 'Member', 4);
insert into committee values (1, 1), (3, 2);

insert into story (storyby, storydescription) values (1, 'Diwali get-together at the Samaj Hall: thank you all for coming!');
insert into jobscategory values (1, 'Accounts'), (2, 'Sales'), (3, 'Engineering');
insert into jobs (categoryid, createby, compname, compaddress, cityid, emailid, requirement, lastdate) values
 (1, 1, 'Patel Traders', '12 Station Road, Ahmedabad', 2, 'jobs@patel.example', 'Accountant, 2 years experience', date('now', '+30 days'));
insert into recipe (createby, recipename, ingredients, wayofrecipe, keywords) values
 (2, 'Khaman', 'Gram flour, curd, lemon, mustard seeds', 'Mix, steam for 15 minutes, temper with mustard seeds.', 'snack steamed');
insert into traditional (personid, communityid, title, traditionaldetails) values
 (1, 1, 'Wedding: Mameru', 'The maternal uncle brings gifts for the bride before the wedding.');
insert into review (personid, review) values (3, 'Very useful app to stay in touch with the Samaj.');
insert into youtubeplaylist values ('PLexample1', 1, 'Samaj events', 'Videos of our events', '2024-01-10T00:00:00');
insert into youtubevideo values ('dQw4w9WgXcQ', 'PLexample1', 'Annual meeting 2024', 'Highlights of the annual meeting.', 'Example Samaj', '2024-02-01T00:00:00', 120, 10);
insert into trouble (personid, troublesubject, trouble) values (3, 'Photo not saved', 'My photo does not show after saving.');

insert into meetingtype values (1, 'Committee meeting', 1), (2, 'General meeting', 0);
insert into meetings (communityid, meetingtype, startdate, enddate, place, agenda, personid, latitude, longitude, rangeinmtr) values
 (1, 2, datetime(date('now', '+1 day'), '+18 hours'), datetime(date('now', '+1 day'), '+20 hours'), 'Samaj Hall, Navrangpura',
  'Annual accounts and the Diwali programme', 1, 23.0225, 72.5714, 200);
insert into events (communityid, eventdate, startdate, enddate, title, notes, amountperpax, personid) values
 (1, date('now', '+7 days'), date('now', '-1 day'), date('now', '+5 days'), 'Navratri dinner', 'Dinner at the Samaj Hall, 8 pm.', 0, 1);
insert into eventpresent (eventid, familyid, noofpax, updateby) values (1, 1, 2, 1);
insert into masswedding (communityid, startdate, enddate, details, weddingdate, organizedby) values
 (1, date('now', '-10 days'), date('now', '+20 days'), 'Mass wedding at the Samaj grounds', date('now', '+60 days'), 1);

update community set getdonation = 1, membershipfees = 1, income_expense = 1 where communityid = 1;
insert into donationmst (communityid, donationname, donationname_en, minamount) values
 (1, 'ભોજન દાન', 'Food donation', 101), (1, 'શિક્ષણ દાન', 'Education fund', 501);
insert into donation (communityid, personid, donationfor, amount, paiddate, refno, rectype, ispaid) values
 (1, 1, 2, 1001, date('now', '-20 days'), 'CASH-17', 'Cash', 1);
insert into rectypemst values (1, 'Cash'), (2, 'Cheque'), (3, 'Bank transfer');
insert into feesyear (communityid, startdate, enddate, feesamount, createby) values
 (1, date('now', 'start of year'), date('now', 'start of year', '+1 year', '-1 day'), 250, 1);
insert into feesreceipt (communityid, familyid, yearid, recdate, rectype, refno, recby, amount) values (1, 1, 1, date('now', '-30 days'), 1, 'R-1', 1, 250);
insert into receiptfor values (1, 'Membership fees'), (2, 'Donation'), (3, 'Hall rent');
insert into trantype values (1, 'Cash'), (2, 'Cheque'), (3, 'Bank transfer');
insert into receipts (communityid, recfor, trantype, recfrom, recremarks, recamount, recby) values
 (1, 3, 1, 'Mahesh J Shah', 'Hall for a birthday party', 2000, 'Ramesh K Patel');
insert into payments (communityid, trantype, payto, payremarks, payamount, payby) values
 (1, 1, 'Electricity board', 'Hall electricity bill', 850, 'Ramesh K Patel');

insert into business (personid, categoryid, communityid, businessname, description, businessaddress, businessarea, cityid, pincode,
  latitude, longitude, isselling, createby) values
 (1, 1, 1, 'Patel Provision Store', 'Grains, spices and daily needs', '12 Station Road', 'Navrangpura', 2, '380009', 23.0226, 72.5715, 1, 1);
insert into itemgroup values (1, 'Grains'), (2, 'Spices'), (3, 'Snacks');
insert into unitmaster values (1, 'Weight'), (2, 'Count');
insert into subunit values (1, 1, 'kg'), (2, 1, 'g'), (3, 2, 'pcs');
insert into item (businessid, groupid, brandname, itemname, itemdescription, unitid) values
 (1, 1, 'Farm Fresh', 'Basmati rice', 'Long grain rice', 1), (1, 2, 'Desi', 'Turmeric powder', 'Pure haldi', 1);
insert into variant (itemid, variantname, subunitid, unitqty, mrp, sellingprice, updateby) values
 (1, '5 kg bag', 1, 5, 650, 599, 1), (1, '1 kg pack', 1, 1, 140, 130, 1), (2, '200 g', 2, 200, 60, 55, 1);
-- The seller's order page takes the first status as 0.
insert into orderstatusmst values (0, 'New', 1), (1, 'Accepted', 1), (2, 'Dispatched', 1), (3, 'Delivered', 0), (4, 'Cancelled', 0);
insert into orders (buyerid, orderfor, grossamount, netamount, orderstatus) values (3, 1, 599, 599, 0);
insert into orderdtl (orderid, variantid, orderqty, sellingprice, itemamount) values (1, 1, 1, 599, 599);
update familydetails set occupation_id = 2 where personid = 1;

insert into familydetails (personid, familyid, profileid, fname, mname, lname, membername, dob, gender, matstatus, relation_id, relation,
  percityid, countrycode, mobileno, ismain, usertype, langcode) values
 (5, 2, 'P0005', 'Nita', 'J', 'Shah', 'નીતા જે શાહ', '1985-03-15T00:00:00', 1, 2, 9, 'Sister', 2, '91', '9800000005', 0, 1, 'gu');
update familydetails set occupation_id = 1, occupation = 'Housewife', education_type = 'Graduate', residentid = 1 where personid = 5;
update familydetails set logintime = strftime('%Y-%m-%dT%H:%M:%S', 'now', '-1 day'), deviceinfo = 'Android 13', notification_id = 'device-token-1' where personid = 1;
update familydetails set home_featurename = '12', home_locality = 'Navrangpura', home_adminarea = 'Gujarat', home_countryname = 'India',
  home_countrycode = 'IN', home_dt = strftime('%Y-%m-%dT%H:%M:%S', 'now', '-3 days') where personid in (1, 3);
insert into alert (communityid, alert, startdate, enddate) values (1, 'Annual general meeting on Sunday at the Samaj Hall.', date('now', '+10 days'), date('now', '+20 days'));
insert into advertisment (communityid, description, expdate, ondashboard, seconds) values (1, 'Patel Provision Store: Diwali offers', date('now', '+30 days'), 1, 5);
insert into communitysignup (communityname, contactperson, appsid, adminemail, custcareno, nativename, cityname, estddate) values
 ('Example Mandal', 'Anil Joshi', 'com.zaldazo.x22gam', 'anil@mail.example', '+919800000020', 'Visnagar', 'Surat', '1990-01-01');
insert into outbox (kind, countrycode, mobileno, code, txtmessage) values ('OTP', '91', '9800000003', '4321', '4321 is your OTP to log in');

insert into webpage values
 ('help/admin/alert', 'Alert', 'The alert is shown to every member when the app starts, between its start and end dates.'),
 ('help/admin/appusers', 'App users', 'Set a member''s rights, send a message to his phone, log him out or log in as him.'),
 ('help/admin/citymaster', 'City master', 'Native places and resident cities of the community.'),
 ('help/admin/donation', 'Donation heads', 'The heads members can donate for, with their minimum amount.'),
 ('help/admin/events', 'Events', 'Create an event, share its invitation, scan members at the door.'),
 ('help/admin/matrimonialfair', 'Matrimonial fair', 'Fairs, registered members and their fees.'),
 ('help/admin/meetings', 'Meetings', 'Schedule a meeting, show its QR code and see who attended.'),
 ('help/admin/missingdetails', 'Missing details', 'Families with one member and members who never logged in.'),
 ('help/admin/nativefamily', 'Families', 'Families of a native place: add, edit, move, restore deleted members.'),
 ('help/admin/newsignup', 'New sign-ups', 'Accept or reject the members who asked to join.'),
 ('help/businessinfo', 'Business', 'Businesses of the community by category.'),
 ('help/committee', 'Committee', 'The committee members and their posts.'),
 ('help/familyinfo', 'Family book', 'Families by native place and by resident city.'),
 ('help/home/donation', 'Donation', 'Donate online or offline and see your donations.'),
 ('help/jobs', 'Jobs', 'Job openings posted by members.'),
 ('help/matrimonial', 'Matrimonial', 'Search profiles by age, education and place.'),
 ('help/messages', 'Messages', 'Messages to and from your family.'),
 ('help/myfamily', 'My family', 'Add and edit the members of your family.'),
 ('help/myfavorites', 'Favourites', 'Profiles you marked as favourite.'),
 ('help/profileview', 'Profile', 'A member''s profile: favourite, like, notes, comments and messages.'),
 ('help/recipe', 'Recipes', 'Recipes shared by members.'),
 ('help/relatives', 'Relatives', 'Your relatives in the community.'),
 ('help/review', 'Reviews', 'What members say about the app.'),
 ('help/storyboard', 'Story board', 'Stories with photos and videos.'),
 ('help/traditional', 'Traditions', 'Customs of the community.'),
 ('help/troubleshooting', 'Troubleshooting', 'Report a problem with the app and follow its notes.');

update familydetails set update_dt = strftime('%Y-%m-%dT%H:%M:%S', 'now', '-10 days'), update_by = 1 where update_dt is null;
insert into logs_notification (personid, title, body, appcommand) values (1, 'New member', 'Mahesh J Shah has updated his profile.', 'PROFILE:3');
update familydetails set maternalhome = 'Unjha' where personid = 1;

/*
 * Defines data shapes for sign-up listings, opt-out requests and an opt-out result. ClsNewSignUp
 * joins its name, community and phone fields into display strings and picks an alternating row
 * colour from app resources. SignUpGroup collects those records under one community label passed
 * to its constructors.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Community
{
    class ClsNewSignUp
    {
        public decimal recordno { get; set; }
        public decimal signupid { get; set; }
        public decimal communityid { get; set; }
        public string communityname { get; set; }
        public string communityalias { get; set; }
        /// <summary>
        /// Joins name and alias with a comma and a space, so name "A" and alias "B" give "A, B". A
        /// null part simply leaves its slot empty.
        /// </summary>
        public string communityfullname { get { return this.communityname + ", " + this.communityalias; } }
        public string fname { get; set; }
        public string mname { get; set; }
        public string lname { get; set; }
        public string mobileno { get; set; }
        public string countrycode { get; set; }
        /// <summary>
        /// Puts "+" before the country code and then the number, so countrycode "1" and mobileno
        /// "5550100" give "+15550100". No check is made for empty parts.
        /// </summary>
        public string _mobileno { get { return "+" + this.countrycode + this.mobileno; } }
        public string cityname { get; set; }
        public decimal nativeid { get; set; }
        public string nativearea { get; set; }
        public decimal percityid { get; set; }
        public string nativename { get; set; }
        public DateTime createon { get; set; }
        /// <summary>
        /// Joins the three name parts with single spaces, so an empty middle name leaves two spaces
        /// between the first and last names.
        /// </summary>
        public string membername { get { return this.fname + " " + this.mname + " " + this.lname; } }
        public string emailid { get; set; }
        public string callingurl { get; set; }
        public bool iseditvisible { get; set; }
        public Color BackGrdClr
        {
            get
            {
                // Even recordno values take the ListviewEvenRow resource and odd ones take
                // ListviewOddRow, so 4 is even and 7 is odd. The resource is read on each call and
                // parsed as a hex colour string.
                if (this.recordno % 2 == 0)
                    return Color.FromHex(App.Current.Resources["ListviewEvenRow"].ToString());
                else
                    return Color.FromHex(App.Current.Resources["ListviewOddRow"].ToString());
            }
        }
    }
    class SignUpGroup : System.Collections.ObjectModel.ObservableCollection<ClsNewSignUp>
    {
        public string CommunityName { get; private set; }
        public SignUpGroup(string communityfullname)
        {
            this.CommunityName = communityfullname;
        }

        public SignUpGroup(string communityfullname, IEnumerable<ClsNewSignUp> source) : base(source)
        {
            this.CommunityName = communityfullname;
        }
    }

    class OptOutModel
    {
        public string countrycode { get; set; }
        public string mobileno { get; set; }
        public string optoutcode { get; set; }
        public string emailid { get; set; }
        public int familyid { get; set; }

    }

    class OptOutFamilyModel
    {
        public bool isblocked { get; set; }
    }
}

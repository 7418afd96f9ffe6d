/*
 * Describes one family member for display, with personal, marital, education, job, address,
 * contact and business details. Many fields come in raw and display pairs: the underscore or
 * suffixed property builds the text a view binds to from the raw values. Examples are formatted
 * dates, a labelled maternal home, a multi-line address and plus-prefixed phone numbers. Flags
 * such as btndelete, issetmain, ismove and showicard are plain values with no logic here, and
 * businessdata holds the member's business entries as ModelBusinessData items.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.IO;
using Community.Models;

namespace Community
{
    class ModelFamilyDetails
    {
        public decimal personid { get; set; }
        public decimal familyid { get; set; }
        public string membername { get; set; }
        public DateTime dob { get; set; }
        /// <summary>
        /// Formats dob as dd-MMM-yyyy text; an unassigned dob prints DateTime.MinValue in that
        /// format.
        /// </summary>
        public string _dob { get { return dob.ToString("dd-MMM-yyyy"); } }
        public string birthplace { get; set; }
        public DateTime birthtime { get; set; }
        public decimal gender { get; set; }
        public string gendername { get; set; }
        public decimal matstatus { get; set; }
        public string inlaw_native { get; set; }
        public string husbandname { get; set; }
        public string height { get; set; }
        public string weight { get; set; }
        public string statusname { get; set; }
        public string relation { get; set; }
        public decimal relation_id { get; set; }
        public string maternalhome { get; set; }
        /// <summary>
        /// Puts the localized MaternalHome label and " : " first, so an empty maternalhome still
        /// shows the label.
        /// </summary>
        public string _maternalhome { get { return AppResources.Resources.MaternalHome + " : " + maternalhome; } }
        public string education_type { get; set; }
        public string education { get; set; }
        public string occupation { get; set; }
        public decimal occupation_id { get; set; }
        public string jobcompany { get; set; }
        public string jobdesignation { get; set; }
        public string nativearea { get; set; }
        public string peraddr { get; set; }
        public string perarea { get; set; }
        public decimal percityid { get; set; }
        public string cityname { get; set; }
        public string perpin { get; set; }
        /// <summary>
        /// Joins address, area and PIN with newlines: peraddr "A", perarea "B" and perpin "123"
        /// give "A\nB\nPIN-123". Null parts become empty text, but the newlines and the PIN- prefix
        /// stay.
        /// </summary>
        public string peraddr_0 { get { return peraddr + "\n" + perarea + "\nPIN-" + perpin; } }
        public string bloodgroup { get; set; }
        public string notes { get; set; }
        public string countrycode { get; set; }
        public double residentid { get; set; }
        public string mobileno { get; set; }
        /// <summary>
        /// Empty mobileno gives empty text; otherwise the result is a plus sign, countrycode, then
        /// the number. _alternateno follows the same rule with alternateno.
        /// </summary>
        public string _mobileno { get { if (mobileno == "") { return ""; } else { return "+" + countrycode + mobileno; } } }
        public string alternateno { get; set; }
        public string _alternateno { get { if (alternateno == "") { return ""; } else { return "+" + countrycode + alternateno; } } }
        public string emailid { get; set; }
        public bool ismain { get; set; }
        public bool deletelock { get; set; }
        /// <summary>
        /// Shows gender followed by relation in parentheses: gendername Male and relation Son give
        /// "Male ( Son )".
        /// </summary>
        public string _gendername { get { return gendername + " ( " + relation + " )"; } }
        /// <summary>
        /// Same pattern with statusname and occupation, for example "Married ( Service )".
        /// </summary>
        public string _statusname { get { return statusname + " ( " + occupation + " )"; } }
        public string tiny_photoimage { get; set; }
        /// <summary>
        /// Unlike the committee and donation models, the fallback icons here are embedded resources
        /// under Community.Images. Gender 0 picks the male icon and any other value the female
        /// icon, and a stored photo is base64-decoded when the image loads.
        /// </summary>
        public ImageSource pImg { get { if (tiny_photoimage != null) { return ImageSource.FromStream(() => { return new MemoryStream(System.Convert.FromBase64String(tiny_photoimage)); }); } else { if (gender == 0) { return ImageSource.FromResource("Community.Images.icon_male.png"); } else { return ImageSource.FromResource("Community.Images.icon_female.png"); } } } }
        public string photoimage { get; set; }
        public decimal update_by { get; set; }
        public bool fullview { get; set; }
        public string preferredcountry { get; set; }
        public string preferredcommunity { get; set; }
        public bool donateblood { get; set; }
        public string translateservice { get; set; }
        public string communitylanguage { get; set; }
        public bool btndelete { get; set; }
        public bool issetmain { get; set; }
        public bool ismove { get; set; }
        public bool isseperate { get; set; }
        public bool addinfair { get; set; }
        public bool showicard { get; set; }
        public string gotra { get; set; }
        public double longitude { get; set; }
        public double latitude { get; set; }
        public List<ModelBusinessData> businessdata { get; set; }
        public bool editcityid { get; set; }
    }
}

/*
 * Defines the main person record, ClsPrivar, and its grouping by family, along with small shapes
 * for family members, item variants and their media, and a mobile-number check message.
 * ClsPrivar's read-only properties turn raw fields into display text, images and map positions. On
 * every read they pull localized labels from Resources, the shared login state from InitData and
 * row colours from app resources. FamilyGroup wraps ClsPrivar records in an observable collection
 * under a family id and head person, while mediadata and ModelVariantImages build image addresses
 * from InitData.URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Community.AppResources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Community
{
    /// <summary>
    /// Person record carrying profile, contact, address, matrimonial, map and permission fields.
    /// The computed properties below are recalculated on each read, so changing a source field
    /// changes their next value.
    /// </summary>
    class ClsPrivar
    {
        public decimal recordno { get; set; }
        public decimal personid { get; set; }
        public decimal communityid { get; set; }
        public string communityname { get; set; }
        public decimal familyid { get; set; }
        public string profileid { get; set; }
        public string headperson { get; set; }
        public string membername { get; set; }
        public DateTime dob { get; set; }
        public string birthplace { get; set; }
        public DateTime birthtime { get; set; }
        public int age { get; set; }
        public string education { get; set; }
        
        public bool isbusiness { get; set; }
        public decimal occupation_id { get; set; }
        public string occupation { get; set; }
        public string jobcompany { get; set; }
        public string jobdesignation { get; set; }
        public string relation { get; set; }
        public string maternalhome { get; set; }
        /// <summary>
        /// Puts the localized MaternalHome label first, giving "&lt;label&gt; : &lt;value&gt;" even
        /// when the value is empty.
        /// </summary>
        public string _maternalhome { get { return Resources.MaternalHome + " : " + this.maternalhome; } }
        public decimal gender { get; set; }
        public string gendername { get; set; }
        public double matstatus { get; set; }
        public string statusname { get; set; }
        public string inlaw_native { get; set; }

        public string husbandname { get; set; }
        public string height { get; set; }
        public string weight { get; set; }
        public string cityname { get; set; }
        public string perpin { get; set; }
        public string countrycode { get; set; }
        public string countrycoderesi { get; set; }
        public string mobileno { get; set; }
        /// <summary>
        /// Returns an empty string only when mobileno is exactly empty. A null number still yields
        /// "+" plus the country code, and countrycode "1" with mobileno "5550100" gives
        /// "+15550100".
        /// </summary>
        public string _mobileno { get { if (this.mobileno == "") { return ""; } return "+" + this.countrycode + this.mobileno; } }
        public string mobileno_actual { get; set; }
        public string alternateno { get; set; }
        /// <summary>
        /// Follows the same rule as _mobileno and also uses countrycode, not countrycoderesi.
        /// </summary>
        public string _alternateno { get { if (this.alternateno == "") { return ""; } return "+" + this.countrycode + this.alternateno; } }
        public string emailid { get; set; }
        public string bloodgroup { get; set; }
        public bool ismain { get; set; }

        public string peraddr { get; set; }
        public string perarea { get; set; }
        /// <summary>
        /// Stacks address, area and city-pin on three lines separated by newline characters; city
        /// "X" and pin "100" make the last line "X-100".
        /// </summary>
        public string peraddr_0 { get { return this.peraddr + "\n" + this.perarea + "\n" + this.cityname + "-" + this.perpin; } }
        public string residenttype { get; set; }
        public string notes { get; set; }
        public string nativename { get; set; }
        public string _nativename { get { return Resources.Native + " : " + this.nativename; } }
        public string nativearea { get; set; }

        public string _gendername { get { return this.gendername + " ( " + this.relation + " )"; } }
        public string _statusname { get { return this.statusname + " ( "+ this.occupation + " )" ; } }
        /// <summary>
        /// Appends the birth time only when birthplace is not the empty string, and a null
        /// birthplace also passes this check. A 14:05 birth time becomes " 02:05 PM", with a
        /// leading space so it can follow the date.
        /// </summary>
        public string _birthtime { get { if (this.birthplace != "") { return " " + this.birthtime.ToString("hh:mm tt"); }else { return ""; } } }
        /// <summary>
        /// Combines the dd-MMM-yyyy birth date, the optional birth time, the age with the localized
        /// short-year label in parentheses, and the birth place. Age 30 and place "X" end the text
        /// with "( 30 &lt;ShortYear&gt; ) X".
        /// </summary>
        public string dob_age { get { return this.dob.ToString("dd-MMM-yyyy")+this._birthtime + " ( " + this.age.ToString() + " " + Resources.ShortYear + " ) "+this.birthplace; }}
        public int ageyear { get; set; }
        public int agemonth { get; set; }
        public string view_dob { get {
                // For matstatus 0, 2 or 3, only the age in years and months is shown, so ageyear
                // 25 and agemonth 4 give "<Age> : 25 <ShortYear> 4 <AgeMonth>". Every other value
                // falls back to the full dob_age text.
                if (this.matstatus == 0 || this.matstatus == 2 || this.matstatus == 3) {                        
                    return Resources.Age + " : " + this.ageyear.ToString()+" "+ Resources.ShortYear+" " +this.agemonth.ToString()+" "+Resources.AgeMonth;
                }
                else { return this.dob_age; } 
            }
        }
        public string photoimage { get; set; }
        public Xamarin.Forms.ImageSource photoImg
        {
            get {
                // A stored photo is decoded from base64 into a new MemoryStream each time the
                // image loads. Without one, gender 0 picks the embedded male icon and any other
                // value picks the female icon.
                if (this.photoimage != null)
                { return Xamarin.Forms.ImageSource.FromStream(() => { return new System.IO.MemoryStream(Convert.FromBase64String(this.photoimage)); }); }
                else if (this.gender == 0) { return Xamarin.Forms.ImageSource.FromResource("Community.Images.icon_male.png"); }
                else { return Xamarin.Forms.ImageSource.FromResource("Community.Images.icon_female.png"); }
            }
        }
        public string tiny_photoimage { get; set; }
        public Xamarin.Forms.ImageSource pImg
        {
            get {
                // Same rules as photoImg, applied to the smaller tiny_photoimage string.
                if (this.tiny_photoimage != null) 
                { return Xamarin.Forms.ImageSource.FromStream(() => { return new System.IO.MemoryStream(Convert.FromBase64String(this.tiny_photoimage)); }); }
                else if (this.gender == 0) { return Xamarin.Forms.ImageSource.FromResource("Community.Images.icon_male.png"); }
                else { return Xamarin.Forms.ImageSource.FromResource("Community.Images.icon_female.png"); }
            }
        }
        public bool hidecontacts { get; set; }
        public double viewcounts { get; set; }
        public double profilenotesid { get; set; }
        public string profilenotes { get; set; }
        public string callingurl { get; set; }
        public string callingurl2 { get; set; }
        public bool isfavorite { get; set; }        
        public string favoritefrom { get; set; }
        public bool? isBusinessValid { get; set; }
        public DateTime? update_dt { get; set; }
        public string updateby { get; set; }        
        public DateTime? logintime { get; set; }
        public string deviceinfo { get; set; }
        public bool matrimonialhide { get; set; }
        public string preferredcountry { get; set; }
        public double usertype { get; set; }
        public bool fullview { get; set; }
        public string translateservice { get; set; }
        public string communitylanguage { get; set; }
        public bool view_inlaw_native
        {
            // True only when inlaw_native is neither null nor empty.
            get { if (this.inlaw_native != null && this.inlaw_native != "") { return true; } else { return false; }}
        }
        public string businessinfo { get; set; }


        /// <summary>
        /// Reads the static InitData.fullview, so every record returns the same value and the
        /// instance's own fullview property is not consulted.
        /// </summary>
        public bool _isVisible { get { return InitData.fullview;} }
        public string familypersons { get; set; }
        public bool viewprofile { get; set; }
        public bool isedit { get; set;}
        public bool btnsettings { get; set; }
        public bool btnqrcode { get; set; }
        public bool btnaddcommittee { get; set; }
        public bool btnchangecommunity { get; set; }
        public bool btnchangerights { get; set; }
        public bool updateinfo { get; set; }
        public bool canaddcomments { get; set; }        
        public string likingstatus { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public double distance_mtr { get; set; }
        /// <summary>
        /// Builds a new Position from the stored coordinates on each read; unset coordinates give
        /// 0, 0.
        /// </summary>
        public Position position { get { return new Position(this.latitude, this.longitude); } }
        public string mapcountrycode { get; set; }
        public string comments { get; set; }
        public string gotra { get; set; }
        public bool islastlocation { get; set; }
        public double last_latitude { get; set; }
        public double last_longitude { get; set; }
        public DateTime last_logtime { get; set; }
        public Position last_position { get { return new Position(this.last_latitude, this.last_longitude); } }
        public string eventhistory { get; set; }        

        public bool showclear { get; set; }
        public Color BackClr
        {
            get
            {
                // Picks the even or odd list-row colour from app resources by recordno parity, as
                // ClsNewSignUp.BackGrdClr does.
                if (this.recordno % 2 == 0)
                    return Color.FromHex(App.Current.Resources["ListviewEvenRow"].ToString());
                else
                    return Color.FromHex(App.Current.Resources["ListviewOddRow"].ToString());
            }
        }
    }
    /// <summary>
    /// Observable list of ClsPrivar records keyed by family id and head person name. Both keys have
    /// private setters and are set only by the constructors.
    /// </summary>
    class FamilyGroup : System.Collections.ObjectModel.ObservableCollection<ClsPrivar>
    {        
        public decimal Familyid { get; private set; }
        public string HeadPerson { get; private set; }
        public FamilyGroup(decimal familyid, string headperson)
        {
            this.Familyid = familyid;
            this.HeadPerson = headperson;            
        }

        /// <summary>
        /// The base constructor copies the source items into the collection.
        /// </summary>
        public FamilyGroup(decimal familyid, string headperson, IEnumerable<ClsPrivar> source) : base(source)
        {
            this.Familyid = familyid;
            this.HeadPerson = headperson; 
        }
    }
    class ModelMyFamily
    {        
        public int personid { get; set; }
        public string membername { get; set; }
    }

    class ModelItemVariant
    {
        public int variantid { get; set; }
        public int itemid { get; set; }
        public string variantname { get; set; }
        public int subunitid { get; set; }
        public int unitqty { get; set; }
        public double mrp { get; set; }
        public double sellingprice { get; set; }
        public bool instock { get; set; }        
        public System.Collections.Generic.List<mediadata> itemimages { get; set; }
    }

    class mediadata
    {
        public int imageid { get; set; }
        public int variantid { get; set; }
        public string imagename { get; set; }
        public string medialocation { get; set; }
        public string fpath { get
            {
                // Only the exact, case-sensitive value "Server" yields InitData.URL followed by
                // productdata/ and the image name, with no separator added. Any other location
                // returns imagename unchanged as a local path.
                if (this.medialocation == "Server")
                    return InitData.URL + "productdata/" + this.imagename;
                else
                    return this.imagename;
            }
        }
        public Xamarin.Forms.ImageSource _medianame { get
            {
                // Server images become a Uri, which throws if the joined text is not a valid
                // absolute address. Other names are converted implicitly from string to
                // ImageSource.
                if (this.medialocation == "Server")
                    return new Uri(InitData.URL + "productdata/" + this.imagename);
                else                  
                    return (Xamarin.Forms.ImageSource)this.imagename;                
            }
        }
        public bool isdeleted { get; set; }
    }
    /// <summary>
    /// Model to fill vendorImages to App
    /// </summary>
    public class ModelVariantImages
    {
        /// <summary>
        /// Images mobile Path
        /// </summary>
        public string imagename { get; set; }
        /// <summary>
        /// Fill Image Live path of Vendor Web Host
        /// </summary>
        public Xamarin.Forms.ImageSource _imagename
        {
            // Unlike mediadata, always builds a server address, with no check of where the image
            // is stored.
            get
            {                
                return new System.Uri(InitData.URL + "productdata/" + this.imagename);
            }
        }
    }

    class CheckMobileNo
    {
        public string msg { get; set; }
    }
}

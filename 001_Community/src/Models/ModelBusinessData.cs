/*
 * Describes one business listing for a list view: owner and location fields, plus display values
 * computed on each read. The computed properties read shared app state: the ListviewEvenRow and
 * ListviewOddRow resources, and InitData's GPS flag and current location.
 */
using Xamarin.Forms;

namespace Community.Models
{
    public class ModelBusinessData
    {
        public int recordno { get; set; }
        public int id { get; set; }
        public int categoryid { get; set; }
        public int communityid { get; set; }
        public int personid { get; set; }
        public int familyid { get; set; }
        public string membername { get; set; }
        public string businessname { get; set; }
        public string description { get; set; }
        public string businessaddress { get; set; }
        public string businessarea { get; set; }
        public int cityid { get; set; }
        public string cityname { get; set; }
        public string countrycode { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string mobileno { get; set; }
        public string _mobileno { get { return "+" + countrycode + mobileno; } }
        public int createby { get; set; }
        public int? businessid { get; set; }
        public string gstno { get; set; }
        public string pincode { get; set; }
        public string sellingarea { get; set; }
        public bool? isselling { get; set; }
        public bool isshop { get; set; }
        public bool isedit { get; set; }
        public bool _isshop
        {
            get
            {
                // True only when both isedit and isshop are true.
                if (isedit && isshop) { return true; } return false;
            }
        }
        /// <summary>
        /// Even recordno picks the ListviewEvenRow resource and odd picks ListviewOddRow, so record
        /// 3 gets the odd colour. The resource is read as text and parsed as hex.
        /// </summary>
        public Color BackClr { get { if (recordno % 2 == 0) { return Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString()); } else { return Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()); } } }
        /// <summary>
        /// Runs only with GPS available and a nonzero latitude, then measures kilometres from
        /// InitData's location to this business. The #-only format drops the leading zero and
        /// rounds to two places, so 0.5 shows as .5 and 12.3456 as 12.35.
        /// </summary>
        public string str_distance { get { if (InitData.isGPSAvailable && latitude != 0) { Xamarin.Essentials.Location location = new Xamarin.Essentials.Location(InitData.modelLocation.location.Latitude, InitData.modelLocation.location.Longitude); Xamarin.Essentials.Location location1 = new Xamarin.Essentials.Location(latitude, longitude); double distance = Xamarin.Essentials.Location.CalculateDistance(location, location1, Xamarin.Essentials.DistanceUnits.Kilometers); return Community.AppResources.Resources.Distance + ": " + string.Format("{0:######.##}", distance) + " k.m."; } return ""; } }
    }
}

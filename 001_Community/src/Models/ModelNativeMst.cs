/*
 * Native-place row with family and population counts and label strings for them built from
 * localized resources.
 */
using Xamarin.Forms;

namespace Community.Models
{
    class ModelNativeMst
    {
        public decimal nativeid { get; set; }
        public string nativename { get; set; }
        public int counts { get; set; }
        public decimal cityid { get; set; }
        public string cityname { get; set; }
        public int familys { get; set; }
        public int population { get; set; }
        public string cityinfo { get; set; }
        /// <summary>
        /// Prefixes the count with the localized label, giving "&lt;label&gt; : 12" for 12
        /// families.
        /// </summary>
        public string _familys => Community.AppResources.Resources.Familys + " : " + familys.ToString();
        public string _population => Community.AppResources.Resources.Population + " : " + population.ToString();

    }
}

/*
 * Theme and version settings: app versions per platform, splash label and image, colour strings
 * for named parts of the interface and four font sizes. _iconfile chooses where the splash image
 * is loaded from.
 */
using Xamarin.Forms;

namespace Community.Models
{
    public class ThemeClass
    {
        public string ver_android { get; set; }
        public string ver_ios { get; set; }
        public string appleid { get; set; }
        public int verdiff { get; set; }
        public string splashlabel { get; set; }
        public string splashimage { get; set; }

        public string navigationprimary { get; set; }
        public string navbartextcolor { get; set; }
        public string dashboard01 { get; set; }
        public string dashboard02 { get; set; }
        public string listviewevenrow { get; set; }
        public string listviewoddrow { get; set; }
        public string edittextcolor { get; set; }
        public string editbackground { get; set; }
        public string darktextcolor { get; set; }
        public string lighttextcolor { get; set; }
        public string lightgraycolor { get; set; }
        public string inversetextcolor { get; set; }
        public string buttoncolor { get; set; }
        public string groupheadercolor { get; set; }
        public string menubackground { get; set; }
        public string menutextcolor { get; set; }
        public string searchbackground { get; set; }
        public string dashboardtextcolor { get; set; }
        public int smallfontsize { get; set; }
        public int mediumfontsize { get; set; }
        public int largefontsize { get; set; }
        public int extralargefontsize { get; set; }
        public ImageSource _iconfile
        {
            get
            {
                // A non-empty name loads the splash from InitData.URL + "splash/" + name; an empty
                // name falls back to the local "splash.png", turned into a file image source by
                // the implicit string conversion.
                if (splashimage != "")
                {
                    return (ImageSource)new System.Uri(InitData.URL + "splash/" + splashimage);
                }
                else { return "splash.png"; }
            }
        }
    }
}

/*
 * Dashboard tile with a title, an icon loaded from the server and an alternating background
 * colour.
 */
using System;
using Xamarin.Forms;

namespace Community.Models
{
    class ModelDashboard
    {
        public int recordno { get; set; }
        public int id { get; set; }
        public int sortorder { get; set; }
        public string title { get; set; }
        public string iconfile { get; set; }
        /// <summary>
        /// Builds the icon address as InitData.URL + "dashboard/" + iconfile, so "a.png" loads from
        /// the server's dashboard/a.png.
        /// </summary>
        public ImageSource _iconfile => (ImageSource)new Uri(InitData.URL + "dashboard/" + iconfile);
        public Color BackGrdClr
        {
            get
            {
                // Even recordno picks Dashboard01 and odd picks Dashboard02, so neighbouring tiles
                // alternate.
                int Remains = recordno % 2;
                if (Remains == 0)
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["Dashboard01"].ToString());
                }
                else
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["Dashboard02"].ToString());
                }
            }
        }

    }
}

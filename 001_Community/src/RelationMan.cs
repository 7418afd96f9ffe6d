/*
 * Holds a pending relation request with an optional base64 thumbnail, and the id-and-name rows of
 * the relation list.
 */
using System;

namespace Community
{
    public class ModelPendingRelation
    {
        public int id { get; set; }
        public string requestfrom { get; set; }
        public string requestto { get; set; }
        public string relation { get; set; }
        public string nativename { get; set; }
        public string cityname { get; set; }
        public string communityname { get; set; }
        public string tiny_photoimage { get; set; }
        public Xamarin.Forms.ImageSource pImg
        {
            get {
                // The lambda decodes the base64 text into a fresh MemoryStream whenever the image
                // source opens its stream. When there is no thumbnail, the plain file name is
                // converted implicitly to an ImageSource.
                if (this.tiny_photoimage != null)
                { return Xamarin.Forms.ImageSource.FromStream(() => { return new System.IO.MemoryStream(Convert.FromBase64String(this.tiny_photoimage)); }); }
                else
                { return "icon_male.png";}
            }
        }
    }

    class ModelRelationMst
    {        
        public int id { get; set; }
        public string relation { get; set; }
    }
}

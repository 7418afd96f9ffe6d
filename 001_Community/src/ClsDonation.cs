/*
 * Carries donation data for display. ClsDonation is one donation by a member, with formatted paid
 * date text, a paid flag and a photo turned into an image source. ClsDonationMst is one donation
 * type of a community, with its minimum amount and active flag. Neither type has logic beyond the
 * read-only display properties.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace Community
{
    class ClsDonation
    {
        public int communityid { get; set; }
        public int personid { get; set; }
        public string membername { get; set; }
        public string nativename { get; set; }
        public string cityname { get; set; }
        public int donationid { get; set; }
        public string donationfor { get; set; }
        public string donationname { get; set; }
        public decimal amount { get; set; }
        public DateTime donationdate { get; set; }
        public DateTime paiddate { get; set; }
        /// <summary>
        /// Formats paiddate as dd-MMM-yyyy text, using the current culture's month abbreviations.
        /// </summary>
        public string _paiddate { get { return paiddate.ToString("dd-MMM-yyyy"); } }
        public string refno { get; set; }
        public string remarks { get; set; }
        public string rectype { get; set; }
        public bool ispaid { get; set; }
        /// <summary>
        /// True exactly when ispaid is false.
        /// </summary>
        public bool showpaidinfo { get { if (ispaid) { return false; } else { return true; } } }
        public string tiny_photoimage { get; set; }
        public ImageSource pImg
        {
            get
            {
                if (tiny_photoimage != null)
                {
                    // The base64 text is decoded inside the stream factory, so decoding happens
                    // each time the image loads. A null photo falls back to the icon_male.png file
                    // through the implicit string-to-ImageSource conversion.
                    return ImageSource.FromStream(() => { return new MemoryStream(System.Convert.FromBase64String(tiny_photoimage)); });
                }
                else
                {
                    return "icon_male.png";
                }
            }
        }
    }

    class ClsDonationMst
    {
        public int id { get; set; }
        public int communityid { get; set; }
        public string donationname { get; set; }
        public string donationname_en { get; set; }
        public decimal minamount { get; set; }
        public bool isactive { get; set; }
    }
}

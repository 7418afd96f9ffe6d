/*
 * Summarises one family for a list: ids, member name, native place, contact fields, flags, and
 * display strings built from the member count and points.
 */
using System;

namespace Community
{
    class ModelFamilyMst
    {
        public decimal communityid { get; set; }
        public decimal familyid { get; set; }
        public decimal personid { get; set; }
        public decimal nativeid { get; set; }
        public string membername { get; set; }
        public int counts { get; set; }
        /// <summary>
        /// Localized PersonCount label, a space, then counts.
        /// </summary>
        public string _counts { get { return AppResources.Resources.PersonCount + " " + counts.ToString(); } }
        public decimal point { get; set; }
        public decimal adminpoint { get; set; }
        /// <summary>
        /// Each point value is truncated to int before adding, so point 2.7 and adminpoint 1.6 show
        /// 3, not 4.
        /// </summary>
        public string _point { get { return AppResources.Resources.FamilyPoint + " : " + ((int)point + (int)adminpoint).ToString(); } }
        public string nativename { get; set; }
        public string nativearea { get; set; }
        public string cityname { get; set; }
        public string mobileno { get; set; }
        public string emailid { get; set; }
        public bool hidecontacts { get; set; }
        public bool isblocked { get; set; }
        public DateTime createdate { get; set; }
        public string createdby { get; set; }
        public bool isedit { get; set; }
        public bool isdelete { get; set; }
        public bool showtrash { get; set; }
        public string logs { get; set; }
        /// <summary>
        /// Just returns isedit.
        /// </summary>
        public bool isEditVisible { get { return isedit; } }
    }
}

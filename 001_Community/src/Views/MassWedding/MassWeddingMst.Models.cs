/*
 * Nested private data shapes for the MassWeddingMst page: ModelMassWedding wraps two flags and a
 * list of ModelMassWeddingMst wedding records, while ModelMassWeddingMembers describes one
 * person's entry and builds a display label for its approver.
 */
using Community.Models;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;

namespace Community.Views.MassWedding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MassWeddingMst: ContentPage
    {
        /// <summary>
        /// Top-level container holding the page-wide flags and the list of wedding records.
        /// </summary>
        private class ModelMassWedding
        {
            public bool addedit { get; set; }   
            public bool issuperadmin { get; set; }
            public List<ModelMassWeddingMst> massweddingmst { get; set; }
        }
        /// <summary>
        /// One wedding record, including its community, allowed genders, organizer and member
        /// counts by status.
        /// </summary>
        private class ModelMassWeddingMst
        {
            public int weddingid { get; set; }
            public DateTime weddingdate { get; set; }
            public int communityid { get; set; }
            public DateTime startdate { get; set; }
            public DateTime enddate { get; set; }
            public string details { get; set; }
            public string communityname { get; set; }
            public bool allow_girls { get; set; }   
            public bool allow_boys { get; set; }
            public int organizedby { get; set; }
            public string organized { get; set; }
            public bool addedit { get; set; }
            public int newmembers { get; set; }
            public int nointerest { get; set; }
            public int approvedmembers { get; set; }
        }
        /// <summary>
        /// One member entry for a wedding, with the approving person's details kept alongside.
        /// </summary>
        private class ModelMassWeddingMembers
        {
            public int weddingid { get; set; }
            public int personid { get; set; }
            public string membername { get; set; }
            public string nativename { get; set;}
            public string cityname { get; set; }
            public int approvedby { get; set; }
            public DateTime approvedon { get; set; }
            public string ap_membername { get; set; }
            public string ap_nativename { get; set;}
            public string ap_cityname { get; set; }
            /// <summary>
            /// Read-only label combining the three approver fields and the approval date.
            /// </summary>
            public string _approvedby {
                get
                {
                    // A null part concatenates as empty, giving ", , "; the date uses the current
                    // culture's abbreviated month name.
                    return ap_membername + ", " + ap_nativename + ", " + ap_cityname + " (" + approvedon.ToString("dd-MMM-yyyy") + ")";
                }
            }
        }
    }
}

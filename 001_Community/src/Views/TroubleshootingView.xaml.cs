/*
 * Declares the plain data classes nested inside the Troubleshooting page: a trouble record, a read
 * log entry and a note entry, plus a wrapper that pairs a heading and an admin flag with a list of
 * trouble records. These classes hold values only, through public get/set properties. The one
 * exception is the computed icon property on the trouble record.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Grid = Xamarin.Forms.Grid;

namespace Community.Views
{
    public partial class Troubleshooting : ContentPage
    {
        #region Declaration
        /// <summary>
        /// Top-level container: the troubleshooting list can be null or empty, since nothing here
        /// initialises it.
        /// </summary>
        class ModelTrouble
        {
            public string heading { get; set; }
            public bool isadmin { get; set; }
            public List<ModelTroubleShooting> troubleshooting { get; set; }
        }
        class ModelTroubleShooting
        {
            public int id { get; set; }
            public int personid { get; set; }
            public string troublesubject { get; set; }
            public string trouble { get; set; }
            public DateTime createdate { get; set; }
            public int readby { get; set; }
            public DateTime readdatetime { get; set; }
            public bool resolved { get; set; }
            public DateTime resolvedate { get; set; }
            public string membername { get; set; }
            public int gender { get; set; }
            /// <summary>
            /// Read-only and rebuilt on each get from gender: 1 gives the male icon resource, and
            /// every other value (0, 2 or unset) gives the female one.
            /// </summary>
            public ImageSource imgCreateBy
            {
                get
                {
                    if (gender == 1)
                        return ImageSource.FromResource("Community.Images.icon_male.png");
                    else
                        return ImageSource.FromResource("Community.Images.icon_female.png");
                }
            }
            public string membername_readby { get; set; }
            public string countrycode { get; set; }
            public string mobileno { get; set; }
            public string lastnotes { get; set; }
            public int viewcounts { get; set; }
            public int notescount { get; set; }
            public bool isedit { get; set; }
        }
        /// <summary>
        /// Read log entry carrying both its own logs_id and a separate id.
        /// </summary>
        class ModelTroubleShootingLogs
        {
            public int logs_id { get; set; }
            public int id { get; set; }
            public int readby { get; set; }
            public DateTime readdatetime { get; set; }
            public string membername { get; set; }
            public string nativename { get; set; }
            public string cityname { get; set; }
        }
        /// <summary>
        /// Note entry whose troubleid is kept apart from its own notesid.
        /// </summary>
        class ModelTroubleShootingNotes
        {
            public int notesid { get; set; }
            public int troubleid { get; set; }
            public DateTime notesdate { get; set; }
            public int notesby { get; set; }
            public string notes { get; set; }
            public string membername { get; set; }
            public string nativename { get; set; }
            public string cityname { get; set; }
        }
        #endregion
    }
}

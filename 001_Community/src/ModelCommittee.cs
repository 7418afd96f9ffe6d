/*
 * Shapes committee data for grouped display. ModelCommittee is one member with a role, and
 * CommitteeGroup gathers members under one member type name for a list header. ModelMemberTypeMST
 * pairs a member type id with its name. The member class builds a dialable number and either a
 * photo or a gender icon from its raw fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Community.Models;
using Xamarin.Forms;
using System.IO;

namespace Community
{
    class ModelCommittee
    {
        public decimal personid { get; set; }
        public decimal communityid { get; set; }
        public decimal familyid { get; set; }
        public string membername { get; set; }
        public string countrycode { get; set; }
        public string mobileno { get; set; }
        /// <summary>
        /// An empty mobileno gives empty text; any other value, including null, gets a plus sign
        /// and countrycode in front. For example, code 44 and number 7000 give +447000.
        /// </summary>
        public string fullmobileno { get { if (mobileno != "") { return "+" + countrycode + mobileno; } else { return ""; } } }
        public string nativename { get; set; }
        public string cityname { get; set; }
        public string membertypename { get; set; }
        public decimal membertypeid { get; set; }
        public decimal gender { get; set; }
        public bool isedit { get; set; }
        public string tiny_photoimage { get; set; }
        /// <summary>
        /// A stored photo is base64-decoded when the image loads. Without one, gender 0 picks
        /// icon_male.png and any other value picks icon_female.png.
        /// </summary>
        public ImageSource pImg { get { if (tiny_photoimage != null) { return ImageSource.FromStream(() => { return new MemoryStream(System.Convert.FromBase64String(tiny_photoimage)); }); } else { if (gender == 0) { return "icon_male.png"; } else { return "icon_female.png"; } } } }
    }

    class CommitteeGroup : ObservableCollection<ModelCommittee>
    {
        public string MemberTypeName { get; private set; }
        public CommitteeGroup(string membertypename)
        {
            MemberTypeName = membertypename;
        }

        public CommitteeGroup(string membertypename, IEnumerable<ModelCommittee> source) : base(source)
        {
            MemberTypeName = membertypename;
        }
    }

    class ModelMemberTypeMST
    {
        public decimal membertypeid { get; set; }
        public string membertypename { get; set; }
    }
}

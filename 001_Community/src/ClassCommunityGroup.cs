/*
 * Holds simple data shapes for community listings. UpdateRecordGroup is an observable list of
 * ClsPrivar records labelled with one community's id and name.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Community
{
    class ClassCommunityGroup
    {
        public string communitygrouptitle { get; set; }
        public string helpurl { get; set; }
    }

    class ClassCommunityGroupName
    {
        public string communitygroupname { get; set; }
    }

    class UpdateRecordGroup : System.Collections.ObjectModel.ObservableCollection<ClsPrivar>
    {
        public decimal CommunityID { get; private set; }
        public string CommunityName { get; private set; }
        public UpdateRecordGroup(decimal communityid, string communityname)
        {
            this.CommunityID = communityid;
            this.CommunityName = communityname;
        }

        /// <summary>
        /// Copies the items of source into the collection through the ObservableCollection base
        /// constructor. The label properties have private setters, so they stay fixed after
        /// construction.
        /// </summary>
        public UpdateRecordGroup(decimal communityid, string communityname, IEnumerable<ClsPrivar> source) : base(source)
        {
            this.CommunityID = communityid;
            this.CommunityName = communityname;
        }
    }
}

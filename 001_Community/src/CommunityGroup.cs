/*
 * Groups ModelCommunity items under a community alias and a group title for a grouped list header.
 * The first constructor starts with no items, the second copies source into the collection, and
 * both header values are set only in the constructors.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Community.Models;

namespace Community
{
    class CommunityGroup : ObservableCollection<ModelCommunity>
    {
        public string CommunityAlias { get; private set; }
        public string CommunityGroupTitle { get; private set; }
        public CommunityGroup(string communityalias, string communitygrouptitle)
        {
            CommunityAlias = communityalias;
            CommunityGroupTitle = communitygrouptitle;
        }

        public CommunityGroup(string communityalias, string communitygrouptitle, IEnumerable<ModelCommunity> source) : base(source)
        {
            CommunityAlias = communityalias;
            CommunityGroupTitle = communitygrouptitle;
        }
    }
}

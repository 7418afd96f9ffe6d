/*
 * Supplies the family details page with predicates that test a model entry against the text
 * currently selected in one of its pickers, plus nested classes that group the option lists for
 * those pickers, one list per kind of master entry.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Community.Models;
using Community.Controls;
using Community.Helpers;
using System.Net.Http;
using Plugin.Media;
using Plugin.Media.Abstractions;
using ZXing.Net.Mobile.Forms;
using ZXing;
using Xamarin.Essentials;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyDetails : ContentPage
    {
        /// <summary>
        /// Each predicate compares its field with the selected picker item by exact, case-sensitive
        /// string equality; a selection is needed first, since a SelectedIndex of -1 would index
        /// outside Items.
        /// </summary>
        bool CheckRelationExists(ClsRelation x) => x.relation.Equals(PicRelation.Items[PicRelation.SelectedIndex]);
        bool CheckMaritalStatus(ClsMatstatus x) => x.statusname.Equals(PicMatStatus.Items[PicMatStatus.SelectedIndex]);
        bool CheckOccupationExists(ClsOccupation x) => x.occupation.Equals(PicOccupation.Items[PicOccupation.SelectedIndex]);

        /// <summary>
        /// Holds one list per kind of option, such as relations, occupations or blood groups, so a
        /// single object can carry the entries for every picker together.
        /// </summary>
        class ModelPickers
        {
            public List<ModelBusinessCategory> businesscategory { get; set; }
            public List<Community.Models.ClassCityMst> businesscity { get; set; }
            public List<ClsResident> residenttype { get; set; }
            public List<ClsEducation> educationtype { get; set; }
            public List<ClsBloodgroup> bloodgrouptype { get; set; }
            public List<ClsGender> gendertype { get; set; }
            public List<ClsMatstatus> matstatusmst { get; set; }
            public List<ClsRelation> relationmst { get; set; }
            public List<ClsOccupation> occupationmst { get; set; }
            public List<MatrimonialCountry> matrimonial_country { get; set; }
            public List<modelBusinessCity> businessarea { get; set; }
            public List<MatrimonialCommunityArea> communitygrouptitle { get; set; }
        }
        /// <summary>
        /// Each of these two types carries just one string: the name of a business area or a
        /// community group title.
        /// </summary>
        class modelBusinessCity
        {
            public string cityname { get; set; }
        }
        class MatrimonialCommunityArea
        {
            public string communitygrouptitle { get; set; }
        }
    }
}

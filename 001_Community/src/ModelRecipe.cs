/*
 * Holds one recipe with its author and view count. For each record it works out whether the
 * current user may edit it and which author icon to show.
 */
using System;
using Xamarin.Forms;

namespace Community
{
    class ModelRecipe
    {
        public string recipeid { get; set; }
        public int createby { get; set; }
        public string membername { get; set; }
        public DateTime updatedt { get; set; }
        public string recipename { get; set; }
        public string ingredients { get; set; }
        public string wayofrecipe { get; set; }
        public string keywords { get; set; }
        public int gender { get; set; }        
        public int viewcount { get; set; }
        public bool isEditVisible
        {
            get
            {
                // Checks the static login state on each read. App admins and faculty coordinators
                // may edit any recipe; other users may edit only those whose createby equals
                // InitData.LoginID.
                if (InitData.UserType==UserTypes.AppAdmin || InitData.UserType == UserTypes.FacultyCoordinator ||this.createby == InitData.LoginID) { return true; }
                return false;
            }
        }
        public ImageSource imgCreateBy
        {
            get
            {
                // Only gender 1 shows the male icon; every other value, including 0, shows the
                // female icon from the embedded resources.
                if(this.gender==1)
                { return ImageSource.FromResource("Community.Images.icon_male.png"); }
                else
                { return ImageSource.FromResource("Community.Images.icon_female.png"); }
            }
        }
    }
}

/*
 * Handles rows in the volunteer list. When a row appears, the page's binding context is set to
 * that row's item. A Delete swipe removes the volunteer from the database by mobile number and
 * then from the list, and pops the page once the list is empty.
 */
using Community.Models;

using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace Community.Views.MassWedding
{
    public partial class VolanteerMst : ContentPage
    {
        public void Cell_Appearing(object sender, EventArgs e)
        {
            this.BindingContext = ((Xamarin.Forms.NavigableElement)(sender)).BindingContext;
        }

        public void SWP_Delete_Invoked(object sender, System.EventArgs e)
        {
            try
            {
                VolunteerClass volunteerClass = ((SwipeItem)sender).BindingContext as VolunteerClass;
                if (volunteerClass == null)
                    return;
                // The volunteer is deleted by mobile number; a throw skips the list removal and
                // only clears the refresh indicator.
                DBSERVICE.deletevolunteer_masterdata(volunteerClass.mobileno);
                volunteerClassList.Remove(volunteerClass);
                volunteermstLstVw.IsRefreshing = false;
                if (volunteerClassList.Count <= 0)
                    Navigation.PopAsync();
            }
            catch
            {
                volunteermstLstVw.IsRefreshing = false;
            }
        }
    }
}

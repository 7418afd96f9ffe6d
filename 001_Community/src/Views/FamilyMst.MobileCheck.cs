/*
 * Checks a typed mobile number against existing records once it is long enough, and supplies
 * predicates that match a city record to the picker's selection.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Community.Models;

namespace Community.Views
{
    public partial class FamilyMst : ContentPage
    {
        private async void mobileno_TextChanged(object sender, TextChangedEventArgs e)
        {
                mobileno.BackgroundColor = Color.Transparent;
                mobileno.TextColor = Color.Black;
                // The lookup waits until the text reaches mobiledigit characters, so partial
                // numbers are not checked.
                if (mobileno.Text.Length >= mobiledigit)
                {
                    if (await CheckMobileNo(mobileno.Text, countrycode))
                    {
                        await DisplayAlert("Error", "Duplicate Mobile No.", "Ok"); 
                        mobileno.Text = "";
                    };
                }
        }
        /// <summary>
        /// Both predicates test exact city-name equality with the picker's selected item.
        /// </summary>
        private bool IsSelectedCity(ModelCityMst x) => x.cityname.Equals(cityname.Items[cityname.SelectedIndex]);
        private bool IsSelectedCityForEdit(ModelCityMst x) => x.cityname.Equals(cityname.Items[cityname.SelectedIndex]);
    }
}

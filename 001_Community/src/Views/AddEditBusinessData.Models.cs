/*
 * Declares a private nested model, holding one city name string, for the AddEditBusinessData page.
 */
using Xamarin.Forms;

namespace Community.Views
{
    public partial class AddEditBusinessData : ContentPage
    {
        #region [Declaration]  
        private class modelBusinessCity
        {
            public string cityname { get; set; }
        }

        #endregion
    }
}

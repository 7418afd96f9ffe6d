/*
 * Shows the members of one family as a list. The constructor stores the family id and an optional
 * member name, hooks the Appearing handler that sets the title, and starts LoadData. LoadData
 * posts the family id and app language to the server, deserializes the JSON reply into ClsPrivar
 * rows and binds them to the list. Pull-to-refresh reruns the same load. As cells appear they are
 * shaded alternately through the shared isRowEven flag, and picking a row opens PersonDetails for
 * that person.
 */
using Community.AppResources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewFamilyDetails : ContentPage
    {
        ObservableCollection<ClsPrivar> ListViewData;
        /// <summary>
        /// Flips after each painted cell and is reset to false by LoadData, so rows shade odd,
        /// even, odd and so on from the top.
        /// </summary>
        bool isRowEven;
        int mFamilyID = 0;
        int mPersonID = 0;
        string mMemberName = "";
        public ViewFamilyDetails(int communityid, int familyid, string membername)
        {
            InitializeComponent();
            mFamilyID = familyid;
            mMemberName = membername;
            // The title is set on every appearance, so after returning from a selected person it
            // shows that person's name, which ItemSelected stored in mMemberName.
            this.Appearing += _Appring;
            // LoadData is async void and not awaited, so the constructor returns while the request
            // runs and the overlay stays visible meanwhile.
            LoadData();
        }
        void _Appring(object sender, EventArgs e)
        {
            if (mMemberName == "")
            {
                this.Title = "My Family Details";
            }
            else
            {
                this.Title = mMemberName;
            }
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        private void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell cell = (ViewCell)sender;
            // Only views still on the default colour are painted, and only those flip the flag.
            if ((cell.View != null) && (cell.View.BackgroundColor == Color.Default))
            {
                if (isRowEven)
                {
                    cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                }
                else
                {
                    cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                }
                isRowEven = !isRowEven;
            }
        }
        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ClsPrivar person = (ClsPrivar)e.SelectedItem;
                mPersonID = (int)person.personid;
                mMemberName = person.membername;
                this.Title = "";
                Navigation.PushAsync(new PersonDetails(mPersonID,"FD",false,0));
            }
            // Clearing the selection raises this handler again with a null item, which the check
            // above ignores, and it lets the same row be tapped again.
            ListDetail.SelectedItem = null;
        }
        protected async void LoadData()
        {
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                var formContent = new FormUrlEncodedContent(new[]
                {
                     new KeyValuePair<string, string>("familyid", (mFamilyID).ToString()),
                    new KeyValuePair<string, string>("lang", InitData.AppLanguage)
                });
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "FamilyDetails/GetFamilyDetails", formContent);
                List<ClsPrivar> responseData = JsonConvert.DeserializeObject<List<ClsPrivar>>(await response.Content.ReadAsStringAsync());
                ListViewData = new ObservableCollection<ClsPrivar>(responseData);

                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;

                    // For user type 1 the fullview value of the first returned row is copied into
                    // the shared InitData state.
                    if (InitData.UserType == 1)
                    {
                        InitData.fullview = ListViewData.FirstOrDefault().fullview;
                    }
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                RowCounts.Text = string.Format("{0} રેકોર્ડ", ListViewData.Count());

            }
            catch (Exception )
            {

            }
            // Runs after success or after any swallowed error, such as a network failure or bad
            // JSON, so the overlay is hidden either way while the list keeps its earlier contents.
            overlay.IsVisible = false;
        }
    }
}

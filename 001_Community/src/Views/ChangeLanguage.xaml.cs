/*
 * Each time the page appears, it fetches the list of languages from the server and shows them in a
 * list with alternating row colours. When the user picks a row, it posts that language and the
 * logged-in person's id to the server. It then switches the UI culture and resource culture and
 * replaces the main page. The selection handler stores the chosen code in langcode before calling
 * AddUpdateData, which reads it from that field.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeLanguage : ContentPage
    {
        ObservableCollection<ModelLanguage> ListViewData;
        bool isRowEven;
        string langcode = "";

        public ChangeLanguage()
        {
            InitializeComponent();
            // Loading on every appearance, not once in the constructor, refreshes the title and
            // list whenever the user returns to this page.
            this.Appearing += _Appring;
        }
        private void _Appring(object sender, System.EventArgs e)
        {  
            Title = AppResources.Resources.ChangeLanguageTitle;
            LoadData();
        }

        void Cell_Appearing(System.Object sender, System.EventArgs e)
        {
            var cell = (ViewCell)sender; // when the cell is being rendered, get the ViewCell from the sender.
            if (cell.View != null && cell.View.BackgroundColor == Color.Default) // you want to set the Background color once. i.e. if its the default color, set it. This'll also help you avoid confusion when you reuse cells.
            {
                if (isRowEven) // when the row is even, use the even row color. Else, use the odd row color.
                {

                    cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                }
                else
                {
                    cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                }
                isRowEven = !isRowEven; // don't forget to flip the bool, so the next time this is called, the next row will be of a different color.
            }
        }
        void ListDetail_ItemSelected(System.Object sender, SelectedItemChangedEventArgs e)
        {

            if (e.SelectedItem != null)
            {
                var item = e.SelectedItem;
                ModelLanguage model = (ModelLanguage)e.SelectedItem;
                // The code is kept in the field because AddUpdateData takes no argument and reads
                // langcode when it builds its request.
                langcode = model.langcode;

                InitData.AppLanguage = model.langcode;
                AddUpdateData();
               
            }
            // Clearing the selection lets the same row be tapped again. The resulting ItemSelected
            // call with a null item is skipped by the check above.
            this.ListDetail.SelectedItem = null;

        }

        protected async void LoadData()
        {
            // Resetting the flag before a reload makes the first rendered row take the even-row
            // colour again.
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
               
                // The list request is posted with no body.
                var response = await client.PostAsync(InitData.URL + "language/list", null);

                var result = await response.Content.ReadAsStringAsync();

                var resultData = JsonConvert.DeserializeObject<List<ModelLanguage>>(result);

                ListViewData = new ObservableCollection<ModelLanguage>(resultData);
                // An empty result leaves the list with no items source. Any exception in the
                // request or parsing is caught, and the list is left as it was.
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
            }
            catch (System.Exception e)
            {

            }
            // This sits after the try/catch, so the overlay is hidden whether loading succeeded or
            // failed.
            overlay.IsVisible = false;
        }
        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                var postData = new FormUrlEncodedContent(new[]
                {
                               new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
                               new KeyValuePair<string, string>("langcode", langcode),
                });

                HttpClient client = new HttpClient();

                var response = await client.PostAsync(InitData.URL + "Language/LanguageChange", postData);

                var result = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                // The culture is applied once the reply has been read, whatever it contains. For
                // example, a langcode of "fr" gives CultureInfo("fr").
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(langcode);

                AppResources.Resources.Culture = Thread.CurrentThread.CurrentUICulture;

                // Building a new main page makes its text be read again from the resources under
                // the new culture.
                Application.Current.MainPage = new MainPage();
            }
            catch (System.Exception e)
            {
                // On failure the culture and main page stay unchanged, and the exception message
                // is shown.
                overlay.IsVisible = false;
                await DisplayAlert("Error", e.Message, "OK");
            }

        }

    }
}

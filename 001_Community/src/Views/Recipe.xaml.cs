/*
 * Shows a searchable list of recipes fetched from the server, a detail panel for the selected
 * recipe, and an add/edit form whose save and delete results are posted back to the server. The
 * field mID carries the current recipe id from selection or edit into the view counter, save and
 * delete requests, and personid carries the shown creator into the tap on the creator image. Every
 * network method raises the shared overlay while it runs, and save and delete both end by calling
 * LoadData so the list reflects the change. Which buttons appear depends on InitData.UserType and
 * InitData.Gender, checked once in the constructor.
 */
using Community.AppResources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Recipe : ContentPage
    {
        /// <summary>
        /// Rebuilt from scratch on each successful load and set as the list's ItemsSource.
        /// </summary>
        private ObservableCollection<ModelRecipe> ListViewData;
        /// <summary>
        /// Row-colour toggle; LoadData resets it to false so the first coloured cell after a reload
        /// takes the odd-row colour.
        /// </summary>
        private bool isRowEven;
        /// <summary>
        /// Id of the recipe last selected or opened for editing; an empty value is sent as the id
        /// when saving a new recipe.
        /// </summary>
        private string mID = "";
        private string mTitle = "";
        /// <summary>
        /// Creator of the recipe shown in the detail panel; read when the creator image is tapped.
        /// </summary>
        private int personid;

        public Recipe(string PageTitle)
        {
            InitializeComponent();

            mTitle = PageTitle;

            // The title is applied again on every Appearing, not just once in the constructor.
            Appearing += _Appering;
            // The help toolbar item is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem item = new ToolbarItem();

                item = new ToolbarItem();
                item.IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png");
                item.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(item);
            }

            TapGestureRecognizer cmdCreateBy = new TapGestureRecognizer();
            // personid is read at tap time, so this opens the creator of the most recently
            // selected recipe, or id 0 if none was selected.
            cmdCreateBy.Tapped += (s, e) => { Navigation.PushAsync(new PersonDetails(personid, "RECIPE", true, 0)); };
            ImgCreateBy.GestureRecognizers.Add(cmdCreateBy);

            // User types 0 and 4 get delete and the admin-only section; adding is also allowed for
            // Gender 1.
            if (InitData.UserType == 0 || InitData.UserType == 4)
            {
                BtnDelete.IsVisible = true;
                STK_OnlyAdmin.IsVisible = true;
            }
            if (InitData.UserType == 0 || InitData.UserType == 4 || InitData.Gender == 1)
            {
                FloatingActionButton.IsVisible = true;
            }

            // LoadData is async void, so the constructor returns before the list is filled.
            LoadData();
        }

        private void _Appering(object sender, EventArgs e)
        {
            Title = mTitle;
        }

        protected async void LoadData()
        {
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();

                // A null search box sends an empty keyword, which requests the list without a
                // filter; text such as "dal rice" is escaped to "dal%20rice".
                HttpResponseMessage response = await client.PostAsync(InitData.URL + "Recipe/GetList?personid=" + InitData.LoginID.ToString() + "&keywords=" + Uri.EscapeDataString(SearchinListView.Text ?? ""), null);
                var responseString = await response.Content.ReadAsStringAsync();

                // An empty or null body clears the list and shows a count of zero.
                if (responseString != "" && responseString != null)
                {
                    List<ModelRecipe> tasks = JsonConvert.DeserializeObject<List<ModelRecipe>>(responseString);
                    ListViewData = new ObservableCollection<ModelRecipe>(tasks);
                    ListDetail.ItemsSource = ListViewData;
                    RowCounts.Text = string.Format("{0} રેકોર્ડ", ListViewData.Count());
                }
                else
                {
                    ListDetail.ItemsSource = null;
                    RowCounts.Text = string.Format("{0} રેકોર્ડ", "0");
                }
            }
            catch (Exception)
            {
            }
            // Reached after success and after a swallowed failure; on failure the list keeps its
            // previous contents.
            overlay.IsVisible = false;
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelRecipe data = (ModelRecipe)e.SelectedItem;

                // Clearing the selection lets the same row be tapped again; the resulting
                // null-selection event is ignored by the check above.
                ListDetail.SelectedItem = null;
                mID = data.recipeid;
                lblRecipeName.Text = data.recipename;
                personid = data.createby;
                txtCreateBy.Text = data.membername;
                txtDate.Text = data.updatedt.ToLongDateString();
                lblIngredients.Text = data.ingredients;
                lblWayofRecipe.Text = data.wayofrecipe;
                ImgCreateBy.Source = data.imgCreateBy;

                // Must follow the assignment to mID, which AddViewCounter sends as the recipe id.
                AddViewCounter();
                SCR_View.IsVisible = true;
            }
        }

        protected async void AddViewCounter()
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();

                // The response is not read and failures are ignored; the overlay is shared with
                // LoadData, so whichever call finishes first hides it.
                await client.PostAsync(InitData.URL + "Recipe/AddViewCouter?personid=" + InitData.LoginID.ToString() + "&recipeid=" + mID, null);
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData is not awaited, so IsBusy is cleared as soon as the request starts.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var myCell = (ViewCell)sender;

            // Only cells still at the default colour are painted and advance the toggle, so a cell
            // that appears again keeps its first colour; the first three new cells get odd, even,
            // odd.
            if (myCell.View != null && myCell.View.BackgroundColor == Color.Default)
            {
                if (isRowEven)
                {
                    myCell.View.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewEvenRow"].ToString());
                }
                else
                {
                    myCell.View.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewOddRow"].ToString());
                }

                isRowEven = isRowEven ? false : true;
            }
        }

        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var myswip = sender as SwipeItem;

            // If the swipe item is not bound to a ModelRecipe, nothing happens.
            ModelRecipe item = myswip.BindingContext as ModelRecipe;

            if (item != null)
            {
                mID = item.recipeid;
                recipename.Text = item.recipename;
                ingredients.Text = item.ingredients;
                wayofrecipe.Text = item.wayofrecipe;
                keywords.Text = item.keywords;
                // Shows delete again for admins, since the add button hides it.
                BtnDelete.IsVisible = InitData.UserType == 0 || InitData.UserType == 4;
                AddEdit_Data.IsVisible = true;
            }
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            // A recipe needs a name, and ingredients and method of at least 15 characters each; 14
            // characters of ingredients is rejected.
            if (string.IsNullOrEmpty(recipename.Text))
            {
                DisplayAlert("Error", "Information is to short", AppResources.Resources.Ok);
                return;
            }
            else if (ingredients.Text.Length < 15)
            {
                DisplayAlert("Error", "Information is to short", AppResources.Resources.Ok);
                return;
            }
            else if (wayofrecipe.Text.Length < 15)
            {
                DisplayAlert("Error", "Information is to short", AppResources.Resources.Ok);
                return;
            }

            // Not awaited; the result message is shown from AddUpdateData.
            AddUpdateData();
        }

        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                // mID is empty for a new recipe and holds the edited recipe's id otherwise.
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("recipeid", mID),
                    new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
                    new KeyValuePair<string, string>("recipename", recipename.Text),
                    new KeyValuePair<string, string>("ingredients", ingredients.Text),
                    new KeyValuePair<string, string>("wayofrecipe", wayofrecipe.Text),
                    new KeyValuePair<string, string>("keywords", keywords.Text)
                });

                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.PostAsync(InitData.URL + "recipe/Save", formContent);
                var responseString = await response.Content.ReadAsStringAsync();
                // The overlay is hidden here because LoadData raises it again for the reload,
                // which starts before the server message is shown.
                overlay.IsVisible = false;

                LoadData();
                if (responseString != "")
                {
                    await DisplayAlert("Message", responseString, "Ok");
                }
            }
            catch (Exception exc)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", exc.Message, "Close");
            }
            // The form closes after both success and error.
            AddEdit_Data.IsVisible = false;
        }

        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                overlay.IsVisible = true;

                HttpClient client = new HttpClient();

                // Deletes the recipe whose id is in mID, which is the one last selected or opened
                // for editing.
                HttpResponseMessage response = await client.PostAsync(InitData.URL + "recipe/Delete?recipeid=" + mID, null);
                var responseString = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;

                LoadData();

                if (responseString != "")
                {
                    await DisplayAlert("Message", responseString, "Ok");
                }
            }
            catch (Exception exc)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", exc.Message, "Close");
            }
            AddEdit_Data.IsVisible = false;
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        private void btnClose_View_Clicked(object sender, EventArgs e)
        {
            SCR_View.IsVisible = false;
        }

        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            // An empty mID marks the form as a new recipe for the save request.
            mID = "";
            recipename.Text = "";
            ingredients.Text = "";
            wayofrecipe.Text = "";
            keywords.Text = "";
            // Delete is hidden here for a new recipe; editing an existing one shows it again for
            // admins.
            BtnDelete.IsVisible = false;
            AddEdit_Data.IsVisible = true;
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each change from the third character on triggers a request; shorter text is still
            // applied when the box loses focus.
            if (SearchinListView.Text.Length >= 3)
            {
                LoadData();
            }
        }

        private void SearchinListView_Unfocused(object sender, FocusEventArgs e)
        {
            LoadData();
        }

        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page address is the configured base plus the "recipe" section and the app
            // language as a query value.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "recipe" + "?language="+ InitData.AppLanguage));
        }
    }
}

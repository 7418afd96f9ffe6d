/*
 * Runs a recipe page that lists recipes from a RecipeService and lets the user view, add, edit,
 * delete and search them in overlay panels on the same page. The constructor hides the panels and
 * starts an async load that replaces the list source with the service's collection, held in the
 * RecipeModel field. Tapping a row fills the read-only view, and if the user owns the recipe or
 * has an ID in a fixed list, also fills the edit form. Save and delete send the change to the
 * service, update the local collection and then reload. The selected item, isEdit and the local
 * collection carry state between these handlers.
 */
#region Using Directives
using Community.AppResources;
using Community.Controls;
using Community.Helpers;
using Community.Models;
using Firebase.Database;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
#endregion

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Recipe : ContentPage
    {
        #region Variable  
        //For Searching RecipeModel place 
        ObservableCollection<RecipeModel> RecipeModel;
        //Count of recipeModel
        int idrecipeModel = 1;
        //bool store value is open add/edit form
        bool isOpenAddEditForm = false;
        //bool store value is edit or add form
        bool isEdit = false;
        //to store changes edited to firebase
        RecipeModel recipeModel;
        //find only one value using value of data if user id suppose then it find only that recipe remaining delete
        bool isUserDelete = true;
        //if else use to set header page in another page
        public static string pagename;
        //RecipeService
        RecipeService recipeservice;
        #endregion

        #region Function

        //callmethod for call function on start this page
        public Recipe()
        {
            Method.callMethod();
            // Must run before any named control such as ListDetail is touched below, since those
            // fields are set up by the generated XAML code.
            InitializeComponent();
            recipeservice = new RecipeService();
            ListDetail.IsVisible = true;
            // Shows a RecipeVM collection until startServiceData, which is not awaited, finishes
            // and replaces the source.
            ListDetail.ItemsSource = new RecipeVM().RecipeModel;
            AddEdit_Data.IsVisible = false;
            SCR_View.IsVisible = false;
            isOpenAddEditForm = false;
            STK_OnlyAdmin.IsVisible = false;
            BtnDelete.IsVisible = false;
            pagename = "Recipe";
            // Runs without waiting for the result, so the constructor returns while the load is
            // still pending.
            startServiceData();
            ClearData();
        }

        public async void startServiceData()
        {
            // The returned collection replaces the field, so later adds, removes and searches work
            // on the service's list.
            var data = await recipeservice.GetDataList();
            RecipeModel = data;
            ListDetail.ItemsSource = RecipeModel;
        }


        // <summary>
        // Clear value of entry form after save openting form or closting

        public void ClearData()
        {
            recipename.Text = string.Empty;
            ingredients.Text = string.Empty;
            wayofrecipe.Text = string.Empty;
            // Restores the label text of each placeholder, which ValidForm may have replaced with
            // the required message.
            recipename.Placeholder = AppResources.Resources.recipename + "*";
            ingredients.Placeholder = AppResources.Resources.ingredients + "*";
            wayofrecipe.Placeholder = AppResources.Resources.wayofrecipe + "*";
        }

        //Listdetail to show Datalist and help to view or edit data
        private async void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing the selection lets the same row be tapped again. It raises this event
                // once more with a null item, which the check below ignores.
                ListDetail.SelectedItem = null;
                RecipeModel model = e.SelectedItem as RecipeModel;
                if(model != null)
                {
                    recipeModel = model;
                    isUserDelete = true;
                    STK_OnlyAdmin.IsVisible = true;
                    AddEdit_Data.IsVisible = true;
                    SCR_View.IsVisible = true;
                    BtnSave.IsVisible = false;
                    BtnDelete.IsVisible = false;
                    BtnClose.IsVisible = true;
                    lblRecipeName.Text = model.RecipeName;
                    txtDate.Text = model.Datecreate;
                    lblIngredients.Text = model.Ingredients;
                    // The view and the edit form both show the preparation text from
                    // RecipeOffline.
                    lblWayofRecipe.Text = model.RecipeOffline;

                    var userid = Settings.UserIDKey;
                    string[] array = { "admin", "Test", "Community", "Admin", "ADMIN", "Test1", "Test2", "Test3", "test1", "test2" };
                   
                    // isUserDelete was just set to true, so this passes when the recipe's Admin
                    // equals the current user ID or when the user ID exactly matches,
                    // case-sensitively, one entry of the array. Only then do Save and Delete
                    // appear and the edit fields fill.
                    if ((isUserDelete == true && recipeModel.Admin.Equals(userid)) || array.Any(s => string.Equals(s, userid, StringComparison.Ordinal)))
                    {
                        isUserDelete = false;
                        // A user who passes only through the array, not as owner, gets the close
                        // button on the view and a creator line built from the recipe name.
                        if (!recipeModel.Admin.Equals(userid))
                        {
                            btnClose_View.IsVisible = true;
                            txtCreateBy.Text = AppResources.Resources.RecipeBy + recipeModel.RecipeName;
                        }
                        else
                        {
                            btnClose_View.IsVisible = false;
                            txtCreateBy.Text = AppResources.Resources.RecipeBy + AppResources.Resources.AdminTitle;
                        }
                        BtnSave.IsVisible = true;
                        BtnDelete.IsVisible = true;
                        ImgCreateBy.Source = ImageSource.FromFile(Settings.AdminImage);
                        // Marks the next save as an update of recipeModel rather than a new
                        // record.
                        isEdit = true;
                        recipename.Text = recipeModel.RecipeName;
                        ingredients.Text = recipeModel.Ingredients;
                        wayofrecipe.Text = recipeModel.RecipeOffline;
                    }
                    else
                    {
                        ImgCreateBy.Source = ImageSource.FromFile("icon_launcher_new.png");
                    }

                    isOpenAddEditForm = true;
                    Animation.ZoomInAnimate(AddEdit_Data);
                    Animation.ZoomInAnimate(SCR_View);
                }
            }
            catch (Exception)
            {
            }

        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            LoadRecipeList();
        }

        //Float Action Button bottom right call to open addform
        private async void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                AddEdit_Data.IsVisible = true;
                overlay.IsVisible = false;
                isOpenAddEditForm = true;
                isEdit = false;
                BtnSave.IsVisible = true;
                BtnDelete.IsVisible = false;
                BtnClose.IsVisible = true;
                ClearData();
                Animation.ZoomInAnimate(AddEdit_Data);
                // Any exception in these steps is caught and ignored, and the form stays in
                // whatever state it reached.
                return;
            }
            catch (Exception)
            {
            }
        }
        //to call function on refresh
        private void LoadRecipeList()
        {
            startServiceData();
            // Runs straight after startServiceData starts, so the refresh indicator stops before
            // the new list arrives.
            ListDetail.EndRefresh();
        }

        // <summary>
        // show and save data on addeditform  
        // <summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Nothing is saved unless all three fields have text. ValidForm marks the first
                // empty one.
                if (ValidForm())
                {
                    if (!isEdit)
                    {
                        recipeModel = new RecipeModel()
                        {
                            RecipeName = recipename.Text,
                            Ingredients = ingredients.Text,
                            RecipeOffline = wayofrecipe.Text,
                            Datecreate = DateTime.UtcNow.ToShortDateString(),
                            Keywords = (keywords.Text ?? string.Empty).Split(',')
                        };
                        // When the stored IsAdmin preference is true, the record is owned by the
                        // literal "admin". Otherwise it is owned by the current user ID.
                        if (Preferences.Get("IsAdmin", false))
                        {
                            recipeModel.Admin = "admin";
                        }
                        else
                        {
                            recipeModel.Admin = Settings.UserIDKey;
                        }
                        // Finds the next ".Key" + number ID not used in the local list. With
                        // ".Key1" and ".Key2" present and the counter at 1, the loop stops at 3,
                        // assigns ".Key3" and leaves the counter at 4.
                        var balance = RecipeModel.Where(w => w.Id == ".Key" + idrecipeModel);
                        while (balance.Count() > 0)
                        {
                            idrecipeModel += 1;
                            balance = RecipeModel.Where(w => w.Id == ".Key" + idrecipeModel);
                        }
                        recipeModel.Id = ".Key" + idrecipeModel;
                        idrecipeModel += 1;
                        // Adds to the local list before the service call, so the row appears even
                        // before the write completes.
                        RecipeModel.Add(recipeModel);
                        await recipeservice.AddData(recipeModel);

                    }
                    else
                    {
                        // Edits the object selected in ListDetail_ItemSelected in place. The same
                        // instance is in the local list, so the row text changes too.
                        recipeModel.RecipeName = recipename.Text;
                        recipeModel.Ingredients = ingredients.Text;
                        recipeModel.RecipeOffline = wayofrecipe.Text;
                        isEdit = false;
                        await recipeservice.UpdateData(recipeModel);
                        Toast.custoastMessage(AppResources.Resources.recipenamenotification);
                    }
                    // Reloads from the service after either branch, replacing the local list.
                    startServiceData();
                    AddEdit_Data.IsVisible = false;
                    isOpenAddEditForm = false;
                    overlay.IsVisible = false;
                }
            }
            catch (Exception)
            {
            }
        }


        // <summary>
        // check Entry textbox requires if any value is empty then it show message. 
        // <summary>
        public bool ValidForm()
        {
            // Checks the fields in order and returns at the first blank one, so only that field
            // shows the red required message. Whitespace-only text counts as blank.
            if (string.IsNullOrWhiteSpace(recipename.Text))
            {
                recipename.Placeholder = AppResources.Resources.Required;
                recipename.PlaceholderColor = Color.Red;
                return false;
            }

            if (string.IsNullOrWhiteSpace(ingredients.Text))
            {
                ingredients.Placeholder = AppResources.Resources.Required;
                ingredients.PlaceholderColor = Color.Red;
                return false;
            }

            if (string.IsNullOrWhiteSpace(wayofrecipe.Text))
            {
                wayofrecipe.Placeholder = AppResources.Resources.Required;
                wayofrecipe.PlaceholderColor = Color.Red;
                return false;
            }

            return true;
        }

        // <summary>
        // delete data of recipe table value by id
        // <summary>
        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The confirmation and delete happen only when the application's Properties hold a
                // "UserName" key. Otherwise the code goes straight to the reset below.
                if (Application.Current.Properties.ContainsKey("UserName"))
                {
                    var confirmaion = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.Resources.notificationTitle, AppResources.Resources.DeleteMessage, AppResources.Resources.YesTitle, AppResources.Resources.Cancel);
                    if (confirmaion)
                    {
                        // This query is lazy. It is evaluated after DeleteData, against whatever
                        // the list holds then.
                        var balance = RecipeModel.Where(w => w.Id == recipeModel.Id);
                        await recipeservice.DeleteData(recipeModel);
                        if (balance.Count() > 0)
                        {
                            // Removes only the first local item with the same Id.
                            RecipeModel.Remove(balance.FirstOrDefault());
                        }
                        Toast.custoastMessage(AppResources.Resources.recipenamenotificationdelete);
                    }
                }
                startServiceData();
                AddEdit_Data.IsVisible = false;
                isOpenAddEditForm = false;
                overlay.IsVisible = false;
                // Replaces the whole main page with a new MasterPageView, whether or not anything
                // was deleted.
                Xamarin.Forms.Application.Current.MainPage = new MasterPageView();
            }
            catch (Exception)
            {
            }
        }

        //close addeditform using button
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            // Closes the edit form without saving. Changes typed into it are discarded, and
            // recipeModel and isEdit keep their values until the next selection or add.
            ClearData();
            AddEdit_Data.IsVisible = false;
            isOpenAddEditForm = false;
            overlay.IsVisible = false;
        }


        //search in SearchbarListView if value change then show list accordingly
        private void SearchinListView_Unfocused(object sender, FocusEventArgs e)
        {
            // Filtering runs when the search bar loses focus, not on each keystroke.
            String Searchvalue = SearchinListView.Text;
            if (!string.IsNullOrEmpty(Searchvalue))
            {
                // Case-insensitive substring match on name, ingredients or preparation text, with
                // null fields treated as empty. "egg" matches a recipe whose ingredients contain
                // "Eggs".
                ListDetail.ItemsSource = RecipeModel.Where(s => (s.RecipeName ?? "").ToLower().Contains(Searchvalue.ToLower()) || (s.Ingredients ?? "").ToLower().Contains(Searchvalue.ToLower()) || (s.RecipeOffline ?? "").ToLower().Contains(Searchvalue.ToLower()));
            }
            else
            {
                // An empty search shows a copy of the full list, so later adds to RecipeModel do
                // not appear until the source is set again.
                ListDetail.ItemsSource = RecipeModel.ToList();
            }
        }

        /// <summary>
        /// Hides only the read-only view panel. The edit form, if it is open, stays visible.
        /// </summary>
        private void btnClose_View_Clicked(object sender, EventArgs e)
        {
            SCR_View.IsVisible = false;
            isOpenAddEditForm = false;
            overlay.IsVisible = false;
        }
        #endregion
    }
}

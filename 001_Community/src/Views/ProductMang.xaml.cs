/*
 * Shows one business's products, loaded from a web service, in a searchable list and lets the user
 * add, edit or delete them through an overlay panel; tapping a row opens its variants page
 * instead. On the first appearance it loads the item list and the group and unit picker lists. The
 * field mID is shared by the panel's actions: the floating button sets it to 0, swipe-edit sets it
 * to the chosen item's id, and save and delete both send it. After a successful save or delete,
 * the panel is hidden and the list is fetched again.
 */
using Community.AppResources;
using Community.Controls;
using Community.Helpers;
using Newtonsoft.Json;
using Plugin.Media;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductMang : ContentPage
    {
        /// <summary>
        /// Cleared after the first Appearing, so coming back from the variants page keeps the
        /// current list and pickers without another request.
        /// </summary>
        bool isNewLoad = true;
        /// <summary>
        /// Holds the full unfiltered result; search filters from this list, not from the ListView's
        /// current ItemsSource.
        /// </summary>
        ObservableCollection<ModelItemMaster> ListViewData;
        /// <summary>
        /// Needed in edit and save to convert between a picker's display name and its group id.
        /// </summary>
        ObservableCollection<ModelGroupMaster> PickerItemGroup;
        ObservableCollection<ModelUnitMaster> PickerItemUnit;

        /// <summary>
        /// 0 when the panel was opened for a new item, otherwise the id of the item being edited;
        /// save and delete both send this value.
        /// </summary>
        int mID;
        int mBusinessID;
        /// <summary>
        /// Flipped on each colored cell; LoadData resets it so every reload starts on the same
        /// color.
        /// </summary>
        bool isRowEven = false;

        public ProductMang(int businessid)
        {
            InitializeComponent();

            mBusinessID = businessid;

            if (Device.RuntimePlatform == "Android")
            {
                SearchinListView.HeightRequest = 40;
            }

            Appearing += _Appring;
        }

        private void _Appring(object sender, EventArgs e)
        {
            // Restored here because ListDetail_ItemSelected blanks the title before pushing the
            // variants page.
            Title = "Product Master";
            if (isNewLoad)
            {
                LoadData();
                LoadPickerData();
                isNewLoad = false;
            }
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            this.IsBusy = true;
            LoadData();
            this.IsBusy = false;
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell cell = (ViewCell)sender;
            // Only cells whose background is still the default are colored, so a recycled cell
            // keeps its color; rows alternate by the order they appear. For example, the first
            // cell sees false and gets ListviewEvenRow, and the next sees true and gets
            // ListviewOddRow.
            if (cell.View != null && cell.View.BackgroundColor == Color.Default)
            {
                cell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                isRowEven = !isRowEven;
            }
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                this.Title = "";
                var model = (ModelItemMaster)e.SelectedItem;
                Navigation.PushAsync(new AddEditVariants(model.itemid, model.itemname));
            }
            // Clearing the selection lets the same row be tapped again; the handler then runs
            // again with null, which the check above skips.
            ListDetail.SelectedItem = null;
        }

        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            // An id of 0 marks the panel as a new item; both pickers default to their first entry.
            mID = 0;
            txtItemName.Text = "";
            txtItemDescription.Text = "";
            PicItemGroup.SelectedIndex = 0;
            PicUnit.SelectedIndex = 0;
            AddEdit_Product.IsVisible = true;
        }

        /// <summary>
        /// Posts the business id in the query string, deserializes a list of items, and binds it.
        /// An empty or null body clears the list and shows a count of 0. Any exception is
        /// swallowed, and the overlay is hidden in every case.
        /// </summary>
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            isRowEven = false;
            try
            {
                HttpClient clients = new HttpClient();

                var response = await clients.PostAsync(InitData.URL + "Business/GetItemMaster?businessid=" + mBusinessID, null);
                var json = await response.Content.ReadAsStringAsync();
                if (json != "" && json != null)
                {
                    List<ModelItemMaster> mInfo = JsonConvert.DeserializeObject<List<ModelItemMaster>>(json);
                    ListViewData = new ObservableCollection<ModelItemMaster>(mInfo);
                    ListDetail.ItemsSource = ListViewData;
                    // With 12 items returned, the label reads the NoOfRecords text followed by 12.
                    RowCounts.Text = $"{AppResources.Resources.NoOfRecords} {ListViewData.Count()}";
                }
                else
                {
                    ListDetail.ItemsSource = null;
                    RowCounts.Text = $"{AppResources.Resources.NoOfRecords} {0}";
                }
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// The response is a list whose first element carries two strings, each itself a JSON
        /// array. These strings are deserialized a second time into groups and units, and a picker
        /// is bound only when its list is non-empty.
        /// </summary>
        protected async void LoadPickerData()
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient clients = new HttpClient();

                var response = await clients.GetAsync(InitData.URL + $"sql/GetJsonResult?query=GetItemMasterPicker");
                var json = await response.Content.ReadAsStringAsync();

                string fullJson = json;

                List<ModelPickers> mInfo = JsonConvert.DeserializeObject<List<ModelPickers>>(fullJson);
                
                // Second decode: a string such as [{"groupid":1,"groupname":"A"}] in
                // itemgroupmaster becomes one ModelGroupMaster.
                PickerItemGroup = new ObservableCollection<ModelGroupMaster>(JsonConvert.DeserializeObject<List<ModelGroupMaster>>(mInfo[0].itemgroupmaster.ToString()));
                if (PickerItemGroup.Count > 0)
                {
                    PicItemGroup.ItemsSource = PickerItemGroup;
                }

                PickerItemUnit = new ObservableCollection<ModelUnitMaster>(JsonConvert.DeserializeObject<List<ModelUnitMaster>>(mInfo[0].unitmaster.ToString()));
                if (PickerItemUnit.Count > 0)
                {
                    PicUnit.ItemsSource = PickerItemUnit;
                }
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }

        #region Using Component

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing before the first load has finished does nothing.
            if (ListViewData == null) return;
            // Matching upper-cases both sides, so it ignores case; "sug" matches "Sugar". An empty
            // box restores the full list.
            if (string.IsNullOrEmpty(e.NewTextValue))
                ListDetail.ItemsSource = ListViewData;
            else
                ListDetail.ItemsSource = ListViewData.Where(x => x.itemname.ToUpper().Contains(e.NewTextValue.ToUpper()));
        }

        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var menuItem = sender as SwipeItem;
            var Model = menuItem.BindingContext as ModelItemMaster;
            mID = Model.itemid;
            txtItemName.Text = Model.itemname;
            txtBrand.Text = Model.brandname;
            txtItemDescription.Text = Model.itemdescription;
            // Finds the group name for the item's groupid, then that name's position in the
            // picker. When no group matches, the lookup yields null, IndexOf returns -1, and the
            // picker shows no selection.
            PicItemGroup.SelectedIndex = PicItemGroup.Items.IndexOf(PickerItemGroup?.FirstOrDefault(x => x.groupid.Equals(Model.groupid))?.groupname.ToString());
            PicUnit.SelectedIndex = PicUnit.Items.IndexOf(PickerItemUnit?.FirstOrDefault(x => x.unitid.Equals(Model.unitid))?.unitname.ToString());
            AddEdit_Product.IsVisible = true;
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            string errormessage = "";
            // A two-letter name such as "Ab" is rejected with an alert and nothing is sent.
            if (txtItemName.Text.Length < 3)
            {
                errormessage += "Item Name minimum 3 character required...!";
            }
            if (errormessage == "")
            {
                AddUpdateData();
            }
            else
            {
                DisplayAlert("Error", errormessage, "Close");
            }
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Product.IsVisible = false;
        }

        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient clients = new HttpClient();

                // Deletes the item held in mID. The reply counts as success only if it contains
                // "SUCCESS" in any case; any other body is shown as the error text. On success the
                // overlay stays up until LoadData hides it.
                var response = await clients.PostAsync(InitData.URL + "Business/DeleteItem?itemid="+mID, null);
                var json = await response.Content.ReadAsStringAsync();

                if (!json.ToUpper().Contains("SUCCESS"))
                {
                    overlay.IsVisible = false;
                    await DisplayAlert("Error", json, "Close");
                }
                else
                {
                    AddEdit_Product.IsVisible = false;
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
        }

        private async void AddUpdateData()
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient clients = new HttpClient();

                // Maps the selected display name back to its id by name, so the picker lists must
                // already be loaded and something must be selected; any failure is caught below,
                // silently.
                int mGroupID = PickerItemGroup.FirstOrDefault(x => x.groupname.Equals(PicItemGroup.Items[PicItemGroup.SelectedIndex])).groupid;
                int mUnit = PickerItemUnit.FirstOrDefault(x => x.unitname.Equals(PicUnit.Items[PicUnit.SelectedIndex])).unitid;

                var values = new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>("itemid", mID.ToString()),
                    new KeyValuePair<string, string>("businessid", mBusinessID.ToString()),
                    new KeyValuePair<string, string>("groupid", mGroupID.ToString()),
                    new KeyValuePair<string, string>("brandname", txtBrand.Text),
                    new KeyValuePair<string, string>("itemname", txtItemName.Text),
                    new KeyValuePair<string, string>("itemdescription", txtItemDescription.Text),
                    new KeyValuePair<string, string>("unitid", mUnit.ToString()),
                };

                // Form-encodes the fields, with itemid carrying mID, which is 0 for a new item.
                FormUrlEncodedContent content = new FormUrlEncodedContent(values);

                var response = await clients.PostAsync(InitData.URL + "Business/AddEditItem", content);
                var json = await response.Content.ReadAsStringAsync();

                // An empty reply means success; any other text is shown to the user as the error.
                if (json == "")
                {
                    AddEdit_Product.IsVisible = false;
                    LoadData();
                }
                else
                {
                    await DisplayAlert("Error", json, "Close");
                }
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }

        #endregion

        #region Models

        /// <summary>
        /// Properties are filled from the service's JSON by Newtonsoft, matched to the keys by
        /// name.
        /// </summary>
        class ModelItemMaster
        {
            public int itemid { get; set; }
            public int businessid { get; set; }
            public int groupid { get; set; }
            public string brandname { get; set; }
            public string itemname { get; set; }
            public string itemdescription { get; set; }
            public int unitid { get; set; }
            public int variantcount { get; set; }
        }

        class ModelPickers
        {
            /// <summary>
            /// Each holds a JSON array as text, decoded in a second step by LoadPickerData.
            /// </summary>
            public string itemgroupmaster { get; set; }
            public string unitmaster { get; set; }
        }

        class ModelGroupMaster
        {
            public int groupid { get; set; }
            public string groupname { get; set; }
        }

        class ModelUnitMaster
        {
            public int unitid { get; set; }
            public string unitname { get; set; }
        }

        #endregion
    }
}

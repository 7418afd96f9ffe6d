/*
 * Shows the variants of one item in a list and lets the user add, edit and delete them in an
 * overlay panel, together with each variant's images. On its first appearance the page loads the
 * variant list and the sub-unit picker from the server. A swipe-edit or the floating button fills
 * the panel and sets mID, which the save and delete handlers then send. Picked photos enter Media
 * marked "Local" with id 0, and tapped saved images are flagged isdeleted. Saving posts the
 * variant, takes back its id, then uploads each local image and deletes each flagged one before
 * reloading the list.
 */
using System;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;

namespace Community.Views
{
    public partial class AddEditVariants : ContentPage
    {
        /// <summary>
        /// Rows bound to the list; each load replaces the whole collection rather than editing it
        /// in place.
        /// </summary>
        private ObservableCollection<ModelItemVariant> _ListViewData;
        /// <summary>
        /// Sub-units used both ways: subunitid to picker text when editing, picker text back to
        /// subunitid on save; stays null until LoadPickerData succeeds.
        /// </summary>
        private ObservableCollection<ModelSubUnit> _PickerSubUnit;
        private int mItemID = 0;
        /// <summary>
        /// Id of the variant open in the panel; the floating button sets it to 0, and a save
        /// replaces it with the id the server returns.
        /// </summary>
        private int mID = 0;
        /// <summary>
        /// Flipped by Cell_Appearing to alternate row colours, and reset by LoadData so every load
        /// starts on the same colour.
        /// </summary>
        private bool isRowEven = false;
        /// <summary>
        /// Images of the variant in the panel: "Local" entries are picked files not yet uploaded,
        /// and entries with isdeleted set are removed from the server on save.
        /// </summary>
        private ObservableCollection<mediadata> Media = new ObservableCollection<mediadata>();
        private string mItemName = "";

        public AddEditVariants(int itemid, string itemname)
        {
            InitializeComponent();
            mItemID = itemid;
            mItemName = itemname;
            this.Appearing += _Appring;
        }

        /// <summary>
        /// Appearing fires every time the page comes back into view; this flag limits the two loads
        /// to the first time.
        /// </summary>
        bool isNewLoad = true;
        void _Appring(object sender, EventArgs e)
        {
            this.Title = "Variants of " + mItemName;
            if (isNewLoad)
            {
                LoadData();
                LoadPickerData();
                isNewLoad = false;
            }
        }

        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem;

            // Clearing the selection keeps no row highlighted and lets the same row be tapped
            // again; the selected item itself is not used.
            ListDetail.SelectedItem = null;
        }

        void ListDetail_Refreshing(object sender, System.EventArgs e)
        {
            LoadData();
        }

        void Cell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;
            // Only views still at Default are coloured, so a reused cell keeps its first colour.
            // With isRowEven false, the first cell to appear gets ListviewEvenRow and the next
            // gets ListviewOddRow; colours follow the order in which cells appear, not the row
            // index.
            if (cell.View != null && cell.View.BackgroundColor == Color.Default)
            {
                cell.View.BackgroundColor = (isRowEven) ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                isRowEven = !isRowEven;
            }
        }

        void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var edit = sender as SwipeItem;
            var Model = edit.BindingContext as ModelItemVariant;
            mID = Model.variantid;
            txtVariantName.Text = Model.variantname;
            txtUnitQty.Text = Model.unitqty.ToString();
            txtMRP.Text = Model.mrp.ToString();
            txtSellingPrice.Text = Model.sellingprice.ToString();
            CHK_Instock.IsChecked = Model.instock;

            // Finds the sub-unit whose id matches the variant and selects its name by position in
            // the picker; with no match or no picker data, IndexOf gets null and returns -1,
            // leaving nothing selected.
            PicSubUnit.SelectedIndex = PicSubUnit.Items.IndexOf(_PickerSubUnit?.FirstOrDefault(x => x.subunitid.Equals(Model.subunitid))?.subunitname?.ToString());
            ImageViewer.ItemsSource = Model.itemimages;
            // Media is rebuilt from field-by-field copies, so flags set while editing don't touch
            // the list's models; isdeleted is not copied and starts false.
            Media = new ObservableCollection<mediadata>();

            if(Model.itemimages!=null)
            { 
                for (int i = 0; i < Model.itemimages.Count; i++)
                {
                    mediadata md = new mediadata
                    {
                        imageid = Model.itemimages[i].imageid,
                        variantid = Model.itemimages[i].variantid,
                        medialocation = Model.itemimages[i].medialocation,
                        imagename = Model.itemimages[i].imagename
                    };
                    Media.Add(md);
                }
            }
            AddEdit_Variant.IsVisible = true;
        }

        void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            // mID 0 marks the panel as a new variant, so a save sends variantid 0.
            mID = 0;
            txtVariantName.Text = "";
            txtUnitQty.Text = "";
            txtMRP.Text = "";
            txtSellingPrice.Text = "";
            // Preselects the first sub-unit, which needs the picker to be loaded already.
            PicSubUnit.SelectedIndex = 0;
            CHK_Instock.IsChecked = true;
            // A fresh collection is bound to the viewer so photos picked for the new variant
            // collect here.
            Media= new ObservableCollection<mediadata>();
            ImageViewer.ItemsSource = Media;

            AddEdit_Variant.IsVisible = true;
        }

        protected async void LoadData()
        {
            // The overlay covers the page during the request and is hidden after the try/catch
            // whether or not the request failed.
            overlay.IsVisible = true;
            isRowEven = false;
            try
            { 
                HttpClient Client = new HttpClient();
                // The item id goes in the query string and the POST body is empty.
                var response = await Client.PostAsync(InitData.URL + "Business/GetItemVariant?itemid=" + mItemID.ToString(),null);
                var content = await response.Content.ReadAsStringAsync();

                // An empty body clears the list and shows a count of 0; otherwise the body is read
                // as a JSON array of variants.
                if(content != "" && content != null)
                {
                    var items = JsonConvert.DeserializeObject<List<ModelItemVariant>>(content);
                    _ListViewData = new ObservableCollection<ModelItemVariant>(items);
                    ListDetail.ItemsSource = _ListViewData;
                    // Shows the label followed by the row count, for example the label then "3"
                    // for three variants.
                    RowCounts.Text = string.Format("{0} {1}", Community.AppResources.Resources.NoOfRecords, _ListViewData.Count());
                }
                else
                {
                    ListDetail.ItemsSource = null;
                    RowCounts.Text = string.Format("{0} {1}", Community.AppResources.Resources.NoOfRecords, "0");
                }
            }
            catch (Exception )
            {
                ;
            }
            overlay.IsVisible = false;
            // Stops the pull-to-refresh spinner that ListDetail_Refreshing started.
            ListDetail.IsRefreshing = false;
        }

        protected async void LoadPickerData()
        {
            overlay.IsVisible = true;

            try
            {
                HttpClient httpClient = new HttpClient();
                var response = await httpClient.GetAsync(InitData.URL + "sql/GetJsonResult?query=GetVariantPicker " + mItemID.ToString());
                var result = await response.Content.ReadAsStringAsync();
                // Only the first element is used, and its subunit property is itself a JSON string
                // holding the sub-unit list, so the text is deserialized a second time.
                List<ModelVariantPicker> JsonItems = JsonConvert.DeserializeObject<List<ModelVariantPicker>>(result);

                // An empty result or bad JSON throws into the catch, leaving the picker's source
                // as it was.
                _PickerSubUnit = new ObservableCollection<ModelSubUnit>(JsonConvert.DeserializeObject<List<ModelSubUnit>>(JsonItems[0].subunit.ToString()));
                // The picker source is replaced only when at least one sub-unit comes back.
                if (_PickerSubUnit.Count > 0)
                {
                    PicSubUnit.ItemsSource = _PickerSubUnit;
                }
            }
            catch (Exception ) { ; }

            overlay.IsVisible = false;
        }

        void BtnSave_Clicked(object sender, EventArgs e)
        {
            string ErrorMsg = "";
            // Only name, MRP and selling price are checked, and only for being empty; messages
            // accumulate so all missing fields show in one alert.
            if (string.IsNullOrEmpty(txtVariantName.Text)) { ErrorMsg += "Variant Name Requried...!\n"; }
            if (string.IsNullOrEmpty(txtMRP.Text)) { ErrorMsg += "MRP Requried...!\n"; }
            if (string.IsNullOrEmpty(txtSellingPrice.Text)) { ErrorMsg += "Selling Price Requried...!\n"; }

            if (ErrorMsg != "")
            {
                DisplayAlert("Error", ErrorMsg, "Close");
            }
            else
            { 
                AddUpdateData();
            }
        }

        async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            // The two-button DisplayAlert returns true when "Yes" is pressed.
            if (await DisplayAlert("Confirmation", "Are you sure delete this variant (Y/N)", "Yes", "No") == true)
            {
                overlay.IsVisible = true;
                try
                {
                HttpClient httpClient = new HttpClient();
                var response = await httpClient.PostAsync(InitData.URL + "Business/DeleteVariant?variantid=" + mID.ToString(), null);
                var result = await response.Content.ReadAsStringAsync();
            
                // Any reply whose upper-cased text contains "SUCCESS" counts as success; otherwise
                // the server's text is shown as the error.
                if (!(result.ToUpper().Contains("SUCCESS")))
                {
                    overlay.IsVisible = false;
                    await DisplayAlert("Error", result, "Close");
                }
                else
                {
                    overlay.IsVisible = false;
                    // The panel is closed and the list reloaded only after a successful delete.
                    AddEdit_Variant.IsVisible = false;
                    LoadData();
                }
                }
                catch (Exception ex)
                {
                    overlay.IsVisible = false;
                    await DisplayAlert("Error", ex.Message, "Close");
                }
            }
        }

        void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Variant.IsVisible = false;
        }

        async void AddUpdateData()
        {
            overlay.IsVisible = true;
            try
            {
                // Maps the picker's selected name back to its sub-unit; with no selection (index
                // -1) or no match, the next lines throw, and the catch shows the message.
                var subun = _PickerSubUnit.FirstOrDefault(x => x.subunitname.Equals(PicSubUnit.Items[PicSubUnit.SelectedIndex]));

                // Form fields for the save; instock is sent as "True" or "False" from
                // bool.ToString.
                var values = new[]
                {
                    new KeyValuePair<string, string>("variantid", mID.ToString()),
                    new KeyValuePair<string, string>("itemid", mItemID.ToString()),
                    new KeyValuePair<string, string>("variantname", txtVariantName.Text),
                    new KeyValuePair<string, string>("unitqty", txtUnitQty.Text),
                    new KeyValuePair<string, string>("mrp", txtMRP.Text),
                    new KeyValuePair<string, string>("sellingprice", txtSellingPrice.Text),
                    new KeyValuePair<string, string>("instock", CHK_Instock.IsChecked.ToString()),
                    new KeyValuePair<string, string>("subunitid", subun.subunitid.ToString()),
                    new KeyValuePair<string, string>("updateby", InitData.LoginID.ToString())
                };

                var content = new FormUrlEncodedContent(values);
                HttpClient httpClient = new HttpClient();
                var response = await httpClient.PostAsync(InitData.URL + "Business/AddEditVariant", content);
                var data = await response.Content.ReadAsStringAsync();
                // The reply body is parsed as the variant id; a non-numeric reply throws, so no
                // images are processed. For a new variant this id replaces 0, so uploads attach to
                // it.
                mID = int.Parse(data);

                if (Media != null)
                {
                    // Runs after the variant is saved so local uploads carry the real id. Unsaved
                    // images the user deleted were already removed from Media, so only saved
                    // images are sent for deletion.
                    for (int i = 0; i < Media.Count; i++)
                    {
                        if (Media[i].medialocation == "Local")
                        {
                            await UploadImage(Media[i].imagename, mID.ToString(), Media[i].imageid);
                        }
                        if (Media[i].isdeleted == true)
                        {
                            HttpClient httpClient3 = new HttpClient();
                            response = await httpClient3.PostAsync(InitData.URL + "Business/DeleteItemImage?imageid=" + Media[i].imageid.ToString(), null);
                            data = await response.Content.ReadAsStringAsync();
                        }
                    }
                }

                // Reached only when every step above finished without throwing.
                AddEdit_Variant.IsVisible = false;

                LoadData();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            overlay.IsVisible = false;
        }

        async System.Threading.Tasks.Task UploadImage(string filePath, string id, int imageid)
        {
            try
            {
                var uri = new Uri(string.Format(InitData.URL + "Business/AddMedia", string.Empty));
                var content = new MultipartFormDataContent();
                var stream = new System.IO.MemoryStream();

                // Reads the whole file into memory; it is posted as the "File" part under its own
                // file name.
                using (var fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    fileStream.CopyTo(stream);
                }

                stream.Position = 0;
                content.Add(new ByteArrayContent(stream.ToArray()), "File", System.IO.Path.GetFileName(filePath));
                // The item id travels as "prefix", next to the variant id and image id.
                content.Add(new StringContent(this.mItemID.ToString()), "prefix");
                content.Add(new StringContent(id), "variantid");
                content.Add(new StringContent(imageid.ToString()), "imageid");
                HttpClient httpClient = new HttpClient();
                var response = await httpClient.PostAsync(uri, content);
                var data = await response.Content.ReadAsStringAsync();

                // A failed upload only shows an alert; exceptions are swallowed, so AddUpdateData
                // carries on with the next image.
                if (!(data.ToUpper().Contains("SUCCESS")))
                {
                    await DisplayAlert("Error", data, "Close");
                }
            }
            catch (Exception )
            {
                ;
            }
        }

        async void icongallery_Clicked(object sender, EventArgs e)
        {
            try
            {
                var photo = await Xamarin.Essentials.MediaPicker.PickPhotoAsync(new Xamarin.Essentials.MediaPickerOptions
                {
                    Title = "Pleae pick a Photo",
                });

                // FullPath is null when the user cancels, and the method returns without changing
                // Media.
                string file = photo?.FullPath;
                if (file == null)
                {
                    return;
                }

                // The stream this opens is not used; the image is recorded by its path.
                await photo.OpenReadAsync();

                // Id 0 and "Local" mark the photo as unsaved: saving uploads it, and tapping it
                // takes the delete-all-unsaved branch.
                mediadata md = new mediadata
                {
                    imageid = 0,
                    variantid = 0,
                    medialocation = "Local",
                    imagename = file,
                    isdeleted = false,
                };

                Media.Add(md);
                ImageViewer.ItemsSource = Media;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }

        async void ImageViewerTapped_Tapped(object sender, EventArgs e)
        {
            TappedEventArgs _e = (TappedEventArgs)e;
            // The tap parameter carries the image id, with 0 meaning an unsaved photo.
            int ImageID = Convert.ToInt32(_e.Parameter.ToString());

            // A saved image is only flagged isdeleted on its first match and stays in Media until
            // a save sends the delete.
            if (ImageID != 0)
            {
                if (await DisplayAlert("Confirmation", "Are you sure Delete it (Y/N) ?", "Yes", "No") == true)
                {
                    for (int i = 0; i < Media.Count; i++)
                    {
                        if (Media[i].imageid == ImageID)
                        {
                            Media[i].isdeleted = true;
                            ImageViewer.ItemsSource = Media;
                            return;
                        }
                    }
                }
            }
            else
            {
                // Removes every unsaved image, not just the tapped one; decrementing i rechecks
                // the element that shifted into slot i. For ids [0,0,5]: remove at 0 gives [0,5],
                // i returns to 0, remove again gives [5], and 5 is kept.
                if (await DisplayAlert("Confirmation", "Are you sure delete all unsaved images (Y/N) ?", "Yes", "No") == true)
                {
                    for (int i = 0; i < Media.Count; i++)
                    {
                        if (Media[i].imageid == 0)
                        {
                            Media[i].isdeleted = true;
                            Media.RemoveAt(i);
                            i = i - 1;
                        }
                    }
                    ImageViewer.ItemsSource = Media;
                }
            }
        }

        /// <summary>
        /// The first row of the picker query; subunit holds the sub-unit list as JSON text.
        /// </summary>
        class ModelVariantPicker
        {
            public string subunit { get; set; }
        }

        /// <summary>
        /// One picker choice: subunitid is what a save sends, and subunitname is the text matched
        /// against the picker items in both directions.
        /// </summary>
        class ModelSubUnit
        {
            public int subunitid { get; set; }
            public int unitid { get; set; }
            public string subunitname { get; set; }
        }
    }
}

/*
 * Shows one product variant's details and lets the user add it to the cart. Each time the page
 * appears it fetches the variant from the server, fills the labels and image list, refreshes the
 * cart badge and shows the quantity already in the cart. The fetched variant is kept in mData, and
 * the add button does nothing until it is set. Tapping a product image opens it in a full-size
 * view, and tapping the close image hides that view again.
 */
using Community.Views.Shopping;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductDetails : ContentPage
    {
        int mVariantID;
        ModelVariantDetails mData;
        ObservableCollection<ModelVariantImages> images = new ObservableCollection<ModelVariantImages>();
        public ProductDetails(int variantid)
        {
            InitializeComponent();
            mVariantID = variantid;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                View_Image.IsVisible = false;
            };
            overlay_close_img.GestureRecognizers.Add(tapGestureRecognizer);
            // Appearing fires every time the page is shown, including on return from the cart, so
            // the data, badge and quantity are reloaded each time.
            this.Appearing += _Appring;
        }

        void _Appring(object sender, EventArgs e)
        {
            this.Title = "My Shopping";
            LoadData();
            ViewCartBadge();
            txtQTY.Text = ShoppingCart.GetCartQty(mVariantID).ToString();
        }

        async void LoadData()
        {
            // ViewCartBadge also shows and hides this overlay, so whichever of the two finishes
            // first hides it while the other may still be running.
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                var data = await client.PostAsync(InitData.URL + "business/GetVariantDetails?variantid=" + mVariantID + "&personid=" + InitData.LoginID, null);
                var result = await data.Content.ReadAsStringAsync();
                var mdata = JsonConvert.DeserializeObject<List<ModelVariantDetails>>(result);
                var obj = new ObservableCollection<ModelVariantDetails>(mdata);
                // Only the first returned row is used. If the list is empty, mresult is null, the
                // next line throws, the catch swallows it, and mData keeps its earlier value.
                var mresult = obj.FirstOrDefault();
                LBLBrand.Text = mresult.brandname;
                LBLItemName.Text = mresult.itemname + " " + mresult.variantname;
                LBLSellingPrice.Text = mresult.sellingprice.ToString("#####.#0");
                LBLmrp.Text = mresult.mrp.ToString("#####.#0");
                // The discount is the plain difference: an mrp of 150 and a selling price of 120
                // show 30.
                LBLDiscount.Text = (mresult.mrp - mresult.sellingprice).ToString("#####.#0");
                LBLSoldBy.Text = mresult.businessname;
                ImageViewer.ItemsSource = mresult.images;
                // mData is assigned only after every label is filled, so a failure above leaves
                // the add button without new data.
                mData = mresult;
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
        }
        async void BtnAdd_Clicked(object sender, EventArgs e)
        {
            // The click is ignored unless the variant has loaded and the quantity text parses to a
            // whole number above zero.
            if (mData != null && !string.IsNullOrEmpty(txtQTY.Text) && int.TryParse(txtQTY.Text, out int qty) && qty > 0)
            {
                ShoppingCart.Add2Cart(new Models.Cart
                {
                    variantid = mData.variantid,
                    buyerid = InitData.LoginID,
                    orderfor = mData.businessid,
                    businessname = mData.businessname,
                    itemname = mData.itemname + " " + mData.variantname,
                    orderqty = int.Parse(txtQTY.Text),
                    mrp = mData.mrp,
                    sellingprice = mData.sellingprice,
                    itemimage = mData._imagename,
                    images = mData.images
                });
                await this.Navigation.PopAsync();
            }
        }

        async void ViewCartBadge()
        {
            overlay.IsVisible = true;
            // After a fixed 2.5-second wait, the badge shows the number of cart entries, not the
            // total quantity, or 0 when the cart is null.
            await Task.Delay(2500);
            // First() throws if the page has no toolbar item.
            Xamarin.Forms.DependencyService.Get<Services.IToolbarItemBadgeService>().SetBadge(this, this.ToolbarItems.First(), string.Format("{0}", ShoppingCart.GlobalCart?.Count ?? 0), Xamarin.Forms.Color.White, Xamarin.Forms.Color.Red);
            overlay.IsVisible = false;
        }
        async void BtnClose_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PopAsync();
        }

        void CartItems_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PushAsync(new ViewCart());
        }
        private class ModelVariantDetails
        {
            public int variantid { get; set; }
            public int businessid { get; set; }
            public string businessname { get; set; }
            public string brandname { get; set; }
            public string itemname { get; set; }
            public string variantname { get; set; }
            public string subunitname { get; set; }
            public double mrp { get; set; }
            public double sellingprice { get; set; }
            public string imagename { get; set; }
            /// <summary>
            /// Builds the image address from the server URL, "productdata/" and imagename. This
            /// value becomes the cart entry's itemimage.
            /// </summary>
            public ImageSource _imagename { get => (ImageSource)new Uri(InitData.URL + "productdata/" + imagename); }
            public List<ModelVariantImages> images { get; set; }
        }

        void ImageViewerTapped_Tapped(object sender, EventArgs e)
        {
            // The sender is cast to Image, so this handler works only when it is attached to Image
            // elements.
            var image = (Image)sender;
            fullimage.Source = image.Source;
            View_Image.IsVisible = true;
        }
    }
}

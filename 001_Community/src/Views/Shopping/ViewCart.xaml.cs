/*
 * Shows the shared shopping cart as an order review list with a total, and lets the user edit or
 * remove one entry before going on to order submission. Each time the page appears, it reloads the
 * list and total from ShoppingCart.GlobalCart. Selecting a row stores it in Datas and opens the
 * AddEdit_Data panel, and the update and delete buttons then act on that stored row.
 */
using Community.Models;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.Shopping
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewCart : ContentPage
    {
        /// <summary>
        /// Flips each time a cell gets painted; it starts false, so the first painted cell gets the
        /// odd-row color.
        /// </summary>
        bool isRowEven;
        Cart Datas = null;

        public ViewCart()
        {
            InitializeComponent();
            Appearing += _Appering;
        }

        public void _Appering(object sender, EventArgs e)
        {
            Title = "Order Review";
            LoadData();
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // Kept so the update and delete handlers know which cart entry the panel is
                // editing.
                Datas = (Cart)e.SelectedItem;
                txtQty.Text = Datas.orderqty.ToString();
                AddEdit_Data.IsVisible = true;
            }

            ((ListView)sender).SelectedItem = null;
        }

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            ViewCell viewCell = (ViewCell)sender;
            // Only cells still at the default color are painted and counted, so a cell that
            // already has a stripe keeps it.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                if (isRowEven)
                {
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                }
                else
                {
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                }
                isRowEven = !isRowEven;
            }
        }

        private void LoadData()
        {
            // Clearing first makes the list reload even when the same collection is assigned
            // again.
            ListDetail.ItemsSource = null;
            ListDetail.ItemsSource = ShoppingCart.GlobalCart;

            double TotalAmount = 0.0;
            for (int i = 0; ShoppingCart.GlobalCart != null && i < ShoppingCart.GlobalCart.Count; i++)
            {
                // For example, items of 10 and 2.5 add up to a total of 12.5.
                TotalAmount = TotalAmount + ShoppingCart.GlobalCart[i].itemamount;

            }
            LBLNetAmount.Text = TotalAmount.ToString("######.#0");

            STK_MOV.IsVisible = false;
            STK_Buttons.IsVisible = true;
        }

        private void BtnUpdate_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtQty.Text))
            {
                // Text that is not a whole number leaves c at 0, which the check below rejects
                // along with zero and negatives.
                int.TryParse(txtQty.Text, out int c);
                if (c > 0)
                {
                    Datas.orderqty = c;
                    ShoppingCart.Add2Cart(Datas);
                    AddEdit_Data.IsVisible = false;
                    LoadData();
                }
            }
        }
        void BtnDelete_Clicked(object sender, EventArgs e)
        {
            ShoppingCart.GlobalCart.Remove(Datas);
            LoadData();
            AddEdit_Data.IsVisible = false;
        }

        void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        private void BTNNext_Clicked(object sender, EventArgs e)
        {
            // Navigation happens only when the cart holds at least one item.
            if (ShoppingCart.GlobalCart != null && ShoppingCart.GlobalCart.Count > 0)
            {
                Title = "";
                Navigation.PushAsync(new SubmitOrder());
            }
            else
            {
                STK_MOV.IsVisible = false;
               
            }
        }
    }
}

/*
 * Shopping-cart line for one product variant, carrying buyer, seller business, quantity, list and
 * selling prices and images, with the line total derived on each read.
 */
using Xamarin.Forms;
using System.Collections.Generic;

namespace Community.Models
{
    public class Cart
    {
        public int orderfor { get; set; }
        public string businessname { get; set; }
        public int buyerid { get; set; }
        public int variantid { get; set; }
        public string itemname { get; set; }
        public int orderqty { get; set; }
        public double mrp { get; set; } //Product MRP
        public double sellingprice { get; set; } //Product SellingPrice        
        /// <summary>
        /// Computed from orderqty and not stored: 3 × 49.5 gives 148.5, and a zero quantity gives
        /// 0.
        /// </summary>
        public double itemamount => orderqty * sellingprice; //Product Amount if Only 1 Qty x Selling Price
        public ImageSource itemimage { get; set; }
        public List<ModelVariantImages> images { get; set; }
    }
}

/*
 * Loads this order page's XAML at runtime, binds its named controls to fields, and declares
 * private classes for order rows, one order's view with its line items, and each line item. The
 * page loading step is separate from the data classes; the classes only hold values and join
 * strings for display.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Community.Models;

namespace Community.Views.Shopping
{
    public partial class CustomerOrders : ContentPage
    {
        /// <summary>
        /// LoadFromXaml must run before the FindByName lookups, since the named elements exist only
        /// once the XAML has been loaded; each cast throws if the XAML element under that name has
        /// a different type.
        /// </summary>
        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(CustomerOrders));
            RowCounts = (global::Xamarin.Forms.Label)this.FindByName("RowCounts");
            ListDetail = (global::Xamarin.Forms.ListView)this.FindByName("ListDetail");
            AddEdit_Data = (global::Xamarin.Forms.ContentView)this.FindByName("AddEdit_Data");
            Img_Close = (global::Xamarin.Forms.Image)this.FindByName("Img_Close");
            ListDetailView = (global::Xamarin.Forms.ListView)this.FindByName("ListDetailView");
            LBLGrossAmount = (global::Xamarin.Forms.Label)this.FindByName("LBLGrossAmount");
            LBLDeliveryCharges = (global::Xamarin.Forms.Label)this.FindByName("LBLDeliveryCharges");
            LBLNetAmount = (global::Xamarin.Forms.Label)this.FindByName("LBLNetAmount");
            overlay = (global::Xamarin.Forms.ContentView)this.FindByName("overlay");
        }

        /// <summary>
        /// One order in a list, with the seller's contact details alongside the order's totals and
        /// status.
        /// </summary>
        private class ModelOrderDetails
        {
            public int orderid { get; set; }
            public DateTime orderdate { get; set; }
            public int buyerid { get; set; }
            public int orderfor { get; set; }
            public double grossamount { get; set; }
            public double shippingcharges { get; set; }
            public double netamount { get; set; }
            public int orderstatus { get; set; }
            public string statusname { get; set; }
            public int personid { get; set; }
            public string businessname { get; set; }
            public string sellercity { get; set; }
            public string seller_countrycode { get; set; }
            public string seller_mobileno { get; set; }
            /// <summary>
            /// Joins a plus sign, country code and number, so "91" and "9876543210" give
            /// "+919876543210"; if both parts are null the result is just "+".
            /// </summary>
            public string _mobileno {
                get { return "+" + seller_countrycode + seller_mobileno; }
            }
            public bool callvisible { get; set; }
        }

        /// <summary>
        /// One order's header totals plus its line items.
        /// </summary>
        private class OrderView
        {
            public int orderid { get; set; }
            public DateTime orderdate { get; set; }
            public double grossamount { get; set; }
            public double shippingcharges { get; set; }
            public double netamount { get; set; }
            public string deliverytypename { get; set; }
            public string paymenttype { get; set; }
            public int orderstatus { get; set; }
            public string statusname { get; set; }
            public bool goahead { get; set; }
            /// <summary>
            /// Has no default value, so it stays null until it is assigned.
            /// </summary>
            public List<OrderDtl> orderdetails { get; set; }
        }

        private class OrderDtl
        {
            public int orderdtlid { get; set; }
            public int orderid { get; set; }
            public string itemname { get; set; }
            public string variantname { get; set; }
            /// <summary>
            /// Appends the variant in brackets, so "Tea" and "500g" give "Tea (500g)"; a null
            /// variant gives "Tea ()".
            /// </summary>
            public string _itemname {
                get { return itemname + " (" + variantname + ")"; }
            }
            public int orderqty { get; set; }
            public double sellingprice { get; set; }
            /// <summary>
            /// Stored as given; nothing here computes it from orderqty and sellingprice.
            /// </summary>
            public double itemamount { get; set; }
            public bool isdelete { get; set; }
        }
    }
}

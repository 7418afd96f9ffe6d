/*
 * Declares private nested data shapes for this page: ModelOrderDetails holds an order's totals,
 * status and buyer contact, OrderView holds an order with its line items and a status list, and
 * OrderDtl and OrderStatusMst each describe one line and one status. Only _mobileno and _itemname
 * compute anything, and they only join other properties of the same object; every other member is
 * a plain settable property.
 */
using Community.Controls;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Net.Http;
using Xamarin.Forms.Xaml;
using Plugin.Screenshot;
using Xamarin.Essentials;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Xamarin.Forms.Maps;
using Community.Views.Shopping;
using Xamarin.Forms.Internals;

namespace Community.Views.Shopping
{
    public partial class BusinessOrdersDetail : ContentPage
    {
        class ModelOrderDetails
        {
            public int orderid { get; set; }
            public DateTime orderdate { get; set; }
            public int buyerid { get; set; }
            public int orderfor { get; set; }
            public double grossamount { get; set; }
            public double shippingcharges { get; set; }
            public double netamount { get; set; }
            public int orderstatus { get; set; }
            public int personid { get; set; }
            public String businessname { get; set; }
            public String buyername { get; set; }
            public String buyercity { get; set; }
            /// <summary>
            /// Read-only; it puts a plus sign before the country code and number, so 44 and 1234567
            /// give +441234567. A null part adds nothing, so if both are null the result is a lone
            /// plus sign.
            /// </summary>
            public String _mobileno
            {
                get
                {
                    return "+" + buyer_countrycode + buyer_mobileno;
                }
            }
            public String buyer_countrycode { get; set; }
            public String buyer_mobileno { get; set; }
            public bool callvisible { get; set; }
        }

        class OrderView
        {
            public int orderid { get; set; }
            public DateTime orderdate { get; set; }
            public double grossamount { get; set; }
            public double shippingcharges { get; set; }
            public double netamount { get; set; }
            public String deliverytypename { get; set; }
            public String paymenttype { get; set; }
            public int orderstatus { get; set; }
            public String statusname { get; set; }
            public bool goahead { get; set; }
            /// <summary>
            /// These are the order's line items; each OrderDtl also carries its own orderid.
            /// </summary>
            public List<OrderDtl> orderdetails { get; set; }
            /// <summary>
            /// This status list sits beside the order's own orderstatus, statusname and goahead
            /// fields.
            /// </summary>
            public List<OrderStatusMst> orderstatusmst { get; set; }
        }
        class OrderDtl
        {
            public int orderdtlid { get; set; }
            public int orderid { get; set; }
            public String brandname { get; set; }
            public String itemname { get; set; }
            public String variantname { get; set; }
            /// <summary>
            /// Read-only; it puts the variant in parentheses after the item name, so Tea and 500g
            /// give Tea (500g). A null variant still leaves empty parentheses, giving Tea ().
            /// </summary>
            public String _itemname
            {
                get
                {
                    return itemname + " (" + variantname + ")";
                }
            }
            public int orderqty { get; set; }
            public double sellingprice { get; set; }
            public double itemamount { get; set; }
            public bool isdelete { get; set; }
        }
        class OrderStatusMst
        {
            public int statusid { get; set; }
            public String statusname { get; set; }
            public bool goahead { get; set; }
        }
    }
}

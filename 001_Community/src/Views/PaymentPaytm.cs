using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xamarin.Forms;

namespace Community.Views
{
    /// <summary>
    /// Opens the Paytm gateway: a form with the order is posted to the transaction URL inside a web
    /// view. The gateway takes the payment and posts its result to callbackUrl, which the web view
    /// then shows; the app itself records nothing.
    /// </summary>
    public class PaymentPaytm : ContentPage
    {
        /// <param name="settings">"merchantid,merchantkey,industrytype,transactionurl,transactionwebsite,transactionstatusurl"</param>
        public PaymentPaytm(string custId, string orderId, string amount, string settings, string callbackUrl)
        {
            Title = AppResources.Resources.PaymentTitle;
            string[] s = settings.Split(',');
            var fields = new Dictionary<string, string>
            {
                ["MID"] = s[0],
                ["ORDER_ID"] = orderId,
                ["CUST_ID"] = custId,
                ["INDUSTRY_TYPE_ID"] = s[2],
                ["CHANNEL_ID"] = "WAP",
                ["TXN_AMOUNT"] = amount,
                ["WEBSITE"] = s[4],
                ["CALLBACK_URL"] = callbackUrl
            };
            string html = "<html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\"" + WebUtility.HtmlEncode(s[3]) + "\">"
                + string.Concat(fields.Select(f => "<input type=\"hidden\" name=\"" + f.Key + "\" value=\"" + WebUtility.HtmlEncode(f.Value) + "\"/>"))
                + "</form></body></html>";
            Content = new WebView { Source = new HtmlWebViewSource { Html = html } };
        }
    }
}

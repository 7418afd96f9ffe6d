/*
 * A page that pops itself off the navigation stack whenever it appears.
 */
using System;
using Community.Models;
using Xamarin.Forms;

namespace Community.Views
{
    public class MessagingCommand : ContentPage
    {
        public MessagingCommand()
        {
            // Subscribed once in the constructor, so every appearance triggers the pop.
            Appearing += new EventHandler(_Appring);
        }
        private void _Appring(object sender, EventArgs e)
        {
            backtomainpage();
        }
        private async void backtomainpage()
        {
            await Navigation.PopAsync();
        }
       
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WAMsg : ContentPage
    {
        /// <summary>
        /// Shape of one phone book entry as deserialized from the service; the underscore-prefixed
        /// properties are read-only display strings derived from the raw fields.
        /// </summary>
        private class ClsPhoneBook
        {
            public decimal communityid { get; set; }
            public decimal familyid { get; set; }
            public decimal personid { get; set; }
            public string membername { get; set; }
            public string nativename { get; set; }
            public string _nativename
            {
                get
                {
                    // Prefixes the localized label, so a nativename of "X" renders as the label
                    // followed by " : X".
                    return Community.AppResources.Resources.Native + " : "
                        + nativename;
                }
            }

            public string cityname { get; set; }
            public string _cityname
            {
                get
                {
                    return Community.AppResources.Resources.ResidentTitle + " : "
                        + cityname;
                }
            }
            public string countrycode { get; set; }
            public string mobileno { get; set; }
            public string _mobileno
            {
                get
                {
                    // An empty number yields an empty string rather than a bare "+countrycode";
                    // otherwise countrycode "44" and mobileno "12345" give "+4412345".
                    if (mobileno == "")
                    {
                        return "";
                    }
                    else
                    {
                        return "+" + countrycode + mobileno;
                    }
                }
            }
            public string alternateno { get; set; }
            public string _alternateno
            {
                get
                {
                    if (alternateno == "")
                    {
                        return "";
                    }
                    else
                    {
                        return "+" + countrycode + alternateno;
                    }
                }
            }
            /// <summary>
            /// True exactly when alternateno is not the empty string, so a null alternateno also
            /// yields true.
            /// </summary>
            public bool _iscontactno
            {
                get
                {
                    if (alternateno == "")
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            public bool fullview { get; set; }
        }

        /// <summary>
        /// Full unfiltered result of the last load; the search handler filters this and returns
        /// early while it is still null.
        /// </summary>
        private ObservableCollection<ClsPhoneBook> ListViewData;

        public WAMsg()
        {
            InitializeComponent();
            // Binding the page to itself lets the XAML bind to the page's own properties such as
            // IsBusy.
            BindingContext = this;
            WAMessage.Focus();

            if (Device.RuntimePlatform == Device.Android)
            {
                SearchinListView.HeightRequest = 40;
            }

            // Starts the async load without awaiting it, so the constructor returns before the
            // list is filled.
            LoadData();
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ClsPhoneBook data = (ClsPhoneBook)e.SelectedItem;
                try
                {
                    // The message text is URI-escaped and a null message is sent as empty, e.g.
                    // "Hi all" becomes "Hi%20all" in the text parameter.
                    Launcher.OpenAsync(new Uri("whatsapp://send?phone=" + data._mobileno + "&text=" + Uri.EscapeDataString(WAMessage.Text ?? "")));
                }
                catch (Exception ex)
                {
                    DisplayAlert("Not Installed",
                        "Whatsapp Not Installed...!\n" + ex.Message,
                        "ok");
                }
            }
            // Clearing the selection lets the same row be tapped again to raise this handler once
            // more.
            ListDetail.SelectedItem = null;
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        /// <summary>
        /// Shows the overlay for the whole request and hides it after both the success and the
        /// error path, since the catch does not rethrow.
        /// </summary>
        protected async void LoadData()
        {
            overlay.IsVisible = true;

            try
            {
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(InitData.URL
                    + "PhoneBook/WAPhoneBook?communityid=" + InitData.CommunityID.ToString()
                    + "&loginid=" + InitData.LoginID.ToString()
                     + "&lang=" + InitData.AppLanguage
                    );
                var stringContent = await response.Content.ReadAsStringAsync();

                // The response body must be a JSON array whose objects match ClsPhoneBook's
                // property names.
                var itemData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ClsPhoneBook>>(stringContent);

                ListViewData = new ObservableCollection<ClsPhoneBook>(itemData);
                ListDetail.ItemsSource = ListViewData;
                // The count is taken from the whole loaded list, not from any search text already
                // typed.
                RecordCount.Text = string.Format("Record(s) {0}", ListViewData.Count());
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error",
                        ex.Message,
                        "Close");
            }

            overlay.IsVisible = false;
        }

        void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            var RowCount = 0;

            if (ListViewData == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                ListDetail.ItemsSource = ListViewData;
                RowCount = ListViewData.Count();
            }
            else
            {
                // Upper-casing both sides makes the match a case-insensitive substring test, so
                // "ra" matches "Ravi" and "Sara".
                var items = ListViewData.Where(x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()));
                // The item source is the lazy filtered sequence, and Count below enumerates it
                // once more.
                ListDetail.ItemsSource = items;
                RowCount = items.Count();
            }

            RecordCount.Text = string.Format("Record(s) {0}", RowCount);
        }

        /// <summary>
        /// Shared across all cells; it flips each time a still-uncoloured cell appears, so colours
        /// follow appearance order rather than position in the list.
        /// </summary>
        private bool isRowEven = false;
        void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Cells that already received a colour keep it when they reappear, and they do not
                // flip the toggle again.
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven)
                        viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    else
                        viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                    isRowEven = !isRowEven;
                }
            }
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();

            var itemViewCell = (ViewCell)sender;

            if (itemViewCell.BindingContext is ClsPhoneBook)
            {
                // Adds the Call action only when UserType is 0 or greater than 1.
                if ((InitData.UserType == 0) || (InitData.UserType > 1))
                {
                    var menuItem = new MenuItem();
                    menuItem.Clicked += MenuItem_Call_Clicked;
                    menuItem.Text = "Call";
                    menuItem.IsDestructive = true;
                    // The row's entry travels with the menu item so the click handler can recover
                    // which member to call.
                    menuItem.CommandParameter = itemViewCell.BindingContext;
                    itemViewCell.ContextActions.Add(menuItem);
                }
            }
        }

        private void MenuItem_Call_Clicked(object sender, EventArgs e)
        {
            var themenu = (MenuItem)sender;
            ClsPhoneBook item = (ClsPhoneBook)themenu.CommandParameter;

            // Dials the formatted "+countrycode" number, which is empty if the entry has no
            // mobileno.
            Launcher.OpenAsync(new Uri("tel:" + item._mobileno));
        }

        private void BtnWA_Clicked(object sender, EventArgs e)
        {
            // Strips plus signs and spaces so "+44 123 45" becomes "4412345" before it goes into
            // the phone parameter.
            mobileno.Text = (mobileno.Text ?? "").Replace("+", "");
            mobileno.Text = mobileno.Text.Replace(" ", "");
            try
            {
                Launcher.OpenAsync(new Uri("whatsapp://send?phone=" + mobileno.Text + "&text=" + Uri.EscapeDataString(WAMessage.Text ?? "")));
            }
            catch (Exception ex)
            {
                DisplayAlert("Not Installed",
                    "Whatsapp Not Installed...!\n" + ex.Message,
                    "ok");
            }
        }

        /// <summary>
        /// Normalizes the typed number the same way as the send button, so the field shows the
        /// digits that will actually be used.
        /// </summary>
        private void mobileno_Unfocused(object sender, FocusEventArgs e)
        {
            mobileno.Text = (mobileno.Text ?? "").Replace("+", "");
            mobileno.Text = mobileno.Text.Replace(" ", "");
        }
    }
}

/*
 * Lists matrimonial fairs fetched from the server and, for some user types, lets them add, edit
 * and delete fairs in an inline panel (AddEdit_Data). Each time the page appears, LoadData fills
 * the list. Picking an editable row copies it into the panel's controls. Save posts those controls
 * to SaveMatrimonialFair and Delete sends mID to DeleteMatrimonialFair, and both then reload the
 * list. The fields mID and mCommunityID carry the edited record's identity between selection, save
 * and delete. Swipe items open the paid or pending page for a row's fair id.
 */
using Community.Controls;
using Community.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatrimonialFair : ContentPage
    {
        /// <summary>
        /// mID is the fair being edited, with 0 meaning a new record; it is sent as fairid on save
        /// and as tID on delete. mCommunityID is sent as communityid and is kept apart from the
        /// organizing community chosen in the picker.
        /// </summary>
        int mID, mCommunityID;
        ObservableCollection<ModelMatrimonialFairMst> ListViewData;
        /// <summary>
        /// Filled only by LoadPickerData, which the constructor calls only for user types 0, 2 and
        /// 4, so for other users this stays null; it maps picker display names back to community
        /// ids.
        /// </summary>
        ObservableCollection<ClassSamajMst> PickerCommunity;
        /// <summary>
        /// Row-striping toggle; LoadData resets it so the colouring restarts from the first row on
        /// every reload.
        /// </summary>
        bool isRowEven = false;

        public MatrimonialFair()
        {
            InitializeComponent();

            // The help toolbar item is added only when a help address is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem item = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
                };
                item.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(item);
            }

            // User types 0, 2 and 4 get the add button and the community list;
            // ListDetail_ItemSelected checks the button's visibility, so this also decides who can
            // open a row for editing.
            if (InitData.UserType == 0 || InitData.UserType == 2 || InitData.UserType == 4)
            {
                FloatingActionButton.IsVisible = true;
                LoadPickerData();
            }
            else
            {
                FloatingActionButton.IsVisible = false;
            }

            // Only types 0 and 4 see the community picker; type 2 still saves whatever
            // LoadPickerData preselected, which is the user's own community.
            if (InitData.UserType == 0 || InitData.UserType == 4)
            {
                StkCommunity.IsVisible = true;

            }
            else
            {
                StkCommunity.IsVisible = false;
            
            }

            // Hooked to Appearing rather than run once, so the title and the list refresh every
            // time the page is shown again.
            Appearing += _Appring;
        }
        private void _Appring(object sender, EventArgs e)
        {
            Title = AppResources.Resources.MatrimonialFair;
            LoadData();
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;
            // A cell whose background is already set keeps it; each newly coloured cell flips the
            // toggle, so the first gets ListviewEvenRow, the second ListviewOddRow, and so on.
            if (cell.View != null && cell.View.BackgroundColor == Color.Default)
            {
                cell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                isRowEven = !isRowEven;
            }
        }

        private void FloatingActionButton_Clicked(object sender, System.EventArgs e)
        {
            // mID 0 makes the save create a record; the community defaults to the user's own, and
            // Delete is hidden because nothing exists to delete yet. The picker selection is not
            // reset here.
            mID = 0;
            mCommunityID = InitData.CommunityID;
            startdate.Date = DateTime.Today.Date;
            remarks.Text = "";
            enddate.Date = DateTime.Today.Date;
            fairdate.Date = DateTime.Today.Date;
            fairtime.Time = TimeSpan.Zero;
            address.Text = "";
            femaleamount.Text = "";
            maleamount.Text = "";
            BtnDelete.IsVisible = false;
            AddEdit_Data.IsVisible = true;
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        private void BtnDelete_Clicked(object sender, EventArgs e)
        {
            DeleteRecord();
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            AddUpdateData();
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (FloatingActionButton.IsVisible == true)
            {
                if (e.SelectedItem != null)
                {
                    ModelMatrimonialFairMst Datas = (ModelMatrimonialFairMst)e.SelectedItem;

                    // The server's canedit flag decides per row whether the panel opens or an
                    // alert is shown instead.
                    if (Datas.canedit == true)
                    {
                        mID = (int)Datas.fairid;
                        mCommunityID = (int)Datas.communityid;

                        // The single fairdate value is split into a date picker and a time picker;
                        // AddUpdateData joins them back into one string.
                        fairdate.Date = Datas.fairdate.Date;
                        fairtime.Time = Datas.fairdate.TimeOfDay;
                        
                        startdate.Date = Convert.ToDateTime(Datas.startdate);
                        remarks.Text = Datas.remarks;
                        address.Text = Datas.address;
                        enddate.Date = Convert.ToDateTime(Datas.enddate);
                        femaleamount.Text = Convert.ToString(Datas.femaleamount);
                        maleamount.Text = Convert.ToString(Datas.maleamount);
                        // Maps organizedby back to a picker position through dispname; if the
                        // organizing community is not in PickerCommunity, FirstOrDefault yields
                        // null and the picker is left without a selection.
                        PicCommunity.SelectedIndex = PicCommunity.Items.IndexOf(PickerCommunity?.FirstOrDefault(x => x.communityid.Equals(Convert.ToInt32(Datas.organizedby)))?.dispname?.ToString());

                        // Delete is offered only while no payment is recorded: count_paid 0 shows
                        // it, 1 or more hides it.
                        if (Datas.count_paid >= 1)
                        {
                            BtnDelete.IsVisible = false;
                        }
                        else
                        {
                            BtnDelete.IsVisible = true;
                        }
                        AddEdit_Data.IsVisible = true;
                    }
                    else
                    {
                        base.DisplayAlert("Message", "You can't Edit\nPlease contact Super Admin", "Ok");
                    }
                }
            }
            // Clearing the selection lets the same row be tapped again to reopen it.
            ListDetail.SelectedItem = null;
        }

        /// <summary>
        /// GETs the communities for this app and login, binds them to the picker and preselects the
        /// user's community by finding its dispname in the picker's Items. Any failure is caught
        /// and ignored.
        /// </summary>
        private async void LoadPickerData()
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(InitData.URL + "community?appsid=" + InitData.AppsIdentityName + "&personid=" + InitData.LoginID);
                var resultResponse = await response.Content.ReadAsStringAsync();
                List<ClassSamajMst> Datas = JsonConvert.DeserializeObject<List<ClassSamajMst>>(resultResponse);
                PickerCommunity = new ObservableCollection<ClassSamajMst>(Datas);

                if (PickerCommunity.Count > 0)
                {
                    PicCommunity.ItemsSource = PickerCommunity;
                    // If the user's community is not in the list, FirstOrDefault returns null and
                    // reading dispname throws; the empty catch absorbs it and the picker keeps no
                    // selection.
                    PicCommunity.SelectedIndex = PicCommunity.Items.IndexOf(PickerCommunity.FirstOrDefault(x => x.communityid.Equals(Convert.ToInt32(InitData.CommunityID))).dispname.ToString());
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Posts the current community id as a form field, with personid in the query, and rebuilds
        /// the list from the returned JSON array.
        /// </summary>
        protected async void LoadData()
        {
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                // Create the HttpContent object with the required parameters
                HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString())
        });

                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.PostAsync(InitData.URL + "events/GetAllMatrimonialFair?personid=" + InitData.LoginID, content);

                var resultResponse = await response.Content.ReadAsStringAsync();
                List<ModelMatrimonialFairMst> Datas = JsonConvert.DeserializeObject<List<ModelMatrimonialFairMst>>(resultResponse);
                ListViewData = new ObservableCollection<ModelMatrimonialFairMst>(Datas);

                // An empty result unbinds the list; the record count below then shows 0.
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }

                RowCounts.Text = AppResources.Resources.NoOfRecords + " " + ListViewData.Count();
            }
            catch (Exception ex)
            {
            }
            overlay.IsVisible = false;
        }


        /// <summary>
        /// Builds the form from the panel controls and posts it; fairid 0 stands for a new record.
        /// Dates use dd-MMM-yyyy with the invariant culture so month abbreviations do not vary by
        /// device language. fairdate has the time appended via TimeSpan.ToString, so 10:30 becomes
        /// "10:30:00".
        /// </summary>
        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;

                // The name shown in the picker is matched back to its communityid for organizedby.
                // With no selection, SelectedIndex is -1 and the indexer throws, which the catch
                // reports as an error alert.
                int SelectedCID = (int)PickerCommunity.FirstOrDefault(x => x.dispname.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).communityid;

                HttpContent content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("fairid", mID.ToString()),
            new KeyValuePair<string, string>("communityid", mCommunityID.ToString()),
            new KeyValuePair<string, string>("startdate", startdate.Date.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture)),
            new KeyValuePair<string, string>("remarks", remarks.Text),
            new KeyValuePair<string, string>("address", address.Text),
            new KeyValuePair<string, string>("enddate", enddate.Date.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture)),
            new KeyValuePair<string, string>("fairdate", fairdate.Date.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + " " + fairtime.Time.ToString()),
            new KeyValuePair<string, string>("maleamount", maleamount.Text),
            new KeyValuePair<string, string>("femaleamount", femaleamount.Text),
            new KeyValuePair<string, string>("organizedby", SelectedCID.ToString()),
        });

                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.PostAsync(InitData.URL + "Events/SaveMatrimonialFair", content);

                string returnres = await response.Content.ReadAsStringAsync();
                // The overlay is hidden before reloading because LoadData shows and hides it on
                // its own.
                overlay.IsVisible = false;

                LoadData();
                // Any text the server returns is shown to the user as the outcome of the save.
                if (!string.IsNullOrEmpty(returnres))
                {
                    await DisplayAlert("Message", returnres, "Ok");
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
            // The panel closes after both success and failure.
            AddEdit_Data.IsVisible = false;
        }


        /// <summary>
        /// Sends mID as tID in a GET, reloads the list and shows the server's reply; the panel
        /// closes only on success.
        /// </summary>
        protected async void DeleteRecord()
        {
            try
            {
                overlay.IsVisible = true;
                HttpClient client = new HttpClient();

                HttpResponseMessage response = await client.GetAsync(InitData.URL + "events/DeleteMatrimonialFair?tID=" + mID);

                string returnres = await response.Content.ReadAsStringAsync();
                LoadData();
                overlay.IsVisible = false;
                await DisplayAlert("", returnres, "Ok");
                AddEdit_Data.IsVisible = false;
            }
            catch (Exception ec)
            {
                // On failure the overlay is hidden and the error is shown.
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", ec.Message, "Close");
            }
        }

        private void SWP_Paid_Invoked(object sender, System.EventArgs e)
        {
            // A swipe item's BindingContext is the row's model, which supplies the fair id for the
            // paid list.
            var menuItem = sender as SwipeItem;
            var lstDatas = menuItem.BindingContext as ModelMatrimonialFairMst;

            Navigation.PushAsync(new MatrimonialFairPaid((int)lstDatas.fairid));
        }

        private void SWP_Unpaid_Invoked(object sender, System.EventArgs e)
        {
            var menuItem = sender as SwipeItem;
            var lstDatas = menuItem.BindingContext as ModelMatrimonialFairMst;
            Navigation.PushAsync(new MatrimonialFairPending((int)lstDatas.fairid));
        }
        private void MnuHelp_Clicked(object sender, System.EventArgs e)
        {
            // The help page address is the configured base plus this page's path and the current
            // app language as a query value.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/matrimonialfair" + "?language=" + InitData.AppLanguage));
        }
    }
}

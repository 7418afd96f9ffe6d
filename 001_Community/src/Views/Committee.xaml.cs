/*
 * A Xamarin.Forms page that fetches committee members from the server, groups them by member type
 * for the ListDetail list, and lets the user change a member's type or remove the member through
 * the AddEdit_Data panel. The constructor starts LoadData and LoadPickerData without awaiting
 * them, so both requests run at once and both toggle the same overlay. The edit handlers store
 * mPersonID and preselect the picker from PickerMemberType. Save and delete then post that id and
 * reload the list, so the member types must have loaded before an edit is saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Community.AppResources;
using Newtonsoft.Json;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Committee : ContentPage
    {
        /// <summary>
        /// Grouped rows bound to the list. The same instance is reused and cleared on every reload.
        /// </summary>
        private ObservableCollection<CommitteeGroup> mListViewData = new ObservableCollection<CommitteeGroup>();
        /// <summary>
        /// Flat rows from the last response. Its count is what RowCounts shows.
        /// </summary>
        private ObservableCollection<ModelCommittee> ListViewData;
        /// <summary>
        /// Member types used as the picker source. Save and edit map a picker's displayed name back
        /// to its id through this list.
        /// </summary>
        private ObservableCollection<ModelMemberTypeMST> PickerMemberType;
        /// <summary>
        /// Flips for each cell that gets a colour, so neighbouring rows alternate.
        /// </summary>
        private bool isRowEven = false;
        /// <summary>
        /// Member currently in the edit panel. It is set by both edit handlers and posted by save
        /// and delete.
        /// </summary>
        private int mPersonID = 0;
        private string mTitle = "";
        public Committee(string PageTitle)
        {
            InitializeComponent();
            // LoadData is async void and returns at its first await, so the picker request starts
            // before the list request finishes.
            mTitle = PageTitle; LoadData();
            this.LoadPickerData();
            this.Appearing += _Appring;
            // The help toolbar button is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                var MnuAction = new ToolbarItem { IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png") };
                MnuAction.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(MnuAction);
            }
        }
        private void _Appring(object sender, System.EventArgs e)
        {
            Title = mTitle;
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData is not awaited, so IsBusy goes back to false as soon as the request has
            // started.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        private void Cell_Appearing(System.Object sender, System.EventArgs e)
        {
            var cell = (ViewCell)sender;
            // Only cells still on the default background are coloured, so a cell shown again keeps
            // its first colour.
            if (cell.View != null && cell.View.BackgroundColor == Color.Default)
            {
                // Starting with isRowEven false, the first cell gets ListviewEvenRow and the
                // second gets ListviewOddRow.
                cell.View.BackgroundColor = isRowEven ? Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewEvenRow"].ToString());
                isRowEven = !isRowEven; //< == This has to occur after setting the value
            }
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below can raise this event again with a null item; this check
            // skips dialling in that case.
            if (e.SelectedItem != null)
            {
                ModelCommittee data = (ModelCommittee)e.SelectedItem;
                Launcher.OpenAsync(new Uri("tel:" + data.fullmobileno));
            }
            ListDetail.SelectedItem = null;
        }
        /// <summary>
        /// Load Data from server
        /// </summary>
        protected async void LoadData()
        {
            // The overlay is shared with LoadPickerData, so whichever request finishes first hides
            // it.
            overlay.IsVisible = true;
            try
            {
                // The list is emptied before the request, so it stays empty if the request fails.
                mListViewData.Clear();
                var values = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
                        new KeyValuePair<string, string>("communityid", InitData.mCommunityID.ToString()),
                        new KeyValuePair<string, string>("lang", InitData.AppLanguage),
                    });

                HttpClient mPostData = new HttpClient();
                var mpost = await mPostData.PostAsync(InitData.URL + "Committee/GetCommittee", values);
                String result = await mpost.Content.ReadAsStringAsync();
                // The response is read as a JSON array of ModelCommittee rows.
                IEnumerable<ModelCommittee> post = JsonConvert.DeserializeObject<List<ModelCommittee>>(result);

                ListViewData = new ObservableCollection<ModelCommittee>(post);
                if (ListViewData.Count > 0)
                {
                    foreach (var details in ListViewData)
                    {
                        // Groups appear in the order their type name is first seen. For example,
                        // rows typed A, B, A give group A with two rows, then B with one.
                        if (!mListViewData.Any(x => x.MemberTypeName == details.membertypename))
                        {
                            mListViewData.Add(new CommitteeGroup(details.membertypename));
                        }
                        // Exactly one group matches here, because a group is created for each new
                        // name just above.
                        mListViewData.Single(x => x.MemberTypeName == details.membertypename).Add(details);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else { ListDetail.ItemsSource = null; }

                // The count is of members, not of groups.
                RowCounts.Text = string.Format("{0} {1}", ListViewData.Count(), AppResources.Resources.NoOfRecords);
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }
        private async void LoadPickerData()
        {
            overlay.IsVisible = true;
            try
            {
                var values = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("communityid", InitData.mCommunityID.ToString()),
                        new KeyValuePair<string, string>("lang", InitData.AppLanguage),
                    });

                HttpClient mPostData = new HttpClient();
                var mpost = await mPostData.PostAsync(InitData.URL + "Committee/GetCommitteeType", values);
                String result = await mpost.Content.ReadAsStringAsync();
                IEnumerable<ModelMemberTypeMST> post = JsonConvert.DeserializeObject<List<ModelMemberTypeMST>>(result);

                PickerMemberType = new ObservableCollection<ModelMemberTypeMST>(post);
                // The picker source is replaced only when at least one type came back.
                if (PickerMemberType.Count > 0)
                {
                    membertypeid.ItemsSource = PickerMemberType;
                }
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }
        /// <summary>
        /// close screen
        /// </summary>
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
        private void MenuItem_Edit_Clicked(object sender, EventArgs e)
        {
            MenuItem o = (MenuItem)sender; ModelCommittee Model = (ModelCommittee)o.CommandParameter;
            mPersonID = (int)Model.personid;
            membername.Text = Model.membername;
            // Selects the picker entry whose name equals the member's type. If types are not
            // loaded or none match, IndexOf gets null, returns -1 and leaves nothing selected.
            membertypeid.SelectedIndex = membertypeid.Items.IndexOf(PickerMemberType?.FirstOrDefault(x => x.membertypename.Equals(Model.membertypename))?.membertypename?.ToString());
            AddEdit_Data.IsVisible = true;
        }
        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            // Saving goes ahead only when the selected name maps to a nonzero type id. The first
            // type with that name wins.
            if ((int)PickerMemberType.FirstOrDefault(x => x.membertypename.Equals(membertypeid.Items[membertypeid.SelectedIndex])).membertypeid != 0)
            {
                // AddUpdateData is not awaited, so the panel closes before the server answers.
                this.AddUpdateData();
                AddEdit_Data.IsVisible = false;
            }
        }
        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                var mTypeID = (int)PickerMemberType.FirstOrDefault(x => x.membertypename.Equals(membertypeid.Items[membertypeid.SelectedIndex])).membertypeid;
                var values = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("personid", mPersonID.ToString()),
                        new KeyValuePair<string, string>("membertypeid", mTypeID.ToString()),
                    });

                HttpClient mPostData = new HttpClient();
                // The response text is not examined; the reload that follows shows whatever the
                // server now holds.
                var mpost = await mPostData.PostAsync(InitData.URL + "Committee/SetCommitteeType", values);
                String result = await mpost.Content.ReadAsStringAsync();
                LoadData();
                overlay.IsVisible = false;
            }
            catch (Exception ex) { IsBusy = false; overlay.IsVisible = false; await DisplayAlert("Error", ex.Message, "Close"); }
        }
        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                overlay.IsVisible = true;
                // Posts the mPersonID stored by the last edit handler, so the panel must have been
                // opened for a member first.
                var values = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("personid", mPersonID.ToString()),
                    });

                HttpClient mPostData = new HttpClient();
                var mpost = await mPostData.PostAsync(InitData.URL + "Committee/DeleteCommitteeMember", values);
                String result = await mpost.Content.ReadAsStringAsync();
                LoadData();
                AddEdit_Data.IsVisible = false;
                overlay.IsVisible = false;
            }
            catch (Exception ex) { IsBusy = false; overlay.IsVisible = false; await DisplayAlert("Error", ex.Message, "Close"); }
        }
        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            // The swipe item's BindingContext is the row's ModelCommittee. After that, the steps
            // are the same as in MenuItem_Edit_Clicked.
            SwipeItem o = sender as SwipeItem; ModelCommittee Model = o.BindingContext as ModelCommittee;
            mPersonID = (int)Model.personid;
            membername.Text = Model.membername;
            membertypeid.SelectedIndex = membertypeid.Items.IndexOf(PickerMemberType?.FirstOrDefault(x => x.membertypename.Equals(Model.membertypename))?.membertypename?.ToString());
            AddEdit_Data.IsVisible = true;
        }
        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page opens with the app language passed as a query parameter.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "committee?language=" + InitData.AppLanguage));
        }
    }
}

/*
 * Lists the news board entries of the current community and lets the user add, edit or delete one
 * through a form shown over the list. LoadData fetches the rows with a GET request, turns the JSON
 * into an observable collection bound to the list and shows the record count. It runs when the
 * page is built, on pull-to-refresh and after each save or delete. Tapping a row or the floating
 * button fills the form and sets mID, which the save and delete requests then send to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using Community.AppResources;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewsBoard : ContentPage
  {
    /// <summary>
    /// Id of the record in the form: 0 for a new entry from the floating button, otherwise the id
    /// of the tapped row.
    /// </summary>
    int mID;
    System.Collections.ObjectModel.ObservableCollection<Models.ModelNewsBoard> ListViewData;
    /// <summary>
    /// Flips each time a cell is painted, so rows alternate between the two resource colours;
    /// LoadData resets it so the first row gets the odd-row colour.
    /// </summary>
    bool isRowEven;
    public NewsBoard ()
		{
			InitializeComponent();
      this.Appearing += _Appring;
      LoadData();
    }
    private void _Appring(object sender, EventArgs e)
    {
    }
    void ListDetail_Refreshing(object sender, EventArgs e)
    {
      IsBusy = true;
      LoadData();
      IsBusy = false;
    }
    void Cell_Appearing(object sender, EventArgs e)
    {
      ViewCell _ViewCell = (ViewCell)sender;
      if (_ViewCell.View != null)
      {
        // Only cells still at the default colour are painted and counted, so a cell that appears
        // again keeps its colour and does not flip the toggle; three fresh cells get odd, even,
        // odd.
        if (_ViewCell.View.BackgroundColor == Color.Default)
        {
          if (isRowEven)
          {
            _ViewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
          }
          else
          {
            _ViewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
          }
          isRowEven = !isRowEven;
        }
      }
    }
    private void FloatingActionButton_Clicked(object sender, EventArgs e)
    {
      mID = 0;
      newsdate.Date = DateTime.Today.Date;
      news.Text = "";
      enddate.Date = DateTime.Today.Date;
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
      if (e.SelectedItem != null)
      {
        Models.ModelNewsBoard _Item = (Models.ModelNewsBoard)e.SelectedItem;
        mID = (int)_Item.id;
        newsdate.Date = Convert.ToDateTime(_Item.newsdate);
        news.Text = _Item.news;
        enddate.Date = Convert.ToDateTime(_Item.enddate);

        AddEdit_Data.IsVisible = true;
      }
      // Clearing the selection lets the same row be tapped again; the ItemSelected event this
      // raises carries null and is skipped by the check above.
      ListDetail.SelectedItem = null;
    }
    protected async void LoadData()
    {
      isRowEven = false;
      overlay.IsVisible = true;
      try
      {
        HttpClient client = new HttpClient();
        var response = await client.GetAsync(InitData.URL + "sql?query=select * from newsboard where communityid=" + InitData.CommunityID.ToString() + " order by newsdate desc");
        string json = await response.Content.ReadAsStringAsync();
        var modelList = JsonConvert.DeserializeObject<List<Models.ModelNewsBoard>>(json);
        ListViewData = new System.Collections.ObjectModel.ObservableCollection<Models.ModelNewsBoard>(modelList);

        // An empty result unbinds the list, while the label below still shows a count of 0.
        if (ListViewData.Count > 0)
        {
          ListDetail.ItemsSource = ListViewData;
        }
        else
        {
          ListDetail.ItemsSource = null;
        }
        RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
      }
      catch (Exception)
      {
      }
      // Reached whether or not the request or parsing failed, since the catch above discards the
      // error and leaves the previous list in place.
      overlay.IsVisible = false;
    }
    protected async void AddUpdateData()
    {
      try
      {
        overlay.IsVisible = true;
        // Both dates are sent as day, abbreviated month name and four-digit year, with the month
        // name taken from the current culture.
        var dic = new Dictionary<string, string>
        {
            { "id", mID.ToString() },
            { "communityid", InitData.CommunityID.ToString()},
            { "newsdate", newsdate.Date.ToString("dd-MMM-yyyy")},
            { "news", news.Text},
            { "enddate", enddate.Date.ToString("dd-MMM-yyyy")}
        };

        var content = new FormUrlEncodedContent(dic);
        HttpClient client = new HttpClient();
        var response = await client.PostAsync(InitData.URL + "newsboard", content);

        string _ResultMessage = await response.Content.ReadAsStringAsync();

        overlay.IsVisible = false;
        // LoadData is not awaited, so the reload runs while the alert below is open.
        LoadData();
        // A non-empty reply from the server is shown to the user, and an empty reply shows
        // nothing.
        if (_ResultMessage != "")
        {
          await this.DisplayAlert("Message", _ResultMessage, "Ok");
        }
      }
      catch (Exception _Ex)
      {
        overlay.IsVisible = false;
        await this.DisplayAlert("Error", _Ex.Message, "Close");
      }
      // The form closes after both success and failure.
      AddEdit_Data.IsVisible = false;
    }

    protected async void DeleteRecord()
    {
      try
      {
        this.overlay.IsVisible = true;
        HttpClient client = new HttpClient();
        // Deletes the record whose id was last loaded into the form.
        var response = await client.GetAsync(InitData.URL + "newsboard/delete?tID=" + mID.ToString());
        string _ResultMessage = await response.Content.ReadAsStringAsync();
        LoadData();
        overlay.IsVisible = false;
        await this.DisplayAlert("", _ResultMessage, "Ok");
        AddEdit_Data.IsVisible = false;
      }
      catch (Exception)
      {
        // On failure, no message is shown and the form stays open.
        IsBusy = false;
        overlay.IsVisible = false;
      }
    }
  }
}

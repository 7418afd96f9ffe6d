/*
 * Sets up the near-me page when it is constructed: it fills the distance and time inputs with
 * starting text, applies localized title and disclaimer text, binds the list to App.ClsPrivar with
 * a row count, and enables zoom and scrolling on a hybrid map.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Community.Models;
using Community.AppResources;
using Community.Controls;
using Xamarin.Forms.Maps;

namespace Community.Views.NearMe
{
    public partial class MemberNearMe : ContentPage
    {
        public MemberNearMe()
        {
            InitializeComponent();
            txtDistance.Text = "1";
            txtMtr.Text = "0";
            txtMinutes.Text = "15";
            LBLDisclamer.Text = AppResources.Resources.DisclamerNearMe;
            this.Title = AppResources.Resources.MemberNearMe;
            // Clearing first makes the list rebind even when the same collection instance is
            // assigned again.
            this.ListDetail.ItemsSource = null;
            this.ListDetail.ItemsSource = App.ClsPrivar;
            // ItemsSource is a non-generic IEnumerable, so it is cast before counting; three items
            // give "Found : 3 Row".
            this.RowCounts.Text = "Found : " + this.ListDetail.ItemsSource.Cast<object>().Count() + " Row";
            myMaps.HasZoomEnabled = true;
            myMaps.HasScrollEnabled = true;
            myMaps.MapType = MapType.Hybrid;
            txtDistance.AnimationEnabled = true;
            txtMinutes.AnimationEnabled = true;
            txtMtr.AnimationEnabled = true;
        }
    }
}

/*
 * Holds a member row for directory-style lists, with labels built from localized resources and a
 * background colour that alternates by record number. EnglishNameGroup wraps these rows in an
 * observable collection keyed by community name, so a grouped list can use each group as a section
 * with its header.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Community.AppResources;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.IO;
using System.Net.Security;
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;

namespace Community
{
	internal class ModelEnglishName
	{
		public int recordno { get; set; }
		public int communityid { get; set; }

		public decimal personid { get; set; }

		public decimal familyid { get; set; }

		public string membername { get; set; }

		public string nativename { get; set; }
		public string _nativename { get { return Resources.Native + " : " + nativename; } }

		public string cityname { get; set; }
		public string _cityname { get { return Resources.ResidentTitle + " : " + cityname; } }
		public string communityfullname { get; set; }

		public string translateservice { get; set; }

		public string communitylanguage { get; set; }

		public Color BackGrdClr
		{
			get
			{
				// An even recordno takes the ListviewEvenRow resource and an odd one takes
				// ListviewOddRow, so rows 4 and 5 differ. Both keys must exist in the application
				// resources and hold hex colour text, or the lookup or the parse fails.
				return recordno % 2 == 0 ? Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
			}
		}
	}

	//For DirectoryRelatives page and Search Directory
	internal class EnglishNameGroup : ObservableCollection<ModelEnglishName>
	{
		public string CommunityName { get; private set; }

		/// <summary>
		/// The name is set only through a constructor and serves as the group header; the
		/// one-argument form starts an empty group.
		/// </summary>
		public EnglishNameGroup(string communityfullname)
		{
			CommunityName = communityfullname;
		}
		public EnglishNameGroup(string communityfullname, IEnumerable<ModelEnglishName> source) : base(source)
		{
			CommunityName = communityfullname;
		}
	}
}	

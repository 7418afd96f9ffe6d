/*
 * Holds one related member in a person's relatives list, with a localized relation label, a
 * thumbnail decoded from Base64 and a delete flag based on the logged-in user.
 */
using System;
using Xamarin.Forms;
using System.IO;
using Community.AppResources;

namespace Community
{
	internal class ModelRelatives
	{
		public int id { get; set; }
		public int personid { get; set; }
		public int familyid { get; set; }
		public string membername { get; set; }
		public string community { get; set; }
		public string nativename { get; set; }
		public string cityname { get; set; }
		public string tiny_photoimage { get; set; }
		public string relation { get; set; }
		public string _relation { get { return Resources.OnlyRelation + " : " + relation; } }
		public ImageSource pImg
		{
			get
			{
				// Unlike the profile models, this ignores gender: a missing thumbnail always shows
				// the male icon.
				if (tiny_photoimage != null)
					return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(tiny_photoimage)));
				else
					return "icon_male.png";
			}
		}
		//Only for the related member to delete
		public bool viewdelete
		{
			get
			{
				// Shown when the relative belongs to the logged-in family or the user type is 0,
				// read from InitData each time.
				if (familyid == InitData.FamilyID || InitData.UserType == 0)
					return true;
				else
					return false;
			}
		}
	}
}

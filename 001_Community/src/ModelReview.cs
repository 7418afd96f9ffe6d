/*
 * Holds one review with its author's details and works out from InitData whether the current user
 * may edit it.
 */
using System;
using Xamarin.Forms;

namespace Community
{
	internal class ModelReview
	{
		public string id { get; set; }
		public string review { get; set; }
		public DateTime reviewdate { get; set; }
		public decimal personid { get; set; }
		public string communityname { get; set; }
		public string membername { get; set; }
		public int gender { get; set; }
		public ImageSource imgReviewBy
		{
			get
			{
				// Only gender 1 gets the male icon here; 0 and every other value get the female
				// icon, which is the reverse of the profile models.
				if (gender == 1)
					return ImageSource.FromResource("Community.Images.icon_male.png");
				else
					return ImageSource.FromResource("Community.Images.icon_female.png");
			}
		}
		public string countrycode { get; set; }
		public string mobileno { get; set; }

		public bool isEditVisible
		{
			get
			{
				if (InitData.UserType == 0)
					return true;
				// Comparing formatted day strings ignores the time, so the author can edit only on
				// the day the review was posted.
				if (personid == InitData.LoginID && reviewdate.ToString("dd-MMM-yyyy") == DateTime.Today.Date.ToString("dd-MMM-yyyy"))
					return true;
				return false;
			}
		}
	}
}

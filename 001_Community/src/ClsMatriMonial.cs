/*
 * Holds the data that lists of marriage profiles show, and turns the raw fields into display
 * values. The derived properties read only their own fields, the localized resource strings and
 * one global flag in InitData, so a profile's visuals are worked out again on each read. Photos
 * come as Base64 text and are decoded lazily; missing photos and unknown codes fall back to
 * bundled icons or an empty image. The smaller classes below are flat rows for filters, view logs,
 * a marriageable report and community area or group pickers.
 */
using System;
using Xamarin.Forms;
using Community.AppResources;
using System.IO;

namespace Community
{/// <summary>
/// "personid,communityid,profileid,familyid,membername,community,city,dob,age,gender,
///education,native,photoimage)"
/// </summary>
	internal class ClsMatriMonial
	{
		public decimal personid { get; set; }
		public decimal communityid { get; set; }
		public string profileid { get; set; }

		public decimal familyid { get; set; }

		public string membername { get; set; }

		public string maternalhome { get; set; }
		public string _maternalhome { get { return Resources.MaternalHome + " : " + maternalhome; } }

		public string cityname { get; set; }

		public DateTime dob { get; set; }

		public int age { get; set; }

		public decimal gender { get; set; }

		public string education { get; set; }

		public string nativename { get; set; }
		public string _nativename { get { return Resources.Native + " : " + nativename; } }

		public string viewfrom { get; set; }

		/// <summary>
		/// Maps the source code to an embedded icon; only "FD", "MAT" and "QRCODE" match, and the
		/// comparison is case-sensitive. Any other value, null included, returns a string that
		/// becomes a file image source through ImageSource's implicit string conversion.
		/// </summary>
		public ImageSource _viewfrom
		{
			get
			{
				if (viewfrom == "FD")
					return ImageSource.FromResource("Community.Images.icon_familybook.png");
				else if (viewfrom == "MAT")
					return ImageSource.FromResource("Community.Images.icon_matrimonial.png");
				else if (viewfrom == "QRCODE")
					return ImageSource.FromResource("Community.Images.icon_qrcode.png");
				else
					return "";
			}
		}
		public string photoimage { get; set; }
		public ImageSource pImg
		{
			get
			{
				// The stream factory decodes the Base64 text each time the image asks for a
				// stream. A null photo falls back to the male icon for gender 0 and to the female
				// icon for every other gender value.
				if (photoimage != null)
					return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(photoimage)));
				else
					if (gender == 0)
					return "icon_male.png";
				else
					return "icon_female.png";
			}
		}

		public string dob_age
		{
			get
			{
				// Age is the stored field, not worked out from dob, so the two can disagree. Age
				// 29 shows as the dd-MMM-yyyy date, then " ( 29 ", the ShortYear resource text and
				// " )".
				return dob.ToString("dd-MMM-yyyy") + " ( " + age.ToString() + " " + Resources.ShortYear + " )";
			}
		}

		public decimal viewcounts { get; set; }

		public int _viewcounts
		{
			get
			{
				// The cast drops any fraction toward zero, so 12.9 becomes 12.
				return (int)viewcounts;
			}
		}
		public decimal height { get; set; }
		public decimal weight { get; set; }

		//Only for Profile and Member to manage profiles
		public bool _isVisible
		{
			get
			{
				// Reads the global InitData flag on every get, so every profile in a list shows or
				// hides together.
				return InitData.fullview;
			}
		}

		//Used to reset the profile in USER Matrimonial Command
		public bool viewprofile { get; set; }

		public string likingstatus { get; set; }

		public ImageSource _likingstatus
		{
			get
			{
				// ToUpper makes the match case-insensitive, so "like" and "Like" both pick the
				// liked icon. Any other text returns a string that is converted implicitly to an
				// image source.
				if (likingstatus.ToUpper() == "LIKE")
					return ImageSource.FromResource("Community.Images.icon_liked.png");
				else if (likingstatus.ToUpper() == "NOT LIKE")
					return ImageSource.FromResource("Community.Images.icon_notliked.png"); ;
				return "";
			}
		}
	}

	//For Filter dialog Title
	public class MatrimonialCity
	{
		public string cityname { get; set; }
	}
	public class MatrimonialCountry
	{
		public string country { get; set; }
		public string countrycode { get; set; }
	}
	//For MyMatrimonialStatsPage Page
	public class ProfileViewLogs
	{
		public int personid { get; set; }
		public string viewby_membername { get; set; }
		public int familyid { get; set; }
		public string nativename { get; set; }
		public string cityname { get; set; }
		public string communityname { get; set; }
		public string communityalias { get; set; }
		/// <summary>
		/// Joins name and alias with a comma and a space, for example "Name, Alias".
		/// </summary>
		public string communityfullname { get { return communityname + ", " + communityalias; } }
		public int viewcounts { get; set; }
		public DateTime lastview { get; set; }
	}
	//For Marriageable Report
	public class ClsMarriageable
	{
		public int personid { get; set; }
		public string membername { get; set; }
		public int age { get; set; }
		public int gender { get; set; }
		public int minage { get; set; }
		public int maxage { get; set; }
		public int agerange { get; set; }
		public int matstatus { get; set; }
		public string preferredcountry { get; set; }
		public string communityarea { get; set; }
		public string education_type { get; set; }

	}

	internal class ClsCommunityArea
	{
		public string communityarea { get; set; }
	}

	internal class ClsCommunityGroup
	{
		public string communitygrouptitle { get; set; }
	}
}

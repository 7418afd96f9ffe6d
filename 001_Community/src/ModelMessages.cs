using System;
using Xamarin.Forms;

namespace Community
{
	internal class ModelMessages
	{
		public string messageid { get; set; }
		public DateTime messagedate { get; set; }
		public int familyid { get; set; }
		public string messagetype { get; set; }
		public int sender { get; set; }
		public int messagefor { get; set; }
		public string messagetext { get; set; }
		public int? readby { get; set; }
		public DateTime? readon { get; set; }
		public string sendby { get; set; }
		public int sendgender { get; set; }
		public string toname { get; set; }
		public int togender { get; set; }
		public string displayname { get; set; }
		public int displaygender { get; set; }
		public string read_membername { get; set; }
		public int readgender { get; set; }
		public string communityname { get; set; }
		public string nativename { get; set; }

		/// <summary>
		/// HH with tt gives 24-hour time plus AM/PM, e.g. "14:30 PM".
		/// </summary>
		public string _messagedate { get { return messagedate.ToString("dd-MMM-yyyy HH:mm tt"); } }
		public ImageSource pImg
		{
			get
			{
				if (messagetype == "Send")
					return "icon_messageout.png";
				else
					return "icon_messagein.png";
			}
		}

		/// <summary>
		/// Only received messages, that is any type other than "Send", can be replied to.
		/// </summary>
		public bool Reply
		{
			get
			{
				if (messagetype == "Send")
					return false;
				else
					return true;
			}
		}

		public Color unread
		{
			get
			{
				// Null readby means unread and is shown in red.
				if (readby == null)
					return Color.Red;
				else
					return (Color)Application.Current.Resources["DarkTextColor"];
			}
		}
		public ImageSource imgSend
		{
			get
			{
				if (sendgender == 0)
					return "icon_male.png";
				else
					return "icon_female.png";
			}
		}
		public ImageSource imgTo
		{
			get
			{
				if (togender == 0)
					return "icon_male.png";
				else
					return "icon_female.png";
			}
		}
		public ImageSource imgRead
		{
			get
			{
				if (readgender == 0)
					return "icon_male.png";
				else
					return "icon_female.png";
			}
		}
		public ImageSource imgDisplay
		{
			get
			{
				// Here gender 1 maps to male, opposite to the other icons in this class where 0 is
				// male.
				if (displaygender == 1)
					return "icon_male.png";
				else
					return "icon_female.png";
			}
		}
	}
}

/*
 * Carries the fields of a one-time-password login exchange: the member's identity and family,
 * contact numbers and email, the code, user type, delivery channel, token and whether an OTP is
 * required.
 */
namespace Community
{public class OTPModel
	{
		public decimal personid { get; set; }

		public decimal familyid { get; set; }

		public string countrycode { get; set; }

		public string mobileno { get; set; }

		public string alternateno { get; set; }

		public string emailid { get; set; }

		public string otp { get; set; }

		public decimal usertype { get; set; }

		public string membername { get; set; }

		public string smsemail { get; set; }

		public string tokenkey { get; set; }

		public bool otprequired { get; set; }

		public string smscenter { get; set; }
	}
}

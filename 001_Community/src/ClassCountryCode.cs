/*
 * Holds one country's dialing entry and builds a display label from it.
 */
namespace Community
{
	public class ClassCountryCode
	{
		public string countrycode { get; set; }
		/// <summary>
		/// Joins name, two spaces, a plus sign and the code, so country India with code 91 gives
		/// "India  +91".
		/// </summary>
		public string _countrycode { get { return country + "  +" + countrycode; } }
		public string country { get; set; }
		public decimal mobiledigit { get; set; }
		public string mapcountrycode { get; set; }
	}
}

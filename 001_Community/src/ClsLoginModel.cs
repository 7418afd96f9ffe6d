/*
 * Holds per-user and per-community settings as one flat set of auto-properties. These cover who
 * the user is (mobile number, user type, family and profile ids) and which community they belong
 * to (names, language, notification group, share and about links). They also cover merchant and
 * transaction settings, feature switches such as fullview, getdonation, isselling and isgotra, and
 * a location. No property computes anything, so every value is exactly what was assigned or
 * deserialized.
 */
namespace Community
{
    public class ClsLoginModel
    {
        public string countrycode { get; set; }
        public string mobileno { get; set; }
        public int usertype { get; set; }
        public string menuids { get; set; }
        public int gender { get; set; }
        public string membername { get; set; }
        public int nativeid { get; set; }
        public string nativename { get; set; }
        public string profileid { get; set; }
        public int familyid { get; set; }
        public int communityid { get; set; }
        public string communityname { get; set; }
        public string communityalias { get; set; }
        public int communitygroup { get; set; }
        public string communityarea { get; set; }
        public string appsid { get; set; }
        public string notificationgroup { get; set; }
        public string tiny_photoimage { get; set; }
        public string storeurl { get; set; }
        public string sharelinktitle { get; set; }
        public string sharelinktext { get; set; }
        public string defaultlang { get; set; }
        public bool fullview { get; set; }
        public bool getdonation { get; set; }
        public bool membershipfees { get; set; }
        public string merchantid { get; set; }
        public string merchantkey { get; set; }
        public string transactionurl { get; set; }
        public string transactionstatusurl { get; set; }
        public string transactionwebsite { get; set; }
        public string industrytype { get; set; }
        public string abouturl { get; set; }
        public string aboutappurl { get; set; }
        public bool income_expense { get; set; }
        public bool allrelation { get; set; }
        public string youtubelink { get; set; }
        public int verdiff { get; set; }
        public bool notification { get; set; }
        public string deviceinfo { get; set; }
        public string notification_id { get; set; }
        public string communitylanguage { get; set; }
        public bool isselling { get; set; }
        public bool isgotra { get; set; }
        /// <summary>
        /// latitude and longitude stay 0 when never assigned, since double defaults to zero.
        /// </summary>
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string perpin { get; set; }
    }
}

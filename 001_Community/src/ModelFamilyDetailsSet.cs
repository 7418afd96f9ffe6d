/*
 * Carries one family member's details as plain int, string, bool and double fields with no
 * computed properties, so values pass through unchanged. Compared with ModelFamilyDetails, dates
 * and times are strings and ids are int rather than decimal. The name is also split into fname,
 * mname and lname, and the business fields from isbusiness through blongitude sit in the same
 * object rather than in a list. Person coordinates are latitude and longitude, while the business
 * location uses blatitude and blongitude.
 */
namespace Community
{
    class ModelFamilyDetailsSet
    {
        public int personid { get; set; }
        public int familyid { get; set; }
        public string fname { get; set; }
        public string mname { get; set; }
        public string lname { get; set; }
        public string membername { get; set; }
        /// <summary>
        /// dob and birthtime are text, so their format is whatever the assigner supplies.
        /// </summary>
        public string dob { get; set; }
        public string birthplace { get; set; }
        public string birthtime { get; set; }
        public int gender { get; set; }
        public string gendername { get; set; }
        public int matstatus { get; set; }
        public string inlaw_native { get; set; }
        public string husbandname { get; set; }
        public string height { get; set; }
        public string weight { get; set; }
        public string relation { get; set; }
        public int relation_id { get; set; }
        public string maternalhome { get; set; }
        public string education_type { get; set; }
        public string education { get; set; }
        public string occupation { get; set; }
        public int occupation_id { get; set; }
        public string jobcompany { get; set; }
        public string jobdesignation { get; set; }
        public string nativearea { get; set; }
        public string peraddr { get; set; }
        public string perarea { get; set; }
        public int percityid { get; set; }
        public string perpin { get; set; }
        public string bloodgroup { get; set; }
        public string notes { get; set; }
        public string mobileno { get; set; }
        public string alternateno { get; set; }
        public string emailid { get; set; }
        public int residentid { get; set; }
        public string photoimage { get; set; }
        public int update_by { get; set; }
        public bool deletelock { get; set; }
        public string preferredcountry { get; set; }
        public bool donateblood { get; set; }
        public string communitylanguage { get; set; }
        public string preferredcommunity { get; set; }
        /// <summary>
        /// lang has no counterpart in ModelFamilyDetails.
        /// </summary>
        public string lang { get; set; }
        public bool isbusiness { get; set; }
        public int categoryid { get; set; }
        public string businessname { get; set; }
        public string description { get; set; }
        public string businessaddress { get; set; }
        public int businesscityid { get; set; }
        public string businessarea { get; set; }
        public string gstno { get; set; }
        public string sellingarea { get; set; }
        public double blatitude { get; set; }
        public double blongitude { get; set; }
        public double longitude { get; set; }
        public double latitude { get; set; }
        public string gotra { get; set; }
    }
}

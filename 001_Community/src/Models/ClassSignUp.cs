/*
 * Sign-up record linking a person's names and contact details to community, native place, city,
 * family and person ids, with an activation flag and the community's display fields carried
 * alongside.
 */
namespace Community.Models
{
    class ClassSignUp
    {
        public decimal signupid { get; set; }
        public decimal samajid { get; set; }
        public string fname { get; set; }
        public string mname { get; set; }
        public string lname { get; set; }
        public string mobileno { get; set; }
        public string emailid { get; set; }
        public decimal nativeid { get; set; }
        public decimal cityid { get; set; }
        public decimal familyid { get; set; }
        public bool isactivate { get; set; }
        public decimal personid { get; set; }
        public string custcareno { get; set; }
        public string communityname { get; set; }
        public string communityalias { get; set; }
        public string defaultlang { get; set; }
    }
}

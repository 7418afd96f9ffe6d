/*
 * Holds small lookup rows, each a key with a display name, for gender, marital status, relation,
 * occupation, education type, blood group and resident type. ClsMatstatus.detailsrequired and
 * ClsOccupation.isbusiness are per-row flags. ClsResident uses an int id where the others use
 * decimal, and ClsBloodgroup has only its name.
 */
namespace Community
{
    class ClsGender
    {
        public decimal genderid { get; set; }
        public string gender { get; set; }
    }
    class ClsMatstatus
    {
        public decimal statusid { get; set; }
        public string statusname { get; set; }
        public bool detailsrequired { get; set; }
    }
    class ClsRelation
    {
        public decimal relationid { get; set; }
        public string relation { get; set; }
    }
    class ClsOccupation
    {
        public decimal occuid { get; set; }
        public string occupation { get; set; }
        public bool isbusiness { get; set; }
    }
    class ClsEducation
    {
        public decimal eduid { get; set; }
        public string edutype { get; set; }
    }
    class ClsBloodgroup
    {
        public string bloodgroup { get; set; }
    }
    class ClsResident
    {
        public int residentid { get; set; }
        public string residenttype { get; set; }
    }
}

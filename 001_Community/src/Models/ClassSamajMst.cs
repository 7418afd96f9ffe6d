/*
 * Community master record; besides the plain fields it derives a combined display name.
 */
namespace Community.Models
{
    class ClassSamajMst
    {
        public decimal communityid { get; set; }
        public string communityname { get; set; }
        public string communityalias { get; set; }
        public string appsid { get; set; }
        /// <summary>
        /// Joins name and alias with a comma: "X" and "Y" give "X, Y"; a null alias still leaves
        /// the trailing ", ".
        /// </summary>
        public string fullname => communityname + ", " + communityalias;
        public string custcareno { get; set; }
        public string defaultlang { get; set; }
        public string dispname { get; set; }
        public string eulalink { get; set; }
    }
}

/*
 * Pairs a job category's string id with its display name.
 */
namespace Community
{
    class ModelJobsCategory
    {
        public string categoryid { get; set; }
        public string categoryname { get; set; }
    }
}

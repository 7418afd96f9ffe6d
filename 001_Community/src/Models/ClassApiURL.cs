/*
 * Pairs an apps identifier with the service URL that goes with it.
 */
namespace Community.Models
{
    public class ClassApiURL
    {
        public string appsid { get; set; }
        public string url { get; set; }
    }
}

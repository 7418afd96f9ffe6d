/*
 * Gender lookup entry pairing an id with its display text.
 */
namespace Community.Models
{
    class ModelGender
    {
        public decimal genderid { get; set; }
        public string gender { get; set; }
    }
}

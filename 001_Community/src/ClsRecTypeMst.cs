/*
 * Pairs a record type's numeric id with its text name.
 */
namespace Community
{
    public class ClsRecTypeMst
    {       
        public decimal rectypeid { get; set; }
        public string rectype { get; set; }
    }
}

/*
 * Pairs a language code with its display name, with no logic.
 */
namespace Community
{
    public class ModelLanguage
    {
        public string langcode { get; set; }
        public string lang { get; set; }
    }
}

/*
 * Declares a contract for opening location settings and checking whether GPS is available.
 */
namespace Community.Services
{
    public interface ILocSettings
    {
        void OpenSettings();

        bool isGpsAvailable();
    }
}

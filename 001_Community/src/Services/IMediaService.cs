/*
 * Declares a contract for saving image bytes under a given file name, returning a bool.
 */
namespace Community.Services
{
    public interface IMediaService
    {
        bool SaveImageFromByte(byte[] imageByte, string filename);
    }
}

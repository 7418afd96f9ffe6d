/*
 * Declares a contract for reading a QR code from an image file path.
 */
namespace Community
{
    public interface CustomInterface
    {
        string GetQRCodeFromImage(string filepath);
    }
}

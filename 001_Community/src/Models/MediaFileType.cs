/*
 * Tells the two kinds of media file apart: still images and video.
 */
namespace Community.Models
{
    public enum MediaFileType
    {
        Image,
        Video
    }
}

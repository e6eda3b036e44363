/*
 * Keeps an asset preview as a texture. ThumbnailDeserialized loads stored image bytes into it, and
 * GetThumbnailAsByteArray encodes it back to PNG for saving.
 */
using UnityEngine;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// A preview of an asset; the image is a Texture2D.
    /// </summary>
    public class Thumbnail
    {
        public enum ThumbnailType
        {
            Image
        }

        private ThumbnailType m_Type;
        public ThumbnailType Type => m_Type;
        private Texture2D m_Image;

        public byte[] GetThumbnailAsByteArray()
        {
            return m_Image.EncodeToPNG();
        }

        public static Thumbnail ThumbnailDeserialized(ThumbnailType type, byte[] data)
        {
            var thumbnail = new Thumbnail();
            thumbnail.m_Type = type;
            // LoadImage resizes the texture to the decoded image, so 2 by 2 is only a starting
            // size.
            thumbnail.m_Image = new Texture2D(2, 2);
            thumbnail.m_Image.LoadImage(data);
            return thumbnail;
        }
    }
}

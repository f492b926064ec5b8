using UnityEngine;

namespace com.torvinex.jpeg
{
    /// <summary>
    /// Marks a string field as the path of a JPEG image under the Resources folder, without its extension
    /// (as JpegLoader's jpegPath), so that the inspector offers the images to choose from.
    /// </summary>
    public class JpegPathAttribute : PropertyAttribute
    {
    }
}

using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Notepad ink notes as stored: the strokes in ink serialized format and the background image
    /// they were drawn on (0 or less for none).
    /// </summary>
    [Serializable]
    public class ImageStroke
    {
        public int BackgroundImageId { get; set; }

        public byte[] Strokes { get; set; }
    }
}

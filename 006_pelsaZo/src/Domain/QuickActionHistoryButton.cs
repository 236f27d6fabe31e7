using pelsaZo.Framework;
using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// This class has all the properties required for a History button representation
    /// </summary>
    public class QuickActionHistoryButton : Model
    {
        /// <summary>
        /// Plain auto-properties with no change notification; values should be set before the item
        /// is bound.
        /// </summary>
        public int SrNo { get; set; }

        public string SinceTimeDisplay { get; set; }

        public string LastTimeDisplay { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Time in date format
        /// </summary>
        public DateTime Dt { get; set; }
    }
}

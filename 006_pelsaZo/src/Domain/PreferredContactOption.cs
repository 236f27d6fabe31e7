using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// How a support ticket's sender wants to be contacted.
    /// </summary>
    public class PreferredContactOption
    {
        public int Id { get; set; }
        public string PreferredContactOptionName { get; set; }
    }
}

/*
 * Plain holder with an object ResultText and decimal NV and PN properties; it raises no change
 * notifications.
 */
using pelsaZo.Application;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Domain
{
    public class CustomElementsSelectedValue
    {
        public object ResultText { get; set; }

        public decimal NV { get; set; }

        public decimal PN { get; set; }
    }
}

/*
 * Pairs a decimal ShiftId with a ShiftName; its auto-properties raise no change notifications.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class Shift : Model
    {
        public decimal ShiftId { get; set; }
        public string ShiftName { get; set; }
    }
}

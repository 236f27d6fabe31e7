/*
 * Pairs a decimal UnitId with a UnitName; its auto-properties raise no change notifications.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class Unit : Model
    {
        #region Properties
        public decimal UnitId { get; set; }
        public string UnitName { get; set; }
        #endregion
    }
}

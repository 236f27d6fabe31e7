/*
 * Pairs a decimal UnitTypeId with a UnitTypeName; its auto-properties raise no change
 * notifications.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class UnitType : Model
    {
        #region Properties
        public decimal UnitTypeId { get; set; }
        public string UnitTypeName { get; set; }
        #endregion
    }
}


/*
 * Plain property holder with no behaviour of its own. Most ids are nullable, so an unset id is
 * null and is distinct from 0.
 */
namespace pelsaZo.Framework.Data {
	public class PR_NFIRSTableSchema {
		public long? SqlPrNfirsID { get; set; }
		public long? IncidentId { get; set; }
		public long? FDID { get; set; }
		/// <summary>
		/// LoginUserId, PrId and ServiceId are non-nullable, so an unset value reads as 0 rather
		/// than null.
		/// </summary>
		public long LoginUserId { get; set; }
		public long PrId { get; set; }
		public long ServiceId { get; set; }
		public string LocationName { get; set; }
		public string NumberMilePost { get; set; }
		public long? StreetPrefixCodeId { get; set; }
		public string HighwayName { get; set; }
		public long? StreetSuffixCodeId { get; set; }
		public long? StreetTypeId { get; set; }
		public long? LocationTypeId { get; set; }
		public string RoomNumber { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string ZipCode { get; set; }
		public string Directions { get; set; }
		public long? BoxBookNumberId { get; set; }
		public long? IncidentTypeId { get; set; }
		public long? PropertyTypeId { get; set; }
		public long? PrimaryUsedFid { get; set; }
		public long? PrimaryActionTakeId { get; set; }
		public long? LockNumber { get; set; }
		/// <summary>
		/// The number fields are strings, so leading zeros and any prefix text are kept exactly as
		/// they are assigned.
		/// </summary>
		public string CustIncNo { get; set; }
		public string CustIncNoPrefix { get; set; }
		public string DefCustIncNo { get; set; }
		public string DefCustIncNoPrefix { get; set; }
		public string DefIncidentNumber { get; set; }
	}
}

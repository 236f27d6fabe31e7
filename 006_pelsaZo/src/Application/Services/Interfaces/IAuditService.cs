using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles generate audit and save audit method
	/// </summary>
	public interface IAuditService
	{
		/// <summary>
		/// To insert audit details in table
		/// </summary>
		bool InsertAudit(AuditModel model);

		/// <summary>
		/// To insert chart delete audit details in table
		/// </summary>
		bool InsertAuditForChartDelete(AuditModel model);
	}
}

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// The hospital search service as the container registers it.
    /// </summary>
    public interface IHospitalSearchService
    {
    }
}

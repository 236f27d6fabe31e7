/*
 * Close-chart access outcome, stored as explicit values 0 to 2.
 */
namespace pelsaZo.UploadChartEngine
{
    public enum CloseChartResultType
    {
        NotAccessed = 0,
        AccessedWithErrors = 1,
        AccessedWithoutErrors = 2
    }
}

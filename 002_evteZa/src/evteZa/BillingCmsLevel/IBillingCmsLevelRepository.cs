/*
 * Builds the chart data object for one chart id.
 */
namespace evteZa.BillingCmsLevel
{
    public interface IBillingCmsLevelRepository
    {
        ICmsServiceChart CreateCmsServiceChart(int prid);
    }
}

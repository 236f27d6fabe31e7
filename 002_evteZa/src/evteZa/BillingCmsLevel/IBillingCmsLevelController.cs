/*
 * Entry point that returns a chart's CMS level code for a chart id.
 */
namespace evteZa.BillingCmsLevel
{
    public interface IBillingCmsLevelController
    {
        int GetCmsLevel(int prid);
    }
}

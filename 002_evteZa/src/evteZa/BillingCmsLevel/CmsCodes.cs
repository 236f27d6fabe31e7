/*
 * Level codes that GetCmsLevel returns as ints. The negative values mark charts without a
 * determined level.
 */
namespace evteZa.BillingCmsLevel
{
    internal enum CmsCodes
    {
        Rotary = 1030,
        Fixed = 1025,
        Als = 1000,
        AlsLevel2 = 1010,
        AlsEmergency = 1005,
        BlsEmergency = 995,
        Bls = 990,
        NotKnown = -10,
        NotRecorded = -20
    }
}

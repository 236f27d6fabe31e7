// Stand-in for nemsis334ems.Nemsis3 (the maker's NEMSIS 3.3.4 builder, absent): builds through nemsisbase.EMSInterface.
namespace nemsis334ems
{
    /// <summary>The NEMSIS 3.3.4 EMS dataset builder.</summary>
    public class Nemsis3 : nemsisbase.EMSInterface
    {
        public Nemsis3(string dataset, string schemaVersion, int userID)
            : base(dataset, schemaVersion, userID, null)
        {
        }
    }
}

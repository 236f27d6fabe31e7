// Stand-in for nemsis34ems.Nemsis3 (the maker's NEMSIS 3.4.0 builder, absent): builds through nemsisbase.EMSInterface.
namespace nemsis34ems
{
    /// <summary>The NEMSIS 3.4.0 EMS dataset builder; identifier is the kind of request (the EMS dataset).</summary>
    public class Nemsis3 : nemsisbase.EMSInterface
    {
        public Nemsis3(string dataset, string schemaVersion, int userID, int identifier)
            : base(dataset, schemaVersion, userID, identifier)
        {
        }
    }
}

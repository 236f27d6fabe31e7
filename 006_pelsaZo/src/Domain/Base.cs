/*
 * Plain data holder pairing a decimal BaseId with a BaseName; it raises no change notifications.
 */
namespace pelsaZo.Domain
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    public class Base
    {
        public decimal BaseId { get; set; }
        public string BaseName { get; set; }
    }
}

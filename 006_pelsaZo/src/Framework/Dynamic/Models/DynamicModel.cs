/*
 * Concrete DynamicModelBase with no added members, so it can be created directly.
 */
namespace pelsaZo.Framework.Dynamic.Models
{
    public class DynamicModel : DynamicModelBase
    {
    }
}

/*
 * A Model subclass with no members of its own.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class BroselowColor : Model
    {
    }
}

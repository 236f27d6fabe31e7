/*
 * Names the kinds of row deletion handler; SqliteDeletion is its single member.
 */
namespace pelsaZo.Synchronization.Api.Handler
{
    public enum DeletionHandlerType
    {
        SqliteDeletion
    }
}

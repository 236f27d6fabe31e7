/*
 * Declares the callback shapes for ISynchronization's update events and validation-failure event.
 */
namespace pelsaZo.Synchronization.Api
{
    public delegate void SynchronizeHandler(SynchronizeEventArgs e);
    public delegate void SynchronizeValidationFailureHandler(RowValidationFailureType rowValidationHandlerFailureType);

}

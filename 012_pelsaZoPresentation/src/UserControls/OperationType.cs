namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// What an undo or redo entry of the body diagram does with its annotation or burn: put it
    /// back (Add) or take it away (Remove).
    /// </summary>
    internal enum OperationType
    {
        Add,
        Remove
    }
}

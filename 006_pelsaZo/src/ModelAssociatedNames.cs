namespace pelsaZo
{
    /// <summary>
    /// Names of the tables that the skin assessment view model holds.
    /// </summary>
    public static class ModelAssociatedNames
    {
        public const string PR_EXAM_NEGATIVE_SKINS = "PR_EXAM_NEGATIVE_SKINS";
        public const string PR_EXAM_SKINS = "PR_EXAM_SKINS";
    }
}

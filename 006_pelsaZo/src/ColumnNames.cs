namespace pelsaZo
{
    /// <summary>
    /// Names of the lookup-bound properties that the skin assessment view sets on its tables.
    /// </summary>
    public static class ColumnNames
    {
        public const string EXAM_VALUE_IDVALUE = "EXAM_VALUE_IDVALUE";
        public const string EXAM_VALUE_NEG_IDVALUE = "EXAM_VALUE_NEG_IDVALUE";
    }
}

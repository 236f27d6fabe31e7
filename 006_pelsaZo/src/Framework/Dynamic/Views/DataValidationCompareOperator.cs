/*
 * Comparison operators for data validation, numbered from Equal at 0 up to Negative at 12.
 */
namespace pelsaZo.Framework.Dynamic.Views
{
    public enum DataValidationCompareOperator
    {
        Equal = 0,
        NotEqual,
        LessThen,
        GreaterThen,
        In,
        NotIn,
        LessThenEqual,
        GreaterThenEqual,
        IsNotNull,
        IsNull,
        Like,
        NotLike,
        Negative
    }
}

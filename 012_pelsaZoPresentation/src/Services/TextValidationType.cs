namespace pelsaZo.Presentation.Services
{
    /// <summary>
    /// What a text box accepts; each value is checked by one rule of
    /// pelsaZo.Application.Views.ValidationRules (see TextBoxValidation).
    /// </summary>
    public enum TextValidationType
    {
        None,
        Numeric,
        NumericSSN,
        NegativeDecimal,
        Decimal,
        NumericVital,
        DecimalFixedLength,
        Gps
    }
}

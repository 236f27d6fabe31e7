namespace pelsaZo.Application.Views.Adorners
{
    /// <summary>
    /// Body region that records its burn shares on the anterior or posterior side.
    /// </summary>
    public interface IBurntBodyAreaAdorner : IAdorner
    {
        /// <summary>
        /// Gets or sets a value indicating whether the body is anterior or not.
        /// </summary>
        bool IsAnterior { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the burn percentage.
        /// </summary>
        double BurnPercentage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the body percentage.
        /// </summary>
        double BodyPercentage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the first degree percentage.
        /// </summary>
        double FirstDegreePercentage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the second degree percentage.
        /// </summary>
        double SecondDegreePercentage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the third degree percentage.
        /// </summary>
        double ThirdDegreePercentage { get; set; }
    }
}

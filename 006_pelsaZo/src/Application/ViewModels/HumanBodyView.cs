/*
 * Viewing angles and regions for displaying a body figure.
 */
namespace pelsaZo.Application.ViewModels
{
    public enum HumanBodyView
    {
        Front,
        Back,
        Top,
        Bottom,
        LeftSide,
        RightSide,
        FrontLeftAngle,
        FrontRightAngle,
        BackLeftAngle,
        BackRightAngle,
        LeftHand,
        RightHand,
        Anterior,
        AnteriorLeft,
        Posterior,
        PosteriorRight,
        Scalp,
        Sole,
        PosteriorLeft,
        AnteriorRight,
        Side,
        BackHips,
        Hands,
        Right,
        Frontal,
        /// <summary>
        /// FRONT and BACK are separate members with their own values, not aliases of Front and
        /// Back.
        /// </summary>
        FRONT,
        BACK,
    }
}

/*
 * Fills a caller-supplied list with Adorner objects for the infant figure, one for each call to
 * CreateMainBodyPart. Each call ties the given Image to one HumanBodyPart value, a new single-item
 * list holding one HumanBodyView, a rectangle given as a WPF Point (x, y) and Size (width,
 * height), and a trailing bool. The method keeps no state of its own. It only appends to
 * mainBodyPartAdorners and never reads or clears it. When isNemsis35 is true, eight extra hand and
 * foot entries are appended first, and the same flag is passed as the last argument for one torso
 * entry. The other 64 entries are appended on every call.
 */
using pelsaZo.Application.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace pelsaZo.Presentation.UserControls
{
    public static partial class HumanBodyPartHelper
    {
        /// <summary>
        /// Appends 64 adorners, or 72 when isNemsis35 is true, in the exact order of the calls
        /// below. Anything that iterates the list afterwards sees that order, after whatever the
        /// list already held. A null list makes the first Add throw. Calling this twice on the same
        /// list appends a second full set, because nothing checks for entries that are already
        /// there.
        /// </summary>
        private static void CreateMainBodyPartForInfant(Image humanBody, List<Adorner> mainBodyPartAdorners, bool isNemsis35)
        {
            // One local is reused for every call. Each result is added to the list right after it
            // is created, so reassigning the local never loses an adorner.
            Adorner mainBodyPart;

            // The flag changes only the first eight entries and one argument further down.
            // Example: with isNemsis35 false the list grows by 64, and with true it grows by 72.
            if (isNemsis35)
            {
                // The two Back-view phalanges rectangles share y 230.11 and size 80 by 70. With x
                // values of 80.2 and 262.2 they span 80.2 to 160.2 and 262.2 to 342.2, so they do
                // not overlap.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.InfantPhalanges1, new List<HumanBodyView> { HumanBodyView.Back }, new Point(80.2, 230.11), new Size(80, 70), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.InfantPhalanges2, new List<HumanBodyView> { HumanBodyView.Back }, new Point(262.2, 230.11), new Size(80, 70), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                // These metacarpal entries use the Front view, a 42 by 42 size and y 303. Their x
                // values of 55 and 318.2 place them at the outer edges of the layout, near the
                // palm rectangles added later.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.InfantMetacarpals1, new List<HumanBodyView> { HumanBodyView.Front }, new Point(55, 303), new Size(42, 42), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.InfantMetacarpals2, new List<HumanBodyView> { HumanBodyView.Front }, new Point(318.2, 303), new Size(42, 42), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                // These are tall, narrow Back-view rectangles, 35 wide and 80 high. They start at
                // y 400.11 and x values of 155.2 and 225.2.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.InfantPhalanges3, new List<HumanBodyView> { HumanBodyView.Back }, new Point(155.2, 400.11), new Size(35, 80), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.InfantPhalanges4, new List<HumanBodyView> { HumanBodyView.Back }, new Point(225.2, 400.11), new Size(35, 80), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                // Metatarsal1 is placed at x 215 and Metatarsal2 at x 160, with both at y 493.11
                // and size 40 by 50.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.InfantMetatarsal1, new List<HumanBodyView> { HumanBodyView.Front }, new Point(215, 493.11), new Size(40, 50), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.InfantMetatarsal2, new List<HumanBodyView> { HumanBodyView.Front }, new Point(160, 493.11), new Size(40, 50), false);
                mainBodyPartAdorners.Add(mainBodyPart);
            }
            // The next five entries are added whatever the flag says. Each has a zero-width,
            // zero-height rectangle at the origin, so this method gives them no area. Only their
            // part value and view are set here.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.ToeBox, new List<HumanBodyView> { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.HideBox, new List<HumanBodyView> { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontHead, new List<HumanBodyView> { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.BackHead, new List<HumanBodyView> { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.HandBox, new List<HumanBodyView> { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // Front torso rectangles stack without gaps. The upper torso spans 128.5 to 170.11
            // (128.5 + 41.61), FrontNeck fills 170.11 to 185.11, and the middle torso runs from
            // 185.11 to 225.5 (185.11 + 40.39).
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontUpperTorso, new List<HumanBodyView> { HumanBodyView.Front }, new Point(164.2, 128.5), new Size(84, 41.61), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The same part value gets a second adorner for the Back view. One HumanBodyPart can
            // therefore appear several times in the list, once per view. This one is 97 high, so
            // it spans 128.5 to 225.5 and ends at the same y as the front middle torso.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontUpperTorso, new List<HumanBodyView> { HumanBodyView.Back }, new Point(164.2, 128.5), new Size(84, 97), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontMiddleTorso, new List<HumanBodyView> { HumanBodyView.Front }, new Point(164.2, 185.11), new Size(84, 40.39), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // This is the only call whose last argument follows isNemsis35 instead of a literal.
            // Its rectangle spans 235.5 to 280.5 (235.5 + 45), which is exactly where the front
            // lower torso begins.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.BackLowerTorso, new List<HumanBodyView> { HumanBodyView.Front }, new Point(166.2, 235.5), new Size(87d, 45), isNemsis35);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The trailing argument is a literal true here. Besides the flag-driven call above,
            // only FrontNeck, FrontPelvis and BackBack pass true; every other call passes false.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLowerTorso, new List<HumanBodyView> { HumanBodyView.Front }, new Point(164.2, 280.5), new Size(90, 68), true);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontGroin, new List<HumanBodyView> { HumanBodyView.Front }, new Point(164.2, 348), new Size(87, 37), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // FrontCollarbone is added once per view with the same 60 by 8 size. It sits at y
            // 226.5 in the Front view and y 215.5 in the Back view, with x values of 180.2 and
            // 180.5.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontCollarbone, new List<HumanBodyView> { HumanBodyView.Front }, new Point(180.2, 226.5), new Size(60, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontCollarbone, new List<HumanBodyView> { HumanBodyView.Back }, new Point(180.5, 215.5), new Size(60, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // These 21 by 8 strips run from y 485.11 to 493.11, which is where the lower legs end
            // and the feet begin.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontMetatarsal2, new List<HumanBodyView> { HumanBodyView.Front }, new Point(230.2, 485.11), new Size(21, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontMetatarsal1, new List<HumanBodyView> { HumanBodyView.Front }, new Point(165.2, 485.11), new Size(21, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // Each upper arm is 38 wide. The left arm spans x 125.2 to 163.2 and the right arm
            // spans 256.2 to 294.2, just outside the 164.2 to 248.2 front torso band.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightUpperArm, new List<HumanBodyView> { HumanBodyView.Front }, new Point(256.2, 235.5), new Size(38, 56), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftUpperArm, new List<HumanBodyView> { HumanBodyView.Front }, new Point(125.2, 235.5), new Size(38, 56), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The palm squares are 22 by 22 at y 305.11, with x values of 318.2 and 75.2.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftPalm, new List<HumanBodyView> { HumanBodyView.Front }, new Point(318.2, 305.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightPalm, new List<HumanBodyView> { HumanBodyView.Front }, new Point(75.2, 305.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The legs chain vertically on each side. The thigh covers 420.11 to 445.11, the lower
            // leg 445.11 to 485.11, the metatarsal strip 485.11 to 493.11, and the foot 493.11 to
            // 518.11.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontRightThigh, new List<HumanBodyView> { HumanBodyView.Front }, new Point(225.2, 420.11), new Size(33, 25), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftThigh, new List<HumanBodyView> { HumanBodyView.Front }, new Point(155.2, 420.11), new Size(33, 25), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontRightLowerLeg, new List<HumanBodyView> { HumanBodyView.Front }, new Point(225.2, 445.11), new Size(33, 40), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftLowerLeg, new List<HumanBodyView> { HumanBodyView.Front }, new Point(155.2, 445.11), new Size(33, 40), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The knee rectangles run from y 385 to 432 (385 + 47). They therefore share area with
            // the thigh rectangles, which begin at 420.11.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontRightKnee, new List<HumanBodyView> { HumanBodyView.Front }, new Point(219.2, 385), new Size(38, 47), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftKnee, new List<HumanBodyView> { HumanBodyView.Front }, new Point(154.2, 385), new Size(38, 47), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The small 19 by 8 hand strips at y 300.11 lie just above the 22 by 22 palm squares,
            // which start at 305.11.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontRightHand, new List<HumanBodyView> { HumanBodyView.Front }, new Point(315.2, 300.11), new Size(19, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftHand, new List<HumanBodyView> { HumanBodyView.Front }, new Point(82.2, 300.11), new Size(19, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // These two 36 by 43 rectangles sit at y 262.11, at x 295.2 and 78.2 on opposite sides
            // of the layout.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.Stomach, new List<HumanBodyView> { HumanBodyView.Front }, new Point(295.2, 262.11), new Size(36, 43), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.Chest, new List<HumanBodyView> { HumanBodyView.Front }, new Point(78.2, 262.11), new Size(36, 43), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontRightFoot, new List<HumanBodyView> { HumanBodyView.Front }, new Point(225.2, 493.11), new Size(27, 25), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftFoot, new List<HumanBodyView> { HumanBodyView.Front }, new Point(165.2, 493.11), new Size(27, 25), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The neck fills the 15-unit gap between the upper and middle torso, from 170.11 to
            // 185.11. It is one of the calls that passes true.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontNeck, new List<HumanBodyView> { HumanBodyView.Front }, new Point(164.2, 170.11), new Size(84, 15), true);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The next five head entries are 8 by 8 Front-view markers clustered between x 55.2
            // and 94.2 and between y 307.11 and 340.11.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.BackLeftHead, new List<HumanBodyView> { HumanBodyView.Front }, new Point(58.2, 319.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.BackLeftCrown, new List<HumanBodyView> { HumanBodyView.Front }, new Point(64.2, 328.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.BackLeftHair, new List<HumanBodyView> { HumanBodyView.Front }, new Point(76.2, 332.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.BackRightHair, new List<HumanBodyView> { HumanBodyView.Front }, new Point(86.2, 332.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.BackRightHead, new List<HumanBodyView> { HumanBodyView.Front }, new Point(55.2, 307.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // A second cluster of five 8 by 8 markers mirrors the first near the other edge,
            // between x 320.2 and 358.2.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontRightBrow, new List<HumanBodyView> { HumanBodyView.Front }, new Point(348.2, 325.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontCrown, new List<HumanBodyView> { HumanBodyView.Front }, new Point(342.2, 335.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontHair, new List<HumanBodyView> { HumanBodyView.Front }, new Point(330.2, 340.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftHair, new List<HumanBodyView> { HumanBodyView.Front }, new Point(320.2, 340.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftHead, new List<HumanBodyView> { HumanBodyView.Front }, new Point(350.2, 313.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The ten toe markers are 5 by 5 each. The right-toe x values rise from 160.2 to
            // 195.2, and the left-toe x values fall from 248.2 to 215.2. On both sides the y
            // values curve from 520.11 down to 532.11 and back to 530.11.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontRightLittleToe, new List<HumanBodyView> { HumanBodyView.Front }, new Point(160.2, 520.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontRightSecondToe, new List<HumanBodyView> { HumanBodyView.Front }, new Point(168.2, 528.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontRightThirdToe, new List<HumanBodyView> { HumanBodyView.Front }, new Point(175.2, 530.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontRightFourthToe, new List<HumanBodyView> { HumanBodyView.Front }, new Point(183.2, 532.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontRightFifthToe, new List<HumanBodyView> { HumanBodyView.Front }, new Point(195.2, 530.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftLittleToe, new List<HumanBodyView> { HumanBodyView.Front }, new Point(248.2, 520.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftSecondToe, new List<HumanBodyView> { HumanBodyView.Front }, new Point(243.2, 528.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftThirdToe, new List<HumanBodyView> { HumanBodyView.Front }, new Point(235.2, 530.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftFourthToe, new List<HumanBodyView> { HumanBodyView.Front }, new Point(225.2, 532.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftFifthToe, new List<HumanBodyView> { HumanBodyView.Front }, new Point(215.2, 530.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // These 38 by 37 rectangles reuse almost the same origin as the upper arms (x 125.2
            // and 256.2, y 235.11 instead of 235.5). They are shorter, so each lies inside its
            // upper-arm rectangle.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontLeftMetatarsal2, new List<HumanBodyView> { HumanBodyView.Front }, new Point(125.2, 235.11), new Size(38, 37), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontRightMetatarsal2, new List<HumanBodyView> { HumanBodyView.Front }, new Point(256.2, 235.11), new Size(38, 37), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // Both large Back-view torso entries pass true and overlap. The pelvis spans y 230 to
            // 351 (230 + 121), and BackBack spans 214 to 399 (214 + 185) across almost the same x
            // range.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FrontPelvis, new List<HumanBodyView> { HumanBodyView.Back }, new Point(166, 230), new Size(89, 121), true);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.BackBack, new List<HumanBodyView> { HumanBodyView.Back }, new Point(166, 214), new Size(90, 185), true);
            mainBodyPartAdorners.Add(mainBodyPart);
            // From here the remaining Back-view entries cover the lower arms, feet and hands. Each
            // pair is placed at mirrored x positions with equal sizes.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightLowerArm, new List<HumanBodyView> { HumanBodyView.Back }, new Point(100.2, 268.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart  = CreateMainBodyPart(humanBody, HumanBodyPart.LeftLowerArm, new List<HumanBodyView> { HumanBodyView.Back }, new Point(300.2, 268.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftFoot, new List<HumanBodyView> { HumanBodyView.Back }, new Point(213.2, 358.11), new Size(40, 40), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightFoot, new List<HumanBodyView> { HumanBodyView.Back }, new Point(163.2, 358.11), new Size(40, 40), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The Back-view hand squares reuse the palm geometry of 22 by 22 at y 305.11. The left
            // hand matches the left palm's x of 318.2 exactly, and the right hand sits at 80.2
            // instead of 75.2.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftHand, new List<HumanBodyView> { HumanBodyView.Back }, new Point(318.2, 305.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightHand, new List<HumanBodyView> { HumanBodyView.Back }, new Point(80.2, 305.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // These two entries are the only ones using the Side view. Each is 90 by 90 at y
            // 271.11, so they span x 100.2 to 190.2 and 215.2 to 305.2, leaving a 25-unit gap
            // between them.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.UpperHips, new List<HumanBodyView> { HumanBodyView.Side }, new Point(100.2, 271.11), new Size(90, 90), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.HipsFrontSide, new List<HumanBodyView> { HumanBodyView.Side }, new Point(215.2, 271.11), new Size(90, 90), false);
            mainBodyPartAdorners.Add(mainBodyPart);
        }
    }
}

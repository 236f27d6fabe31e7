/*
 * Builds the clickable or highlightable body-part overlays for the female figure by calling
 * CreateMainBodyPart once per part and appending each returned Adorner, in call order, to the
 * caller's list. Each call passes the same image, a HumanBodyPart value, a new list of the views
 * it belongs to, a point, a size and a flag. When isNemsis35 is true, eight extra parts are
 * appended before the 63 that are always added, so the list grows by 71 instead of 63. Existing
 * entries in the list are kept, because the method only appends.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Collections.Generic;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Presentation.UserControls
{
    public static partial class HumanBodyPartHelper
    {
        #region Methods

        /// <summary>
        /// Private to the static partial class, so it is reached only from other parts of
        /// HumanBodyPartHelper. The caller owns mainBodyPartAdorners and must pass a non-null list,
        /// since every step calls Add on it. The list is never cleared, so calling this twice with
        /// the same list appends every part a second time. isNemsis35 both gates the first block
        /// and is forwarded as the last argument for FemaleLowerChest.
        /// </summary>
        private static void CreateMainBodyPartForFemale(Image humanBody, List<Adorner> mainBodyPartAdorners, bool isNemsis35)
        {
            // One local is reused for every call; each value is added to the list right after it
            // is assigned, so the list keeps every adorner even though the local only holds the
            // last one.
            Adorner mainBodyPart;
            // These eight parts are added only in this mode, and they go in first. They therefore
            // sit ahead of all the common parts, starting at the list's previous Count.
            if (isNemsis35)
            {
                // Mirrored pairs share y and size and differ only in x. Here both breasts use y
                // 180.11 and size 40x120, at x 110.2 and x 262.2. Both are listed under the Back
                // view only.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleRightBreast, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(110.2, 180.11), new Size(40, 120), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleLeftBreast, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(262.2, 180.11), new Size(40, 120), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                // The nipple pair is tied to the Front view and uses whole-number coordinates. It
                // sits at y 303 with a 45x45 size, at x 75 and x 301.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleRightNipple, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(75, 303), new Size(45, 45), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleLeftNipple, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(301, 303), new Size(45, 45), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                // The legs are on the Back view with a tall 48x200 size from y 330.11. The two x
                // values, 155.2 and 210.2, are 55 apart, which is wider than the 48 width, so the
                // two rectangles do not overlap.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightLeg, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(155.2, 330.11), new Size(48, 200), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftLeg, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(210.2, 330.11), new Size(48, 200), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                // The knees use the same y, 528.11, as the heel entries added later, but with a
                // taller 30x40 size.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightKnee, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(215, 528.11), new Size(30, 40), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftKnee, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(170, 528.11), new Size(30, 40), false);
                mainBodyPartAdorners.Add(mainBodyPart);
            }

            // From here on, every part is added whatever the value of isNemsis35. The next five
            // entries are given Point(0, 0) and Size(0, 0) rather than a placed rectangle.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightFoot, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftFoot, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The thumb and palm entries follow the same zero point and zero size pattern as the
            // feet above.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightFingerThumb, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftFingerThumb, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightPalmOfHand, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // HeadBack is created twice with the same point but different views and heights. The
            // Front entry is 45x11 and the Back entry is 45x57, so one enum value yields two
            // adorners in the list.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.HeadBack, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(184.2, 69.5), new Size(45, 11), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.HeadBack, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(184.2, 69.5), new Size(45, 57), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The front head column shares x 184.2 and width 45, and its y ranges chain end to
            // start. HeadBack runs 69.5 + 11 = 80.5, where Nose starts. Nose runs 80.5 + 15 =
            // 95.5, where HeadFront starts. HeadFront runs 95.5 + 31 = 126.5, close to the
            // UpperChest y of 126.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.HeadFront, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(184.2, 95.5), new Size(45, 31), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // This is the only call whose last argument varies with the mode, since isNemsis35 is
            // passed straight through. Its y range of 159 + 55 = 214 ends where UpperAbdomenFront
            // begins.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleLowerChest, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(162.2, 159), new Size(94, 55), isNemsis35);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The torso rectangles stack vertically. The upper abdomen runs 214 + 70 = 284, where
            // the lower abdomen starts. The lower abdomen runs 284 + 52 = 336, next to the thigh y
            // of 336.11. UpperAbdomenFront is one of the few calls here whose last argument is a
            // literal true.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.UpperAbdomenFront, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(163.2, 214), new Size(90, 70), true);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LowerAbdomenFront, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(156.2, 284), new Size(100, 52), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // UpperChest is the only part in the method listed under two views. It gets both Front
            // and Back in a single list, so it yields one adorner rather than two.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.UpperChest, new List<HumanBodyView>() { HumanBodyView.Front, HumanBodyView.Back }, new Point(189.2, 126), new Size(37, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The ankle pair is 18x8 at y 520.11, with x values 41 apart (218.2 and 177.2). The
            // heels further down reuse those same two x values.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightAnkle, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(218.2, 520.11), new Size(18, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftAnkle, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(177.2, 520.11), new Size(18, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The right upper arm has the larger x here (256.2 against 127.2). In the Nemsis-only
            // breast and leg pairs above, the right-named entry has the smaller x, so the side
            // cannot be inferred from x alone.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightUpperArm, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(256.2, 159.5), new Size(35, 85), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftUpperArm, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(127.2, 159.5), new Size(35, 85), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The eye entries use y 305.11 at x 301 and x 90.2 with a 22x22 size, on the Front
            // view.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightEye, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(301, 305.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftEye, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(90.2, 305.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The calves are 33x33 at y 410.11. The shins start at 410.11 + 33 = 443.11, directly
            // below them.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightCalf, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(215.2, 410.11), new Size(33, 33), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftCalf, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(165.2, 410.11), new Size(33, 33), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The shin pair is 42x75 and runs from 443.11 to 518.11. That leaves a 2-unit gap
            // above the ankles at 520.11.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightShin, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(215.2, 443.11), new Size(42, 75), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftShin, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(165.2, 443.11), new Size(42, 75), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The thighs are 45x84 starting at 336.11, so they end at 420.11. Their x values are
            // 56 apart (212.2 and 156.2).
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightThigh, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(212.2, 336.11), new Size(45, 84), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftThigh, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(156.2, 336.11), new Size(45, 84), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The earlobe pair is a thin 20x8 at y 297.11, at x 295.2 and x 98.2.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightEarlobe, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(295.2, 297.11), new Size(20, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftEarlobe, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(98.2, 297.11), new Size(20, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // Both lower forearms are 23x68 at y 240.11, at x 275.2 and x 110.2.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightLowerForearm, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(275.2, 240.11), new Size(23, 68), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftLowerForearm, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(110.2, 240.11), new Size(23, 68), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightHeel, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(218.2, 528.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftHeel, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(177.2, 528.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // Nose is the other Front part with a literal true as its last argument. It fills the
            // 15-unit band between the two head rectangles.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.Nose, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(184.2, 80.5), new Size(45, 15), true);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The finger entries are small 8x8 rectangles. The L-prefixed set uses x from 75.2 to
            // 98.2, while the R-prefixed set below uses x from 310.2 to 333.2. Within each set,
            // the tips sit at y 317.11 and the rest between 337.11 and 342.11.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LFingerDistal, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(76.2, 338.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LFingerMiddle, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(82.2, 342.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LFingerProximal, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(90.2, 340.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LFingerThumb, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(98.2, 337.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LFingerTips, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(75.2, 317.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RFingerDistal, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(331.2, 338.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RFingerMiddle, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(326.2, 342.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RFingerProximal, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(317.2, 340.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RFingerThumb, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(310.2, 337.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RFingerTips, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(333.2, 317.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The toe entries are 5x5 each. The L-prefixed toes use x 170.2 to 190.2 and the
            // R-prefixed toes use x 218.2 to 238.2. Their y values sit between 560.11 and 562.11.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LMedialToesDistal, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(170.2, 560.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LMedialToesMiddle, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(174.2, 561.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LMedialToesProximal, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(178.2, 561.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LMedialToesLesser, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(183.2, 562.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LLateralToesHallux, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(190.2, 561.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RMedialToesDistal, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(238.2, 560.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RMedialToesMiddle, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(234.2, 561.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RMedialToesProximal, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(230.2, 561.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RMedialToesLesser, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(224.2, 561.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RLateralToesHallux, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(218.2, 561.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The buttock pair is listed under the Front view and uses the same x values as the
            // upper arms, 127.2 and 256.2, at y 159.11 with a 30x38 size.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.RightButtock, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(127.2, 159.11), new Size(30, 38), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.LeftButtock, new List<HumanBodyView>() { HumanBodyView.Front }, new Point(256.2, 159.11), new Size(30, 38), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // Sacrum and Back are Back-view parts given a literal true as the last argument. Their
            // rectangles overlap: Sacrum covers y 152 to 278, and Back covers y 120.11 to 315.11,
            // both about 96 wide.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.Sacrum, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(160, 152), new Size(96, 126), true);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.Back, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(162.2, 120.11), new Size(96, 195), true);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The elbow pair uses the female-specific enum values, is 22x22 at y 235.11 on the
            // Back view, and sits at x 120.2 and x 275.2.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleRightElbow, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(120.2, 235.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleLeftElbow, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(275.2, 235.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The iliac crest pair is 48x48 at y 287.11, with the same x values as the Nemsis-only
            // legs, 156.2 and 210.2.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleRightIliacCrest, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(156.2, 287.11), new Size(48, 48), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleLeftIliacCrest, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(210.2, 287.11), new Size(48, 48), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // The wrist pair is 27x27 at y 300.11, on the Back view.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleRightWrist, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(90.2, 300.11), new Size(27, 27), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleLeftWrist, new List<HumanBodyView>() { HumanBodyView.Back }, new Point(295.2, 300.11), new Size(27, 27), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // These last two are the only parts assigned to the Hands view. They are large 87x210
            // rectangles at y 203.11, at x 95.2 and x 225.2.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleLowerBack, new List<HumanBodyView>() { HumanBodyView.Hands }, new Point(95.2, 203.11), new Size(87, 210), false);
            mainBodyPartAdorners.Add(mainBodyPart);
            // This is the final append. After it, the list has grown by 63 entries, or by 71 when
            // isNemsis35 is true.
            mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.FemaleUpperBack, new List<HumanBodyView>() { HumanBodyView.Hands }, new Point(225.2, 203.11), new Size(87, 210), false);
            mainBodyPartAdorners.Add(mainBodyPart);
        }

        #endregion Methods
    }
}

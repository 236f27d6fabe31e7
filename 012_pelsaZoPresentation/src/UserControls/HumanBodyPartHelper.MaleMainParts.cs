/*
 * Fills a caller-supplied list with Adorner objects for the male body image, one per region. Each
 * adorner comes from CreateMainBodyPart, which gets the shared image, a HumanBodyPart value, a
 * one-element HumanBodyView list, a Point, a Size and a boolean flag. The list is appended to in a
 * fixed order. The isNemsis35 argument changes both its length and its order: when set, eight
 * extra regions go in ahead of all the others, and the flag is also passed to the LowerThorax
 * region.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Presentation.UserControls
{
    public static partial class HumanBodyPartHelper
    {
        /// <summary>
        /// Appends adorners to mainBodyPartAdorners and never clears or reads it, so calling this
        /// twice on the same list adds every region twice. A null list throws
        /// NullReferenceException at the first Add. Nothing is added if an earlier
        /// CreateMainBodyPart call throws, and anything added before that call stays in the list.
        /// </summary>
        private static void CreateMainBodyPartForMale(Image humanBody, List<Adorner> mainBodyPartAdorners,
            bool isNemsis35)
        {
            // This block runs before the unconditional entries, so with isNemsis35 true the
            // FullFront adorner moves from index 0 to index 8. Code that finds an adorner by its
            // position in the list has to allow for that shift.
            if (isNemsis35)
            {
                // The four lower-arm and lower-leg entries in this block use the Front view with
                // tall boxes (40 by 120, 48 by 200). The internal ones below use the Back view
                // with small boxes.
                Adorner mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftLowerArm,
                    new List<HumanBodyView> { HumanBodyView.Front }, new Point(110.2, 180.11), new Size(40.0, 120.0),
                    false);
                // The same local mainBodyPart is reassigned by the next call, so each Add must
                // come right after its own CreateMainBodyPart. If an Add is skipped, that adorner
                // is lost rather than added later.
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalRightLowerArm,
                    new List<HumanBodyView> { HumanBodyView.Front }, new Point(262.2, 180.11), new Size(40.0, 120.0),
                    false);
                mainBodyPartAdorners.Add(mainBodyPart);
                // The left and right internal lower arms share y 303 and size 55 by 55. Only x
                // differs: 55 for left, 307 for right.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftLowerArm,
                    new List<HumanBodyView> { HumanBodyView.Back }, new Point(55, 303), new Size(55.0, 55.0),
                    false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightLowerArm,
                    new List<HumanBodyView> { HumanBodyView.Back }, new Point(307, 303), new Size(55.0, 55.0),
                    false);
                mainBodyPartAdorners.Add(mainBodyPart);
                // Taking each Size as the extent from its Point, the left lower-leg box runs from
                // x 155.2 to 203.2 and the right one from 210.2 to 258.2, which leaves a 7-unit
                // gap between them.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftLowerLeg,
                    new List<HumanBodyView> { HumanBodyView.Front }, new Point(155.2, 330.11), new Size(48.0, 200.0),
                    false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalRightLowerLeg,
                    new List<HumanBodyView> { HumanBodyView.Front }, new Point(210.2, 330.11), new Size(48.0, 200.0),
                    false);
                mainBodyPartAdorners.Add(mainBodyPart);
                // These two Back boxes start at y 524.11, the same top edge as the
                // InternalRightFoot and InternalLeftFoot entries further down. At x 216 against
                // 217.2, the left one covers nearly the same spot as the right foot box.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftLowerLeg,
                    new List<HumanBodyView> { HumanBodyView.Back }, new Point(216, 524.11), new Size(40.0, 45.0),
                    false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightLowerLeg,
                    new List<HumanBodyView> { HumanBodyView.Back }, new Point(162, 524.11), new Size(40.0, 45.0),
                    false);
                mainBodyPartAdorners.Add(mainBodyPart);
            }

            // FullFront, FullBackside, FullInside, Pelvis and LeftHand all pass Point(0, 0) and
            // Size(0, 0), so any geometry for them has to come from CreateMainBodyPart itself.
            // Zero is a valid Size, but a negative width or height makes the Size constructor
            // throw ArgumentException.
            Adorner adorner = CreateMainBodyPart(humanBody, HumanBodyPart.FullFront,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(0, 0), new Size(0.0, 0.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.FullBackside,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(0, 0), new Size(0.0, 0.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.FullInside,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(0, 0), new Size(0.0, 0.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Pelvis,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(0, 0), new Size(0.0, 0.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.LeftHand,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(0, 0), new Size(0.0, 0.0), false);
            mainBodyPartAdorners.Add(adorner);

            // The Back neck box is 18 high from y 47.5, so it ends at 65.5, which is exactly where
            // UpperBack begins. UpperBack's 15 then ends at 80.5, where LowerBack begins.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Neck,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(180.2, 47.5), new Size(57.0, 18.0), false);
            mainBodyPartAdorners.Add(adorner);

            // Neck is registered a second time, for the Front view, at the same point but 67.5
            // high. 47.5 + 67.5 = 115, the same bottom edge that LowerBack reaches with 80.5 +
            // 34.5, so this one box spans the three stacked Back boxes.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Neck,
                new List<HumanBodyView> { HumanBodyView.Front }, new Point(180.2, 47.5), new Size(57.0, 67.5), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.LowerBack,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(180.2, 80.5), new Size(57.0, 34.5), false);
            mainBodyPartAdorners.Add(adorner);

            // Only this entry forwards isNemsis35 as the final flag; all other entries hard-code
            // it. Its bottom edge, 148.75 + 52.5 = 201.25, is the y where the UpperArm box starts.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.LowerThorax,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(158.3, 148.75), new Size(102.0, 52.5),
                isNemsis35);
            mainBodyPartAdorners.Add(adorner);

            // UpperArm ends at 201.25 + 70.5 = 271.75. Forearm starts at 272, so the chain
            // LowerThorax, UpperArm, Forearm stacks down the Back view with a quarter-unit gap at
            // the second join.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.UpperArm,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(160.8, 201.25), new Size(96.5, 70.5), true);
            mainBodyPartAdorners.Add(adorner);

            // Forearm ends at 272 + 64 = 336. The internal hand boxes start just below, at
            // 336.165.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Forearm,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(158.8, 272), new Size(98.5, 64.0), false);
            mainBodyPartAdorners.Add(adorner);

            // ExternalLeftEar is added twice: for the Back view at (190.8, 117) and for the Front
            // view at (187.8, 104), with the same 40.5 by 30 size. Its two entries can be told
            // apart only by their view and coordinates.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftEar,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(190.8, 117), new Size(40.5, 30.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftEar,
                new List<HumanBodyView> { HumanBodyView.Front }, new Point(187.8, 104), new Size(40.5, 30.0), false);
            mainBodyPartAdorners.Add(adorner);

            // These two 21 by 8 Back boxes start at y 515.11. The internal calf boxes end at
            // 434.11 + 80 = 514.11, so these begin one unit below the calves.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftHand,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(220.2, 515.11), new Size(21.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalRightHand,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(178.2, 515.11), new Size(21.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            // The upper-leg pair shares y 150.75 and a 40 by 93.5 size. The entry named Left sits
            // at x 260.8 and the one named Right at 118.3, so positions come from these literals
            // and not from the Left or Right in each name.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftUpperLeg,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(260.8, 150.75), new Size(40.0, 93.5),
                false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalRightUpperLeg,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(118.3, 150.75), new Size(40.0, 93.5),
                false);
            mainBodyPartAdorners.Add(adorner);

            // Knee and elbow pairs each use square boxes: 30 by 30 for the elbows at y 304.11, and
            // 33 by 33 for the knees at y 400.11.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftElbow,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(307, 304.11), new Size(30.0, 30.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightElbow,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(81.2, 304.11), new Size(30.0, 30.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftKnee,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(222.2, 400.11), new Size(33.0, 33.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightKnee,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(162.2, 400.11), new Size(33.0, 33.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftCalf,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(215.2, 434.11), new Size(42.0, 80.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightCalf,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(159.2, 434.11), new Size(42.0, 80.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            // The hand boxes end at 336.165 + 64 = 400.165. This nearly meets the knee boxes' top
            // at 400.11, continuing the vertical chain that then runs through the calves (434.11
            // to 514.11).
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftHand,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(215.8, 336.165), new Size(44.5, 64.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightHand,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(154.8, 336.165), new Size(44.5, 64.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            // The external knee boxes are 20 by 8, the same flat height as the external hand boxes
            // above, and sit at y 293.11 near the outer edges (x 95.2 and 300.2).
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftKnee,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(300.2, 293.11), new Size(20.0, 8.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalRightKnee,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(95.2, 293.11), new Size(20.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftUpperArm,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(275.2, 230.11), new Size(38.0, 68.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightUpperArm,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(102.2, 230.11), new Size(38.0, 68.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            // The foot boxes run from 524.11 down to 548.11 (24 high). The finger boxes further
            // down start at 559.11, so nothing in this list covers 548.11 to 559.11.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightFoot,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(217.2, 524.11), new Size(27.0, 24.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftFoot,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(172.2, 524.11), new Size(27.0, 24.0), false);
            mainBodyPartAdorners.Add(adorner);

            // UpperBack passes true as its final flag. Only UpperArm, UpperBack, Torso and
            // ArmBackside do that unconditionally, and LowerThorax does when isNemsis35 is set.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.UpperBack,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(181.2, 65.5), new Size(57.0, 15.0), true);
            mainBodyPartAdorners.Add(adorner);

            // The ten 8 by 8 boxes that follow form two clusters. The left-named ones sit between
            // x 53.2 and 80.2 and the right-named ones between x 327.2 and 350.2, all within y
            // 317.11 to 349.11.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftShoulder,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(53.2, 342.11), new Size(8.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftArmpit,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(60.2, 346.11), new Size(8.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftLateralUpperArm,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(69.2, 349.11), new Size(8.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftLateralElbow,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(80.2, 344.11), new Size(8.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftLowerBack,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(58.2, 319.11), new Size(8.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightShoulder,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(350.2, 340.11), new Size(8.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightArmpit,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(345.2, 345.11), new Size(8.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightLateralUpperArm,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(337.2, 346.11), new Size(8.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightLateralElbow,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(327.2, 343.11), new Size(8.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightLowerBack,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(346.2, 317.11), new Size(8.0, 8.0), false);
            mainBodyPartAdorners.Add(adorner);

            // The ten finger entries use 5 by 5 boxes. On each side, y steps from 559.11 to 562.11
            // as x moves away from the first entry: the left-named ones from x 162.2 upward, the
            // right-named ones from x 250.2 downward.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftCar,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(162.2, 559.11), new Size(5.0, 5.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftIndex,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(167.2, 560.11), new Size(5.0, 5.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftMiddle,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(172.2, 561.11), new Size(5.0, 5.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftRing,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(178.2, 562.11), new Size(5.0, 5.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalLeftLittle,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(185.2, 562.11), new Size(5.0, 5.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightCar,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(250.2, 559.11), new Size(5.0, 5.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightIndex,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(245.2, 560.11), new Size(5.0, 5.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightMiddle,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(240.2, 561.11), new Size(5.0, 5.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightRing,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(234.2, 562.11), new Size(5.0, 5.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.InternalRightLittle,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(226.2, 562.11), new Size(5.0, 5.0), false);
            mainBodyPartAdorners.Add(adorner);

            // ExternalLeftShin at (118.2, 150.11) sits almost on top of ExternalRightUpperLeg at
            // (118.3, 150.75). They have the same 40 width, so the two Back boxes overlap over
            // most of the shin's 45-unit height.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftShin,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(118.2, 150.11), new Size(40.0, 45.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalRightShin,
                new List<HumanBodyView> { HumanBodyView.Back }, new Point(260.2, 150.11), new Size(40.0, 45.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            // Torso and ArmBackside are the large Front boxes. Torso covers 158 to 255 across and
            // 141 to 269 down. ArmBackside covers 158 to 256 across and 96 to 321 down, so it
            // contains nearly all of Torso.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Torso,
                new List<HumanBodyView> { HumanBodyView.Front }, new Point(158, 141), new Size(97.0, 128.0), true);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ArmBackside,
                new List<HumanBodyView> { HumanBodyView.Front }, new Point(158, 96), new Size(98.0, 225.0), true);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftElbow,
                new List<HumanBodyView> { HumanBodyView.Front }, new Point(120.2, 234.11), new Size(23.0, 23.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalRightElbow,
                new List<HumanBodyView> { HumanBodyView.Front }, new Point(272.2, 234.11), new Size(23.0, 23.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            // ElbowBackside and RightElbowBackside are adjacent 48 by 48 squares: the first spans
            // x 160.2 to 208.2 and the second starts at 208.2.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ElbowBackside,
                new List<HumanBodyView> { HumanBodyView.Front }, new Point(160.2, 277.11), new Size(48.0, 48.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.RightElbowBackside,
                new List<HumanBodyView> { HumanBodyView.Front }, new Point(208.2, 277.11), new Size(48.0, 48.0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalRightUpperArm,
                new List<HumanBodyView> { HumanBodyView.Front }, new Point(303.2, 305.11), new Size(27.0, 27.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftUpperArm,
                new List<HumanBodyView> { HumanBodyView.Front }, new Point(90.2, 305.11), new Size(27.0, 27.0), false);
            mainBodyPartAdorners.Add(adorner);

            // These last two entries are the only ones using the Right view, each with a 94 by 210
            // box from y 197.11. They are appended last, so they are the final two elements of the
            // list whatever isNemsis35 is.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalLeftInnerUpperLeg,
                new List<HumanBodyView> { HumanBodyView.Right }, new Point(92.2, 197.11), new Size(94.0, 210.0),
                false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ExternalRightInnerUpperLeg,
                new List<HumanBodyView> { HumanBodyView.Right }, new Point(232.2, 197.11), new Size(94.0, 210.0),
                false);
            mainBodyPartAdorners.Add(adorner);
        }
    }
}

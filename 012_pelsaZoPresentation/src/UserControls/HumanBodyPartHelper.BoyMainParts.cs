/*
 * Builds the adorners for the boy body map by appending one entry per body part to a list the
 * caller passes in. Each entry comes from CreateMainBodyPart, which receives the image, a part, a
 * one-element view list, a Point, a Size and a flag. The method keeps no state of its own and
 * never clears the list. It only appends, in call order, after whatever the list already holds: 64
 * entries, or 72 when isNemsis35 is true. Every position and size is a literal constant, so moving
 * an area on the map means editing the numbers here.
 */
using pelsaZo.Application.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace pelsaZo.Presentation.UserControls
{
    public static partial class HumanBodyPartHelper
    {
        /// <summary>
        /// In this application, the main body map image for boy is divided into two parts. 
        /// One for front and one for back, some body part for nemsis 3.5 use looks different with this body map.
        /// So we need following differnet code for turning on body part and makeing adorners.
        /// </summary>
        private static void CreateMainBodyPartForBoy(System.Windows.Controls.Image humanBody, List<Adorner> mainBodyPartAdorners, bool isNemsis35)
        {
            // Nemsis 3.5 use additional body part
            if (isNemsis35)
            {
                // Only when isNemsis35 is true are these eight entries created. Because this block
                // runs before the shared calls, its entries sit ahead of the shared ones in the
                // list. Every call in this block passes false as the last argument. The two thigh
                // entries share y 180.11 and a 70 by 110 size, and differ only in x: 90.2 for left
                // and 262.2 for right.
                var mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.L_FemurThigh, new List<HumanBodyView> { HumanBodyView.Back }, new Point(90.2, 180.11), new Size(70, 110), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.R_FemurThigh, new List<HumanBodyView> { HumanBodyView.Back }, new Point(262.2, 180.11), new Size(70, 110), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                // Both head entries here pass the Front view, not Back. They sit at x 39 and
                // 325.2, with the same y 288 and the same 55 by 55 size.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.Head_Back_Left, new List<HumanBodyView> { HumanBodyView.Front }, new Point(39, 288), new Size(55, 55), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.Head_Back_Right, new List<HumanBodyView> { HumanBodyView.Front }, new Point(325.2, 288), new Size(55, 55), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                // The two leg entries use the Back view with y 330.11 and a 48 by 200 size. Left
                // is at x 155.2 and right at x 210.2.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.L_Leg_Back, new List<HumanBodyView> { HumanBodyView.Back }, new Point(155.2, 330.11), new Size(48, 200), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.R_Leg_Back, new List<HumanBodyView> { HumanBodyView.Back }, new Point(210.2, 330.11), new Size(48, 200), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                // As with the shared foot and toe entries below, the left entry gets the larger x
                // here: 221 for left against 160 for right. Both pass the Front view.
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.Feet_Left_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(221, 528.11), new Size(31, 40), false);
                mainBodyPartAdorners.Add(mainBodyPart);
                mainBodyPart = CreateMainBodyPart(humanBody, HumanBodyPart.Feet_Right_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(160, 528.11), new Size(31, 40), false);
                mainBodyPartAdorners.Add(mainBodyPart);
            }


            // Generic_Left, Generic_Right, EndMark and both gender entries are the only calls that
            // pass a zero Point and a zero Size. They are still created and appended, so they
            // count toward the list like any other entry.
            var adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Generic_Left, new List<HumanBodyView> { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(adorner);
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Generic_Right, new List<HumanBodyView> { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.EndMark, new List<HumanBodyView> { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(adorner);
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Generic_Gender_Male, new List<HumanBodyView> { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Generic_Gender_Male_Caret, new List<HumanBodyView> { HumanBodyView.Front }, new Point(0, 0), new Size(0, 0), false);
            mainBodyPartAdorners.Add(adorner);

            // Mouth_Front is created twice, once for each view, so the same part becomes two
            // separate adorners. Both use the Point 173.2, 56.5, but the height is 24.61 for Front
            // and 70 for Back.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Mouth_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(173.2, 56.5), new Size(66, 24.61), false);
            mainBodyPartAdorners.Add(adorner);
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Mouth_Front, new List<HumanBodyView> { HumanBodyView.Back }, new Point(173.2, 56.5), new Size(66, 70), false);
            mainBodyPartAdorners.Add(adorner);

            // Ear_Front starts at y 96.11. That equals the Ear_Back entry further down: 81.11 plus
            // its height of 15.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Ear_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(173.2, 96.11), new Size(66, 25), false);
            mainBodyPartAdorners.Add(adorner);

            // The last argument here is isNemsis35 itself, which makes this the only shared call
            // whose flag follows the version. Chest_Front, Ear_Back,
            // ShoulderShoulderBladeArmpit_Back and Chest_Back pass true, and every other shared
            // call passes false.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ShoulderShoulderBladeArmpit_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(162.2, 160.5), new Size(93, 49), isNemsis35);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Chest_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(163.2, 210.5), new Size(90, 70), true);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Abdomen_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(158.2, 282), new Size(94, 50), false);
            mainBodyPartAdorners.Add(adorner);

            // Neck_Front is added once for each view with the same 37 by 28 size. The Back entry
            // is moved from 188.5, 127 to 190.5, 125, which is 2 along x and minus 2 along y.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Neck_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(188.5, 127), new Size(37, 28), false);
            mainBodyPartAdorners.Add(adorner);
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Neck_Front, new List<HumanBodyView> { HumanBodyView.Back }, new Point(190.5, 125), new Size(37, 28), false);
            mainBodyPartAdorners.Add(adorner);

            // The front feet share y 520.11 and a 21 by 8 size, with left at x 220.2 and right at
            // x 170.2. The toe entries below sit 8 lower, at y 528.11, with x 218.2 and 163.2.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.L_Foot_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(220.2, 520.11), new Size(21, 8), false);
            mainBodyPartAdorners.Add(adorner);
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.R_Foot_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(170.2, 520.11), new Size(21, 8), false);
            mainBodyPartAdorners.Add(adorner);

            // R_Quad_Thigh_Front is at x 256.2 and L_Quad_Thigh_Front at x 127.2, both 30 by 87.
            // The QuadThigh_Back pair further down swaps these x values: R is at 127.2 and L at
            // 256.2. Those back entries are only 37 high and still pass the Front view.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.R_Quad_Thigh_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(256.2, 160.5), new Size(30, 87), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.L_Quad_Thigh_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(127.2, 160.5), new Size(30, 87), false);
            mainBodyPartAdorners.Add(adorner);

            // Both front forearms are 30 by 30 at y 290.11. Left is at x 325.2 and right at x
            // 55.2.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.L_Forearm_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(325.2, 290.11), new Size(30, 30), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.R_Forearm_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(55.2, 290.11), new Size(30, 30), false);
            mainBodyPartAdorners.Add(adorner);

            // The hands sit at y 400.11 and are 33 high. The front legs below start at y 433.11,
            // which is 400.11 plus that height of 33.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.R_Hand_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(216.2, 400.11), new Size(33, 33), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.L_Hand_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(162.2, 400.11), new Size(33, 33), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.L_LegFront, new List<HumanBodyView> { HumanBodyView.Front }, new Point(216.2, 433.11), new Size(38, 87), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.R_LegFront, new List<HumanBodyView> { HumanBodyView.Front }, new Point(162.2, 433.11), new Size(38, 87), false);
            mainBodyPartAdorners.Add(adorner);

            // The calves start at y 332.11 and are 68 high. 332.11 plus 68 gives 400.11, the same
            // y as the hands.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.L_Calf_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(213.2, 332.11), new Size(42, 68), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.R_Calf_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(157.2, 332.11), new Size(42, 68), false);
            mainBodyPartAdorners.Add(adorner);

            // These two side feet entries use the Front view with a 20 by 8 size and the same y
            // 285.11. Right is at x 315.2 and left at x 72.2.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Feet_Right_R_Side_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(315.2, 285.11), new Size(20, 8), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Feet_Left_L_Side_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(72.2, 285.11), new Size(20, 8), false);
            mainBodyPartAdorners.Add(adorner);

            // Head_Front_Left is at x 285.2 and Head_Front_Right at x 85.2. Both use y 225.11 and
            // a 42 by 64 size.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Head_Front_Left, new List<HumanBodyView> { HumanBodyView.Front }, new Point(285.2, 225.11), new Size(42, 64), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Head_Front_Right, new List<HumanBodyView> { HumanBodyView.Front }, new Point(85.2, 225.11), new Size(42, 64), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.L_Toes_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(218.2, 528.11), new Size(27, 22), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.R_Toes_Front, new List<HumanBodyView> { HumanBodyView.Front }, new Point(163.2, 528.11), new Size(27, 22), false);
            mainBodyPartAdorners.Add(adorner);

            // Ear_Back passes the Front view and true as the last argument. Its Point is 173.2,
            // 81.11, the same x as the mouth and Ear_Front entries.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Ear_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(173.2, 81.11), new Size(66, 15), true);
            mainBodyPartAdorners.Add(adorner);

            // This run and the next eight calls create 8 by 8 entries, all under the Front view.
            // Five of them are on the low-x side, at x 39.2 to 68.2, and five on the high-x side,
            // at x 342.2 to 368.2. Their y values fall between 300.11 and 335.11.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.LowerLeg_Left_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(42.2, 326.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.LowerLeg_Left_L_Side_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(48.2, 332.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Foot_L_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(57.2, 332.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Foot_L_L_Side_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(68.2, 328.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Chest_Upper_Back_Left, new List<HumanBodyView> { HumanBodyView.Front }, new Point(39.2, 300.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.LowerLeg_Right_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(368.2, 326.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.LowerLeg_Right_R_Side_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(360.2, 334.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Foot_R_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(352.2, 335.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Foot_R_R_Side_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(342.2, 332.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Chest_Upper_Back_Right, new List<HumanBodyView> { HumanBodyView.Front }, new Point(367.2, 302.11), new Size(8, 8), false);
            mainBodyPartAdorners.Add(adorner);

            // Ten 5 by 5 toe entries follow, all under the Front view. Numbers 10 to 6 run x
            // 157.2, 160.2, 165.2, 169.2, 176.2. Numbers 5 to 1 run x 250.2, 247.2, 242.2, 238.2,
            // 230.2. Both runs step y through 557.11, 559.11, 560.11, 561.11 and 562.11, so number
            // 10 and number 5 share y 557.11.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Toes_L_Back_10, new List<HumanBodyView> { HumanBodyView.Front }, new Point(157.2, 557.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Toes_L_Back_9, new List<HumanBodyView> { HumanBodyView.Front }, new Point(160.2, 559.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Toes_L_Back_8, new List<HumanBodyView> { HumanBodyView.Front }, new Point(165.2, 560.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Toes_L_Back_7, new List<HumanBodyView> { HumanBodyView.Front }, new Point(169.2, 561.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Toes_L_Back_6, new List<HumanBodyView> { HumanBodyView.Front }, new Point(176.2, 562.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Toes_L_Back_5, new List<HumanBodyView> { HumanBodyView.Front }, new Point(250.2, 557.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Toes_L_Back_4, new List<HumanBodyView> { HumanBodyView.Front }, new Point(247.2, 559.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Toes_L_Back_3, new List<HumanBodyView> { HumanBodyView.Front }, new Point(242.2, 560.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Toes_L_Back_2, new List<HumanBodyView> { HumanBodyView.Front }, new Point(238.2, 561.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Toes_L_Back_1, new List<HumanBodyView> { HumanBodyView.Front }, new Point(230.2, 562.11), new Size(5, 5), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.R_QuadThigh_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(127.2, 160.11), new Size(30, 37), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.L_QuadThigh_Back, new List<HumanBodyView> { HumanBodyView.Front }, new Point(256.2, 160.11), new Size(30, 37), false);
            mainBodyPartAdorners.Add(adorner);

            // The shared entries that use the Back view begin here.
            // ShoulderShoulderBladeArmpit_Back, at 162, 156 and 97 by 125, and Chest_Back, at
            // 162.2, 120.11 and 96 by 190, both pass true. They use nearly the same x and width.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.ShoulderShoulderBladeArmpit_Back, new List<HumanBodyView> { HumanBodyView.Back }, new Point(162, 156), new Size(97, 125), true);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Chest_Back, new List<HumanBodyView> { HumanBodyView.Back }, new Point(162.2, 120.11), new Size(96, 190), true);
            mainBodyPartAdorners.Add(adorner);

            // The elbows are 22 by 22 at y 230.11. Left is at x 117.2 and right at x 282.2.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.L_Elbow_Back, new List<HumanBodyView> { HumanBodyView.Back }, new Point(117.2, 230.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.R_Elbow_Back, new List<HumanBodyView> { HumanBodyView.Back }, new Point(282.2, 230.11), new Size(22, 22), false);
            mainBodyPartAdorners.Add(adorner);

            // The glutes are 48 by 48 at y 282.11. Right is at x 160.2 and left at x 210.2, the
            // same x values as the back leg entries used for Nemsis 3.5.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Glutes_R_Back, new List<HumanBodyView> { HumanBodyView.Back }, new Point(160.2, 282.11), new Size(48, 48), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Glutes_L_Back, new List<HumanBodyView> { HumanBodyView.Back }, new Point(210.2, 282.11), new Size(48, 48), false);
            mainBodyPartAdorners.Add(adorner);

            // The back forearms are 27 by 27 at y 288.11. Right is at x 325.2 and left at x 63.2.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.R_Forearm_Back, new List<HumanBodyView> { HumanBodyView.Back }, new Point(325.2, 288.11), new Size(27, 27), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.L_Forearm_Back, new List<HumanBodyView> { HumanBodyView.Back }, new Point(63.2, 288.11), new Size(27, 27), false);
            mainBodyPartAdorners.Add(adorner);

            // The two hip entries are the only ones that pass the BackHips view. They share y
            // 224.11 and a 69 by 165 size, and differ only in x: 95.2 and 240.2. Being the last
            // calls, they end up at the tail of the list.
            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Hips_Back_Pelvis, new List<HumanBodyView> { HumanBodyView.BackHips }, new Point(95.2, 224.11), new Size(69, 165), false);
            mainBodyPartAdorners.Add(adorner);

            adorner = CreateMainBodyPart(humanBody, HumanBodyPart.Hips_Back_Pelvis_2, new List<HumanBodyView> { HumanBodyView.BackHips }, new Point(240.2, 224.11), new Size(69, 165), false);
            mainBodyPartAdorners.Add(adorner);
        }
    }
}

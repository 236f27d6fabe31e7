/*
 * Places clickable sub-region adorners over a boy body image for the head, eyes, limbs and torso,
 * appending each result of CreateSubBodyPart to a list the caller supplies. Each region is a body
 * part, the views it belongs to, a top-left point and a size in the image's coordinate space. A
 * fixed base set is always added. When isNemsis35 is true, extra head, neck, chest and abdomen
 * regions follow. Three back-view chest regions are added only when a datapoint read from the
 * shared Tables store equals 1.
 */
using pelsaZo.Application;
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework.Dynamic.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace pelsaZo.Presentation.UserControls
{
    public static partial class HumanBodyPartHelper
    {
        /// <summary>
        /// Appends to subBodyPartAdorners without clearing it, so calling twice with the same list
        /// adds every region again. Entries land in call order, and several regions overlap by
        /// design, such as EAR covering the jaw and chin grid, or TORSO_BACK covering the limb
        /// columns.
        /// </summary>
        private static void CreateSubBodyPartsForBoy(Image humanBody, List<Adorner> subBodyPartAdorners, bool isNemsis35)
        {
            // Kept as an int, so the later comparison with a decimal? is a lifted equality: a null
            // datapoint compares unequal and the guarded regions are skipped.
            var expectedIntrathoracic = 1;

            #region Head & Neck

            // The jaw and chin regions form a 2x2 grid of 45x35 cells, with columns at x 163 and
            // 208 and rows at y 210 and 245. For example, UPPER_CHIN spans 163–208 by 210–245.
            var adorner = CreateSubBodyPart(humanBody, HumanBodyPart.UPPER_JAW, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(208, 210), new Size(45, 35));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LOWER_CHIN, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(208, 245), new Size(45, 35));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.UPPER_CHIN, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(163, 210), new Size(45, 35));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LOWER_JAW, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(163, 245), new Size(45, 35));
            subBodyPartAdorners.Add(adorner);

            // NOSE and MOUTH start at x 185, halfway between the two grid columns, so each
            // straddles the cells of its row.
            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.NOSE, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(185, 210), new Size(45, 35));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.MOUTH, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(185, 245), new Size(45, 35));
            subBodyPartAdorners.Add(adorner);

            // This region is twice the cell size (90x70) from about the grid's origin, so it spans
            // x 163.2–253.2 and y 210.5–280.5 and sits over all four jaw and chin cells.
            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.EAR, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(163.2, 210.5), new Size(90, 70));
            subBodyPartAdorners.Add(adorner);

            #endregion

            // The LEFT_* column is 15 wide at x 202.5, and its pieces stack without gaps:
            // 120+38=158, 158+76=234, 234+38=272. Changing one height means shifting every y below
            // it.
            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LEFT_SHOULDER, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(202.5, 120), new Size(15, 38));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LEFT_ARM, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(202.5, 158), new Size(15, 76));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LEFT_HAND, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(202.5, 234), new Size(15, 38));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LEFT_LEG, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(202.5, 272), new Size(15, 38));
            subBodyPartAdorners.Add(adorner);

            // The two eye boxes share y 81.11 and abut at x 206.2 (173.2+33). EYES then spans
            // both, 173.2+66=239.2.
            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LEFT_EYE, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(173.2, 81.11), new Size(33, 15));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RIGHT_EYE, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(206.2, 81.11), new Size(33, 15));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.EYES, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(173.2, 81.11), new Size(66, 15));
            subBodyPartAdorners.Add(adorner);

            // The RIGHT_* column runs from x 162 with width 40.5, ending at 202.5 exactly where
            // the LEFT_* column begins. It reuses the same y offsets and heights as that column.
            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RIGHT_SHOULDER, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(162, 120), new Size(40.5, 38));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RIGHT_ARM, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(162, 158), new Size(40.5, 76));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RIGHT_HAND, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(162, 234), new Size(40.5, 38));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RIGHT_LEG, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(162, 272), new Size(40.5, 38));
            subBodyPartAdorners.Add(adorner);

            // The *_ALT column starts at 217.5, which is 202.5+15, right after the LEFT_* column.
            // It repeats the same vertical stacking.
            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RIGHT_SHOULDER_ALT, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(217.5, 120), new Size(40.5, 38));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.TORSO_BACK_ALT, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(217.5, 158), new Size(40.5, 76));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LEFT_HAND_ALT, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(217.5, 234), new Size(40.5, 38));
            subBodyPartAdorners.Add(adorner);

            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LEFT_LEG_ALT, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(217.5, 272), new Size(40.5, 38));
            subBodyPartAdorners.Add(adorner);

            // TORSO_BACK spans x 162–259 and y 156–281, covering nearly all three limb columns. It
            // is added last among the base back-view regions.
            adorner = CreateSubBodyPart(humanBody, HumanBodyPart.TORSO_BACK, new List<HumanBodyView> { HumanBodyView.BACK },
                    new Point(162, 156), new Size(97, 125));
            subBodyPartAdorners.Add(adorner);

            // Everything below adds to the base set and never replaces it. With the flag false,
            // the list holds only the regions above.
            if (isNemsis35)
            {
                // Head & Neck

                adorner = CreateSubBodyPart(humanBody, HumanBodyPart.MAXILLA_R, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(208, 160.5), new Size(46.5, 49));
                subBodyPartAdorners.Add(adorner);

                adorner = CreateSubBodyPart(humanBody, HumanBodyPart.MAXILLA_L, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(162.2, 160.5), new Size(46.5, 49));
                subBodyPartAdorners.Add(adorner);

                // The ear strips are 20x90 and placed at the outer edges, 243–263 and 150–170,
                // outside the neck box.
                adorner = CreateSubBodyPart(humanBody, HumanBodyPart.EAR_R, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(243, 160.5), new Size(20, 90));
                subBodyPartAdorners.Add(adorner);

                adorner = CreateSubBodyPart(humanBody, HumanBodyPart.EAR_L, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(150, 160.5), new Size(20, 90));
                subBodyPartAdorners.Add(adorner);

                adorner = CreateSubBodyPart(humanBody, HumanBodyPart.MOUTH_ORAL, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(185, 160.5), new Size(41.5, 45));
                subBodyPartAdorners.Add(adorner);

                adorner = CreateSubBodyPart(humanBody, HumanBodyPart.NECK, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(162.2, 160.5), new Size(93, 49));
                subBodyPartAdorners.Add(adorner);

                // Chest and Abdomen

                adorner = CreateSubBodyPart(humanBody, HumanBodyPart.THORAX, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(207, 195), new Size(41.5, 45));
                subBodyPartAdorners.Add(adorner);

                adorner = CreateSubBodyPart(humanBody, HumanBodyPart.INTERTHORACIC_R, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(163, 195), new Size(41.5, 45));
                subBodyPartAdorners.Add(adorner);

                adorner = CreateSubBodyPart(humanBody, HumanBodyPart.INTERTHORACIC_L, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(187, 195), new Size(41.5, 45));
                subBodyPartAdorners.Add(adorner);

                // ABDOMEN starts at the same point as INTERTHORACIC_R and spans 85x52.5, which
                // reaches x 248 and covers all three chest cells.
                adorner = CreateSubBodyPart(humanBody, HumanBodyPart.ABDOMEN, new List<HumanBodyView> { HumanBodyView.FRONT },
                    new Point(163, 195), new Size(85, 52.5));
                subBodyPartAdorners.Add(adorner);

                // The datapoint is read on every call, so the same flag can yield a different set
                // of regions depending on what the table holds at that moment.
                if (Tables.GetValue<DynamicModel>(TableStringDeclarations.TB_DATAPOINTS).GetValue<decimal?>(ColumnStringDeclarations.DP_INTRATHORACIC) == expectedIntrathoracic)
                {
                    // These three regions are tagged BACK while the other chest regions are FRONT.
                    adorner = CreateSubBodyPart(humanBody, HumanBodyPart.INTRATHORACIC, new List<HumanBodyView> { HumanBodyView.BACK },
                        new Point(198, 150), new Size(20, 45));
                    subBodyPartAdorners.Add(adorner);

                    // The INTERTHORACIC cell ends at 158+41.5=199.5, overlapping INTRATHORACIC at
                    // 198–218, which in turn overlaps INTERTHORACIC_R_BACK from 214.5.
                    adorner = CreateSubBodyPart(humanBody, HumanBodyPart.INTERTHORACIC, new List<HumanBodyView> { HumanBodyView.BACK},
                        new Point(158, 150), new Size(41.5, 45));
                    subBodyPartAdorners.Add(adorner);

                    adorner = CreateSubBodyPart(humanBody, HumanBodyPart.INTERTHORACIC_R_BACK, new List<HumanBodyView> { HumanBodyView.BACK },
                        new Point(214.5, 150), new Size(41.5, 45));
                    subBodyPartAdorners.Add(adorner);
                }
            }
        }
    }
}

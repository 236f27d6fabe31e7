/*
 * Builds the rectangular hit-area adorners laid over a human body image. CreateSubBodyParts picks
 * a fixed layout by body type and fills a new list in a set order. The infant layout places
 * rectangles at hard-coded pixel positions, each tagged with the views it belongs to. Extra
 * regions are added only for NEMSIS 3.5, and three more only when the data-point table's
 * intrathoracic value equals 1. CreateMainBodyPart tags one rectangle with its display name and a
 * sub-part flag.
 */
using pelsaZo.Application;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Adorners;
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
        /// Builds a single rectangle adorner for a main body part and returns it typed as the WPF
        /// base Adorner, so it fits in the same lists as the sub-part adorners.
        /// </summary>
        private static Adorner CreateMainBodyPart(Image humanBody, HumanBodyPart bodyPart, List<HumanBodyView> belongsTo, Point startLocation, Size size, bool hasSubBodyPart)
        {
            // The rectangle is anchored at startLocation on the image with the given size, and it
            // carries the views listed in belongsTo.
            var adorner = new RectangleAdorner(humanBody, bodyPart, belongsTo, startLocation, size);
            // The name and sub-part flag are set through the IAdorner interface rather than on the
            // concrete RectangleAdorner.
            IAdorner iAdorner = adorner;
            // The display name is looked up in BodyPartNames by the enum member's name. For
            // example, a value of RightFoot uses the key "RightFoot".
            iAdorner.BodyPartName = BodyPartNames[bodyPart.ToString()];
            iAdorner.HasSubBodyPart = hasSubBodyPart;
            return adorner;
        }

        /// <summary>
        /// Returns a new list on every call. Any body type without a case below returns an empty
        /// list. The bodyView argument is not read here, so each layout is built from its own fixed
        /// view tags.
        /// </summary>
        public static List<Adorner> CreateSubBodyParts(Image humanBody, HumanBodyType bodyType, HumanBodyView bodyView, bool isNemsis35)
        {
            // Each helper below appends to this list in place. Callers get the adorners in the
            // order they were added.
            var subBodyPartAdorners = new List<Adorner>();
            switch (bodyType)
            {
                case HumanBodyType.Male:
                    CreateSubBodyPartsForMale(humanBody, subBodyPartAdorners, isNemsis35);
                    break;
                case HumanBodyType.Female:
                    CreateSubBodyPartsForFemale(humanBody, subBodyPartAdorners, isNemsis35);
                    break;
                case HumanBodyType.Boy:
                    CreateSubBodyPartsForBoy(humanBody, subBodyPartAdorners, isNemsis35);
                    break;
                case HumanBodyType.Girl:
                    // Girl is routed to the infant layout rather than to a Girl-specific method.
                    CreateSubBodyPartsForInfant(humanBody, subBodyPartAdorners, isNemsis35);
                    break;
            }

            return subBodyPartAdorners;
        }

        /// <summary>
        /// Lays out the infant regions as pixel rectangles, with the image's top-left corner as
        /// origin. Adjacent rectangles share edges, and some larger regions overlap the smaller
        /// ones they enclose.
        /// </summary>
        private static void CreateSubBodyPartsForInfant(Image humanBody, List<Adorner> subBodyPartAdorners, bool isNemsis35)
        {
            // Feet and ankles form a 2×2 grid of 45×34 cells. The right column spans x 209–254 and
            // the left column spans x 164–209, so the two columns meet at x 209.
            var rightFoot = CreateSubBodyPart(humanBody, HumanBodyPart.RightFoot, new List<HumanBodyView> { HumanBodyView.Anterior },
                   new Point(209, 280), new Size(45.0, 34.0));
            subBodyPartAdorners.Add(rightFoot);

            // The ankle sits directly below the foot: 280 + 34 = 314. The ankle therefore spans y
            // 314–348.
            var rightAnkle = CreateSubBodyPart(humanBody, HumanBodyPart.RightAnkle, new List<HumanBodyView> { HumanBodyView.Anterior },
                                 new Point(209, 314), new Size(45.0, 34.0));
            subBodyPartAdorners.Add(rightAnkle);

            var leftFoot = CreateSubBodyPart(humanBody, HumanBodyPart.LeftFoot, new List<HumanBodyView> { HumanBodyView.Anterior },
                               new Point(164, 280), new Size(45.0, 34.0));
            subBodyPartAdorners.Add(leftFoot);

            var leftAnkle = CreateSubBodyPart(humanBody, HumanBodyPart.LeftAnkle, new List<HumanBodyView> { HumanBodyView.Anterior },
                                new Point(164, 314), new Size(45.0, 34.0));
            subBodyPartAdorners.Add(leftAnkle);

            // The 45×17 band at y 331 ends at y 348, which is the same bottom edge as the ankle
            // cells. The band is centred on x 186–231, across the join between the two columns.
            var chest = CreateSubBodyPart(humanBody, HumanBodyPart.InfantMidSagittalChestAbdoman, new List<HumanBodyView> { HumanBodyView.Anterior },
                                new Point(186, 331), new Size(45.0, 17.0));
            subBodyPartAdorners.Add(chest);

            // This band spans y 297–314, so it ends exactly where the ankle row begins.
            var abdomanButt = CreateSubBodyPart(humanBody, HumanBodyPart.InfantSacrum, new List<HumanBodyView> { HumanBodyView.Anterior },
                                new Point(186.0, 297.0), new Size(45.0, 17.0));
            subBodyPartAdorners.Add(abdomanButt);

            // This rectangle spans x 164.2–254.2 and y 280.5–348.5. It covers almost the whole
            // foot/ankle grid, so it overlaps all six regions added above.
            var leftBody = CreateSubBodyPart(humanBody, HumanBodyPart.LeftInfantAnterioaxillaryLine, new List<HumanBodyView> { HumanBodyView.Anterior },
                                           new Point(164.2, 280.5), new Size(90, 68));
            subBodyPartAdorners.Add(leftBody);

            // The posterior middle column is 15 wide, at x 203.5–218.5. Its rows are stacked
            // without gaps: 214 + 37 = 251, 251 + 74 = 325, 325 + 37 = 362, and the last row ends
            // at 399.
            var leftUpperAnterolateralThigh = CreateSubBodyPart(humanBody, HumanBodyPart.LeftInfantSuperolateralThigh, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                                new Point(203.5, 214), new Size(15, 37));
            subBodyPartAdorners.Add(leftUpperAnterolateralThigh);

            var leftLowerAnterolateralThigh = CreateSubBodyPart(humanBody, HumanBodyPart.LeftInfantLowerMedialThigh, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                                new Point(203.5, 251), new Size(15, 74));
            subBodyPartAdorners.Add(leftLowerAnterolateralThigh);

            var leftUpperPosteriolateralThigh = CreateSubBodyPart(humanBody, HumanBodyPart.LeftInfantSuperomedialThigh, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                                new Point(203.5, 325), new Size(15, 37));
            subBodyPartAdorners.Add(leftUpperPosteriolateralThigh);

            var leftLowerPosteriolateralThigh = CreateSubBodyPart(humanBody, HumanBodyPart.RightInfantSuperomedialThigh, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                                   new Point(203.5, 362), new Size(15, 37));
            subBodyPartAdorners.Add(leftLowerPosteriolateralThigh);

            // The anterior horizontal bands are 15 tall at y 170.11. The first spans x 164.2–206.2
            // and the next starts at 206.2, so the two 42-wide bands abut.
            var rightUpperAnterolateralThigh = CreateSubBodyPart(humanBody, HumanBodyPart.RightInfantSuperolateralThigh, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                                   new Point(164.2, 170.11), new Size(42, 15));
            subBodyPartAdorners.Add(rightUpperAnterolateralThigh);

            var rightLowerAnterolateralThigh = CreateSubBodyPart(humanBody, HumanBodyPart.RightInfantLowerMedialThigh, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                                   new Point(206.2, 170.11), new Size(42, 15));
            subBodyPartAdorners.Add(rightLowerAnterolateralThigh);


            // This 84-wide band covers the combined span of the two bands above, x 164.2–248.2, so
            // it overlaps both.
            var rightUpperPosteriolateralThigh = CreateSubBodyPart(humanBody, HumanBodyPart.RightInfantLowerLateralThigh, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                                   new Point(164.2, 170.11), new Size(84, 15));
            subBodyPartAdorners.Add(rightUpperPosteriolateralThigh);

            // The left posterior column is 37.5 wide, at x 166–203.5, which puts its right edge on
            // the middle column's left edge. Its rows use the same y breaks as the middle column:
            // 214, 251, 325 and 362.
            var leftLowerExtremeties = CreateSubBodyPart(humanBody, HumanBodyPart.LeftInfantLowerExtremity, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                  new Point(166, 214), new Size(37.5, 37));
            subBodyPartAdorners.Add(leftLowerExtremeties);

            var leftFlank = CreateSubBodyPart(humanBody, HumanBodyPart.LeftInfantPosterioaxillaryLine, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                  new Point(166, 251), new Size(37.5, 74));
            subBodyPartAdorners.Add(leftFlank);

            var leftButt = CreateSubBodyPart(humanBody, HumanBodyPart.LeftInfantButtock, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                  new Point(166, 325), new Size(37.5, 37));
            subBodyPartAdorners.Add(leftButt);

            var leftUpperExtremity = CreateSubBodyPart(humanBody, HumanBodyPart.LeftInfantUpperExtremity, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                  new Point(166.0, 362), new Size(37.5, 37));
            subBodyPartAdorners.Add(leftUpperExtremity);

            //////right 

            var rightLowerExtremeties = CreateSubBodyPart(humanBody, HumanBodyPart.RightInfantAnterioaxillaryLine, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                  new Point(218.5, 214), new Size(37.5, 37));
            // The right posterior column starts at x 218.5, where the middle column ends, and
            // spans to x 256. Its four rows repeat the left column's heights.
            subBodyPartAdorners.Add(rightLowerExtremeties);

            var rightFlank = CreateSubBodyPart(humanBody, HumanBodyPart.RightInfantPosterioaxillaryLine, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                  new Point(218.5, 251), new Size(37.5, 74));
            subBodyPartAdorners.Add(rightFlank);

            var rightButt = CreateSubBodyPart(humanBody, HumanBodyPart.RightInfantButtock, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                  new Point(218.5, 325), new Size(37.5, 37));
            subBodyPartAdorners.Add(rightButt);

            var rightUpperExtremity = CreateSubBodyPart(humanBody, HumanBodyPart.RightInfantUpperExtremity, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                  new Point(218.5, 362), new Size(37.5, 37));
            subBodyPartAdorners.Add(rightUpperExtremity);

            // This large posterior rectangle spans x 166–255 and y 230–351. It overlaps most cells
            // of the three posterior columns.
            var posteriorBody = CreateSubBodyPart(humanBody, HumanBodyPart.InfantPosteriorBody, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                  new Point(166.0, 230), new Size(89, 121));
            subBodyPartAdorners.Add(posteriorBody);
            // Adding left breast for infant NEMSIS 3.5
            if (isNemsis35)
            {
                // These regions are added only when isNemsis35 is true. With it false, the list
                // ends with the posterior body rectangle.
                var LeftBreast = CreateSubBodyPart(humanBody, HumanBodyPart.LeftIntraThoracic, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                   new Point(210.0, 235.5), new Size(43.5, 45));
                // The two 43.5-wide regions sit side by side. This one spans x 210–253.5, and the
                // next spans x 166.2–209.7, leaving a 0.3 gap between them.
                subBodyPartAdorners.Add(LeftBreast);
                //Adding right breast for Infant NEMSIS 3.5
                var RightBreast = CreateSubBodyPart(humanBody, HumanBodyPart.RightIntraThoracic, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                   new Point(166.2, 235.5), new Size(43.5, 45));
                subBodyPartAdorners.Add(RightBreast);

                //Adding left shoulder for Infant NEMSIS 3.5
                var leftShoulder = CreateSubBodyPart(humanBody, HumanBodyPart.LeftShoulder, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                   new Point(247.0, 235.5), new Size(20, 90));
                // The two 20×90 strips lie outside the regions above, at x 247–267 and x 150–170,
                // and run from y 235.5 to 325.5.
                subBodyPartAdorners.Add(leftShoulder);
                //Adding right shoulder for Infant NEMSIS 3.5
                var rightShoulder = CreateSubBodyPart(humanBody, HumanBodyPart.RightShoulder, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                   new Point(150.0, 235.5), new Size(20, 90));
                subBodyPartAdorners.Add(rightShoulder);

                //Adding left elbow for Infant NEMSIS 3.5
                var leftElbow = CreateSubBodyPart(humanBody, HumanBodyPart.LeftElbow, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                   new Point(186.0, 235.5), new Size(41.5, 45));
                // The elbow, upper arm and wrist entries reuse the same 41.5×45 footprint at a few
                // x positions. The right elbow and right wrist are about twice as wide (87 and
                // 85), so they overlap their left counterparts.
                subBodyPartAdorners.Add(leftElbow);
                //Adding right elbow for Infant NEMSIS 3.5

                var rightElbow = CreateSubBodyPart(humanBody, HumanBodyPart.RightElbow, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                   new Point(166.2, 235.5), new Size(87.0, 45));
                subBodyPartAdorners.Add(rightElbow);

                //Adding left upper arm for Infant NEMSIS 3.5
                var leftUpperArm = CreateSubBodyPart(humanBody, HumanBodyPart.LeftUpperArm, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                   new Point(210.0, 260.0), new Size(41.5, 45));
                subBodyPartAdorners.Add(leftUpperArm);
                //Adding right upper arm for Infant NEMSIS 3.5

                var rightUpperArm = CreateSubBodyPart(humanBody, HumanBodyPart.RightUpperArm, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                   new Point(165.0, 260.0), new Size(41.5, 45));
                subBodyPartAdorners.Add(rightUpperArm);

                //Adding left wrist for Infant NEMSIS 3.5
                var leftWrist = CreateSubBodyPart(humanBody, HumanBodyPart.LeftWrist, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                   new Point(187.0, 260.0), new Size(41.5, 45));
                subBodyPartAdorners.Add(leftWrist);
                //Adding right wrist for Infant NEMSIS 3.5

                var rightWrist = CreateSubBodyPart(humanBody, HumanBodyPart.RightWrist, new List<HumanBodyView> { HumanBodyView.Anterior },
                                                   new Point(165.0, 260.0), new Size(85.0, 45));
                subBodyPartAdorners.Add(rightWrist);

                // Reads the intrathoracic data point from the shared data-point table as a
                // nullable decimal. Nothing here caches it, so the value is taken fresh on each
                // call.
                var intraThoracic = Tables.GetValue<DynamicModel>(TableStringDeclarations.TB_DATAPOINTS).GetValue<decimal?>(ColumnStringDeclarations.DP_INTRATHORACIC);
                // decimal.Equals(object) receives the boxed nullable value. A null value boxes to
                // null and compares false. Decimal comparison is by value, so 1, 1.0 and 1.00 all
                // compare true, while 0 or 2 compare false.
                if (new decimal(1.0).Equals(intraThoracic))
                {
                    //Adding left flank for Infant NEMSIS 3.5
                    var leftInfantFlank = CreateSubBodyPart(humanBody, HumanBodyPart.LeftInfantFlank, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                       new Point(198.0, 235.5), new Size(20, 45));
                    // The next two regions are both 45 tall, starting at y 235.5. One spans x
                    // 198–218 and the other spans x 158–199.5, so they overlap by 1.5 pixels.
                    subBodyPartAdorners.Add(leftInfantFlank);
                    //Adding right upper ileac region for Infant NEMSIS 3.5
                    var rightUpperIliacRegion = CreateSubBodyPart(humanBody, HumanBodyPart.RightInfantUpperIliacRegion, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                       new Point(158.0, 235.5), new Size(41.5, 45));
                    subBodyPartAdorners.Add(rightUpperIliacRegion);

                    //Adding left hand for Infant NEMSIS 3.5
                    var leftHand = CreateSubBodyPart(humanBody, HumanBodyPart.LeftHand, new List<HumanBodyView> { HumanBodyView.Posterior },
                                                     new Point(214.5, 235.5), new Size(41.5, 45));
                    // The hand region spans x 214.5–256, overlapping the flank region added just
                    // before it. It is the last adorner added under the intrathoracic condition.
                    subBodyPartAdorners.Add(leftHand);
                }
            }
        }
    }
}

/*
 * Builds the burn-area overlays drawn on a human body image and works out which body view to show
 * after the image is rotated. CreateBodyPartsForTbsa picks a fixed set of rectangles and polygons
 * in image coordinates for the given body type. It tags each shape with a body part, a view flag
 * and a burn percentage. It returns the shapes as a list of adorners. The two private factories
 * set that flag and that percentage in the same way on each rectangle they create. The four
 * rotation methods are pure lookups from the current HumanBodyView to the next one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Application.ViewModels;
using System.Windows;


namespace pelsaZo.Presentation.UserControls
{
    public static partial class HumanBodyPartHelper
    {
        #region burn surface area for Rule of 9

        /// <summary>
        /// Creates a rectangular BurntBodyAreaAdorner over the image and sets its view flag and
        /// burn percentage before returning it. The explicit casts to IBurntBodyAreaAdorner throw
        /// InvalidCastException if BurntBodyAreaAdorner does not implement that interface. Unlike
        /// the TBSA factory below, it builds a BurntBodyAreaAdorner rather than a plain
        /// DrawingAdorner.
        /// </summary>
        private static IAdorner CreateBodyPartForRuleOf9(Image humanBody, bool isAnterior,
                                                   HumanBodyPart bodyPart, double burnPercentage,
                                                     Point startLocation, Size size)
        {

            // startLocation is the top-left corner of the rectangle and size is its width and
            // height, both in the image's coordinate space.
            var adornerObject = new BurntBodyAreaAdorner(humanBody, bodyPart, startLocation, size);
            ((IBurntBodyAreaAdorner)adornerObject).IsAnterior = isAnterior;
            ((IBurntBodyAreaAdorner)adornerObject).BurnPercentage = burnPercentage;
            return adornerObject;
        }

        #endregion

        #region burn surface area for TBSA

        /// <summary>
        /// This will create the pocket of the body that is burnt by certain percentage and 
        /// horizontal or diagonal arrangement of those body part on human body image.
        /// This is only for TBSA method of calculation.
        ///     </summary>
        ///     <param name="humanBody">human body image</param>
        ///     <param name="bodyType">Determines the body type of image and the rectangular and polygonal dimensions required to
        ///require to fit to that body type</param>
        ///<param name="bodyView">Determines the body view of the image</param>
        ///<returns>Collection of all adorner which represents body parts to be burnt</returns>
        public static List<IAdorner> CreateBodyPartsForTbsa(Image humanBody, HumanBodyType bodyType, HumanBodyView bodyView)
        {
            // Every case below appends to this list, head first, then the parts that depend on the
            // view, then the legs, then the arms. A body type that no case handles returns it
            // empty.
            List<IAdorner> burnBodyParts = new List<IAdorner>();
            IAdorner adornerObj;

            // Only HumanBodyView.Anterior counts as front. Every other view, including the side,
            // oblique, scalp and sole views, takes the !isAnterior branch and gets the back torso,
            // the plain lower abdomen and swapped side tags.
            bool isAnterior = bodyView == HumanBodyView.Anterior;

            // These four variables start with the front-view side tags. The back-view branch of
            // each case overwrites them, and the legs and arms read them after that. They must
            // therefore be read only after the view branch has run.
            HumanBodyPart leftArm = HumanBodyPart.LeftArm;
            HumanBodyPart rightArm = HumanBodyPart.RightArm;
            HumanBodyPart leftLeg = HumanBodyPart.LeftLeg;
            HumanBodyPart rightLeg = HumanBodyPart.RightLeg;

            // Each case holds hand-placed coordinates for one body image. Changing the image for a
            // body type means changing every point and size in its case.
            switch (bodyType)
            {
                // The body parts set here follow the same layout as the other three cases; only
                // the coordinates differ.
                case HumanBodyType.OldAdult:
                    // The head is added in both views with 4.5 percent, so every view of a handled
                    // body type includes it.
                    adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.FullHead,
                                                            4.5, new Point(180.2, 47.5), new Size(57, 97.5));
                    burnBodyParts.Add(adornerObj);

                    // Front-only parts: genitalia at 1 percent, plus a chest rectangle and an
                    // abdomen polygon at 9 percent each.
                    if (isAnterior)
                    {

                        // The genitalia rectangle spans x 195.3 to 225.3 and y 300 to 336 (30 by
                        // 36 from 195.3, 300). The abdomen polygon below cuts exactly this box out
                        // of its own outline.
                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.MaleGenitalia,
                                                                   1, new Point(195.3, 300), new Size(30, 36));
                        burnBodyParts.Add(adornerObj);

                        // Chest
                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.Chest,
                                                                   9, new Point(158.3, 148.75), new Size(102, 123));
                        // The chest runs from y 148.75 down to 148.75 + 123 = 271.75, which meets
                        // the abdomen's top edge at y 272 with no visible gap.
                        burnBodyParts.Add(adornerObj);

                        // Abdomen
                        Point[] points = new Point[8];
                        // The eight points trace a rectangle with a notch in its lower edge. They
                        // run along the top (158.8 to 257 at y 272), down the right side to y 336,
                        // and left to 225.3. They then go up to the genitalia's top at y 300,
                        // across to 195.3 and back down to 336, then left to the outer edge.
                        // Moving the genitalia rectangle requires moving points 3 to 6 with it.
                        points[0] = new Point(158.8, 272);
                        points[1] = new Point(257, 272); 
                        points[2] = new Point(257, 336);
                        points[3] = new Point(225.3, 336); 
                        points[4] = new Point(225.3, 300); 
                        points[5] = new Point(195.3, 300); 
                        points[6] = new Point(195.3, 336);
                        points[7] = new Point(158.5, 336); 
                        // The start point and size passed here describe the polygon's bounding
                        // box. 158.8 + 98.5 = 257.3 in x and 272 + 64 = 336 in y, which closely
                        // match the extremes of the points.
                        adornerObj = new PolygonDrawingAdorner(humanBody, HumanBodyPart.Abdomen,
                                                                   new Point(158.8, 272), 
                                                                   new Size(98.5, 64),points);
                        (adornerObj as DrawingAdorner).IsAnterior = isAnterior;
                        (adornerObj as IBurntBodyAreaAdorner).BurnPercentage = 9;
                        burnBodyParts.Add(adornerObj);


                
                    }
                    // From behind, the body's right side appears on the image's left. The side
                    // tags are therefore swapped, while the leg and arm shapes below keep the same
                    // image positions.
                    if (!isAnterior)
                    {
                        // After this swap, the polygon drawn on the image's left side is tagged
                        // RightArm and the left leg rectangle is tagged RightLeg.
                        leftArm = HumanBodyPart.RightArm;
                        rightArm = HumanBodyPart.LeftArm;
                        leftLeg = HumanBodyPart.RightLeg;
                        rightLeg = HumanBodyPart.LeftLeg;

                        // The back torso reuses the chest rectangle exactly, so in this view the
                        // back covers the same pixels as the front chest.
                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.BackTorso,
                                                                   9, new Point(158.3, 148.75), new Size(102, 123));
                        burnBodyParts.Add(adornerObj);

                         // Lower back
                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.Abdomen,
                                                                   9, new Point(158.8, 272), new Size(98.5, 64));
                        // The back-view abdomen is a plain rectangle with the same bounds as the
                        // front polygon's bounding box. It has no notch because no genitalia shape
                        // is added in this view. It is still tagged HumanBodyPart.Abdomen.
                        burnBodyParts.Add(adornerObj);

                    }
                    // Legs
                    adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, leftLeg,
                                                               9, new Point(153.8, 336.165), new Size(45.5, 230));
                    // The legs start at about y 336, the abdomen's bottom edge, and are each 45.5
                    // wide and 230 tall. The first is tagged with leftLeg and the second with
                    // rightLeg, so their meaning depends on the swap above.
                    burnBodyParts.Add(adornerObj);
                    adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, rightLeg,
                                                                   9, new Point(213.8, 335.165), new Size(45.5, 230));
                    burnBodyParts.Add(adornerObj);


                    // First and third arm
                    Point[] firstArmBottomRightCorner = new Point[4];
                    // A four-point quadrilateral slanting down and outward from the shoulder. Its
                    // points span x 50.2 to 170.2 and y 140.5 to 380.5. These match the start
                    // (50.2, 140.5) and size 120 by 240 given to the adorner below.
                    firstArmBottomRightCorner[0] = new Point(140.2, 140.5);
                    firstArmBottomRightCorner[1] = new Point(170.2, 185.5);
                    firstArmBottomRightCorner[2] = new Point(90.2, 380.5);
                    firstArmBottomRightCorner[3] = new Point(50.2, 340.5);

                    // leftArm is read here, after the view branch, so in the back view this shape
                    // is tagged RightArm.
                    adornerObj = new PolygonDrawingAdorner(humanBody, leftArm,
                                                                   new Point(50.2, 140.5),
                                                                   new Size(120, 240), firstArmBottomRightCorner);
                    (adornerObj as DrawingAdorner).IsAnterior = isAnterior;
                    (adornerObj as IBurntBodyAreaAdorner).BurnPercentage = 4.5;
                    // Summed over one body type, the front view adds 4.5 + 1 + 9 + 9 + 9 + 9 + 4.5
                    // + 4.5 = 50.5 percent and the back view adds 4.5 + 9 + 9 + 9 + 9 + 4.5 + 4.5
                    // = 49.5 percent. The two views together total 100.
                    burnBodyParts.Add(adornerObj);


                    // Second and Fourth arm
                    Point[] secondArmBottomRightCorner = new Point[4];
                    // The mirror-image arm spans x 250.2 to 370.2 and y 140.5 to 380.5, giving the
                    // same 120 by 240 bounding box as the first arm.
                    secondArmBottomRightCorner[0] = new Point(250.2, 185.5);
                    secondArmBottomRightCorner[1] = new Point(275.2, 140.5);
                    secondArmBottomRightCorner[2] = new Point(370.2, 340.5);
                    secondArmBottomRightCorner[3] = new Point(320.2, 380.5);

                    adornerObj = new PolygonDrawingAdorner(humanBody, rightArm,
                                                                   new Point(250.2, 140.5),
                                                                   new Size(120, 240), secondArmBottomRightCorner);
                    (adornerObj as DrawingAdorner).IsAnterior = isAnterior;
                    (adornerObj as IBurntBodyAreaAdorner).BurnPercentage = 4.5;
                    burnBodyParts.Add(adornerObj);
                    break;

                // The layout is the same as in the OldAdult case, with coordinates fitted to this
                // body type's image.
                case HumanBodyType.YoungerAdult:
                    adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.FullHead,
                                                            4.5, new Point(184.2, 69.5), new Size(45, 79));
                    burnBodyParts.Add(adornerObj);

                    if (isAnterior)
                    {

                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.MaleGenitalia,
                                                                   1, new Point(193, 300), new Size(30, 36));
                        // The genitalia box spans x 193 to 223 and y 300 to 336, matching the
                        // notch points 3 to 6 of the abdomen polygon below.
                        burnBodyParts.Add(adornerObj);

                         // Chest
                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.Chest,
                                                                   9, new Point(162.2, 159), new Size(94, 125));
                        burnBodyParts.Add(adornerObj);

                        // Abdomen
                        Point[] points = new Point[8];
                        // The notched abdomen spans x 156.2 to 256.2 and y 284 to 336. Its top
                        // meets the chest bottom at 159 + 125 = 284.
                        points[0] = new Point(156.2, 284);
                        points[1] = new Point(256.2, 284); 
                        points[2] = new Point(256.2, 336);
                        points[3] = new Point(223, 336); 
                        points[4] = new Point(223, 300); 
                        points[5] = new Point(193, 300); 
                        points[6] = new Point(193, 336);
                        points[7] = new Point(156.2, 336); 
                        adornerObj = new PolygonDrawingAdorner(humanBody, HumanBodyPart.Abdomen,
                                                                    new Point(156.2, 284), 
                                                                    new Size(100, 52),points);
                        (adornerObj as DrawingAdorner).IsAnterior = isAnterior;
                        (adornerObj as IBurntBodyAreaAdorner).BurnPercentage = 9;
                        burnBodyParts.Add(adornerObj);


                

                        
                    }
                    if (!isAnterior)
                    {
                        // The same side swap as in the OldAdult case; the back-view parts below
                        // reuse the front chest and abdomen bounds.
                        leftArm = HumanBodyPart.RightArm;
                        rightArm = HumanBodyPart.LeftArm;
                        leftLeg = HumanBodyPart.RightLeg;
                        rightLeg = HumanBodyPart.LeftLeg;

                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.BackTorso,
                                                                   9, new Point(162.2, 159), new Size(94, 125));
                        burnBodyParts.Add(adornerObj);

                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.Abdomen,
                                                                   9, new Point(156.2, 284), 
                                                                   new Size(100, 52));
                        burnBodyParts.Add(adornerObj);

                    }
                    // Legs
                    adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, leftLeg,
                                                               9, new Point(156.2, 336.11), new Size(45, 230));
                    // The legs start at y 336.11, just under the abdomen's bottom edge at 336.
                    burnBodyParts.Add(adornerObj);
                    adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, rightLeg,
                                                               9, new Point(212.2, 336.11), new Size(45, 230));
                    burnBodyParts.Add(adornerObj);


                    // First and third arm
                    Point[] firstArmImageBottomRightCorner = new Point[4];
                    // The points span x 68.2 to 170.2 and y 160.5 to 370.5. That is 102 by 210
                    // from (68.2, 160.5), the values passed to the adorner.
                    firstArmImageBottomRightCorner[0] = new Point(145.2, 160.5);
                    firstArmImageBottomRightCorner[1] = new Point(170.2, 185.5);
                    firstArmImageBottomRightCorner[2] = new Point(90.2, 370.5);
                    firstArmImageBottomRightCorner[3] = new Point(68.2, 330.5);

                    adornerObj = new PolygonDrawingAdorner(humanBody, leftArm,
                                                                   new Point(68.2, 160.5),
                                                                   new Size(102, 210),
                                                                   firstArmImageBottomRightCorner);
                    (adornerObj as DrawingAdorner).IsAnterior = isAnterior;
                    (adornerObj as IBurntBodyAreaAdorner).BurnPercentage = 4.5;
                    burnBodyParts.Add(adornerObj);

                    // Second and Fourth arm
                    Point[] secondArmImageBottomRightCorner = new Point[4];
                    // The points span x 250.2 to 350.2 and y 160.5 to 370.5, a 100 by 210 box. The
                    // left arm's box is 102 wide, so the two arms are not exact mirrors.
                    secondArmImageBottomRightCorner[0] = new Point(250.2, 185.5);
                    secondArmImageBottomRightCorner[1] = new Point(275.2, 160.5);
                    secondArmImageBottomRightCorner[2] = new Point(350.2, 330.5);
                    secondArmImageBottomRightCorner[3] = new Point(320.2, 370.5);

                    adornerObj = new PolygonDrawingAdorner(humanBody, rightArm,
                                                                   new Point(250.2, 160.5),
                                                                   new Size(100, 210), 
                                                                   secondArmImageBottomRightCorner);
                    (adornerObj as DrawingAdorner).IsAnterior = isAnterior;
                    (adornerObj as IBurntBodyAreaAdorner).BurnPercentage = 4.5;
                    burnBodyParts.Add(adornerObj);
                    break;

                // The OlderChild layout, with a wider head box (66 by 98) and wider arm polygons
                // than the adult cases.
                case HumanBodyType.OlderChild:
                    adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, 
                                                            HumanBodyPart.FullHead,
                                                            4.5, new Point(173.2, 56.5), new Size(66, 98));
                    burnBodyParts.Add(adornerObj);
                    if (isAnterior)
                    {

                        // The genitalia box is 30 by 32, spanning x 192.3 to 222.3 and y 300 to
                        // 332. Its bottom matches the abdomen's bottom at 332.
                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.MaleGenitalia,
                                                                    1, new Point(192.3, 300), new Size(30, 32));
                       burnBodyParts.Add(adornerObj);



                        // Chest
                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.Chest,
                                                                   9, new Point(162.2, 160.5), new Size(93, 119));
                        burnBodyParts.Add(adornerObj);

                        // Abdomen
                        Point[] points = new Point[8];
                        // The notched abdomen spans x 158.2 to 252.2 and y 282 to 332. Points 3 to
                        // 6 trace the genitalia box above.
                        points[0] = new Point(158.2, 282);
                        points[1] = new Point(252.2, 282); 
                        points[2] = new Point(252.2, 332);
                        points[3] = new Point(222.3, 332); 
                        points[4] = new Point(222.3, 300); 
                        points[5] = new Point(192.3, 300); 
                        points[6] = new Point(192.3, 332);
                        points[7] = new Point(158.2, 332); 
                        adornerObj = new PolygonDrawingAdorner(humanBody, HumanBodyPart.Abdomen,
                                                                    new Point(158.2, 282), 
                                                                    new Size(94, 50),points);
                        (adornerObj as DrawingAdorner).IsAnterior = isAnterior;
                        (adornerObj as IBurntBodyAreaAdorner).BurnPercentage = 9;
                        burnBodyParts.Add(adornerObj);

                        
                    }
                    if (!isAnterior)
                    {
                        leftArm = HumanBodyPart.RightArm;
                        rightArm = HumanBodyPart.LeftArm;
                        leftLeg = HumanBodyPart.RightLeg;
                        rightLeg = HumanBodyPart.LeftLeg;

                        // The back torso and the back abdomen repeat the front chest and the
                        // abdomen's bounding box. The side tags are swapped first, as in the other
                        // cases.
                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.BackTorso,
                                                                   9, new Point(162.2, 160.5), new Size(93, 119));
                        burnBodyParts.Add(adornerObj);

                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.Abdomen,
                                                                   9, new Point(158.2, 282), new Size(94, 50));
                        burnBodyParts.Add(adornerObj);
                    }
                    // Legs
                    adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, leftLeg,
                                                               9, new Point(157.2, 332.11), new Size(42, 230));
                    burnBodyParts.Add(adornerObj);
                    // The legs are 42 wide and start at y 332.11, under the abdomen's bottom edge
                    // at 332.
                    adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, rightLeg,
                                                               9, new Point(213.2, 332.11), new Size(42, 230));
                    burnBodyParts.Add(adornerObj);


                    // First and third arm
                    Point[] firstArmBottomRight = new Point[4];
                    // The points span x 30.2 to 170.2 and y 150.5 to 355.5, a 140 by 205 box
                    // matching the adorner's start and size.
                    firstArmBottomRight[0] = new Point(140.2, 150.5);
                    firstArmBottomRight[1] = new Point(170.2, 185.5);
                    firstArmBottomRight[2] = new Point(70.2, 355.5);
                    firstArmBottomRight[3] = new Point(30.2, 330.5);

                    adornerObj = new PolygonDrawingAdorner(humanBody, leftArm,
                                                                   new Point(30.2, 150.5),
                                                                   new Size(140, 205), firstArmBottomRight);
                    (adornerObj as DrawingAdorner).IsAnterior = isAnterior;
                    (adornerObj as IBurntBodyAreaAdorner).BurnPercentage = 4.5;
                    burnBodyParts.Add(adornerObj);

                    // Second and fourth arm
                    Point[] secondArmBottomRight = new Point[4];
                    // The lowest y among these points is 160.5 (point 1), which is why the start
                    // point below uses 160.5 rather than point 0's 190.5. The span of 250.2 to
                    // 385.2 by 160.5 to 355.5 gives 135 by 195.
                    secondArmBottomRight[0] = new Point(250.2, 190.5);
                    secondArmBottomRight[1] = new Point(275.2, 160.5);
                    secondArmBottomRight[2] = new Point(385.2, 330.5);
                    secondArmBottomRight[3] = new Point(330.2, 355.5);

                    adornerObj = new PolygonDrawingAdorner(humanBody, rightArm,
                                                                   new Point(250.2, 160.5),
                                                                   new Size(135, 195), secondArmBottomRight);
                    (adornerObj as DrawingAdorner).IsAnterior = isAnterior;
                    (adornerObj as IBurntBodyAreaAdorner).BurnPercentage = 4.5;
                    burnBodyParts.Add(adornerObj);
                    break;

                // The Toddler image places everything lower: the head starts at y 128.5 and the
                // legs are shorter (152) than in the other cases.
                case HumanBodyType.Toddler:
                    adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, 
                                                            HumanBodyPart.FullHead,
                                                            4.5, new Point(164.2, 128.5), new Size(84, 105));
                    burnBodyParts.Add(adornerObj);
                    if (isAnterior)
                    {

                        // The genitalia box is 20 by 15, spanning x 197.3 to 217.3 and y 370 to
                        // 385, the same box the abdomen's notch traces.
                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.MaleGenitalia,
                                                                    1, new Point(197.3, 370), new Size(20, 15));
                        burnBodyParts.Add(adornerObj);

                        // Chest
                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.Chest,
                                                                   9, new Point(166.2, 235.5), new Size(87, 108));
                        burnBodyParts.Add(adornerObj);

                        // Abdomen
                        Point[] points = new Point[8];
                        // The abdomen spans x 164.2 to 251.2 and y 343 to 385. Its top meets the
                        // chest bottom at 235.5 + 108 = 343, and its bottom is where the legs
                        // start.
                        points[0] = new Point(164.2, 343);
                        points[1] = new Point(251.2, 343); 
                        points[2] = new Point(251.2, 385);
                        points[3] = new Point(217.3, 385); 
                        points[4] = new Point(217.3, 370); 
                        points[5] = new Point(197.3, 370); 
                        points[6] = new Point(197.3, 385);
                        points[7] = new Point(164.2, 385); 
                        adornerObj = new PolygonDrawingAdorner(humanBody, HumanBodyPart.Abdomen,
                                                                    new Point(164.2, 343), 
                                                                    new Size(87, 42),points);
                        (adornerObj as DrawingAdorner).IsAnterior = isAnterior;
                        (adornerObj as IBurntBodyAreaAdorner).BurnPercentage = 9;
                        burnBodyParts.Add(adornerObj);

                       
                    }
                    if (!isAnterior)
                    {
                        // The same side swap; the back torso and abdomen below reuse the front
                        // chest and abdomen bounds.
                        leftArm = HumanBodyPart.RightArm;
                        rightArm = HumanBodyPart.LeftArm;
                        leftLeg = HumanBodyPart.RightLeg;
                        rightLeg = HumanBodyPart.LeftLeg;

                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.BackTorso,
                                                                   9, new Point(166.2, 235.5), new Size(87, 108));
                        burnBodyParts.Add(adornerObj);

                        adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, HumanBodyPart.Abdomen,
                                                                   9, new Point(164.2, 343), new Size(87, 42));
                        burnBodyParts.Add(adornerObj);
                    }

                    // Legs
                    adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, leftLeg,
                                                               9, new Point(152.2, 385), new Size(45, 152));
                    burnBodyParts.Add(adornerObj);
                    adornerObj = CreateBodyPartForTbsa(humanBody, isAnterior, rightLeg,
                                                               9, new Point(215.2, 385), new Size(45, 152));
                    burnBodyParts.Add(adornerObj);


                    // First and third arm
                    Point[] firstArmAllAround = new Point[4];
                    // The points span x 50.2 to 170.2 and y 220.5 to 350.5, the 120 by 130 box
                    // given to the adorner.
                    firstArmAllAround[0] = new Point(150.2, 220.5);
                    firstArmAllAround[1] = new Point(170.2, 250.5);
                    firstArmAllAround[2] = new Point(90.2, 350.5);
                    firstArmAllAround[3] = new Point(50.2, 325.5);

                    adornerObj = new PolygonDrawingAdorner(humanBody, leftArm,
                                                                   new Point(50.2, 220.5),
                                                                   new Size(120, 130), firstArmAllAround);
                    (adornerObj as DrawingAdorner).IsAnterior = isAnterior;
                    (adornerObj as IBurntBodyAreaAdorner).BurnPercentage = 4.5;
                    burnBodyParts.Add(adornerObj);

                    // Second and fourth arm
                    Point[] secondArmAllAround = new Point[4];
                    // The points span x 250.2 to 370.2 and y 225.5 to 350.5. The start y is 225.5
                    // and the size is 120 by 125, taken from points 1 and 3.
                    secondArmAllAround[0] = new Point(250.2, 250.5);
                    secondArmAllAround[1] = new Point(275.2, 225.5);
                    secondArmAllAround[2] = new Point(370.2, 325.5);
                    secondArmAllAround[3] = new Point(320.2, 350.5);

                    adornerObj = new PolygonDrawingAdorner(humanBody, rightArm,
                                                                   new Point(250.2, 225.5),
                                                                   new Size(120, 125),
                                                                   secondArmAllAround);
                    (adornerObj as DrawingAdorner).IsAnterior = isAnterior;
                    (adornerObj as IBurntBodyAreaAdorner).BurnPercentage = 4.5;
                    burnBodyParts.Add(adornerObj);
                    break;
                // Body types without a case add nothing, so the caller receives an empty list
                // instead of an exception.
                default:
                    break;
            }

            // The list is newly created on each call, so the caller owns it and its adorners.
            return burnBodyParts;

        }

        /// <summary>
        /// This will create the pocket of the body that is burnt by certain percentage
        /// Used when TBSA method of calculation
        /// </summary>
        /// <param name="humanBody">human body image</param>
        /// <param name="isAnterior">Determines the body part is displayed in anterior view</param>
        /// <param name="bodyPart">body part to be burnt</param>
        /// <param name="burnPercentage">percentage of body burnt</param>
        /// <param name="startLocation">starting location of rectangle to be drawn on human body</param>
        /// <param name="size">size of the rectangle to be drawn on human body</param>
        /// <returns>Type of Adorner object to represent body parts to be burnt</returns>
        private static IAdorner CreateBodyPartForTbsa(Image humanBody, bool isAnterior,
                                                   HumanBodyPart bodyPart, double burnPercentage,
                                                     Point startLocation, Size size)
        {
            // Builds a plain rectangular DrawingAdorner and sets its view flag and burn percentage
            // through the same two casts used for the polygon adorners above. This keeps every
            // TBSA shape configured alike.
            DrawingAdorner adornerObject = new DrawingAdorner(humanBody, bodyPart,
                                                (Point)startLocation, (System.Windows.Size)size);
            (adornerObject as DrawingAdorner).IsAnterior = isAnterior;
            (adornerObject as IBurntBodyAreaAdorner).BurnPercentage = burnPercentage;
            return adornerObject;
        }

        #endregion

        #region rotate human image

        /// <summary>
        /// Returns the body view shown after the human body image
        /// is rotated to the left.
        /// </summary>
        /// <param name="currentBodyView">Current human body view</param>
        /// <returns>human body view</returns>
        public static HumanBodyView RotateImageToLeft(HumanBodyView currentBodyView)
        {
            // Anterior is returned for any value not listed below.
            HumanBodyView requiredView = HumanBodyView.Anterior;

            // For the eight body-turning views, this lookup steps one place around a ring. The
            // ring runs Anterior, AnteriorLeft, LeftSide, PosteriorLeft, Posterior,
            // PosteriorRight, RightSide, AnteriorRight and back to Anterior. Eight calls therefore
            // return to the starting view.
            switch (currentBodyView)
            {
                case HumanBodyView.Anterior:
                    requiredView = HumanBodyView.AnteriorLeft;
                    break;

                case HumanBodyView.Posterior:
                    requiredView = HumanBodyView.PosteriorRight;
                    break;

                // Scalp and Sole both lead back to Anterior, so turning sideways from a top or
                // bottom view leaves that view.
                case HumanBodyView.Scalp:
                    requiredView = HumanBodyView.Anterior;
                    break;

                case HumanBodyView.Sole:
                    requiredView = HumanBodyView.Anterior;
                    break;

                case HumanBodyView.LeftSide:
                    requiredView = HumanBodyView.PosteriorLeft;
                    break;

                case HumanBodyView.RightSide:
                    requiredView = HumanBodyView.AnteriorRight;
                    break;

                case HumanBodyView.AnteriorLeft:
                    requiredView = HumanBodyView.LeftSide;
                    break;

                case HumanBodyView.AnteriorRight:
                    requiredView = HumanBodyView.Anterior;
                    break;

                case HumanBodyView.PosteriorLeft:
                    requiredView = HumanBodyView.Posterior;
                    break;

                case HumanBodyView.PosteriorRight:
                    requiredView = HumanBodyView.RightSide;
                    break;

            }

            return requiredView;
        }

        /// <summary>
        /// Returns the body view shown after the human body image
        /// is rotated to the right.
        /// </summary>
        /// <param name="currentBodyView">Current human body view</param>
        /// <returns>human body view</returns>
        public static HumanBodyView RotateImageToRight(HumanBodyView currentBodyView)
        {
            // Unlisted views also fall back to Anterior here.
            HumanBodyView requiredView = HumanBodyView.Anterior;

            // This ring runs the other way from RotateImageToLeft, so
            // RotateImageToRight(RotateImageToLeft(v)) gives back v for each of the eight turning
            // views. For example, Anterior goes left to AnteriorLeft, and AnteriorLeft goes right
            // to Anterior.
            switch (currentBodyView)
            {
                case HumanBodyView.Anterior:
                    requiredView = HumanBodyView.AnteriorRight;
                    break;

                case HumanBodyView.Posterior:
                    requiredView = HumanBodyView.PosteriorLeft;
                    break;

                // As with left rotation, Scalp and Sole return to Anterior.
                case HumanBodyView.Scalp:
                    requiredView = HumanBodyView.Anterior;
                    break;

                case HumanBodyView.Sole:
                    requiredView = HumanBodyView.Anterior;
                    break;

                case HumanBodyView.LeftSide:
                    requiredView = HumanBodyView.AnteriorLeft;
                    break;

                case HumanBodyView.RightSide:
                    requiredView = HumanBodyView.PosteriorRight;
                    break;

                case HumanBodyView.AnteriorLeft:
                    requiredView = HumanBodyView.Anterior;
                    break;

                case HumanBodyView.AnteriorRight:
                    requiredView = HumanBodyView.RightSide;
                    break;

                case HumanBodyView.PosteriorLeft:
                    requiredView = HumanBodyView.LeftSide;
                    break;

                case HumanBodyView.PosteriorRight:
                    requiredView = HumanBodyView.Posterior;
                    break;

            }

            return requiredView;
        }

        /// <summary>
        /// Returns the body view shown after the human body image
        /// is rotated towards the top.
        /// </summary>
        /// <param name="currentBodyView">Current human body view</param>
        /// <returns>human body view</returns>
        public static HumanBodyView RotateImageToTop(HumanBodyView currentBodyView)
        {
            // Starting from Sole means every view other than Anterior and Scalp, including Sole
            // itself and the side views, rotates to Sole.
            HumanBodyView requiredView = HumanBodyView.Sole;

            // Only two views change in a defined way: Anterior tips to Sole, and Scalp comes back
            // to Anterior. That makes this method the inverse of RotateImageToBottom for Anterior,
            // Scalp and Sole.
            switch (currentBodyView)
            {
                case HumanBodyView.Anterior:
                    requiredView = HumanBodyView.Sole;
                    break;

                case HumanBodyView.Scalp:
                    requiredView = HumanBodyView.Anterior;
                    break;

            }

            return requiredView;
        }

        /// <summary>
        /// Returns the body view shown after the human body image
        /// is rotated towards the bottom.
        /// </summary>
        /// <param name="currentBodyView">Current human body view</param>
        /// <returns>human body view</returns>
        public static HumanBodyView RotateImageToBottom(HumanBodyView currentBodyView)
        {
            // Starting from Scalp means every view other than Anterior and Sole, including Scalp
            // itself, rotates to Scalp.
            HumanBodyView requiredView = HumanBodyView.Scalp;

            // Anterior tips to Scalp and Sole comes back to Anterior. Applying the top rotation
            // and then the bottom rotation to Anterior gives Sole and then Anterior again.
            switch (currentBodyView)
            {
                case HumanBodyView.Anterior:
                    requiredView = HumanBodyView.Scalp;
                    break;

                case HumanBodyView.Sole:
                    requiredView = HumanBodyView.Anterior;
                    break;

            }

            return requiredView;
        }

        #endregion
    }
}

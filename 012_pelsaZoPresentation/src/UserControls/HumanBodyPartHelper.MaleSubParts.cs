/*
 * Builds the clickable rectangular regions for the male body image and appends them, in creation
 * order, to the caller's adorner list. Each region comes from CreateSubBodyPart, which is given
 * the image, a body-part value, a one-element view list (Frontal or Back), a top-left point and a
 * size. A fixed set of regions is always added. When isNemsis35 is true, extra frontal regions are
 * added. Three further back regions depend on the stored intrathoracic datapoint.
 */
namespace pelsaZo.Presentation.UserControls
{
    using pelsaZo.Application.ViewModels;
    using pelsaZo.Framework.Dynamic.Models;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public static partial class HumanBodyPartHelper
    {
        /// <summary>
        /// Appends to subBodyPartAdorners without clearing it, so calling this twice on the same
        /// list adds every region twice. The list must not be null because Add is called on it
        /// directly.
        /// </summary>
        private static void CreateSubBodyPartsForMale(Image humanBody, List<System.Windows.Documents.Adorner> subBodyPartAdorners, bool isNemsis35)
        {
            // The intrathoracic datapoint value that unlocks the extra back regions in the
            // isNemsis35 branch.
            int expectedIntrathoracic = 1;
            // The arm, forearm and abdomen regions share one 48 by 35 cell size and form a two-row
            // grid. Rows start at y 201 and y 236, and columns at x 160, 184 and 208. Neighbouring
            // columns overlap because 160 + 48 = 208 > 184.
            System.Windows.Documents.Adorner rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleRightArm, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(208, 201), new Size(48,35));
            subBodyPartAdorners.Add(rectAdorner);

            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleRightForearm, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(208, 236), new Size(48, 35));
            subBodyPartAdorners.Add(rectAdorner);

            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftArm, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(160, 201), new Size(48, 35));
            subBodyPartAdorners.Add(rectAdorner);

            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftForearm, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(160, 236), new Size(48, 35));
            subBodyPartAdorners.Add(rectAdorner);
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLowerAbdomen, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(184, 236), new Size(48, 35));
            subBodyPartAdorners.Add(rectAdorner);
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleUpperAbdomenc, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(184, 201), new Size(48,35));
            subBodyPartAdorners.Add(rectAdorner);
            // The torso rectangle spans x 160.8 to 257.3 and y 201.25 to 271.75. That roughly
            // covers all six 48 by 35 cells above, whose union is x 160 to 256 and y 201 to 271.
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleTorso, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(160.8, 201.25), new Size(96.5,70.5));
            subBodyPartAdorners.Add(rectAdorner);

            // The back-view regions tile into three columns and four rows without gaps. The
            // columns are x 158 to 199.5 (width 41.5), 199.5 to 214.5 (width 15) and 214.5 to 256
            // (width 41.5). The rows are y 96 to 141, 141 to 231, 231 to 276 and 276 to 321. This
            // narrow middle column is at x 199.5.
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftUpperArm, new List<HumanBodyView> { HumanBodyView.Back }, new Point(199.5, 96), new Size(15, 45));
            subBodyPartAdorners.Add(rectAdorner);

            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftBackTrunk, new List<HumanBodyView> { HumanBodyView.Back }, new Point(199.5, 141), new Size(15, 90));
            subBodyPartAdorners.Add(rectAdorner);

            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftHand, new List<HumanBodyView> { HumanBodyView.Back }, new Point(199.5, 231), new Size(15, 45));
            subBodyPartAdorners.Add(rectAdorner);

            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftLegUpper, new List<HumanBodyView> { HumanBodyView.Back }, new Point(199.5, 276), new Size(15, 45));
            subBodyPartAdorners.Add(rectAdorner);
            // The forehead (x 181.2 to 209.7) and temple (x 209.7 to 238.2) regions sit side by
            // side. The upper scalp region below starts at the same point and is 57 wide, so it
            // covers both.
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleScalpForehead, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(181.2, 65.5), new Size(28.5, 15));
            subBodyPartAdorners.Add(rectAdorner);
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleScalpTemple, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(209.7, 65.5), new Size(28.5, 15));
            subBodyPartAdorners.Add(rectAdorner);
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleScalpUpper, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(181.2, 65.5), new Size(57, 15));
            subBodyPartAdorners.Add(rectAdorner);
            // This is the left column of the back grid (x 158, width 41.5), with the same four row
            // heights as the middle column.
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleRightUpperArm, new List<HumanBodyView> { HumanBodyView.Back }, new Point(158, 96), new Size(41.5, 45));
            subBodyPartAdorners.Add(rectAdorner);
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleRightBackTrunc, new List<HumanBodyView> { HumanBodyView.Back }, new Point(158, 141), new Size(41.5, 90));
            subBodyPartAdorners.Add(rectAdorner);
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleRightHand, new List<HumanBodyView> { HumanBodyView.Back }, new Point(158, 231), new Size(41.5, 45));
            subBodyPartAdorners.Add(rectAdorner);
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleRightLegUpper, new List<HumanBodyView> { HumanBodyView.Back }, new Point(158, 276), new Size(41.5, 45));
            subBodyPartAdorners.Add(rectAdorner);
            // This is the right column of the back grid (x 214.5, width 41.5), again with rows at
            // y 96, 141, 231 and 276.
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftLeg, new List<HumanBodyView> { HumanBodyView.Back }, new Point(214.5, 96), new Size(41.5, 45));
            subBodyPartAdorners.Add(rectAdorner);
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftBackTrunk2, new List<HumanBodyView> { HumanBodyView.Back }, new Point(214.5, 141), new Size(41.5, 90));
            subBodyPartAdorners.Add(rectAdorner);
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftHand2, new List<HumanBodyView> { HumanBodyView.Back }, new Point(214.5, 231), new Size(41.5, 45));
            subBodyPartAdorners.Add(rectAdorner);
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftLegUpper3, new List<HumanBodyView> { HumanBodyView.Back }, new Point(214.5, 276), new Size(41.5, 45));
            subBodyPartAdorners.Add(rectAdorner);

            // The whole-body back region spans x 158 to 255 and y 141 to 269. It overlaps most of
            // the back grid cells rather than sitting beside them.
            rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleWholeBody, new List<HumanBodyView> { HumanBodyView.Back }, new Point(158, 141), new Size(97,128));
            subBodyPartAdorners.Add(rectAdorner);

            // The regions in this block are added only when the caller passes isNemsis35.
            // Otherwise the list ends with the whole-body region.
            if (isNemsis35)
            {
                // The two thoracic wall regions meet near the midline. The right one spans x 158.3
                // to 209.3 and the left one spans 210 to 261, both from y 148.75 with height 52.5.
                rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftThoraceacicWall, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(210, 148.75), new Size(51, 52.5));
                subBodyPartAdorners.Add(rectAdorner);
                rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleRightThoraceacicWall, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(158.3, 148.75), new Size(51, 52.5));
                subBodyPartAdorners.Add(rectAdorner);

                // The buttock regions are narrow 20 by 90 strips placed outside the thoracic
                // walls, one at x 150 to 170 and one at x 251 to 271.
                rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftbuttuck, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(251, 155), new Size(20, 90));
                subBodyPartAdorners.Add(rectAdorner);
                rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleRightButtuck, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(150, 155), new Size(20, 90));
                subBodyPartAdorners.Add(rectAdorner);

                rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftBreastUpperQuadrant, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(189.25, 148.75), new Size(41.5, 45));
                subBodyPartAdorners.Add(rectAdorner);
                // The general abdomen region (x 158.3 to 260.3) has the same top and height as the
                // thoracic walls. It covers both of them in one rectangle.
                rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleAbdomenGeneral, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(158.3, 148.75), new Size(102, 52.5));
                subBodyPartAdorners.Add(rectAdorner);

                // The second frontal row starts at y 190, which overlaps the bottom of the first
                // row (148.75 + 52.5 = 201.25).
                rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleRightQuadrant1, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(210, 190), new Size(41.5, 45));
                subBodyPartAdorners.Add(rectAdorner);
                rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLefttQuadrants2, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(158.3, 190), new Size(41.5, 45));
                subBodyPartAdorners.Add(rectAdorner);

                rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLeftBreastLowerQuadrant, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(187, 190), new Size(41.5, 45));
                subBodyPartAdorners.Add(rectAdorner);
                // The periumbilical region repeats the general abdomen's width of 102 one row
                // lower, at y 190.
                rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleAbdomenPeriumbilic, new List<HumanBodyView> { HumanBodyView.Frontal }, new Point(158.3, 190), new Size(102, 52.5));
                subBodyPartAdorners.Add(rectAdorner);
                // The datapoint is read as decimal? and compared with the int 1 using lifted
                // equality. A null value therefore compares as false, and these back regions are
                // added only when the stored value is exactly 1.
                if (Tables.GetValue<DynamicModel>(TableStringDeclarations.TB_DATAPOINTS).GetValue<decimal?>(ColumnStringDeclarations.DP_INTRATHORACIC) == expectedIntrathoracic)
                {
                    // These three back regions lie inside the back grid's y 141 row. They are at x
                    // 198 (width 20), 158 (width 41.5) and 214.5 (width 41.5), each 45 high.
                    rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleBackAbdomen, new List<HumanBodyView> { HumanBodyView.Back }, new Point(198, 141), new Size(20, 45));
                    subBodyPartAdorners.Add(rectAdorner);
                    rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleLefttQuadrants, new List<HumanBodyView> { HumanBodyView.Back }, new Point(158, 141), new Size(41.5, 45));
                    subBodyPartAdorners.Add(rectAdorner);
                    rectAdorner = CreateSubBodyPart(humanBody, HumanBodyPart.MaleRightQuadrant, new List<HumanBodyView> { HumanBodyView.Back }, new Point(214.5, 141), new Size(41.5, 45));
                    subBodyPartAdorners.Add(rectAdorner);
                }
            }
        }
    }
}

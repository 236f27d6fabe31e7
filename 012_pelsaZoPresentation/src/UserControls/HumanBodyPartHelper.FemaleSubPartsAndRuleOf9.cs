/*
 * Builds the adorners that mark body regions over a human body image. Female sub-body regions are
 * hidden RectangleAdorners appended to a caller-supplied list, and each belongs to one view. Extra
 * rib, sternum and chest regions are added only when the 3.5 flag is set. Three posterior rib
 * regions also depend on a datapoint read from the shared Tables store. Rule-of-nine regions are
 * returned as a new list for one body type and one view, each carrying a burn percentage so that
 * the front and back views together sum to 100. All positions are fixed pixel values, tuned per
 * body type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using pelsaZo.Application;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Presentation.UserControls {
	/// <summary>
	/// Class for helper methods related to human body parts.
	/// </summary>
	public static partial class HumanBodyPartHelper {
		/// <summary>
		/// Appends every female sub-body region to subBodyPartAdorners in a fixed order; the list
		/// is never cleared, so calling twice adds each region again. Anterior abdomen regions form
		/// a 2x2 grid of 45x35 boxes at x 163/208 and y 214/249, with PELVIS and PERITONEUM centred
		/// on it at x 185 and EPIGASTRUM (90x70) covering all four. Posterior regions form a
		/// 15-wide spine column at x 202.5 between 40.5-wide side columns at x 162 and 217.5, in
		/// rows starting at y 120, 159, 237 and 276.
		/// </summary>
		static void CreateSubBodyPartsForFemale(Image humanBody, List<Adorner> subBodyPartAdorners, bool isNemsis35) {
			// This int is later compared with a nullable decimal, so it converts implicitly and
			// the test is a lifted decimal equality.
			var expectedIntrathoracic = 1;
			Adorner adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RUQ, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(208, 214), new Size(45, 35));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RLQ, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(208, 249), new Size(45, 35));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LUQ, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(163, 214), new Size(45, 35));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LLQ, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(163, 249), new Size(45, 35));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.PELVIS, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(185, 249), new Size(45, 35));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.PERITONEUM, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(185, 214), new Size(45, 35));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.EPIGASTRUM, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(163.2, 214), new Size(90, 70));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.CERVICAL, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(202.5, 120), new Size(15, 39));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.THORACIC, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(202.5, 159), new Size(15, 78));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LUMBAR, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(202.5, 237), new Size(15, 39));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.SACRUM, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(202.5, 276), new Size(15, 39));
			subBodyPartAdorners.Add(adorner);

			// LBCLAVICLE and RBCLAVICLE split the 45-wide CLAVICLE box below into two 22.5-wide
			// halves: the second half starts at 184.2 + 22.5 = 206.7, and both end at 206.7 + 22.5
			// = 229.2.
			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LBCLAVICLE, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(184.2, 80.5), new Size(22.5, 15));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RBCLAVICLE, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(206.7, 80.5), new Size(22.5, 15));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.CLAVICLE, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(184.2, 80.5), new Size(45, 15));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LCLAVICLE, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(162, 120), new Size(40.5, 39));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LLUNG, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(162, 159), new Size(40.5, 78));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LFLANK, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(162, 237), new Size(40.5, 39));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LBUTTOCK, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(162, 276), new Size(40.5, 39));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RCLAVICLE, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(217.5, 120), new Size(40.5, 39));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RLUNG, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(217.5, 159), new Size(40.5, 78));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RFLANK, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(217.5, 237), new Size(40.5, 39));
			subBodyPartAdorners.Add(adorner);

			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RBUTTOCK, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(217.5, 276), new Size(40.5, 39));
			subBodyPartAdorners.Add(adorner);

			// BACK spans x 160 to 256 and y 152 to 278, so it overlaps the lung, flank and spine
			// cells of the grid above rather than sitting beside them.
			adorner = CreateSubBodyPart(humanBody, HumanBodyPart.BACK, new List<HumanBodyView>() { HumanBodyView.Posterior },
				new Point(160, 152), new Size(96, 126));
			subBodyPartAdorners.Add(adorner);

			//NEW SUBBODYPARTS FOR NEMESIS VERSION 3.5
			if (isNemsis35) {
				adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RIB, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(209, 159), new Size(47, 55));
				subBodyPartAdorners.Add(adorner);

				adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RIBPOSTERIOR, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(162.2, 159), new Size(47, 55));
				subBodyPartAdorners.Add(adorner);

				adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RRIB, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(243, 159), new Size(20, 90));
				subBodyPartAdorners.Add(adorner);

				adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LRIB, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(150, 159), new Size(20, 90));
				subBodyPartAdorners.Add(adorner);

				adorner = CreateSubBodyPart(humanBody, HumanBodyPart.STERNUM, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(186, 159), new Size(41.5, 45));
				subBodyPartAdorners.Add(adorner);

				// CHEST (94 wide from x 162.2) covers the same band as RIB and RIBPOSTERIOR
				// together: 162.2 + 47 = 209.2, and 209 + 47 = 256.
				adorner = CreateSubBodyPart(humanBody, HumanBodyPart.CHEST, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(162.2, 159), new Size(94, 55));
				subBodyPartAdorners.Add(adorner);

				adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RLRIB, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(210, 190), new Size(41.5, 45));
				subBodyPartAdorners.Add(adorner);

				adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LLRIB, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(165, 190), new Size(41.5, 45));
				subBodyPartAdorners.Add(adorner);

				adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RULRIB, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(187, 190), new Size(41.5, 45));
				subBodyPartAdorners.Add(adorner);

				adorner = CreateSubBodyPart(humanBody, HumanBodyPart.LULRIB, new List<HumanBodyView>() { HumanBodyView.Anterior },
				new Point(165, 190), new Size(85, 52.5));
				subBodyPartAdorners.Add(adorner);

				// The value is read once while the regions are built, so whether the posterior rib
				// regions exist reflects the datapoint only at the moment this method runs.
				DynamicModel datapoints = Tables.GetValue<DynamicModel>(TableStringDeclarations.TB_DATAPOINTS);
				var intrathoracic = datapoints.GetValue<decimal?>(ColumnStringDeclarations.DP_INTRATHORACIC);

				// A null datapoint never equals expectedIntrathoracic, so these three posterior
				// regions are added only when the stored value is exactly 1.
				if (intrathoracic == expectedIntrathoracic) {
					// These three regions share a row at y 149 with height 45, so they overlap
					// both the cervical row (120 to 159) and the lung row that starts at 159.
					adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RIB_POSTERIOR_LEFT, new List<HumanBodyView>() { HumanBodyView.Posterior },
					new Point(198, 149), new Size(20, 45));
					subBodyPartAdorners.Add(adorner);

					adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RIBCAGE_POSTERIOR, new List<HumanBodyView>() { HumanBodyView.Posterior },
					new Point(158, 149), new Size(41.5, 45));
					subBodyPartAdorners.Add(adorner);

					adorner = CreateSubBodyPart(humanBody, HumanBodyPart.RIB_POSTERIOR_RIGHT, new List<HumanBodyView>() { HumanBodyView.Posterior },
					new Point(214.5, 149), new Size(41.5, 45));
					subBodyPartAdorners.Add(adorner);
				}
			}
		}
		/// <summary>
		/// Single factory for sub-body regions: the display name is looked up in BodyPartNames by
		/// the enum member's name text, and each region starts hidden and flagged as a sub-part, so
		/// it shows only after something else changes its Visibility.
		/// </summary>
		static Adorner CreateSubBodyPart(Image humanBody, HumanBodyPart bodyPart, List<HumanBodyView> belongsTo, Point startLocation, Size size) {
			return new RectangleAdorner(humanBody, bodyPart, belongsTo, startLocation, size) {
				BodyPartName = BodyPartNames[bodyPart.ToString()],
				IsSubBodyPart = true,
				Visibility = Visibility.Hidden
			};
		}
		/// <summary>
		/// Returns a new list of weighted regions for one body type and one view; a bodyType with
		/// no matching case yields an empty list. The two views of a type add up to 100. For an
		/// adult, the front is 4.5 + 1 + 9 + 9 + 4.5×2 + 9×2 = 50.5 and the back is 4.5 + 9 + 9 +
		/// 4.5×2 + 9×2 = 49.5. Head, arms and legs appear in both views with the same weight.
		/// </summary>
		public static List<IAdorner> CreateBodyPartsForRuleOf9(Image humanBody, HumanBodyType bodyType, HumanBodyView bodyView) {
			var adorners = new List<IAdorner>();
			bool anterior = bodyView == HumanBodyView.Anterior;
			// Each slot names a screen position, not a limb: leftArmSlot is always drawn at the
			// left-hand x coordinate, and only the back-view branches change which limb is placed
			// there.
			var leftArmSlot = HumanBodyPart.LEFTARM;
			var rightArmSlot = HumanBodyPart.RIGHTARM;
			var leftLegSlot = HumanBodyPart.LEFTLEG;
			var rightLegSlot = HumanBodyPart.RIGHTLEG;
			switch (bodyType) {
				case HumanBodyType.Adult:
					// This variable is declared in the first case but is scoped to the whole
					// switch block, so later cases assign to the same variable; reordering or
					// removing this case requires moving the declaration ahead of them.
					IAdorner adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.HEAD, 4.5, new Point(180.2, 47.5), new Size(57, 97.5));
					adorners.Add(adorner);
					if (anterior) {
						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.BURNPERINAEUM, 1, new Point(195.3, 300), new Size(30, 36));
						adorners.Add(adorner);

						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.CHEST, 9, new Point(158.3, 148.75), new Size(102, 123.5));
						adorners.Add(adorner);

						// The outline is the lower-abdomen rectangle, about 158.8 to 257 by 272 to
						// 336, with a notch cut up from its bottom edge at x 195.3 to 225.3 and y
						// 300 to 336. That notch is exactly the 30x36 perineum box added above, so
						// the two regions do not overlap.
						var burnPoints = new[] {
						new Point(158.8, 272),
						new Point(257, 272),
						new Point(257, 336),
						new Point(225.3, 336),
						new Point(225.3, 300),
						new Point(195.3, 300),
						new Point(195.3, 336),
						new Point(158.5, 336)
					};
						// The polygon adorner's constructor takes no side or weight, so both are
						// set through IBurntBodyAreaAdorner afterwards. Its 98.5x64 bounding box
						// matches the back-view rectangle for the same part.
						adorner = new PolygonBurntBodyAreaAdorner(humanBody, HumanBodyPart.BURNLOWERABDOMEN, new Point(158.8, 272), new Size(98.5, 64), burnPoints);
						var burntArea = (IBurntBodyAreaAdorner)adorner;
						burntArea.IsAnterior = anterior;
						burntArea.BurnPercentage = 9;
						adorners.Add(adorner);
					} else {
						// In the back view the limb slots swap: the region at the image's
						// left-hand x coordinate is reported as RIGHTARM and the one at the right
						// as LEFTARM, and the legs swap the same way.
						leftArmSlot = HumanBodyPart.RIGHTARM;
						rightArmSlot = HumanBodyPart.LEFTARM;
						leftLegSlot = HumanBodyPart.RIGHTLEG;
						rightLegSlot = HumanBodyPart.LEFTLEG;

						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.BURNUPPERBACK, 9, new Point(158.3, 148.75), new Size(102, 123.5));
						adorners.Add(adorner);

						// The back view uses a plain rectangle with the front polygon's bounds,
						// because no perineum region is cut out of it.
						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.BURNLOWERABDOMEN, 9, new Point(158.8, 272), new Size(98.5, 64));
						adorners.Add(adorner);
					}
					// Arms and legs are added after the if/else, so they use whichever slot names
					// the branch chose.
					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, leftArmSlot, 4.5, new Point(58.3, 148.75), new Size(100, 200.5));
					adorners.Add(adorner);

					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, rightArmSlot, 4.5, new Point(260.8, 148.75), new Size(100, 200.5));
					adorners.Add(adorner);

					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, leftLegSlot, 9, new Point(153.8, 336.165), new Size(45.5, 230));
					adorners.Add(adorner);

					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, rightLegSlot, 9, new Point(213.8, 335.165), new Size(45.5, 230));
					adorners.Add(adorner);
					break;
				// Same structure and weights as Adult, with smaller boxes; here the polygon's
				// notch matches the 30x36 perineum box at x 193 to 223, y 300 to 336.
				case HumanBodyType.Adolescent:
					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.HEAD, 4.5, new Point(184.2, 69.5), new Size(45, 79));
					adorners.Add(adorner);
					if (anterior) {
						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.BURNPERINAEUM, 1, new Point(193, 300), new Size(30, 36));
						adorners.Add(adorner);

						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.CHEST, 9, new Point(162.2, 159), new Size(94, 125));
						adorners.Add(adorner);

						var burnPoints = new[] {
						new Point(156.2, 284),
						new Point(256.2, 284),
						new Point(256.2, 336),
						new Point(223, 336),
						new Point(223, 300),
						new Point(193, 300),
						new Point(193, 336),
						new Point(156.2, 336)
					};
						adorner = new PolygonBurntBodyAreaAdorner(humanBody, HumanBodyPart.BURNLOWERABDOMEN, new Point(156.2, 284), new Size(100, 52), burnPoints);
						var burntArea = (IBurntBodyAreaAdorner)adorner;
						burntArea.IsAnterior = anterior;
						burntArea.BurnPercentage = 9;
						adorners.Add(adorner);
					} else {
						leftArmSlot = HumanBodyPart.RIGHTARM;
						rightArmSlot = HumanBodyPart.LEFTARM;
						leftLegSlot = HumanBodyPart.RIGHTLEG;
						rightLegSlot = HumanBodyPart.LEFTLEG;

						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.BURNUPPERBACK, 9, new Point(162.2, 159), new Size(94, 125));
						adorners.Add(adorner);

						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.BURNLOWERABDOMEN, 9, new Point(156.2, 284), new Size(100, 52));
						adorners.Add(adorner);
					}
					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, leftArmSlot, 4.5, new Point(80.2, 159.5), new Size(80, 187));
					adorners.Add(adorner);

					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, rightArmSlot, 4.5, new Point(256.2, 159.5), new Size(80, 187));
					adorners.Add(adorner);

					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, leftLegSlot, 9, new Point(156.2, 336.11), new Size(45, 230));
					adorners.Add(adorner);

					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, rightLegSlot, 9, new Point(212.2, 336.11), new Size(45, 230));
					adorners.Add(adorner);
					break;
				// Same structure and weights as Adult; the child's notch matches the 30x32
				// perineum box at x 192.3 to 222.3, y 300 to 332.
				case HumanBodyType.Child:
					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.HEAD, 4.5, new Point(173.2, 56.5), new Size(66, 98));
					adorners.Add(adorner);
					if (anterior) {
						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.BURNPERINAEUM, 1, new Point(192.3, 300), new Size(30, 32));
						adorners.Add(adorner);

						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.CHEST, 9, new Point(162.2, 160.5), new Size(93, 119));
						adorners.Add(adorner);

						var burnPoints = new[] {
						new Point(158.2, 282),
						new Point(252.2, 282),
						new Point(252.2, 332),
						new Point(222.3, 332),
						new Point(222.3, 300),
						new Point(192.3, 300),
						new Point(192.3, 332),
						new Point(158.2, 332)
					};
						adorner = new PolygonBurntBodyAreaAdorner(humanBody, HumanBodyPart.BURNLOWERABDOMEN, new Point(158.2, 282), new Size(94, 50), burnPoints);
						var burntArea = (IBurntBodyAreaAdorner)adorner;
						burntArea.IsAnterior = anterior;
						burntArea.BurnPercentage = 9;
						adorners.Add(adorner);
					} else {
						leftArmSlot = HumanBodyPart.RIGHTARM;
						rightArmSlot = HumanBodyPart.LEFTARM;
						leftLegSlot = HumanBodyPart.RIGHTLEG;
						rightLegSlot = HumanBodyPart.LEFTLEG;

						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.BURNUPPERBACK, 9, new Point(162.2, 160.5), new Size(93, 119));
						adorners.Add(adorner);

						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.BURNLOWERABDOMEN, 9, new Point(158.2, 282), new Size(94, 50));
						adorners.Add(adorner);
					}
					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, leftArmSlot, 4.5, new Point(46.2, 160.5), new Size(115, 175));
					adorners.Add(adorner);

					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, rightArmSlot, 4.5, new Point(256.2, 160.5), new Size(115, 175));
					adorners.Add(adorner);

					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, leftLegSlot, 9, new Point(157.2, 332.11), new Size(42, 230));
					adorners.Add(adorner);

					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, rightLegSlot, 9, new Point(213.2, 332.11), new Size(42, 230));
					adorners.Add(adorner);
					break;
				case HumanBodyType.Infant:
					// Infant weights differ from the other types. The head is 9, each leg is 6.75,
					// and the trunk is a single CHEST region: 18 on the front polygon and 18 on the
					// back rectangle.
					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.HEAD, 9, new Point(164.2, 128.5), new Size(84, 105));
					adorners.Add(adorner);
					if (anterior) {
						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.BURNPERINAEUM, 1, new Point(197.3, 370), new Size(20, 15));
						adorners.Add(adorner);

						// The front trunk outline runs from 166.2 to 253.2 at the top and narrows
						// slightly to 164.2 to 251.2 at y 385. Its notch at x 197.3 to 217.3, y
						// 370 to 385 matches the 20x15 perineum box.
						var burnPoints = new[] {
						new Point(166.2, 235.5),
						new Point(253.2, 235.5),
						new Point(251.2, 385),
						new Point(217.3, 385),
						new Point(217.3, 370),
						new Point(197.3, 370),
						new Point(197.3, 385),
						new Point(164.2, 385)
					};
						adorner = new PolygonBurntBodyAreaAdorner(humanBody, HumanBodyPart.CHEST, new Point(166.2, 235.5), new Size(87, 150), burnPoints);
						var burntArea = (IBurntBodyAreaAdorner)adorner;
						burntArea.IsAnterior = anterior;
						burntArea.BurnPercentage = 18;
						adorners.Add(adorner);
					} else {
						leftArmSlot = HumanBodyPart.RIGHTARM;
						rightArmSlot = HumanBodyPart.LEFTARM;
						leftLegSlot = HumanBodyPart.RIGHTLEG;
						rightLegSlot = HumanBodyPart.LEFTLEG;

						adorner = CreateBodyPartForRuleOf9(humanBody, anterior, HumanBodyPart.CHEST, 18, new Point(166.2, 235.5), new Size(87, 150));
						adorners.Add(adorner);
					}
					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, leftArmSlot, 4.5, new Point(62.2, 235.5), new Size(95, 110));
					adorners.Add(adorner);

					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, rightArmSlot, 4.5, new Point(258.2, 235.5), new Size(95, 110));
					adorners.Add(adorner);

					// Infant totals also reach 100: the front is 9 + 1 + 18 + 4.5×2 + 6.75×2 =
					// 50.5 and the back is 9 + 18 + 9 + 13.5 = 49.5.
					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, leftLegSlot, 6.75, new Point(152.2, 385), new Size(45, 152));
					adorners.Add(adorner);

					adorner = CreateBodyPartForRuleOf9(humanBody, anterior, rightLegSlot, 6.75, new Point(215.2, 385), new Size(45, 152));
					adorners.Add(adorner);
					break;
			}
			// For each of the four handled body types, HEAD is the first entry, followed by the
			// view-specific trunk regions and then the arms and legs.
			return adorners;
		}
	}
}

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Presentation.UserControls
{
    public static partial class HumanBodyPartHelper
    {
        /// <summary>
        /// Lookup from region identifier to display caption across the male, female, boy and infant
        /// diagrams. Several identifiers share one caption, so captions are not unique and cannot
        /// be reversed into a single identifier. The collection initializer calls Add, so a
        /// repeated key throws when the class is first used, and reading a missing key through the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, string> BodyPartNames { get; } = new Dictionary<string, string>
        {
            { MH10.LEFT_SIDE_Guidid, GlobalCaptions.TORSO_LEFTSIDE },
            { MH10.RIGHT_SIDE_Guidid, GlobalCaptions.TORSO_RIGHTSIDE },
            { MH10.LOWER_BACK_Guidid, GlobalCaptions.TORSO_LOWERBACK },
            { MH10.UPPER_BACK_Guidid, GlobalCaptions.TORSO_UPPERBACK },
            { FH10.LOWER_BACK_Guidid, GlobalCaptions.TORSO_LOWERBACK },
            { FH10.UPPER_BACK_Guidid, GlobalCaptions.TORSO_UPPERBACK },
            { MH10.NECK_Guidid, GlobalCaptions.TORSO_NECK },
            { FH10.NECK_GUIDID, GlobalCaptions.TORSO_NECK },
            { HB10.NECK_Guidid, GlobalCaptions.TORSO_NECK },
            { IH10.NECK_GUIDID, GlobalCaptions.TORSO_NECK },
            { MH10.LEFT_URI_Guidid, GlobalCaptions.TORSO_LEFTURINARY },
            { MH10.RIGHT_URI_Guidid, GlobalCaptions.TORSO_RIGHTURINARY },
            { MH10.RIGHT_CHEST_Guidid, GlobalCaptions.TORSO_RIGHTCHEST },
            { MH10.LOWER_ABD_Guidid, GlobalCaptions.TORSO_LOWERABDOMEN },
            { MH10.UPPER_ABD_Guidid, GlobalCaptions.TORSO_UPPERABDOMEN },
            { MH10.LEFT_CHEST_Guidid, GlobalCaptions.TORSO_LEFTCHEST },
            { FH10.LEFT_CHEST_GUIDID, GlobalCaptions.TORSO_LEFTCHEST },
            { FH10.RIGHT_CHEST_GUIDID, GlobalCaptions.TORSO_RIGHTCHEST },
            { FH10.LEFT_ABD_GUIDID, GlobalCaptions.TORSO_LOWERABDOMEN },
            { FH10.RIGHT_ABD_GUIDID, GlobalCaptions.TORSO_UPPERABDOMEN },
            { FH10.LEFT_URI_GUIDID, GlobalCaptions.TORSO_LEFTURINARY },
            { FH10.RIGHT_URI_GUIDID, GlobalCaptions.TORSO_RIGHTURINARY },
            { FH10.LOWER_PEL_GUIDID, GlobalCaptions.TORSO_LOWERPELVIS },
            { FH10.FRONT_GU_GUIDID, GlobalCaptions.TORSO_FRONTGENITOURINARY },
            { HB10.LEFT_SIDE_GUIDID, GlobalCaptions.TORSO_LEFTSIDE },
            { HB10.RIGHT_SIDE_GUIDID, GlobalCaptions.TORSO_RIGHTSIDE },
            { HB10.LOWER_BACK_GUIDID, GlobalCaptions.TORSO_LOWERBACK },
            { HB10.UPPER_BACK_GUIDID, GlobalCaptions.TORSO_UPPERBACK },
            { HB10.LEFT_CHEST_GUIDID, GlobalCaptions.TORSO_LEFTCHEST },
            { HB10.RIGHT_CHEST_GUIDID, GlobalCaptions.TORSO_RIGHTCHEST },
            { HB10.LOWER_ABD_GUIDID, GlobalCaptions.TORSO_LOWERABDOMEN },
            { HB10.UPPER_ABD_GUIDID, GlobalCaptions.TORSO_UPPERABDOMEN },
            { HB10.LEFT_URI_GUIDID, GlobalCaptions.TORSO_LEFTURINARY },
            { HB10.RIGHT_URI_GUIDID, GlobalCaptions.TORSO_RIGHTURINARY },
            { IH10.LEFT_SIDE_GUIDID, GlobalCaptions.TORSO_LEFTSIDE },
            { IH10.RIGHT_SIDE_GUIDID, GlobalCaptions.TORSO_RIGHTSIDE },
            { IH10.LOWER_BACK_GUIDID, GlobalCaptions.TORSO_LOWERBACK },
            { IH10.UPPER_BACK_GUIDID, GlobalCaptions.TORSO_UPPERBACK },
            { IH10.LEFT_CHEST_GUIDID, GlobalCaptions.TORSO_LEFTCHEST },
            { IH10.RIGHT_CHEST_GUIDID, GlobalCaptions.TORSO_RIGHTCHEST },
            { IH10.LOWER_ABD_GUIDID, GlobalCaptions.TORSO_LOWERABDOMEN },
            { IH10.UPPER_ABD_GUIDID, GlobalCaptions.TORSO_UPPERABDOMEN },
            { IH10.LEFT_URI_GUIDID, GlobalCaptions.TORSO_LEFTURINARY },
            { IH10.RIGHT_URI_GUIDID, GlobalCaptions.TORSO_RIGHTURINARY },
            { MH10.R_DELTOID_Guidid, GlobalCaptions.RIGHT_DELTOID },
            { MH10.L_DELTOID_Guidid, GlobalCaptions.LEFT_DELTOID },
            { MH10.R_ELBOW_Guidid, GlobalCaptions.RIGHT_ELBOW },
            { MH10.L_ELBOW_Guidid, GlobalCaptions.LEFT_ELBOW },
            { MH10.R_WRIST_Guidid, GlobalCaptions.RIGHT_WRIST },
            { MH10.L_WRIST_Guidid, GlobalCaptions.LEFT_WRIST },
            { MH10.R_HAND_Guidid, GlobalCaptions.RIGHT_HAND },
            { MH10.L_HAND_Guidid, GlobalCaptions.LEFT_HAND },
            { FH10.R_ELBOW_GUIDID, GlobalCaptions.RIGHT_ELBOW },
            { FH10.L_ELBOW_GUIDID, GlobalCaptions.LEFT_ELBOW },
            { FH10.R_WRIST_GUIDID, GlobalCaptions.RIGHT_WRIST },
            { FH10.L_WRIST_GUIDID, GlobalCaptions.LEFT_WRIST },
            { FH10.R_HAND_GUIDID, GlobalCaptions.RIGHT_HAND },
            { FH10.L_HAND_GUIDID, GlobalCaptions.LEFT_HAND },
            { HB10.RIGHT_DELTOID_Guidid, GlobalCaptions.RIGHT_DELTOID },
            { HB10.LEFT_DELTOID_Guidid, GlobalCaptions.LEFT_DELTOID },
            { HB10.RIGHT_ELBOW_Guidid, GlobalCaptions.RIGHT_ELBOW },
            { HB10.LEFT_ELBOW_Guidid, GlobalCaptions.LEFT_ELBOW },
            { HB10.RIGHT_WRIST_Guidid, GlobalCaptions.RIGHT_WRIST },
            { HB10.LEFT_WRIST_Guidid, GlobalCaptions.LEFT_WRIST },
            { HB10.RIGHT_HAND_Guidid, GlobalCaptions.RIGHT_HAND },
            { HB10.LEFT_HAND_Guidid, GlobalCaptions.LEFT_HAND },
            { IH10.R_ELBOW_GUIDID, GlobalCaptions.RIGHT_ELBOW },
            { IH10.L_ELBOW_GUIDID, GlobalCaptions.LEFT_ELBOW },
            { IH10.R_WRIST_GUIDID, GlobalCaptions.RIGHT_WRIST },
            { IH10.L_WRIST_GUIDID, GlobalCaptions.LEFT_WRIST },
            { IH10.R_HAND_GUIDID, GlobalCaptions.RIGHT_HAND },
            { IH10.L_HAND_GUIDID, GlobalCaptions.LEFT_HAND },
            { MH10.MIDDLE_UPPER_LEG_Guidid, GlobalCaptions.UPPER_LEG },
            { MH10.MIDDLE_LOWER_LEG_Guidid, GlobalCaptions.LOWER_LEG },
            { MH10.R_HIP_Guidid, GlobalCaptions.RIGHT_HIP },
            { MH10.L_HIP_Guidid, GlobalCaptions.LEFT_HIP },
            { MH10.R_KNEE_Guidid, GlobalCaptions.RIGHT_KNEE },
            { MH10.L_KNEE_Guidid, GlobalCaptions.LEFT_KNEE },
            { FH10.R_HIP_GUIDID, GlobalCaptions.RIGHT_HIP },
            { HB10.MIDDLE_UPPER_LEG_GUIDID, GlobalCaptions.UPPER_LEG },
            { HB10.MIDDLE_LOWER_LEG_GUIDID, GlobalCaptions.LOWER_LEG },
            { HB10.RIGHT_HIP_GUIDID, GlobalCaptions.RIGHT_HIP },
            { HB10.LEFT_HIP_GUIDID, GlobalCaptions.LEFT_HIP },
            { IH10.L_HIP_GUIDID, GlobalCaptions.LEFT_HIP }
        };

        /// <summary>
        /// Maps each body diagram image path to the head image shown with it: front and anterior
        /// views use "head.png", back and posterior views use "head_back.png". Keys use the default
        /// ordinal comparer, so a path must match exactly, including case (for example
        /// "maleFront.png" but "MaleBack.png"). A new diagram image needs its own entry here, and a
        /// repeated path throws on first use of the class.
        /// </summary>
        public static Dictionary<string, string> BodyImagePath { get; } = new Dictionary<string, string>
        {
            { "/pelsaZo.Presentation;component/Images/Male/maleFront.png", "head.png" },
            { "/pelsaZo.Presentation;component/Images/Male/MaleBack.png", "head_back.png" },
            { "/pelsaZo.Presentation;component/Images/Male/MaleAnterior.png", "head.png" },
            { "/pelsaZo.Presentation;component/Images/Male/MalePosterior.png", "head_back.png" },
            { "/pelsaZo.Presentation;component/Images/Male/male_anterior_ems_new.png", "head.png" },
            { "/pelsaZo.Presentation;component/Images/Male/male_posterior_ems_new.png", "head_back.png" },
            { "/pelsaZo.Presentation;component/Images/Female/femaleFront.png", "head.png" },
            { "/pelsaZo.Presentation;component/Images/Female/femaleBack.png", "head_back.png" },
            { "/pelsaZo.Presentation;component/Images/Female/female_anterior.png", "head.png" },
            { "/pelsaZo.Presentation;component/Images/Female/female_posterior.png", "head_back.png" },
            { "/pelsaZo.Presentation;component/Images/Female/female_anterior_ems_new.png", "head.png" },
            { "/pelsaZo.Presentation;component/Images/Female/female_posterior_ems_new.png", "head_back.png" },
            { "/pelsaZo.Presentation;component/Images/Boy/boyFront.png", "head.png" },
            { "/pelsaZo.Presentation;component/Images/Boy/boyBack.png", "head_back.png" },
            { "/pelsaZo.Presentation;component/Images/Boy/boy_anterior.png", "head.png" },
            { "/pelsaZo.Presentation;component/Images/Boy/boy_posterior.png", "head_back.png" },
            { "/pelsaZo.Presentation;component/Images/Boy/boy_anterior_ems_new.png", "head.png" },
            { "/pelsaZo.Presentation;component/Images/Boy/boy_posterior_ems_new.png", "head_back.png" },
            { "/pelsaZo.Presentation;component/Images/Infant/infantFront.png", "head.png" },
            { "/pelsaZo.Presentation;component/Images/Infant/infantBack.png", "head_back.png" },
            { "/pelsaZo.Presentation;component/Images/Infant/infant_anterior.png", "head.png" },
            { "/pelsaZo.Presentation;component/Images/Infant/infant_posterior.png", "head_back.png" },
            { "/pelsaZo.Presentation;component/Images/Infant/infant_anterior_ems_new.png", "head.png" },
            { "/pelsaZo.Presentation;component/Images/Infant/infant_posterior_ems_new.png", "head_back.png" }
        };

        /// <summary>
        /// Static, so one value is shared by every caller in the process.
        /// </summary>
        public static Framework.Dynamic.Models.DynamicModel Tables { get; set; }

        /// <summary>
        /// Builds the clickable region overlays for one diagram image. Every call returns a new
        /// list that the caller owns, and isNemsis35 is passed unchanged to the per-type builder.
        /// </summary>
        public static List<Adorner> CreateMainBodyParts(Image humanBody, HumanBodyType bodyType, HumanBodyView bodyView, bool isNemsis35)
        {
            // The per-type builders add their overlays to this list in place rather than returning
            // their own.
            var adorners = new List<Adorner>();
            // There is no default branch, so a body type not listed here returns an empty list
            // instead of throwing.
            switch (bodyType)
            {
                case HumanBodyType.Male:
                    CreateMainBodyPartForMale(humanBody, adorners, isNemsis35);
                    break;

                case HumanBodyType.Female:
                    CreateMainBodyPartForFemale(humanBody, adorners, isNemsis35);
                    break;

                case HumanBodyType.Boy:
                    CreateMainBodyPartForBoy(humanBody, adorners, isNemsis35);
                    break;

                case HumanBodyType.Infant:
                    CreateMainBodyPartForInfant(humanBody, adorners, isNemsis35);
                    break;
            }
            return adorners;
        }
    }
}

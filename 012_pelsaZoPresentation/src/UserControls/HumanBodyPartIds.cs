namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// The regions of the male body diagram that have a caption in HumanBodyPartHelper.BodyPartNames: each
    /// value is the name of the HumanBodyPart member drawn for that region, the key the helper
    /// looks captions up by.
    /// </summary>
    public static class MH10
    {
        public const string LEFT_CHEST_Guidid = "MaleLeftThoraceacicWall";
        public const string RIGHT_CHEST_Guidid = "MaleRightThoraceacicWall";
        public const string LEFT_SIDE_Guidid = "MaleLefttQuadrants";
        public const string RIGHT_SIDE_Guidid = "MaleRightQuadrant";
        public const string LOWER_BACK_Guidid = "LowerBack";
        public const string UPPER_BACK_Guidid = "UpperBack";
        public const string NECK_Guidid = "Neck";
        public const string LEFT_URI_Guidid = "MaleLefttQuadrants2";
        public const string RIGHT_URI_Guidid = "MaleRightQuadrant1";
        public const string LOWER_ABD_Guidid = "MaleLowerAbdomen";
        public const string UPPER_ABD_Guidid = "MaleUpperAbdomenc";
        public const string R_DELTOID_Guidid = "InternalRightShoulder";
        public const string L_DELTOID_Guidid = "ExternalLeftShoulder";
        public const string R_ELBOW_Guidid = "ExternalRightElbow";
        public const string L_ELBOW_Guidid = "ExternalLeftElbow";
        public const string R_WRIST_Guidid = "MaleRightForearm";
        public const string L_WRIST_Guidid = "MaleLeftForearm";
        public const string R_HAND_Guidid = "ExternalRightHand";
        public const string L_HAND_Guidid = "ExternalLeftHand";
        public const string R_HIP_Guidid = "MaleRightButtuck";
        public const string L_HIP_Guidid = "MaleLeftbuttuck";
        public const string R_KNEE_Guidid = "ExternalRightKnee";
        public const string L_KNEE_Guidid = "ExternalLeftKnee";
        public const string MIDDLE_UPPER_LEG_Guidid = "MaleRightLegUpper";
        public const string MIDDLE_LOWER_LEG_Guidid = "ExternalRightLowerLeg";
    }

    /// <summary>
    /// The regions of the female body diagram that have a caption in HumanBodyPartHelper.BodyPartNames: each
    /// value is the name of the HumanBodyPart member drawn for that region, the key the helper
    /// looks captions up by.
    /// </summary>
    public static class FH10
    {
        public const string FRONT_GU_GUIDID = "LowerAbdomenFront";
        public const string LEFT_ABD_GUIDID = "LLQ";
        public const string RIGHT_ABD_GUIDID = "RUQ";
        public const string LEFT_CHEST_GUIDID = "FemaleLeftBreast";
        public const string RIGHT_CHEST_GUIDID = "FemaleRightBreast";
        public const string LEFT_URI_GUIDID = "LFLANK";
        public const string RIGHT_URI_GUIDID = "RFLANK";
        public const string LOWER_BACK_Guidid = "FemaleLowerBack";
        public const string UPPER_BACK_Guidid = "FemaleUpperBack";
        public const string LOWER_PEL_GUIDID = "PELVIS";
        public const string L_ELBOW_GUIDID = "FemaleLeftElbow";
        public const string R_ELBOW_GUIDID = "FemaleRightElbow";
        public const string L_WRIST_GUIDID = "FemaleLeftWrist";
        public const string R_WRIST_GUIDID = "FemaleRightWrist";
        public const string L_HAND_GUIDID = "LeftFingerThumb";
        public const string R_HAND_GUIDID = "RightPalmOfHand";
        public const string NECK_GUIDID = "CERVICAL";
        public const string R_HIP_GUIDID = "FemaleRightIliacCrest";
    }

    /// <summary>
    /// The regions of the boy body diagram that have a caption in HumanBodyPartHelper.BodyPartNames: each
    /// value is the name of the HumanBodyPart member drawn for that region, the key the helper
    /// looks captions up by.
    /// </summary>
    public static class HB10
    {
        public const string LEFT_CHEST_GUIDID = "INTERTHORACIC_L";
        public const string RIGHT_CHEST_GUIDID = "INTERTHORACIC_R";
        public const string LEFT_SIDE_GUIDID = "Generic_Left";
        public const string RIGHT_SIDE_GUIDID = "Generic_Right";
        public const string LOWER_BACK_GUIDID = "Hips_Back_Pelvis";
        public const string UPPER_BACK_GUIDID = "Chest_Back";
        public const string LOWER_ABD_GUIDID = "Abdomen_Front";
        public const string UPPER_ABD_GUIDID = "ABDOMEN";
        public const string LEFT_URI_GUIDID = "Glutes_L_Back";
        public const string RIGHT_URI_GUIDID = "Glutes_R_Back";
        public const string NECK_Guidid = "Neck_Front";
        public const string LEFT_DELTOID_Guidid = "LEFT_SHOULDER";
        public const string RIGHT_DELTOID_Guidid = "RIGHT_SHOULDER";
        public const string LEFT_ELBOW_Guidid = "L_Elbow_Back";
        public const string RIGHT_ELBOW_Guidid = "R_Elbow_Back";
        public const string LEFT_WRIST_Guidid = "L_Forearm_Front";
        public const string RIGHT_WRIST_Guidid = "R_Forearm_Front";
        public const string LEFT_HAND_Guidid = "L_Hand_Front";
        public const string RIGHT_HAND_Guidid = "R_Hand_Front";
        public const string LEFT_HIP_GUIDID = "L_FemurThigh";
        public const string RIGHT_HIP_GUIDID = "R_FemurThigh";
        public const string MIDDLE_UPPER_LEG_GUIDID = "L_Quad_Thigh_Front";
        public const string MIDDLE_LOWER_LEG_GUIDID = "L_Calf_Front";
    }

    /// <summary>
    /// The regions of the infant body diagram that have a caption in HumanBodyPartHelper.BodyPartNames: each
    /// value is the name of the HumanBodyPart member drawn for that region, the key the helper
    /// looks captions up by.
    /// </summary>
    public static class IH10
    {
        public const string LEFT_CHEST_GUIDID = "LeftIntraThoracic";
        public const string RIGHT_CHEST_GUIDID = "RightIntraThoracic";
        public const string LEFT_SIDE_GUIDID = "LeftInfantPosterioaxillaryLine";
        public const string RIGHT_SIDE_GUIDID = "RightInfantPosterioaxillaryLine";
        public const string LOWER_BACK_GUIDID = "BackLowerTorso";
        public const string UPPER_BACK_GUIDID = "BackBack";
        public const string LOWER_ABD_GUIDID = "FrontLowerTorso";
        public const string UPPER_ABD_GUIDID = "FrontMiddleTorso";
        public const string LEFT_URI_GUIDID = "LeftInfantButtock";
        public const string RIGHT_URI_GUIDID = "RightInfantButtock";
        public const string NECK_GUIDID = "FrontNeck";
        public const string L_ELBOW_GUIDID = "LeftElbow";
        public const string R_ELBOW_GUIDID = "RightElbow";
        public const string L_WRIST_GUIDID = "LeftWrist";
        public const string R_WRIST_GUIDID = "RightWrist";
        public const string L_HAND_GUIDID = "LeftHand";
        public const string R_HAND_GUIDID = "RightHand";
        public const string L_HIP_GUIDID = "LeftInfantSuperolateralThigh";
    }

    /// <summary>
    /// Display captions of the body diagram regions.
    /// </summary>
    public static class GlobalCaptions
    {
        public const string LEFT_DELTOID = "Left Deltoid";
        public const string LEFT_ELBOW = "Left Elbow";
        public const string LEFT_HAND = "Left Hand";
        public const string LEFT_HIP = "Left Hip";
        public const string LEFT_KNEE = "Left Knee";
        public const string LEFT_WRIST = "Left Wrist";
        public const string LOWER_LEG = "Lower Leg";
        public const string RIGHT_DELTOID = "Right Deltoid";
        public const string RIGHT_ELBOW = "Right Elbow";
        public const string RIGHT_HAND = "Right Hand";
        public const string RIGHT_HIP = "Right Hip";
        public const string RIGHT_KNEE = "Right Knee";
        public const string RIGHT_WRIST = "Right Wrist";
        public const string TORSO_FRONTGENITOURINARY = "Torso - Front Genitourinary";
        public const string TORSO_LEFTCHEST = "Torso - Left Chest";
        public const string TORSO_LEFTSIDE = "Torso - Left Side";
        public const string TORSO_LEFTURINARY = "Torso - Left Urinary";
        public const string TORSO_LOWERABDOMEN = "Torso - Lower Abdomen";
        public const string TORSO_LOWERBACK = "Torso - Lower Back";
        public const string TORSO_LOWERPELVIS = "Torso - Lower Pelvis";
        public const string TORSO_NECK = "Torso - Neck";
        public const string TORSO_RIGHTCHEST = "Torso - Right Chest";
        public const string TORSO_RIGHTSIDE = "Torso - Right Side";
        public const string TORSO_RIGHTURINARY = "Torso - Right Urinary";
        public const string TORSO_UPPERABDOMEN = "Torso - Upper Abdomen";
        public const string TORSO_UPPERBACK = "Torso - Upper Back";
        public const string UPPER_LEG = "Upper Leg";
    }
}

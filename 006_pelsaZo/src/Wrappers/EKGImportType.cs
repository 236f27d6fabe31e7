namespace pelsaZo.Wrappers
{
    /// <summary>
    /// The EKG monitor the unit imports from, as stored in the EKG import setting: 1 LifePak
    /// (Physio-Control), 2 Zoll, 3 Philips.
    /// </summary>
    public enum EKGImportType
    {
        PhysioControlLifePak = 1,
        ZollECGPackage = 2,
        Phillips = 3
    }
}

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// PR_MAIN.REF_TYPE: where the patient was referred from (values as SetRefrecButton and
    /// DispatchController read them: 2 hospital, 1 EMS, 0 other).
    /// </summary>
    public enum ReferringType
    {
        OtherReferring = 0,
        EMSReferring = 1,
        HospitalReferring = 2
    }

    /// <summary>
    /// PR_MAIN.REC_TYPE: where the patient was taken (2 hospital, 1 EMS, 0 other).
    /// </summary>
    public enum ReceivingType
    {
        OtherReceiving = 0,
        EmsReceiving = 1,
        HospitalReceiving = 2
    }
}

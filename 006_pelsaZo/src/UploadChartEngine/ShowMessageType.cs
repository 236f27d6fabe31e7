/*
 * Button choices for upload-engine messages: OK, OK/Cancel, Yes/No.
 */
namespace pelsaZo.UploadChartEngine
{
    public enum ShowMessageType
    {
        OK,
        OkCancel,
        YesNo
    }
}

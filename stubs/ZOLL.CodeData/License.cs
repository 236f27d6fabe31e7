// Stand-in for ZOLL.CodeData.License (ZOLL CodeData SDK): holds the key the caller assigns; the SDK's own key validation is not rebuilt.
namespace ZOLL.CodeData.License
{
    public class License
    {
        public string Key { get; set; }
    }
}

/*
 * Data carrier for one gateway call's result: a status code with its flag and message, and the
 * payload as text, XML or extension data.
 */
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace pelsaZo.emsWebApi.gateway.DTO
{
    public class GenericReturnType
    {
        public ExtensionDataObject ExtensionData { get; set; }
        public string ReturnData { get; set; }
        public XElement ReturnDataXML { get; set; }
        public int StatusCode { get; set; }
        public bool StatusCodeSpecified { get; set; }
        public string StatusMessage { get; set; }
    }
}

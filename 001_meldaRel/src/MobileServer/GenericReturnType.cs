namespace meldaRel.MobileServer
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Reply of the SOAP mobile service: a status code (0 is success), its message and the data as
    /// text and as XML.
    /// </summary>
    [DataContract(Name = "GenericReturnType", Namespace = "http://schemas.datacontract.org/2004/07/MobileServer")]
    public class GenericReturnType : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public string ReturnData { get; set; }

        [DataMember]
        public System.Xml.Linq.XElement ReturnDataXML { get; set; }

        [DataMember]
        public int StatusCode { get; set; }

        [DataMember]
        public bool StatusCodeSpecified { get; set; }

        [DataMember]
        public string StatusMessage { get; set; }
    }
}

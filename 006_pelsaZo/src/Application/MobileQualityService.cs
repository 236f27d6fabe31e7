/*
 * Declares plain data carriers with only auto-properties and no behaviour: hospital and message
 * records, small wrappers that hold a list or a flag in a property named value, payloads carrying
 * a single acknowledgement or received timestamp, and patient search criteria paired with a
 * DataTable. Nothing here validates or converts values, so any filling of the Converted string
 * fields or the nullable dates happens in the code that uses these types.
 */
using System;
using System.Collections.Generic;

namespace pelsaZo.Application
{
    /// <summary>
    /// Has no members, and being internal it can only be named by code in this assembly.
    /// </summary>
    internal class PatientCriteria
    {
    }

    public class Hospital
    {
        public int ID { get; set; }
        public string NAME { get; set; }
        public string ADDR1 { get; set; }
        public string ADDR2 { get; set; }
        public string CITY { get; set; }
        public string STATE { get; set; }
        public string ZIP { get; set; }
        public string PHONE { get; set; }
        public string FAX { get; set; }
    }

    public class HospitalRsp
    {
        public List<Hospital> value { get; set; }
    }

    public class VerifyHospSerialNo
    {
        public bool value { get; set; }
    }

    public class Message
    {
        public long ID { get; set; }
        public long PRID { get; set; }

        public int? HOSP_COMPUTER_ID { get; set; }

        public string MESSAGE { get; set; }
        /// <summary>
        /// DT_SENT holds the timestamp with its offset, while DT_SENT_Converted is a separate
        /// string that nothing in this type keeps in step with it.
        /// </summary>
        public System.DateTimeOffset DT_SENT { get; set; }
        public string DT_SENT_Converted { get; set; }
        public int? MOBILE_COMPUTER_ID { get; set; }
        public int DIRECTION { get; set; }
        public System.DateTimeOffset? DT_RECEIVED { get; set; }
        public string DT_RECEIVED_Converted { get; set; }
        public System.DateTime? DT_ACK { get; set; }
        public int? DELETED { get; set; }
        public System.DateTime? DT_DELETED { get; set; }
        public string PARENT_MSG { get; set; }
        public int HOSP_ID { get; set; }
        public int? FROM_USER { get; set; }
        public string MESSAGE_TYPE { get; set; }
        public int MESSAGE_TYPE_id { get; set; }
    }

    public class MessageRsp
    {
        public List<Message> value { get; set; }
    }

    public class AcknowledgeMessage
    {
        public DateTimeOffset DT_ACK { get; set; }
    }
    public class ReceivedMessage
    {
        public DateTimeOffset DT_RECEIVED { get; set; }
    }

    public class PatientSearchCriteria
    {
        public Criteria Criteria { get; set; }
    }
    public class Criteria
    {
        public long? PRID { get; set; }
        public string PRIDList { get; set; }
    }

    public class PatientSearch
    {
        public PatientSearchCriteria PtSrchCriteria { get; set; }

        public System.Data.DataTable dt { get; set; }
    }
}

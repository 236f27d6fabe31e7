/*
 * Audit record of user, time, template, PRID, PTID and device, as auto-properties raising no
 * notifications.
 */
using pelsaZo.Framework;
using System;

namespace pelsaZo.Domain
{
    public class AuditModel : Model
    {
        public int UserId { get; set; }
        public DateTime DT { get; set; }
        public string Template { get; set; }
        public int PRID { get; set; }
        public int PTID { get; set; }
        public string DeviceId { get; set; }
    }
}

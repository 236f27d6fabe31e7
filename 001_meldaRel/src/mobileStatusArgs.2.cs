/*
 * Event data pairing an integer status code with a text message; both stay settable after
 * construction.
 */
using System;

namespace meldaRel
{
    public class mobileStatusArgs : EventArgs
    {
        public mobileStatusArgs(int status, string message)
        {
            Message = message;
            Status = status;
        }

        public string Message { get; set; }

        public int Status { get; set; }
    }
}

/*
 * Event data that carries an integer status code with a message; the constructor sets both, and
 * either can be changed afterwards.
 */
using System;

namespace meldaRel
{
    public class MobileStatusArgs : EventArgs 
    {
        public MobileStatusArgs(int status, string message)
        {
            Message = message;
            Status = status;
        }

        public string Message { get; set; }
        public int Status { get; set; }

    }
}

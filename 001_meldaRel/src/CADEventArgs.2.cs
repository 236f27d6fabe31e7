/*
 * Event data that carries one text message, set by the constructor.
 */
using System;

namespace meldaRel
{
    public class CADEventArgs : EventArgs
    {
        public string message;

        public CADEventArgs(string message)
        {
            this.message = message;
        }
    }
}

/*
 * Exception that also exposes its message, typed as object, through ErrorMessage; the
 * parameterless constructor leaves that value null.
 */
using System;

namespace lorvaNix
{
    public class MonitorConfgiurationException : Exception
    {
        private string _msg;

        public object ErrorMessage => this._msg;

        public MonitorConfgiurationException()
        {
            _msg = null;
        }

        public MonitorConfgiurationException(string msg)
          : base(msg)
        {
            this._msg = null;
            this._msg = msg;
        }

        public MonitorConfgiurationException(string msg, Exception ex)
          : base(msg, ex)
        {
            this._msg = null;
            this._msg = msg;
        }
    }
}

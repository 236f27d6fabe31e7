/*
 * Event data carrying one text message, which only its constructor sets.
 */
using System;

namespace meldaRel
{
  public class CadEventArgs : EventArgs
  {
    public string Message { get; private set; }
    public CadEventArgs(string message)
    {
      Message = message;
    }
  }
}

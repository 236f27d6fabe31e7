using System;

namespace meldaRel
{
  /// <summary>
  /// Raised when communication fails. The one-argument constructor leaves ErrorType at its enum
  /// default.
  /// </summary>
  public class ComCommunicationsException : Exception
  {
    /// <summary>
    /// Exception level that provides hint for how to handle the exception.
    /// </summary>
    public ComCommunicationExceptionType ErrorType { get; set; }

    public ComCommunicationsException(string message) : base(message)
    {
    }

    public ComCommunicationsException(string message, ComCommunicationExceptionType errorType) : base(message)
    {
      ErrorType = errorType;
    }
  }
}

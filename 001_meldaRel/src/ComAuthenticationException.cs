using System;

namespace meldaRel
{
  /// <summary>
  /// Raised when authentication fails. The one-argument constructor leaves ErrorType at its enum
  /// default.
  /// </summary>
  public class ComAuthenticationException : Exception
  {
    /// <summary>
    /// Exception level that provides hint for how to handle the exception.
    /// </summary>
    public ComAuthenticationExceptionType ErrorType { get; set; }

    public ComAuthenticationException(string message) : base(message)
    {
    }

    public ComAuthenticationException(string message, ComAuthenticationExceptionType errorType) : base(message)
    {
      ErrorType = errorType;
    }
  }
}

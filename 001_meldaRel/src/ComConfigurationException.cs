/*
 * Exception with a message and an optional inner exception, thrown by ComboBitmap when cropping
 * fails.
 */
using System;

namespace meldaRel
{
	public class ComConfigurationException : Exception
	{
		public ComConfigurationException(string message) : base(message)
	    {
	    }

	    public ComConfigurationException(string message, Exception innerException) : base(message, innerException)
	    {
	    }
	}
}

/*
 * Holds one named binary payload with an event type and display name, filled in through setter
 * methods after the empty constructor runs.
 */
using System;

namespace lorvaNix
{
	public class EKGBinary
	{
		private String _filename;
		private int _eventType;
		private byte[] _contents;
		private bool _selected;

		private String _displayName;

		public EKGBinary()
		{

		}

		public string FileName { get { return _filename; } }
		/// <summary>
		/// Returns the array given to setContents itself, so changes through either reference show
		/// in both.
		/// </summary>
		public byte[] Contents { get { return _contents; } }

		public void setDisplayName(String name)
		{
			_displayName = name;
		}

		public void setFileName(String desc)
		{
			_filename = desc;
		}
		public void setEventType(int eventType)
		{
			_eventType = eventType;
		}
		public void setContents(byte[] contents)
		{
			_contents = contents;
		}
	}
}

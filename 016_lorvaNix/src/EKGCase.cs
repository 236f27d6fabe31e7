/*
 * Describes one recorded EKG case from a monitor: its identifiers, the patient name, the device
 * type and the time the device was powered on. Cases order by that power-on time, either through
 * CompareTo for a default sort or through the static CompareCasesByDate delegate. The file name
 * setter also seeds the case file name the first time a non-null name arrives, so the two names
 * start out equal unless the case file name is set first.
 */
using System;


namespace lorvaNix
{
	public class EKGCase : IComparable<EKGCase>
	{

		private DateTime _powerOnTime;
		private String _fileName;

		private String _caseFileName;
		private String _deviceType;
		private String _caseID;
		private String _patientRecordID;
		private String _incidentID;
		private String _lastName, _firstName;
		private string _monitorId;
		private string _prid;

		/// <summary>
		/// Leaves the power-on time at DateTime.MinValue, so a case built this way sorts before any
		/// case that has a real time.
		/// </summary>
		public EKGCase() { }

		/// <summary>
		/// Routes the file name through setFileName, so a new case also gets that name as its case
		/// file name.
		/// </summary>
		public EKGCase(DateTime powerOnTime, string fileName, string deviceType, string caseID, string patRecordId, string incidentId, string lastName, string firstName, String monitorId)
		{
			_powerOnTime = powerOnTime;
			setFileName(fileName);
			_deviceType = deviceType;
			_caseID = caseID;
			_patientRecordID = patRecordId;
			_incidentID = incidentId;

			_lastName = lastName;
			_firstName = firstName;
			_monitorId = monitorId;
		}
		/// <summary>
		/// Only the power-on time is compared; two cases with equal times compare as 0 even when
		/// every other field differs.
		/// </summary>
		public int CompareTo(EKGCase comparePart)
		{
			// A null value means that this object is greater.
			if (comparePart == null)
				return 1;
			else

				return _powerOnTime.CompareTo(comparePart._powerOnTime);
		}

		/// <summary>
		/// Matches the Comparison&lt;EKGCase&gt; signature, so it can be passed to List.Sort; null
		/// entries sort before every case and two nulls tie.
		/// </summary>
		public static int CompareCasesByDate(EKGCase x, EKGCase y)
		{
			if (x == null)
			{
				if (y == null)
				{
					// If x and y are both null, then they are equal.
					return 0;
				}
				else
				{
					// If x is null and y is not null, then y is greater.
					return -1;
				}
			}
			else
			{
				// If x is not null...
				if (y == null)
					// ...and y is null, then x is greater.
					return 1;
				else


					return x._powerOnTime.CompareTo(y._powerOnTime);
			}
		}

		public DateTime PowerOnTime { get { return _powerOnTime; } }

		public String FileName { get { return _fileName; } }

		public string DeviceType { get { return _deviceType; } }

		public string CaseID { get { return _caseID; } }

		public string PatientRecordID { get { return _patientRecordID; } }

		public string IncidentID { get { return _incidentID; } }

		public string LastName { get { return _lastName; } }

		public string FirstName { get { return _firstName; } }

		public String MonitorId
		{
			get { return _monitorId; }
			set { _monitorId = value; }
		}

		/// <summary>
		/// Not set by either constructor, so it stays null until assigned.
		/// </summary>
		public String PRID
		{
			get { return _prid; }
			set { _prid = value; }
		}

		public String getCaseFileName()
		{
			return _caseFileName;
		}

		public void setPowerOnTime(DateTime value)
		{
			_powerOnTime = value;
		}

		/// <summary>
		/// The case file name is filled only while it is null. For example, setFileName("a") then
		/// setFileName("b") leaves the case file name "a", and calling setCaseFileName first keeps
		/// that value.
		/// </summary>
		public void setFileName(String value)
		{
			_fileName = value;
			if (_caseFileName == null)
				_caseFileName = _fileName;
		}

		public void setCaseFileName(String value)
		{
			_caseFileName = value;
		}

		public void setDeviceType(String value)
		{
			_deviceType = value;
		}

		public void setCaseID(String value)
		{
			_caseID = value;
		}

		public void setPatientRecordID(String value)
		{
			_patientRecordID = value;
		}

		public void setIncidentID(String value)
		{
			_incidentID = value;
		}

		public void setLastName(String value)
		{
			_lastName = value;
		}

		public void setFirstName(String value)
		{
			_firstName = value;
		}
	}
}

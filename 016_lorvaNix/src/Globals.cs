/*
 * Keeps process-wide settings and folder locations for the services in static members. Each folder
 * property builds its path on first read from a parent property, caches it in a backing field and
 * returns the cache afterwards, so reading a deep folder resolves every ancestor before it. Two
 * roots feed the tree: the Program Files folder for the installed server folders and the all-users
 * profile for the temp, import, failed and upload folders, with a separate Physio-Control tree
 * beside them. AppPath and AppBase find the application folder both under ASP.NET hosting and in a
 * plain process.
 */
using System;
using System.Web.Hosting;

using ZOLL.CodeData.License;
using Microsoft.VisualBasic.CompilerServices;

namespace lorvaNix
{
	public class Globals
	{

		public Globals()
		{
		}

		/// <summary>
		/// Empty until some caller assigns it; the one value is then seen by every caller in the
		/// process.
		/// </summary>
		public static string ConnectString = string.Empty;

		/// <summary>
		/// Null until the first AppPath read. Operators.CompareString treats null and an empty
		/// string as equal, so an empty result is also resolved again on the next read.
		/// </summary>
		private static string _appPath = null;

		private static string _appBase = null;
		public static string AppPath
		{
			get
			{
				if (Operators.CompareString(_appPath, null, false) == 0)
				{
					try
					{
						// This has a value only under ASP.NET hosting. Elsewhere it gives null or
						// throws, and the empty catch leaves the finally block to supply a
						// fallback.
						_appPath = HostingEnvironment.ApplicationPhysicalPath;
					}
					catch
					{
					}
					finally
					{
						if (Operators.CompareString(_appPath, null, false) == 0)
						{
							// Falls back to the process base directory, then prefers the site root
							// from MapPath("~") whenever a current HTTP request exists.
							_appPath = AppDomain.CurrentDomain.BaseDirectory;
							if (System.Web.HttpContext.Current != null)
								_appPath = System.Web.HttpContext.Current.Server.MapPath("~");
						}

					}
				}
				return _appPath;
			}
		}

		public static string AppBase
		{
			get
			{
				if (Operators.CompareString(_appBase, null, false) == 0)
				{
					try
					{
						// If this throws or gives nothing, AppBase takes AppPath instead, so both
						// then hold the same folder.
						_appBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
					}
					catch
					{
					}
					finally
					{
						if (Operators.CompareString(_appBase, null, false) == 0)
							_appBase = AppPath;
					}
				}
				return _appBase;
			}
		}

		/// <summary>
		/// Starts empty rather than null so IsNullOrWhiteSpace is the one test for "not yet
		/// resolved". Every backing field below follows this pattern, and a blank lookup result is
		/// looked up again on the next read instead of being cached.
		/// </summary>
		private static string _programFiles = string.Empty;

		public static string ProgramFiles
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_programFiles))
				{

					// The 32-bit Program Files variable is tried first; where it is absent or
					// blank, the plain ProgramFiles variable is used.
					_programFiles = Util.GetEnv("ProgramFiles(x86)");
					if (string.IsNullOrWhiteSpace(_programFiles))
						_programFiles = Util.GetEnv("ProgramFiles");
				}
				return _programFiles;
			}
		}

		/// <summary>
		/// Values start at 1, so the default 0 of an unset field is not a named member.
		/// </summary>
		public enum ImageOrientation
		{
			Portrait = 1,
			Landscape = 2
		};

		/// <summary>
		/// Also starts at 1, so 0 means no monitor type has been set.
		/// </summary>
		public enum MonitorType
		{
			PhysioControl = 1,
			ZollData = 2,
			Philips = 3,
			WelchAllen = 4,
			ZollCloudEKG = 5
		}

		private static string _evteZaProgramFiles = string.Empty;
		public static string evteZaProgramFiles
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_evteZaProgramFiles))
				{
					// Root of the installed folders; the CADServer folder and every EKGServer
					// folder below are built from this one.
					_evteZaProgramFiles = Util.CreatePath(ProgramFiles, @"ZOLL evteZa\", "", true);
				}
				return _evteZaProgramFiles;
			}
		}

		private static string _monitorServiceProgramFiles = string.Empty;
		public static string MonitorServiceProgramFiles
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_monitorServiceProgramFiles))
				{
					// Unlike its siblings, this one joins its path with Path.Combine and creates
					// the directory itself when it does not yet exist.
					_monitorServiceProgramFiles = System.IO.Path.Combine(evteZaProgramFiles, @"MonitorService\");
					if (!System.IO.Directory.Exists(_monitorServiceProgramFiles))
						System.IO.Directory.CreateDirectory(_monitorServiceProgramFiles);
				}
				return _monitorServiceProgramFiles;
			}
		}

		private static string _ekgServerProgramFiles = string.Empty;
		public static string EKGServerProgramFiles
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_ekgServerProgramFiles))
				{
					// The EKGServer folders below each add one fixed subfolder name to the same
					// root, so they are siblings of one another.
					_ekgServerProgramFiles = Util.CreatePath(evteZaProgramFiles, @"EKGServer\", "", true);
				}
				return _ekgServerProgramFiles;
			}
		}
		private static string _physioEkgServerProgramFiles = string.Empty;
		public static string PhysioEKGServerProgramFiles
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_physioEkgServerProgramFiles))
				{
					_physioEkgServerProgramFiles = Util.CreatePath(evteZaProgramFiles, @"PhysioEKGServer\", "", true);
				}
				return _physioEkgServerProgramFiles;
			}
		}
		private static string _zollEkgServerProgramFiles = string.Empty;
		public static string ZollEKGServerProgramFiles
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_zollEkgServerProgramFiles))
				{
					_zollEkgServerProgramFiles = Util.CreatePath(evteZaProgramFiles, @"ZollEKGServer\", "", true);
				}
				return _zollEkgServerProgramFiles;
			}
		}
		private static string _philipsEkgServerProgramFiles = string.Empty;
		public static string PhilipsEKGServerProgramFiles
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_philipsEkgServerProgramFiles))
				{
					_philipsEkgServerProgramFiles = Util.CreatePath(evteZaProgramFiles, @"PhilipsEKGServer\", "", true);
				}
				return _philipsEkgServerProgramFiles;
			}
		}

		private static string _cadServerProgramFiles = string.Empty;
		public static string CADServerProgramFiles
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_cadServerProgramFiles))
				{
					_cadServerProgramFiles = Util.CreatePath(evteZaProgramFiles, @"CADServer\", "", true);
				}
				return _cadServerProgramFiles;
			}
		}

		private static string _evteZaProgramData = string.Empty;
		public static string evteZaProgramData
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_evteZaProgramData))
				{
					// Root of the data tree, under the all-users profile rather than Program
					// Files. The temp, import, failed and upload folders below hang off it, apart
					// from the Physio-Control tree.
					_evteZaProgramData = Util.CreatePath(Util.GetEnv("AllUsersProfile"), @"evteZa\", "", true);
				}
				return _evteZaProgramData;
			}
		}


		private static string _ekgTempFolder = string.Empty;
		public static string EkgTempFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_ekgTempFolder))
				{
					// Holds one temp folder per monitor vendor. For example, reading
					// PhilipsEkgImportFolder resolves evteZaProgramData, then this folder, then
					// PhilipsEkgTempFolder, which gives evteZa\TempEKG\Philips\Import\ under the
					// all-users profile.
					_ekgTempFolder = Util.CreatePath(evteZaProgramData, @"TempEKG\", "", true);
				}
				return _ekgTempFolder;
			}
		}

		private static string _cadTempFolder = string.Empty;
		public static string CadTempFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_cadTempFolder))
				{
					// CADTemp splits into Import, with one folder per CAD source, and Upload.
					_cadTempFolder = Util.CreatePath(evteZaProgramData, @"CADTemp\", "", true);
				}
				return _cadTempFolder;
			}
		}

		private static string _zollEkgTempFolder = string.Empty;
		public static string ZollEkgTempFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_zollEkgTempFolder))
				{
					_zollEkgTempFolder = Util.CreatePath(EkgTempFolder, @"ZollData\", "", true);
				}
				return _zollEkgTempFolder;
			}
		}

		private static string _philipsEkgTempFolder = string.Empty;
		public static string PhilipsEkgTempFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_philipsEkgTempFolder))
				{
					_philipsEkgTempFolder = Util.CreatePath(EkgTempFolder, @"Philips\", "", true);
				}
				return _philipsEkgTempFolder;
			}
		}

		private static string _philipsEkgImportFolder = string.Empty;
		public static string PhilipsEkgImportFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_philipsEkgImportFolder))
				{
					// Philips files have an Import and a Failed folder side by side under the
					// Philips temp folder.
					_philipsEkgImportFolder = Util.CreatePath(PhilipsEkgTempFolder, @"Import\", "", true);
				}
				return _philipsEkgImportFolder;
			}
		}

		private static string _philipsEkgFailedFolder = string.Empty;
		public static string PhilipsEkgFailedFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_philipsEkgFailedFolder))
				{
					_philipsEkgFailedFolder = Util.CreatePath(PhilipsEkgTempFolder, @"Failed\", "", true);
				}
				return _philipsEkgFailedFolder;
			}
		}

		private static string _cadImportTempFolder = string.Empty;
		public static string CadImportTempFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_cadImportTempFolder))
				{
					_cadImportTempFolder = Util.CreatePath(CadTempFolder, @"Import\", "", true);
				}
				return _cadImportTempFolder;
			}
		}

		private static string _transcareCadImportFolder = string.Empty;
		public static string TranscareCadImportFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_transcareCadImportFolder))
				{
					_transcareCadImportFolder = Util.CreatePath(CadImportTempFolder, @"TransCare\", "", true);
				}
				return _transcareCadImportFolder;
			}
		}

		private static string _digitechCadImportFolder = string.Empty;
		public static string DigitechCadImportFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_digitechCadImportFolder))
				{
					_digitechCadImportFolder = Util.CreatePath(CadImportTempFolder, @"Digitech\", "", true);
				}
				return _digitechCadImportFolder;
			}
		}

		private static string _spillmanCadImportFolder = string.Empty;
		public static string SpillmanCadImportFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_spillmanCadImportFolder))
				{
					_spillmanCadImportFolder = Util.CreatePath(
						CadImportTempFolder, @"Spillman\", "", true);
				}
				return _spillmanCadImportFolder;
			}
		}

		private static string _cadUploadFolder = string.Empty;
		public static string CadUploadFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_cadUploadFolder))
				{
					_cadUploadFolder = Util.CreatePath(CadTempFolder, @"Upload\", "", true);
				}
				return _cadUploadFolder;
			}
		}

		private static string _zollEkgDownloadFolder = string.Empty;
		public static string ZollEkgDownloadFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_zollEkgDownloadFolder))
				{
					// The ZollData temp folder holds three siblings, Download, Import and Failed,
					// and this is the first of them.
					_zollEkgDownloadFolder = Util.CreatePath(ZollEkgTempFolder, @"Download\", "", true);
				}
				return _zollEkgDownloadFolder;
			}
		}

		private static string _zollEkgImportFolder = string.Empty;
		public static string ZollEkgImportFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_zollEkgImportFolder))
				{
					_zollEkgImportFolder = Util.CreatePath(ZollEkgTempFolder, @"Import\", "", true);
				}
				return _zollEkgImportFolder;
			}
		}
		private static string _zollEkgFailedFolder = string.Empty;
		public static string ZollEkgFailedFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_zollEkgFailedFolder))
				{
					_zollEkgFailedFolder = Util.CreatePath(ZollEkgTempFolder, @"Failed\", "", true);
				}
				return _zollEkgFailedFolder;
			}
		}

		private static string _physioEkgTempFolder = string.Empty;
		public static string PhysioEkgTempFolder
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_physioEkgTempFolder))
				{
					// This vendor folder under TempEKG is separate from PhysioProgramData, which
					// sits outside the data tree.
					_physioEkgTempFolder = Util.CreatePath(EkgTempFolder, @"Physio-Control\", "", true);
				}
				return _physioEkgTempFolder;
			}
		}

		private static string _physioProgramData = string.Empty;
		public static string PhysioProgramData
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_physioProgramData))
				{
					// This folder sits outside the evteZa data tree, under the all-users profile,
					// with the Physio-Control vendor folder name.
					_physioProgramData = Util.CreatePath(Util.GetEnv("AllUsersProfile"), @"Physio-Control\DevComm Rcv\", "", true);
				}
				return _physioProgramData;
			}
		}

		private static string _physioDBRoot = string.Empty;
		public static string PhysioDBRoot
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_physioDBRoot))
				{
					// The ".." segment steps out of DevComm Rcv, so this names a Databases folder
					// beside it under Physio-Control rather than inside it.
					_physioDBRoot = Util.CreatePath(PhysioProgramData, @"..\Databases", "", true);
				}
				return _physioDBRoot;
			}
		}

		private static string _physioImport = string.Empty;
		public static string PhysioImport
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_physioImport))
				{
					// Import and FailedImport are created inside DevComm Rcv itself, not under
					// TempEKG.
					_physioImport = Util.CreatePath(PhysioProgramData, @"Import\", "", true);
				}
				return _physioImport;
			}
		}

		private static string _physioFailedImport = string.Empty;
		public static string PhysioFailedImport
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_physioFailedImport))
				{
					_physioFailedImport = Util.CreatePath(PhysioProgramData, @"FailedImport\", "", true);
				}
				return _physioFailedImport;
			}
		}

		private static string _transcareCadFailedImport = string.Empty;
		public static string TranscareCadFailedImport
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_transcareCadFailedImport))
				{
					// Each CAD import source has its own Failed folder nested inside its import
					// folder; the Digitech and Spillman ones below follow the same shape.
					_transcareCadFailedImport = Util.CreatePath(TranscareCadImportFolder, @"Failed\", "", true);
				}
				return _transcareCadFailedImport;
			}
		}

		private static string _digitechCadFailedImport = string.Empty;
		public static string DigitechCadFailedImport
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_digitechCadFailedImport))
				{
					_digitechCadFailedImport = Util.CreatePath(DigitechCadImportFolder, @"Failed\", "", true);
				}
				return _digitechCadFailedImport;
			}
		}

		private static string _spillmanCadFailedImport = string.Empty;
		public static string SpillmanCadFailedImport
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_spillmanCadFailedImport))
				{
					_spillmanCadFailedImport = Util.CreatePath(SpillmanCadImportFolder, @"Failed\", "", true);
				}
				return _spillmanCadFailedImport;
			}
		}

		private static string _cadUploadNemsis = string.Empty;

		public static string CadUploadNemsis
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_cadUploadNemsis))
				{
					// Upload has two branches: NEMSIS and DispatchRecord.
					_cadUploadNemsis = Util.CreatePath(CadUploadFolder, @"NEMSIS\", "", true);
				}
				return _cadUploadNemsis;
			}
		}

		private static string _cadUploadTransCare = string.Empty;

		public static string CadUploadTransCare
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_cadUploadTransCare))
				{
					// TransCare sits under NEMSIS, one level deeper than DispatchRecord, which
					// sits directly under Upload.
					_cadUploadTransCare = Util.CreatePath(CadUploadNemsis, @"TransCare\", "", true);
				}
				return _cadUploadTransCare;
			}
		}

		private static string _cadUploadDispatchRecord = string.Empty;
		public static string CadUploadDispatchRecord
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_cadUploadDispatchRecord))
				{
					_cadUploadDispatchRecord = Util.CreatePath(CadUploadFolder, @"DispatchRecord\", "", true);
				}
				return _cadUploadDispatchRecord;
			}
		}

		/// <summary>
		/// Joins a file name onto the evteZa data root. Path.Combine returns fileName unchanged if
		/// it is already rooted.
		/// </summary>
		public static string DataPath(string fileName)
		{
			return System.IO.Path.Combine(evteZaProgramData, fileName);
		}

		/// <summary>
		/// Joins the same way as DataPath but against AppPath, so the first call also runs
		/// AppPath's host detection.
		/// </summary>
		public static string ApplPath(string fileName)
		{
			return System.IO.Path.Combine(AppPath, fileName);
		}
	}
}

/*
 * Appends timestamped lines to the log file named at construction, first trimming the file
 * whenever it has grown past a size limit. WriteLogFile runs CheckFileSize before every append.
 * The HandleErr methods and logMsg format an exception or a message into one or two entries.
 * Errors while trimming or writing are caught and cleared through the Visual Basic ProjectData
 * error state, so they are not passed on to the caller.
 */
using System;
using System.Net.NetworkInformation;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using IO = System.IO;

namespace lorvaNix
{
    public class cErrorData : Exception
    {
        internal string _File;
        internal string sUserDefMsg;
        /// <summary>
        /// Despite the name, holds the limit in bytes: the default of 4 becomes 4,194,304. checked
        /// makes an oversized value throw OverflowException.
        /// </summary>
        internal long _maxSizeMB;

        public cErrorData(string fileName, string sMsg = "", long maxSizeMB = 4)
        {
            _File = fileName;
            sUserDefMsg = sMsg;
            _maxSizeMB = checked(maxSizeMB * 1024L * 1024L);
        }

        /// <summary>
        /// Checks the size of log file
        /// </summary>
        internal void CheckFileSize()
        {
            // Keeps only the part of the file past three quarters of the limit, dropping the
            // oldest entries; the cut can fall in the middle of a line.
            if (IO.File.Exists(_File))
            {
                var fi = new IO.FileInfo(_File);
                if (fi.Length > _maxSizeMB)
                {
                    string sPath = IO.Path.GetDirectoryName(_File);
                    string sFile = IO.Path.GetFileName(_File);
                    // The temporary copy sits beside the log so the later rename stays within the
                    // same folder.
                    string sTemp = IO.Path.Combine(sPath, "tmp" + sFile);
                    IO.FileStream swTemp = null;
                    IO.FileStream srExist = null;
                    try
                    {
                        swTemp = IO.File.OpenWrite(sTemp);
                        srExist = IO.File.OpenRead(_File);
                        // Example: with a 4 MB limit the copy starts at byte 3,145,728, so a 4.5
                        // MB file (4,718,592 bytes) keeps its last 1,572,864 bytes.
                        srExist.Seek(((long)Math.Round(_maxSizeMB * 3L / 4.0d)), IO.SeekOrigin.Begin);
                        var buf = new byte[65536];
                        bool eor = false;
                        while (eor == false)
                        {
                            int rlen = srExist.Read(buf, 0, 65535);
                            if (rlen > 0)
                                swTemp.Write(buf, 0, rlen);
                            // Copying stops at the first read that returns fewer than 65,535
                            // bytes, which at end of file is either 0 or the final partial block.
                            if (rlen != 65535)
                                eor = true;
                        }
                        srExist.Close();
                        swTemp.Close();
                        IO.File.Delete(_File);
                        // RenameFile takes just a new name, not a path, so passing sFile renames
                        // the temporary file back to the log's name in place.
                        My.MyProject.Computer.FileSystem.RenameFile(sTemp, sFile);
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        Exception e = ex;
                        ProjectData.ClearProjectError();
                    }
                    finally
                    {
                        if (srExist != null)
                        {
                            srExist.Dispose();
                        }

                        if (swTemp != null)
                        {
                            swTemp.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one line: the timestamp, then the constructor's message, " Code: " num, msg, "
        /// App: " src and " Func: " meth, each only when non-blank. Example: WriteLogFile("disk
        /// full", "Svc") writes "&lt;time&gt; disk full App: Svc".
        /// </summary>
        internal void WriteLogFile(string msg, string src = "", string meth = "", string num = "")
        {
            CheckFileSize();
            IO.StreamWriter swerr = null;
            try
            {
                swerr = IO.File.AppendText(_File);
                // Uses the current culture's date and time format.
                swerr.Write(DateAndTime.Now.ToString());
                if (!string.IsNullOrWhiteSpace(sUserDefMsg))
                {
                    swerr.Write(" " + sUserDefMsg);
                }

                if (!string.IsNullOrWhiteSpace(num))
                {
                    swerr.Write(" Code: " + num);
                }

                if (!string.IsNullOrWhiteSpace(msg))
                {
                    swerr.Write(" " + msg);
                }

                if (!string.IsNullOrWhiteSpace(src))
                {
                    swerr.Write(" App: " + src);
                }

                if (!string.IsNullOrWhiteSpace(meth))
                {
                    swerr.Write(" Func: " + meth);
                }

                swerr.WriteLine();
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Exception e = ex;
                ProjectData.ClearProjectError();
            }
            finally
            {
                if (swerr != null)
                {
                    swerr.Close();
                    swerr.Dispose();
                    swerr = null;
                }
            }
        }

        /// <summary>
        /// If the exception has no target site, the ToString call on it throws, and the catch then
        /// drops the whole entry.
        /// </summary>
        public void HandleErr(ref Exception e)
        {
            try
            {
                WriteLogFile(e.ToString() + " " + e.StackTrace, e.Source, e.TargetSite.ToString());
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Writes msg as its own line before the exception entry, so one call produces two log
        /// lines.
        /// </summary>
        public void HandleErr(string msg, ref Exception e)
        {
            try
            {
                WriteLogFile(msg);
                WriteLogFile(e.ToString() + " " + e.StackTrace, e.Source, e.TargetSite.ToString());
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        public void HandleErrNLA(ref NetworkInformationException e)
        {
            try
            {
                WriteLogFile(e.ToString(), e.Source, e.TargetSite.ToString());
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Tags each entry with " App: Log".
        /// </summary>
        public void logMsg(string msg)
        {
            WriteLogFile(msg, "Log");
        }

        public void HandleSQLErr(ref System.Data.SqlClient.SqlException e)
        {
            try
            {
                WriteLogFile(e.ToString() + " " + e.StackTrace, e.Source, e.TargetSite.ToString());
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
        }

    }
}

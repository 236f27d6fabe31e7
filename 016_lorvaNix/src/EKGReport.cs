/*
 * Holds one report image with its display name, event type, timestamp, selection flag and numeric
 * id, ordered by timestamp. setFileName records a backing file path only when the value is blank
 * or names an existing file. On first access, the Image getter loads that file into an in-memory
 * copy and derives a sanitized FileName from the display name. Dispose deletes the backing file
 * and disposes the bitmap, so this object owns both.
 */
using System;
using System.Drawing;
using IO = System.IO;

namespace lorvaNix
{
    /// <summary>
    /// Holds the details of the EKG Report.
    /// </summary>
    public class EKGReport : IDisposable, IComparable<EKGReport>
    {
        private string _filename;
        private string _filepath;

        private int _eventType;

        private Bitmap _image;
        private bool _selected;
        private string _displayName;
        private DateTime _dt;
        private long _id;

        public EKGReport()
        {
            _image = null;
        }

        /// <summary>
        /// Copies the name and metadata but not the image, file path or id. Disposing the copy
        /// therefore neither deletes the file nor touches the original's bitmap.
        /// </summary>
        public EKGReport(EKGReport rpt)
        {
            _image = null;
            _filename = rpt.FileName;
            setDisplayName(rpt.DisplayName);
            setEventType(rpt.EventType);
            setSelected(rpt.Selected);
            dt = rpt.dt;
        }
        public int CompareTo(EKGReport comparePart)
        {
            return (comparePart == null) ? 1 : dt.CompareTo(comparePart.dt);
        }

        /// <summary>
        /// Nulls sort first and two nulls compare equal; otherwise order is by dt alone.
        /// </summary>
        public static int CompareReportsByDate(EKGReport x, EKGReport y)
        {
            if (x == null)
            {
                return (y == null) ? 0 : -1;
            }
            else if (y == null)
            {
                return 1;
            }
            else
            {
                int retval = x.dt.CompareTo(y.dt);
                if (retval != 0)
                {
                    return retval;
                }
                else
                {
                    return 0;
                }
            }
        }

        #region "Get"

        public long Id { get { return _id; } }
        public string DisplayName { get { return _displayName; } }
        public string FileName { get { return _filename; } }
        public int EventType { get { return _eventType; } }
        /// <summary>
        /// Loads lazily and caches the result: later reads return the cached bitmap even if the
        /// file changes or is removed.
        /// </summary>
        public Bitmap Image
        {
            get
            {
                if (_image == null && !string.IsNullOrWhiteSpace(_filepath))
                {
                    if (IO.File.Exists(_filepath))
                    {
                        string newName;
                        using (Bitmap serviceBMP = new Bitmap(_filepath))
                        {
                            // Copying into a new Bitmap and disposing the one opened from the file
                            // releases GDI+'s hold on the file, so Dispose can delete it later.
                            _image = new Bitmap(serviceBMP);
                        }
                        // generate a safe file name
                        newName = GetSafeFileName(_displayName ?? IO.Path.GetFileName(_filepath)).Replace(" ", "_");
                        // Example: display name "Lead II: 12/3" becomes "Lead II- 12-3", then
                        // "Lead_II-_12-3" once spaces are replaced.
                        _filename = newName;
                        // check for no extension
                        if (string.IsNullOrWhiteSpace(IO.Path.GetExtension(newName)))
                        {
                            // A name containing a dot already counts as having an extension, so
                            // nothing is appended to it.
                            _filename = _filename + IO.Path.GetExtension(_filepath);
                        }
                    }
                }
                return _image;
            }
        }

        /// <summary>
        /// Replaces apostrophes with underscores, angle brackets with "gt"/"lt", and backslashes,
        /// slashes, colons, asterisks, question marks and pipes with hyphens. A null or empty name
        /// is returned unchanged.
        /// </summary>
        internal string GetSafeFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            name = name.Replace("'", "_");
            name = name.Replace(">", "gt");
            name = name.Replace("<", "lt");
            name = name.Replace("\\", "-");
            name = name.Replace("/", "-");
            name = name.Replace(":", "-");
            name = name.Replace("*", "-");
            name = name.Replace("?", "-");
            name = name.Replace("|", "-");
            return name;
        }
        public bool Selected { get { return _selected; } }
        #endregion

        #region "Set"
        public void setDisplayName(string name)
        {
            _displayName = name;
        }

        public void setFileName(string desc)
        {
            // Check to see if we got a full path
            if (string.IsNullOrWhiteSpace(desc) | IO.File.Exists(desc))
            {
                // The non-short-circuit | still evaluates File.Exists for a blank value. A blank
                // value clears the path, while a value that is not an existing file leaves any
                // earlier path in place.
                _filepath = desc;
            }
            _filename = desc;
        }

        public void setEventType(int eventType)
        {
            _eventType = eventType;
        }

        /// <summary>
        /// The bitmap passed in becomes owned by this report and is disposed along with it.
        /// </summary>
        public void setImage(Bitmap image)
        {
            _image = image;
        }

        public void setSelected(bool value)
        {
            _selected = value;
        }

        public DateTime dt { get { return _dt; } set { _dt = value; } }

        public void setIdValue(long value)
        {
            _id = value;
        }
        #endregion
        #region "IDisposable Support"
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// disposedValue is set first so repeated calls do nothing. File deletion and bitmap
        /// disposal happen only on the disposing path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                this.disposedValue = true;
                if (disposing)
                {
                    // Make sure the file gets cleaned up
                    if (!string.IsNullOrWhiteSpace(_filepath) && IO.File.Exists(_filepath))
                    {
                        IO.File.Delete(_filepath);
                        _filepath = null;
                    }
                    // Dispose the image
                    if (_image != null)
                    {
                        _image.Dispose();
                        _image = null;
                    }
                }
            }
        }

        public void Dispose()
        {
            // Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}

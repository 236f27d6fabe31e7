// Stand-in for the Dolinay DriveDetector class: instead of the window messages of drive arrival it looks at the drive list once a
// second and reports each drive that was not there before (e.g. "E:\" on Windows, a mount point such as "/media/usb" on Linux).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Dolinay
{
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);

    public class DriveDetectorEventArgs : EventArgs
    {
        public string Drive;
    }

    public class DriveDetector : IDisposable
    {
        private HashSet<string> _known;
        private readonly Timer _timer;

        public event DriveDetectorEventHandler DeviceArrived;

        public DriveDetector()
        {
            _known = Drives();
            _timer = new Timer(s => Poll(), null, 1000, 1000);
        }

        private static HashSet<string> Drives()
        {
            return new HashSet<string>(DriveInfo.GetDrives().Select(d => d.Name));
        }

        private void Poll()
        {
            HashSet<string> now = Drives();
            foreach (string drive in now.Where(d => !_known.Contains(d)))
                DeviceArrived?.Invoke(this, new DriveDetectorEventArgs { Drive = drive });
            _known = now;
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}

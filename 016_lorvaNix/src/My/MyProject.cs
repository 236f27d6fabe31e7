using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.Devices;

namespace lorvaNix.My
{
    /// <summary>
    /// The Visual Basic "My" objects this library uses: the computer (drives, file system) and the application (its folder).
    /// </summary>
    internal static class MyProject
    {
        private static readonly Computer _computer = new Computer();
        private static readonly ApplicationBase _application = new ApplicationBase();

        internal static Computer Computer
        {
            get { return _computer; }
        }

        internal static ApplicationBase Application
        {
            get { return _application; }
        }
    }
}

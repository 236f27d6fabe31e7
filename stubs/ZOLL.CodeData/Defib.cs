// Stand-in for ZOLL.CodeData.SDK.Defib (ZOLL CodeData SDK): splits a device image in the stand-in case format into one-case .zol files.
using ZOLL.CodeData.Parser;

namespace ZOLL.CodeData.SDK
{
    public class Defib
    {
        /// <summary>Writes the image's cases, at most maxFiles, to destFolder and returns the files written.</summary>
        public string[] ImageToZolFiles(string imageFile, string destFolder, int maxFiles)
        {
            return CaseFile.Split(imageFile, destFolder, maxFiles);
        }
    }
}

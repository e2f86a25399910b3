using System.IO;
using System.Linq;

namespace BraviRix.Utilities
{
    public static class StringUtils
    {
        /// <summary>
        /// Drops the characters a file name may not hold. The backslash stays, so a name may carry
        /// subfolders.
        /// </summary>
        public static string PrepareFileName(string fileName)
        {
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '|', '?', '*' }).Where(c => c != '\\').ToArray();
            return new string(fileName.Where(c => !invalid.Contains(c)).ToArray());
        }
    }
}

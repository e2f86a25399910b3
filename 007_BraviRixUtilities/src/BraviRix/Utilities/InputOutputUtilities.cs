/*
 * Thin static wrappers over System.IO for checking and creating folders and deleting files.
 */
using System.IO;

namespace BraviRix.Utilities
{
    public static class InputOutputUtilities
    {
        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public static void CreateDirectory(string path)
        {
            // Creates any missing parent folders as well, and does nothing when the folder already
            // exists.
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Deletes the file when it exists.
        /// </summary>
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }
    }
}

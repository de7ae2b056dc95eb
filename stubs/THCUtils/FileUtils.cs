// Stand-in for the THCUtils library: only the file helper that src/Settings.cs calls.
using System.IO;

namespace THCUtils
{
    public static class FileUtils
    {
        public static void NukeFile( string path )
        {
            File.SetAttributes( path, FileAttributes.Normal );
            File.Delete( path );
        }
    }
}

/*
 * Writes and reads whole files as byte arrays through BinaryWriter and BinaryReader.
 */
using System.Linq;
using System.IO;

namespace Utilities
{
    public sealed class FileAccessUtils
    {
        public static void AppendByteArrayToFile(string filePath, byte[] arrayToWrite)
        {
            // FileMode.Append creates a missing file and writes after any existing content. Errors
            // here propagate to the caller, unlike in the reader below.
            using (BinaryWriter writer = new BinaryWriter(File.Open(filePath, FileMode.Append)))
            {
                writer.Write(arrayToWrite);
            }
        }

        public static byte[] GetFileAsByteArray(string filePath)
        {
            byte[] resultBytes = null;

            try
            {
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                using (BinaryReader binaryReader = new BinaryReader(fileStream))
                {
                    resultBytes = binaryReader.ReadBytes((int)fileStream.Length);
                }
            }
            catch
            {
                // Any failure, such as a missing or unreadable file, yields an empty array, so
                // callers cannot tell a failed read from an empty file.
                resultBytes = new byte[0];
            }

            return(resultBytes);
        }
    }
}

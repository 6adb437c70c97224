using System.IO;

namespace Utility
{
    /// <summary>
    /// These functions are available in .NET 4.0, and so are not available
    /// directly in .NET 3.5. So, they are implemented as static methods here.
    /// These methods are available as extension methods in the Utility
    /// namespace, which requires .NET 3.5+ compilers.
    /// </summary>
    public static class NetFramework4
    {
        public static void CopyTo(this Stream source, Stream destination)
        {
            CopyTo(source, destination, 4096);
        }

        public static void CopyTo(this Stream source, Stream destination, int bufferSize)
        {
            int numSourceBytes;
            byte[] sourceBuffer = new byte[bufferSize];

            // Copies until Read returns 0, which means end of stream. A short read is not treated
            // as the end.
            while ((numSourceBytes = source.Read(sourceBuffer, 0, sourceBuffer.Length)) != 0)
            {
                destination.Write(sourceBuffer, 0, numSourceBytes);
            }
        }
    }
}

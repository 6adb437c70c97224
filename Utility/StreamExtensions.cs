using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Utility
{
    internal static class StreamExtensions
    {
        /// <summary>
        /// Writes an array of bytes to the current stream. 
        /// </summary>
        public static void Write(this Stream stream, byte[] buffer)
        {
            stream.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Reads the specified number of bytes from the stream. The array returned by this method will have a
        /// length that is less than count iff an EOS was reached after reading less than count bytes.
        /// </summary>
        /// <returns>A byte array with the given size containing the data read from the stream.</returns>
        public static byte[] Read(this Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            // A single Stream.Read may return fewer bytes than requested even before the end of
            // the stream, so a short array does not always mean EOS was reached.
            int actualRead = stream.Read(buffer, 0, count);
            if (actualRead < count)
                Array.Resize(ref buffer, actualRead);
            return buffer;
        }

        /// <summary>
        /// Reads the specified number of bytes from the stream.
        /// The byte array is encoded with the given encoding and the encoded string is then returned.
        /// </summary>
        /// <returns>A string returned by the System.Text.Encoding method GetString(byte[])</returns>
        public static string Read(this Stream stream, int count, Encoding encodeToString)
        {
            if (encodeToString == null)
                encodeToString = Encoding.Default;
            return encodeToString.GetString(stream.Read(count));
        }

        /// <summary>
        /// Reads the stream to the end.
        /// </summary>
        /// <returns>A byte array containing all the data until the end of the stream.</returns>
        public static byte[] ReadToEnd(this Stream stream)
        {
            // Seekable streams are read in one call using their full Length, so the current
            // position is not taken into account. Other streams are copied in chunks.
            if (stream.CanSeek && stream.Length <= int.MaxValue)
                return stream.Read((int)stream.Length);

            MemoryStream ms = new MemoryStream();
            NetFramework4.CopyTo(stream, ms);
            return ms.ToArray();
        }

        /// <summary>
        /// Reads from the input stream and writes the bytes to the output stream until there is a match with
        /// the specified closing boundary. Incremental reads are performed on the input stream, and each
        /// incremental piece is keep in memory and checked to ensure that it is not part of a match with the
        /// boundary. This allows us to read huge files with ~minimal~ impact on memory, since we do not need
        /// to read the file into memory all at once for analysis. The memory that it does require is dependent
        /// on the size of the closing boundary specified.
        /// </summary>
        public static bool ReadToBoundary(this Stream input, Stream output, byte[] boundary, out bool atEndOfStream, bool includeBoundaryInOutput = false, long maxReadCount = long.MaxValue)
        {
            // boundary.Length is read before the null check, so a null boundary fails here with
            // NullReferenceException rather than the ArgumentException below.
            int boundarySize = boundary.Length;
            atEndOfStream = false;

            if (boundary == null || boundary.Length == 0)
                throw new ArgumentException("boundary cannot be null or empty", "boundary");

            // lastBytes is a circular window holding the most recent boundary.Length bytes.
            // oldBytePointer marks its oldest byte, which is the next one to be written out.
            byte[] lastBytes = new byte[boundary.Length];
            int totalBytesRead = 0;
            int bytesReadThisRound;

            // Fills the window first. Several Reads may be needed because each one can return
            // fewer bytes than asked.
            while (totalBytesRead < lastBytes.Length)
            {
                bytesReadThisRound = input.Read(lastBytes, totalBytesRead, lastBytes.Length - totalBytesRead);
                if (bytesReadThisRound == 0)
                {
                    atEndOfStream = true;
                    break;
                }
                totalBytesRead += bytesReadThisRound;
            }

            int oldBytePointer = 0;
            // The non-short-circuit & is used here, but both operands are plain bools, so the
            // result is the same as with &&.
            while (!atEndOfStream & totalBytesRead < maxReadCount)
            {
                int j;
                // Compares from the last boundary byte backwards, starting at the oldest window
                // position, and stops at the first mismatch. j reaching -1 means the whole window
                // equals the boundary.
                for (j = boundarySize - 1; j >= 0; j--)
                {
                    /* reading the circular buffer
                     * a n o t e
                     * inspected rightmost, leftmost,
                     * rightmost, leftmost, leftmost,
                     * ...
                     *           e
                     *        t
                     *     o
                     *   n
                     * a
                    */
                    if (lastBytes[(oldBytePointer + j) % boundarySize] != boundary[j])
                        break;
                }

                if (j == -1)
                {
                    break;
                }

                byte nextByte;
                if (!input.TryReadByte(out nextByte))
                {
                    atEndOfStream = true;
                    break;
                }

                // The oldest byte is written only after it is shown not to start a match, then its
                // slot takes the newly read byte.
                output.WriteByte(lastBytes[oldBytePointer]);
                lastBytes[oldBytePointer] = nextByte;

                // increment and wrap as necessary
                if ((oldBytePointer = oldBytePointer + 1) == boundarySize)
                    oldBytePointer = 0;
                totalBytesRead++;
            }

            if (atEndOfStream || totalBytesRead >= maxReadCount || includeBoundaryInOutput)
            {
                // The window is written out oldest-first in two parts, the tail after the pointer
                // and then the head. Math.Min covers a stream shorter than the boundary, where the
                // window was never filled.
                output.Write(lastBytes, oldBytePointer, Math.Min(totalBytesRead, boundarySize) - oldBytePointer);
                output.Write(lastBytes, 0, oldBytePointer);
            }

            // True means the boundary was found, or the read stopped at maxReadCount.
            return !atEndOfStream || totalBytesRead >= maxReadCount;
        }

        public static bool TryReadByte(this Stream stream, out byte b)
        {
            // ReadByte returns -1 at the end of the stream and 0 to 255 otherwise, so the int is
            // needed to tell EOS from a zero byte.
            int ib = stream.ReadByte();
            if (ib == -1)
            {
                b = 0;
                return false;
            }
            else
            {
                b = (byte) ib;
                return true;
            }
        }

        /// <summary>
        /// Reads bytes until a Cr immediately followed by a Lf is found. A Cr or Lf that is not
        /// part of such a pair is treated as real data. The CrLf itself is included in the returned
        /// byte array only with includeCrLf.
        /// </summary>
        /// <param name="atEndOfStream">
        /// Set to true on exit if the last read byte (according to 'totalBytesRead'),
        /// resulted in a failure to read an additional byte.
        /// </param>
        public static byte[] ReadToCrLf(this Stream stream, out bool atEndOfStream, bool includeCrLf = false, long maxReadCount = long.MaxValue)
        {
            MemoryStream outputString = new MemoryStream();
            int totalBytesRead = 0;

            // atEndOfStream stays true for the early returns when the stream holds fewer than two
            // bytes.
            atEndOfStream = true;
            byte b1;
            if (!stream.TryReadByte(out b1))
                return new byte[0];

            byte b2;
            if (!stream.TryReadByte(out b2))
                return new byte[] { b1 };

            totalBytesRead = 2; // b1 and b2

            atEndOfStream = false;
            // b1 and b2 form a two-byte window. b1 is written only once it is known not to be the
            // Cr of a CrLf pair.
            while (!atEndOfStream & totalBytesRead < maxReadCount)
            {
                if (b1 == 0xD && b2 == 0xA)
                {
                    break;
                }

                outputString.WriteByte(b1);
                b1 = b2;
                if (!stream.TryReadByte(out b2))
                {
                    atEndOfStream = true;
                    break;
                }
                ++totalBytesRead;
            }

            // totalBytesRead stops at maxReadCount. A stop caused by the limit writes both
            // pending bytes b1 and b2, unless they form a CrLf; a CrLf is written with includeCrLf.
            if (atEndOfStream)
                // then we didn't reach a CRLF
                // but we did reach the end of the stream
                // so we append the final character which was read but never written
                // to the outputString

                outputString.WriteByte(b1);
            else if (includeCrLf || totalBytesRead >= maxReadCount && !(b1 == 0xD && b2 == 0xA))
            {
                // or, the reason we did not reach a CRLF was because we hit the max read count
                // we thusly append the two pending bytes we read or else they are lost and not
                // included in outputString
                outputString.WriteByte(b1);
                outputString.WriteByte(b2);
            }

            return outputString.ToArray();
        }

        /// <summary>
        /// Reads characters until a Cr immediately followed by a Lf is found.
        /// A Cr or Lf that is not part of such a pair is treated as real data.
        /// </summary>
        /// <returns>A string consisting of the characters before the CrLf.</returns>
        public static string ReadToCrLf(this TextReader reader)
        {
            StringBuilder buffer = new StringBuilder();
            char last = '\0';
            while (true)
            {
                int i = reader.Read();
                if (i == -1)
                    break;

                char c = (char)i;
                if (c == '\n' && last == '\r')
                {
                    // The Cr was already appended, so it is removed here and the CrLf is left out
                    // of the result.
                    buffer.Length -= 1;
                    break;
                }
                last = c;
                buffer.Append(c);
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Reads characters until a Cr immediately followed by a Lf is found, or until
        /// maxReadCount characters have been read. A Cr or Lf that is not part of such a
        /// pair is treated as real data.
        /// </summary>
        /// <returns>A string consisting of the characters before the CrLf.</returns>
        public static string ReadToCrLf(this TextReader reader, int maxReadCount, out bool reachedMaxBeforeCrLf)
        {
            StringBuilder buffer = new StringBuilder();
            reachedMaxBeforeCrLf = false;
            char last = '\0';
            char c;

            // i counts characters appended. The check comes after the append, so exactly
            // maxReadCount characters are returned when the limit is hit.
            for (int i = 1; ; i = (i + 1) )
            {
                int n = reader.Read();
                if (n == -1)
                    break;

                c = (char)n;
                if (c == '\n' && last == '\r')
                {
                    buffer.Length -= 1;
                    break;
                }
                last = c;
                buffer.Append(c);
                // A Cr read as the last allowed character stays in the result, because its Lf is
                // never read.
                if (i == maxReadCount)
                {
                    reachedMaxBeforeCrLf = true;
                    break;
                }
            }
            return buffer.ToString();
        }
    }
}

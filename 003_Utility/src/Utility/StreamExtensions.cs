using System;
using System.IO;
using System.Text;

namespace Utility
{
    internal static class StreamExtensions
    {
        /// <summary>
        /// <para>Writes the array-based data to this stream.</para>
        /// Same as passing 0 for offet, buffer.Length for count on the other overload.
        /// </summary>
        public static void Write(this Stream stream, byte[] buffer)
        {
            stream.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// <para>Reads the stream in the form of a byte array.</para>
        /// <para>May return result of &lt; length ("count") if fewer (or no) bytes available
        /// in current encoding (as dictated by the stream's "ReadByte()" function).</para>
        /// </summary>
        public static byte[] Read(this Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            // A single Read call may return fewer bytes than are available before the end, so the
            // result can be short even mid-stream.
            int bytesRead = stream.Read(buffer, 0, count);

            // The array is shrunk so callers see exactly the bytes read; it is empty at end of
            // stream.
            if (bytesRead < count)
                Array.Resize(ref buffer, bytesRead);

            return buffer;
        }

        /// <summary>
        /// <para>Reads the stream in a specified encoding to a string.</para>
        /// <para>May return result of &lt; length ("count") if fewer bytes available in specified encoding
        /// (as dictated by the stream's "ReadByte()" function).</para>
        /// </summary>
        public static string Read(this Stream stream, int count, Encoding encodeToString)
        {
            // Null means the system ANSI code page, not UTF-8.
            if (encodeToString == null)
                encodeToString = Encoding.Default;
            return encodeToString.GetString(stream.Read(count));
        }

        /// <summary>
        /// <para>Reads the entire stream (from current position) into an array of bytes.</para>
        /// </summary>
        public static byte[] ReadToEnd(this Stream stream)
        {
            // Length counts from the start of the stream, so when Position > 0 fewer bytes remain
            // and the single Read returns them in a shorter array.
            if (stream.CanSeek && stream.Length <= int.MaxValue)
                return stream.Read((int)stream.Length);
            else {
                MemoryStream ms = new MemoryStream();
                // Non-seekable or over-2 GB streams are buffered whole in memory.
                NetFramework4.CopyTo(stream, ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// <para>Reads data from the input stream into the output stream,
        /// ending just before the given boundary array break appears (or
        /// is found).</para>
        /// Returns 'true' if ending because boundary was found (or is available);
        /// 'false' if ending due to a read limit and outputStream will not contain the boundary.
        /// 
        /// The value of 'atEndOfStream' is valid upon each reading method's return.
        /// 
        /// This functionality was originally designed for parsing multipart HTTP response streams
        /// which may or may not contain the full set of data; would mark 'atEndOfStream' while
        /// reading into buffer.
        /// </summary>
        public static bool ReadToBoundary(this Stream input, Stream output, byte[] boundary, out bool atEndOfStream, bool includeBoundaryInOutput = false, long maxReadCount = long.MaxValue) {
            // Reads boundary.Length before the null check below, so a null boundary throws
            // NullReferenceException rather than the ArgumentException.
            int bufferSize = boundary.Length;
            atEndOfStream = false;

            if (boundary == null || boundary.Length == 0)
                throw new System.ArgumentException("boundary cannot be null or empty", "boundary");

            // Ring buffer one boundary long; currentOffset is its logical start, the oldest byte
            // not yet written.
            byte[] dynamicBuffer = new byte[boundary.Length];

            // prime dynamicBuffer with boundary's length in bytes (unless fewer bytes are readable, stream over):
            // read length of boundary array into buffer
            int totalBytesRead = 0;
            // Loops because Read may return fewer bytes than asked; running out here leaves the
            // buffer partly filled.
            while (totalBytesRead < dynamicBuffer.Length) {
                int bytesReadThisIteration = input.Read(dynamicBuffer, totalBytesRead, dynamicBuffer.Length - totalBytesRead);
                if (bytesReadThisIteration == 0) {
                    atEndOfStream = true;
                    break;
                }
                totalBytesRead += bytesReadThisIteration;
            }

            // "point on read head" to front of buffer at start of read loop
            int currentOffset = 0;

            // read one byte at a time in a loop - (in theory) filling dynamicBuffer with all but the last boundary.Length bytes -
            // until dynamicBuffer[currentOffset... currentOffset+boundary.Length] equals boundary
            int bytesRead;
            // Non-short-circuit & is used; both sides are plain bool reads, so the result is the
            // same as &&.
            while (!atEndOfStream & totalBytesRead < maxReadCount) {
                // start at the end of boundary; match all the way through until either successfully finishing or breaking
                int iBoundary;
                for (iBoundary = bufferSize - 1; iBoundary >= 0; iBoundary--) {
                    // Compares from the newest byte back, so a mismatch on the last boundary byte
                    // fails without checking the rest.
                    if (dynamicBuffer[(currentOffset + iBoundary) % bufferSize] != boundary[iBoundary])
                        break;
                }

                // we have a boundary
                if (iBoundary == -1)
                    break;

                // write the read head byte to output stream
                output.WriteByte(dynamicBuffer[currentOffset]);

                // attempt to get a new byte into the buffer:
                // overwrite the byte we just wrote with a new value (iterator similar to a circular linked list)
                bytesRead = input.Read(dynamicBuffer, currentOffset, 1);
                if (bytesRead == 0) {
                    // The slot just written out was not refilled, so the ring is written from the next slot.
                    atEndOfStream = true;
                    output.Write(dynamicBuffer, currentOffset + 1, bufferSize - currentOffset - 1);
                    output.Write(dynamicBuffer, 0, currentOffset);
                    return false;
                }
                // Advances after the refill, so the new byte sits at the logical end of the ring.
                if (++currentOffset == bufferSize) currentOffset = 0;
                totalBytesRead += bytesRead;
                if (bytesRead == 0) atEndOfStream = true;
            }

            // note, we might exit above because we read maxReadCount bytes, or somehow read more than maxReadCount bytes (must exit each)

            // if any exiting condition other than finding the boundary is true, write out remaining data in the buffer to output
            if (atEndOfStream | totalBytesRead >= maxReadCount | includeBoundaryInOutput) {
                // Writes the ring in logical order: from currentOffset to the filled end, then the
                // wrapped front. With a short priming read the first part ends at totalBytesRead.
                output.Write(dynamicBuffer, currentOffset, Math.Min(totalBytesRead, bufferSize) - currentOffset);
                output.Write(dynamicBuffer, 0, currentOffset);
            }

            // True when the loop stopped on a match or on the read limit; false only at end of
            // stream.
            return !atEndOfStream | totalBytesRead >= maxReadCount;
        }

        // our Stream class doesn't support ReadByte(out byte)
        // this function wraps it and returns in the fashion we want
        public static bool TryReadByte(this Stream stream, out byte b)
        {
            // ReadByte returns -1 at the end and 0–255 otherwise, so -1 must be tested before
            // casting.
            int value = stream.ReadByte();
            if (value == -1) {
                b = 0;
                return false;
            } else {
                b = (byte)value;
                return true;
            }
        }

        /// <summary>
        /// <para>Reads data from the input stream into the output stream until
        /// the maxReadCount has been reached or a CRLF pair appears (or is 
        /// found).</para>
        /// 
        /// The value of 'atEndOfStream' is valid upon each reading method's return.
        /// </summary>
        public static byte[] ReadToCrLf(this Stream stream, out bool atEndOfStream, bool includeCrLf = false, long maxReadCount = long.MaxValue)
        {
            // read data into memory 1 byte (8 bits) at a time: use a MemoryStream due to its dynamic capacity
            MemoryStream tempMemory = new MemoryStream();

            // Holds a two-byte window, cur and chNext, so CR LF is seen without putting a byte
            // back into the stream.
            long currentReadCount = 0;
            atEndOfStream = true;
            byte cur;

            // Empty stream gives an empty array with atEndOfStream still true.
            if (!stream.TryReadByte(out cur))
                return new byte[0];

            byte chNext;
            if (!stream.TryReadByte(out chNext))
                return new byte[] { cur };

            // Both window bytes count toward maxReadCount.
            currentReadCount = 2;
            atEndOfStream = false;
            while (!atEndOfStream & currentReadCount < maxReadCount) {
                if (cur == '\r' & chNext == '\n') {
                    if (includeCrLf) {
                        tempMemory.WriteByte(cur);
                        tempMemory.WriteByte(chNext);
                    }
                    break;
                }

                tempMemory.WriteByte(cur);

                cur = chNext;
                if (!stream.TryReadByte(out chNext)) {
                    atEndOfStream = true;
                    break;
                }
                currentReadCount++;
            }

            // At end of stream the last byte, now in cur, has not been written yet; at the read
            // limit both window bytes are still unwritten. They are written here.
            if (atEndOfStream | currentReadCount >= maxReadCount) {
                tempMemory.WriteByte(cur);
                if (!atEndOfStream)
                    tempMemory.WriteByte(chNext);
            }

            return tempMemory.ToArray();
        }

        public static string ReadToCrLf(this TextReader reader)
        {
            StringBuilder finalString = new StringBuilder();
            char? last = null;
            for (;;) {
                int read = reader.Read();
                if (read == -1)
                    return finalString.ToString();

                char cur = (char)read;

                // CR was already appended on the previous step, so it is trimmed after the loop.
                if (cur == '\n' && last == '\r') {
                    break;
                }

                last = cur;
                finalString.Append(cur);
            }

            // Reached only after a CR LF, so the last character is always the CR; end of input
            // returns before this and keeps a trailing CR.
            if (finalString.Length > 0)
                finalString.Length -= 1;

            return finalString.ToString();
        }

        public static string ReadToCrLf(this TextReader reader, int maxReadCount, out bool reachedMaxBeforeCrLf)
        {
            StringBuilder finalString = new StringBuilder();
            reachedMaxBeforeCrLf = false;
            char? last = null;
            char cur;
            int count = 0;
            for (;;) {
                int read = reader.Read();
                if (read == -1)
                    return finalString.ToString();

                cur = (char)read;

                if (cur == '\n' && last == '\r') {
                    break;
                }

                last = cur;
                finalString.Append(cur);

                // The count includes the CR, so a limit can stop between CR and LF and return the
                // CR.
                if (++count == maxReadCount) {
                    reachedMaxBeforeCrLf = true;
                    return finalString.ToString();
                }
            }

            if (finalString.Length > 0)
                finalString.Length -= 1;

            return finalString.ToString();
        }
    }
}

/*
 * Builds byte buffers by appending to a byte array passed by reference. Each overload allocates a
 * new array sized for both parts, copies the old contents and then the new bytes, and rebinds the
 * caller's variable to it. String input becomes bytes through the platform default encoding, and
 * the SZ variant also ends the result with a zero byte.
 */
using System;

namespace TallyConsoleApplication
{
    class ArrayOps
    {
        public static void ByteAppend(ref byte[] dest, byte[] src)
        {
            // For example, a 3-byte dest and a 2-byte src give a 5-byte array with src at indices
            // 3 and 4; dest must be non-null because its Length is read.
            byte[] pTemp = new byte[dest.Length + src.Length];
            Array.Copy(dest, pTemp, dest.Length);
            Array.Copy(src, 0, pTemp, dest.Length, src.Length);
            // Only the caller's variable is rebound, so any other reference still sees the old
            // array.
            dest = pTemp;
        }
        public static void ByteAppend(ref byte[] dest, byte src)
        {
            byte[] pTemp = new byte[dest.Length + 1];
            Array.Copy(dest, pTemp, dest.Length);
            pTemp[dest.Length] = src;
            dest = pTemp;
        }
        public static void ByteAppend(ref byte[] dest, string src)
        {
            // Converts .net string to c++(MFC) string
            if (src != null && src.Length > 0)
            {
                byte[] srcBytes = System.Text.Encoding.Default.GetBytes(src.ToCharArray());
                byte[] pTemp = new byte[dest.Length + srcBytes.Length];
                Array.Copy(dest, pTemp, dest.Length);
                Array.Copy(srcBytes, 0, pTemp, dest.Length, srcBytes.Length);
                dest = pTemp;
            }
        }
        public static void ByteAppendSZ(ref byte[] dest, string src)
        {
            // Converts .net string to c++(MFC) string
            byte[] pTemp = null;
            if (src != null && src.Length > 0)
            {
                byte[] srcBytes = System.Text.Encoding.Default.GetBytes(src.ToCharArray());
                // The extra final slot is never written, so it keeps the zero that new arrays
                // start with and serves as the terminator.
                pTemp = new byte[dest.Length + srcBytes.Length + 1];
                Array.Copy(dest, pTemp, dest.Length);
                Array.Copy(srcBytes, 0, pTemp, dest.Length, srcBytes.Length);
            }
            else
            {
                // A null or empty string still appends exactly one zero byte.
                pTemp = new byte[dest.Length + 1];
                Array.Copy(dest, pTemp, dest.Length);
                pTemp[pTemp.Length - 1] = 0;
            }
            dest = pTemp;
        }
    }
}

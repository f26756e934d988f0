using System;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Helpers that consume bytes from the front of a buffer, replacing the caller's array with a
    /// shorter copy.
    /// </summary>
    class ByteOps
    {
        /// <summary>
        /// Returns 0 on an empty array, which cannot be told apart from a real 0 byte.
        /// </summary>
        public static Byte GetByte(ref Byte[] array)
        {
            Byte b;
            if (array.Length != 0)
            {
                /* Just take the first entry in the array as the data to return  */
                b = array[0];

                /* Now throw away the data we return */
                Byte[] temp = new Byte[array.Length - 1];
                Array.Copy(array, 1, temp, 0, array.Length - 1);

                /* and return the shortened array */
                array = temp;
                return b;
            }
            return 0;
        }

        /// <summary>
        /// Returns the bytes before the first NUL or ETX and drops the terminator too. Returns
        /// null, leaving the array untouched, when the array is empty or has no terminator.
        /// </summary>
        public static Byte[] GetString(ref Byte[] array)
        {
            Byte[] s;
            if (array.Length != 0)
            {
                /* Just take the stuff up to the first NUL (0x00) or ETX (0x03) characters
                 * as the data to return, skipping the NUL or ETX 
                 */
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i] == 0 || array[i] == 3)
                    {
                        s = new Byte[i];
                        Array.Copy(array, s, i);

                        /* Now throw away the data we copied */
                        Byte[] temp = new Byte[array.Length - i - 1];
                        Array.Copy(array, i + 1, temp, 0, array.Length - i - 1);

                        /* and return the constructed string after updating the input buffer */
                        array = temp;
                        return s;
                    }
                }
            }
            return null;
        }


    }
}

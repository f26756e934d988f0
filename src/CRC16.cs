/*
 * Computes a 16-bit CRC over a byte buffer with a 256-entry lookup table that Calculate builds on
 * first use. Each entry is stored as two bytes, low byte first, so Calculate rebuilds an entry
 * from a pair of adjacent indices.
 */
using System;

namespace TallyConsoleApplication
{
    public class CRC16
    {
        const UInt16 CRC_WIDTH = 16;
        const UInt16 CRC_SIZE = 16;
        const UInt16 CRC_TOPBIT = 0x8000;
        const UInt16 CRC_MASK = 0xffff;
        const UInt16 CRC_POLYNOMIAL = 0xC0C1;

        private static Byte[] crcTable;

        public static void GenerateCRCTable()
        {
            crcTable = new Byte[512];

            int i = 0; UInt16 remainder;
            
            for (int dividend = 0; dividend < 256; dividend++)
            {
                remainder = (UInt16)((dividend << CRC_WIDTH - 8) & CRC_MASK);

                for (int bit = 8; bit > 0; --bit)
                {
                    if ((remainder & CRC_TOPBIT) > 0)
                        remainder = (UInt16)(((remainder << 1) & CRC_MASK) ^ CRC_POLYNOMIAL);
                    else
                        remainder = (UInt16)((remainder << 1) & CRC_MASK);
                }
                // The entry for dividend d takes bytes 2d and 2d+1, low byte first; for example
                // d=1 lands at indices 2 and 3.
                crcTable[i] = (Byte)((remainder) & 0xFF);
                crcTable[i + 1] = (Byte)(remainder >> 8);

                i += 2;
            }
        }

        public static UInt16 Calculate(Byte[] data, int numBytes)
        {
            if (crcTable == null) GenerateCRCTable();

            UInt16 remainder = 0;
            int idx;
            for (int i = 0; i < numBytes; i++)
            {
                // The low byte of remainder XOR the data byte picks one of 256 entries, doubled to
                // reach its byte pair; the remainder starts at 0 and gets no final XOR, and
                // numBytes must not exceed data's length.
                idx = ((remainder ^ data[i]) & 0xFF) << 1;
                remainder = (UInt16)((remainder >> 8) ^ ((crcTable[idx + 1] << 8) | (crcTable[idx])));
            }
            return remainder;
        }
    }
}

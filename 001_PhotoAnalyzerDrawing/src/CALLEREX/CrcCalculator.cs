/*
 * Computes CRC checksums with a 256-entry lookup table built once in the constructor from the
 * size, bit order and polynomial; default polynomials exist for 8, 16 and 32 bits. Calc folds one
 * byte into a running register. Calculate runs Calc over a byte range or sequence from a
 * caller-supplied initial value, so one call's result can start the next. No final XOR or output
 * reflection is applied.
 */
using System;
using System.Collections.Generic;

namespace CALLEREX
{
    internal class CrcCalculator
    {
        private uint[] mTable = new uint[256];  //table of calculated cs for all possible byte values
        private CrcMode mMode;
        private int mSize;
        private uint mPolynom;

        /// <summary>
        /// Table entry for one byte: the byte is placed at the top of the register (MSB-first) or
        /// the bottom (LSB-first) and shifted eight times, XORing in the polynomial whenever the
        /// outgoing bit is set. MSB-first entries may carry bits above mSize, and Calc masks those
        /// off.
        /// </summary>
        private void __InitTableValue(int index)
        {
            uint val = (uint)(mMode == CrcMode.LSBtoMSB ? index : index << (mSize - 8));
            for (int j = 0; j < 8; j++)
            {
                //If MSB then shift left else shift right. Then perform conversion by generating polynom from crcSize 
                if (mMode == CrcMode.LSBtoMSB)
                {
                    val = (val & 1) != 0 ?
                        val >> 1 ^ mPolynom :
                        val >> 1;
                }
                else
                {
                    val = (val & (1 << (mSize - 1))) != 0 ?
                        val << 1 ^ mPolynom :
                        val << 1;
                }
            }
            mTable[index] = val;
        }

        private void __Init(int crcSize, CrcMode mode, uint polynom)
        {
            mSize = crcSize;
            mMode = mode;
            mPolynom = polynom;

            //init the fast table for 256 values
            for (int i = 0; i < mTable.Length; i++)
            {
                __InitTableValue(i);
            }
        }

        private uint __GetDefaultPolynom(CrcMode mode, int crcSize)
        {
            switch (crcSize)
            {
                case 8:
                    // Each LSB-first value is the bit-reversed MSB-first one; for example, 0x8005
                    // reversed over 16 bits is 0xA001. Any other size needs the constructor that
                    // takes a polynomial.
                    return (mode == CrcMode.MSBtoLSB) ? (uint)(0xD5) : (uint)0xAB;
                case 16:
                    return (mode == CrcMode.MSBtoLSB) ? (uint)(0x8005) : (uint)0xA001;
                case 32:
                    return (mode == CrcMode.MSBtoLSB) ? (uint)0x4C11DB7 : 0xEDB88320;
                default:
                    throw new System.ArgumentException("invalid crc size (" + crcSize + ")");
            }
        }

        public CrcCalculator(int crcSize)
        {
            __Init(crcSize, CrcMode.MSBtoLSB, __GetDefaultPolynom(CrcMode.MSBtoLSB, crcSize));
        }

        public CrcCalculator(int crcSize, CrcMode mode)
        {
            __Init(crcSize, mode, __GetDefaultPolynom(mode, crcSize));
        }

        //use specific polynom
        public CrcCalculator(int crcSize, CrcMode mode, uint polynom)
        {
            __Init(crcSize, mode, polynom);
        }

        /// <summary>
        /// MSB-first: the register's top byte XOR the data byte selects the entry, the register
        /// shifts left by eight, and the result is cut to mSize bits. LSB-first: the low byte
        /// selects the entry and the register shifts right.
        /// </summary>
        private uint Calc(uint initialValue, byte value)
        {
            if (mMode == CrcMode.MSBtoLSB)
                return ((initialValue << 8) ^ mTable[(value ^ ((int)(initialValue >> mSize - 8))) & 0xFF]) & (0xFFFFFFFFu >> (32 - mSize));
            else
                return ((initialValue >> 8) ^ mTable[(value ^ (int)initialValue) & 0xFF]);
        }

        /// <summary>
        /// Reads bytes[fromIndex] through bytes[fromIndex + length - 1]; a length of 0 returns
        /// initialValue unchanged.
        /// </summary>
        public uint Calculate(uint initialValue, byte[] bytes, int fromIndex, int length)
        {
            var ret = initialValue;

            for (int i = 0; i < length; i++)
            {
                ret = Calc(ret, bytes[i + fromIndex]);
            }

            return ret;
        }

        public uint Calculate(uint initialValue, IEnumerable<byte> bytes)
        {
            var ret = initialValue;
            foreach (var b in bytes)
            {
                ret = Calc(ret, b);
            }
            return ret;
        }
    }
}

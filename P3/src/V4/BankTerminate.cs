/*
 * Exposes a V4 bank-terminate packet whose bank number and bar count live in single bytes at Bytes
 * indices 8 and 9, read and written through properties.
 */
using System;
using P3.Pkts;

namespace P3.V4
{
    public class BankTerminate : Pkt
    {
        #region Constants

        private const Int32 POffsetBankNum = 8;
        private const Int32 POffsetBarCount = 9;

        #endregion

        #region Constructors.

        public BankTerminate()
            :base(PacketType.BankTerminateV4)
        {
        }

        public BankTerminate(Int32 bankNum, Int32 barCount)
            : base(PacketType.BankTerminateV4)
        {
            // NB: Using property setters to deal with range validation.
            this.BankNum = bankNum;
            this.BarCount = barCount;
        }

        #endregion

        #region Properties.

        public Int32 BankNum
        {
            get { return this.Bytes[POffsetBankNum]; }
            // Only the low 8 bits are kept, so 300 is stored as 44.
            internal set { this.Bytes[POffsetBankNum] = (Byte)(value & 0xFF); }
        }

        public Int32 BarCount
        {
            get { return this.Bytes[POffsetBarCount]; }
            // The value is reduced modulo 128 first, so 200 is stored as 72.
            internal set { this.Bytes[POffsetBarCount] = (Byte)((value % 128) & 0xFF); }
        }

        #endregion
    }
}

using System;
using System.Linq;
using Utilities;
using P3.Pkts;

namespace P3.V4
{
    /// <summary>
    /// Bar
    /// This packet type holds a pattern number, the number of bars of that
    /// pattern to follow after this one, and the bar's content.
    /// </summary>
    /// 
    public class Bar : Pkt
    {
        /// <summary>
        /// 147 decoded bytes encode to 21 blocks of 8, which is 168 bytes.
        /// </summary>
        private const int EncodedDataSize = 147;
        private const int DOffsetPatternNum = 0;
        private const int DOffsetBarsFollowingCount = 2;

        private Pattern _Pattern;

        public Bar(Pkt pkt)
            : base(pkt)
        {
        }

        // This initial default data is taken from a synthesized pattern -
        // I know for sure that the data copied here is valid
        public Bar() :
                base(ArrayFuncs.StringAsBytes("F0 00 20 5F 00 50 33 33 00 00 01 00 00 04 0F 00 00 00 00 00 05 05 05 07 05 24 7F 7F 00 30 30 40 30 30 30 30 30 30 30 00 30 30 30 30 30 30 30 00 7F 7F 7F 7F 7F 7F 7F 00 7F 7F 7F 7F 7F 7F 7F 00 7F 7F 05 05 05 05 05 00 05 05 05 05 05 05 05 00 05 05 05 05 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 3D F7"))
            {
            if (ValidationState != ValidationState.OK || PacketType != PacketType.BarV4)
            {
                throw new Exception("Invalid image");
            }
        }

        // Deallocate the pattern backpointer
        ~Bar()
        {
            _Pattern = null;
        }

        public Pattern Pattern
        {
            get
            {
                return _Pattern;
            }
            set
            {
                _Pattern = value;
                if (value != null)
                {
                    PatternNum = _Pattern.PatternNum;
                }
                else
                {
                    // Unassigned pattern number
                    PatternNum = Track.NoPattern;
                }
            }
        }

        internal int PatternNum
        {
            get
            {
                // Stored big-endian. For example, bytes 01 02 give 258.
                return (this.Data[DOffsetPatternNum] * 256) + Data[DOffsetPatternNum + 1];
            }
            set
            {
                Data[DOffsetPatternNum] = (byte)(value / 256);
                Data[DOffsetPatternNum + 1] = (byte)(value & 0xFF);
            }
        }

        public int BarNum
        {
            get
            {
                // Throws if Pattern is null. For example, in a 4-bar pattern, a bar with 3 bars
                // following is bar 0.
                return _Pattern.Count - BarsFollowingCount - 1;
            }
        }

        internal byte BarsFollowingCount
        {
            get
            {
                return this.Data[DOffsetBarsFollowingCount];
            }
            set
            {
                Data[DOffsetBarsFollowingCount] = (byte)(value & 0xFF);
            }
        }

        public bool CompareBarContent(Bar bar)
        {
            bool theSame = Data.Length == bar.Data.Length;

            // Don't need to bother with first 3 bytes - clearly through the fact patNums
            // match that this is a common pattern
            for (int i = 3; (i < Data.Length) && (theSame == true); i++)
            {
                theSame = theSame && Data[i] == bar.Data[i];
            }

            return theSame;
        }
    }
}

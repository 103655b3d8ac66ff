/*
 * Wraps a V4 part packet and presents its eight track headers as Track objects. Construction reads
 * each header into a Track, and PreReBuild writes each track's current Pattern back into the
 * headers. The part's Bank must be set before PreReBuild runs, because Track.Pattern looks
 * patterns up there. Each header is LenPatternHdr (5) bytes starting at data index 9: a big-endian
 * pattern number, a bar count, and a loop byte holding the start in its high nibble and the
 * inverted end in its low nibble.
 */
using System;
using System.Collections.Generic;
using P3.Pkts;
using Utilities;

namespace P3.V4
{
    public class Part : Pkt
    {
        #region Constants

        const Int32 POffsetPartNumber = 8;

        const Int32 DOffsetMutes = 0;
        const Int32 DOffsetGbar = 1;
        const Int32 DOffsetGbacLimit = 2;
        const Int32 DOffsetChainReps = 3;
        const Int32 DOffsetXpos = 4;
        const Int32 DOffsetFtsRoot = 5;
        const Int32 DOffsetFtsScale = 6;
        /// <summary>
        /// Track t's header begins at 9 + 5*t, so track 3's header starts at data index 24.
        /// </summary>
        const Int32 DOffsetTrackHdrs = 9;

        const Int32 DSubOffsetPatternNum = 0;
        const Int32 DSubOffsetBarCount = 2;
        const Int32 DSubOffsetPP1 = 3;
        const Int32 DSubOffsetPP2 = 4;

        const Int32 LenPatternHdr = DSubOffsetPP2 + 1;

        const Int32 TracksPerPartV4 = 8;
        const Int32 MaxBarsPerTrack = 16;

        const Int32 EncodedDataSize = 49;

        #endregion

        #region Instance variables.

        Bank _Bank;
        Dictionary<Int32, Track> _Tracks = new Dictionary<Int32, Track>();

        #endregion

        #region Construction / finalisation.

        public Part(Pkt pkt)
            : base(pkt)
        {
            InitialiseTracks();
        }

        public Part()
            : base(ArrayFuncs.StringAsBytes("F0 00 20 5F 00 50 33 32 00 7F 10 06 00 00 00 00 50 00 " +
                "00 7F 7F 00 00 00 18 7F 7F 00 00 00 7F 7F 63 00 00 00 7F 7F 00 00 0C 00 7F " +
                "7F 00 00 00 7F 31 7F 00 00 00 7F 7F 00 46 00 00 7F 7F 00 00 00 18 37 F7")) 
        {
            // The built-in image is checked after parsing, and anything but a valid PartV4 packet
            // throws before any tracks are read.
            if (this.ValidationState != ValidationState.OK || this.PacketType != PacketType.PartV4)
            {
                throw new Exception("Invalid image");
            }
            InitialiseTracks();
        }

        ~Part()
        {
            _Bank = null;
            _Tracks.Clear();
            _Tracks = null;
        }

        void InitialiseTracks()
        {
            // A part always has 8 tracks.
            Int32 patternNum;
            Int32 start;
            Int32 end;
            for (Int32 i = 0; i < TracksPerPartV4; i++)
            {
                patternNum = ReadPatternNum(i);
                start = ReadLoopStart(i);
                end = ReadLoopEnd(i);
                // Tracks are keyed 0 to 7, and each keeps the header's pattern number and loop
                // points as read here.
                _Tracks.Add(i, new Track(this, i, patternNum, start, end));
            }
        }

        #endregion

        #region Properties.

        public Int32 PartNum
        {
            get { return this.Bytes[POffsetPartNumber]; }
            internal set { this.Bytes[POffsetPartNumber] = (Byte)(value & 0xFF); }
        }

        public Bank Bank
        {
            get { return _Bank; }
            internal set { _Bank = value; }
        }

        public Int32 TrackCount
        {
            get { return _Tracks.Count; }
        }

        public Track this[Int32 trackNum]
        {
            get 
            {
                Track retVal = null;
                // Numbers outside 0 to 7 give null rather than throwing.
                if (_Tracks.ContainsKey(trackNum))
                {
                    retVal = _Tracks[trackNum];
                }
                return retVal;
            }
        }

        #endregion

        #region IEnumerable<Track> Members

        /// <summary>
        /// The public GetEnumerator lets foreach walk a part's tracks, as Track does, even though
        /// no interface is declared.
        /// </summary>
        public IEnumerator<Track> GetEnumerator()
        {
            foreach (Int32 trackNum in _Tracks.Keys)
            {
                yield return _Tracks[trackNum];
            }
        }

        #endregion

        #region Methods.

        protected override void PreReBuild()
        {
            for (Int32 trackNum = 0; trackNum < TracksPerPartV4; trackNum++)
            {
                // Reading Pattern may create an empty pattern in the bank and may seed the
                // pattern's loop points from the track.
                Pattern pattern = this[trackNum].Pattern;
                if (pattern.Count == 0)
                    WriteEmptyTrack(trackNum);
                else
                {
                    WritePatternNum(trackNum, pattern.PatternNum);
                    // The header stores the bar count minus one, so a four-bar pattern writes 3.
                    WriteBarCount(trackNum, pattern.Count - 1);
                    WriteLoopStart(trackNum, pattern.LoopStart);
                    WriteLoopEnd(trackNum, pattern.LoopEnd);
                }
            }
        }

        void WriteEmptyTrack(Int32 trackNum)
        {
            // An empty track gets pattern number 0xFFFF, bar count 0 and loop 0 to 15, which
            // leaves the loop byte at 0x00.
            this.WritePatternNum(trackNum, Track.NoPattern);
            this.WriteBarCount(trackNum, 0);
            this.WriteLoopStart(trackNum, 0);
            this.WriteLoopEnd(trackNum, 15);
        }

        Int32 ReadPatternNum(Int32 trackNum)
        {
            // Big-endian: header bytes 0x01 0x02 give 258.
            return ReadTrackByte(trackNum, DSubOffsetPatternNum) * 256 + ReadTrackByte(trackNum, DSubOffsetPatternNum + 1);
        }

        void WritePatternNum(Int32 trackNum, Int32 patternNum)
        {
            WriteTrackByte(trackNum, DSubOffsetPatternNum, (Byte)((patternNum >> 8) & 0xFF));
            WriteTrackByte(trackNum, DSubOffsetPatternNum + 1, (Byte)(patternNum & 0xFF));
        }

        Int32 ReadLoopEnd(Int32 trackNum)
        {
            const Int32 loopEndMask = 0x0F;
            const Int32 maxBarIndex = 15;
            Int32 end = ReadTrackByte(trackNum, DSubOffsetPP1) & loopEndMask;
            // The low nibble holds 15 minus the end, so nibble 0 reads as end 15 and nibble 3
            // reads as end 12.
            return maxBarIndex - end;
        }

        void WriteLoopEnd(Int32 trackNum, Int32 end)
        {
            const Int32 maxBarIndex = 15;
            // The end is clamped to 0..15 and inverted, and the high nibble (loop start) is kept.
            // Loop byte 0x35 written with end 10 stays 0x35.
            if (end > maxBarIndex)
                end = maxBarIndex;
            if (end < 0)
                end = 0;

            end = maxBarIndex - end;
            
            Byte pp = ReadTrackByte(trackNum, DSubOffsetPP1);
            pp &= 0xF0;
            pp += (Byte) (end & 0x0F);
            WriteTrackByte(trackNum, DSubOffsetPP1, pp);
        }

        Int32 ReadLoopStart(Int32 trackNum)
        {
            const Int32 loopStartMask = 0xF0;
            const Int32 shift = 4;
            // The start is the high nibble as stored, not inverted, so 0x35 gives 3.
            Int32 start = (ReadTrackByte(trackNum, DSubOffsetPP1) & loopStartMask) >> shift;
            return start;
        }

        void WriteLoopStart(Int32 trackNum, Int32 start)
        {
            const Int32 maxBarIndex = 15;
            if (start > maxBarIndex)
                start = maxBarIndex;
            if (start < 0)
                start = 0;

            // The low nibble (inverted end) is kept, so byte 0x35 written with start 2 becomes
            // 0x25.
            Byte pp = ReadTrackByte(trackNum, DSubOffsetPP1);
            pp &= 0x0F;
            pp += (Byte) ((start  & 0x0F) << 4);
            WriteTrackByte(trackNum, DSubOffsetPP1, pp);
        }

        void WriteBarCount(Int32 trackNum, Int32 barCount)
        {
            // Only the low 8 bits of the count are written.
            WriteTrackByte(trackNum, DSubOffsetBarCount, (Byte)(barCount & 0xFF));
        }

        Byte ReadTrackByte(Int32 trackNum, Int32 subOffset)
        {
            // The data index is 9 + 5*trackNum + subOffset, so track 1's loop byte (sub-offset 3)
            // is at 17.
            return this.Data[DOffsetTrackHdrs + (trackNum * LenPatternHdr) + subOffset];
        }

        void WriteTrackByte(Int32 trackNum, Int32 subOffset, Byte b)
        {
            this.Data[DOffsetTrackHdrs + (trackNum * LenPatternHdr) + subOffset] = b;
        }

        #endregion
    }
}

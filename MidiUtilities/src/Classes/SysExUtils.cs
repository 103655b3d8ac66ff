/*
 * Splits a byte stream that may hold several System Exclusive messages into separate messages,
 * each running from an 0xF0 byte to the next 0xF7. Both methods run the same scan with a working
 * buffer and an in-progress flag. One wraps each message in a Pkt and the other returns raw byte
 * arrays. Bytes outside a message are ignored, and a message still open at the end of input is
 * dropped.
 */
using System.Collections.Generic;
using P3.Pkts;

namespace MidiUtilities.Classes
{
    public sealed class SysExUtils
    {
        /// <summary>
        /// Example: F0 41 10 F7 F7 F0 01 gives one Pkt holding F0 41 10 F7, because the second F7
        /// has no open message and the trailing F0 01 never closes. Empty input gives an empty
        /// list, and null input throws at the Length read.
        /// </summary>
        public static List<Pkt> SplitBytesIntoPkts(byte[] multiSysExBytes)
        {
            bool isSysExInProgress = false;
            List<Pkt> pktList = new List<Pkt>();
            List<byte> workingBytes = new List<byte>();

            for (int i = 0; i < multiSysExBytes.Length; ++i)
            {
                switch (multiSysExBytes[i])
                {
                    case 0xF0:
                        // A new 0xF0 discards any unfinished message, so F0 01 F0 02 F7 yields
                        // only F0 02 F7.
                        workingBytes.Clear();
                        workingBytes.Add(multiSysExBytes[i]);
                        isSysExInProgress = true;
                        break;
                    case 0xF7:
                        if (isSysExInProgress)
                        {
                            workingBytes.Add(multiSysExBytes[i]);
                            byte[] newPkt = workingBytes.ToArray();
                            pktList.Add(new Pkt(newPkt));
                            isSysExInProgress = false;

                        }
                        break;
                    default:
                        if ((isSysExInProgress) && ((multiSysExBytes[i] & 0x80) != 0x80))
                        {
                            // Only data bytes are kept inside a SysEx
                            workingBytes.Add(multiSysExBytes[i]);
                        }
                        break;
                }
            }

            return pktList;
        }

        /// <summary>
        /// Uses the same framing rules as SplitBytesIntoPkts, but returns each completed message as
        /// its own byte array.
        /// </summary>
        public static List<byte[]> SplitBytesIntoMultiSysExBytes(byte[] multiSysExBytes)
        {
            bool isSysExInProgress = false;
            List<byte[]> bytesList = new List<byte[]>();
            List<byte> workingBytes = new List<byte>();

            for (int i = 0; i < multiSysExBytes.Length; ++i)
            {
                switch (multiSysExBytes[i])
                {
                    case 0xF0:
                        workingBytes.Clear();
                        workingBytes.Add(multiSysExBytes[i]);
                        isSysExInProgress = true;
                        break;
                    case 0xF7:
                        if (isSysExInProgress)
                        {
                            workingBytes.Add(multiSysExBytes[i]);
                            byte[] newPkt = workingBytes.ToArray();
                            bytesList.Add(newPkt);
                            isSysExInProgress = false;

                        }
                        break;
                    default:
                        if ((isSysExInProgress) && ((multiSysExBytes[i] & 0x80) != 0x80))
                        {
                            // Only data bytes are kept inside a SysEx
                            workingBytes.Add(multiSysExBytes[i]);
                        }
                        break;
                }
            }

            return bytesList;

        }

    }


}

/*
 * Lists the packet type codes for V3, V4, shared acknowledgement and firmware packets, each paired
 * with an AltString label. Each V3 request code is its data code plus 0x20 (PatternV3 0x01,
 * PatternReqV3 0x21), and each Nak code is its Ack code plus 0x0E (Ack 0x10, Nak 0x1e).
 */
using System;
using Utilities;

namespace P3.Pkts
{
    public enum PacketType
    {
        [AltString("Unknown Pkg Type")]
        Unknown = 0xff,

        // V3 Packets
        [AltString("Bank FTS")]
		BankFtsV3 = 0x03,
        [AltString("Config")]
		ConfigV3 = 0x04,
        [AltString("Parts/Playlists")]
		PartsPlaylistsV3 = 0x02,
        [AltString("Pattern")]
		PatternV3 = 0x01,
        [AltString("Bank FTS Req")]
		BankFtsReqV3 = 0x23,
        [AltString("Config Req")]
		ConfigReqV3 = 0x24,
        [AltString("Parts/Playlists Req")]
		PartPlayListReqV3 = 0x22,
        [AltString("Pattern Req")]
		PatternReqV3 = 0x21,

        // V4 Only Packets
        [AltString("Bank Terminate")]
		BankTerminateV4 = 0x34,
        [AltString("Bank")]
		BankV4 = 0x31,
        [AltString("Bar")]
		BarV4 = 0x33,
        /// <summary>
        /// ConfigV3 and ConfigV4 share the label Config, so the label alone does not identify the
        /// type.
        /// </summary>
        [AltString("Config")]
		ConfigV4 = 0x30,
        [AltString("Part")]
		PartV4 = 0x32,

        // V3 & V4 Packets
        [AltString("Ack")]
		Ack = 0x10,
        [AltString("Nak")]
		Nak = 0x1e,

        // C3 Firmware Packets (non-code)
        [AltString("Ack (FW)")]
		FwAck = 0x90,
        [AltString("Nak (FW Bad Data)")]
		FwNak = 0x9e,

        // C3 Firmware Packets (code)
        [AltString("Ack(FW All OK )")]
		FwAllOkAck = 0x20,
        [AltString("Nak(FW Bad Csum)")]
        FwBadCsumNak = 0x2e
    }
}

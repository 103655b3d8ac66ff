using System;
using Utilities;

namespace P3.Pkts
{
    /// <summary>
    /// Wraps one system-exclusive message. Encoded-data carriers are validated by length and
    /// checksum, the others by exact length; only the first validation failure is kept.
    /// </summary>
    public class Pkt
    {
        public static byte[] PktHdr = new byte[]{0xF0, 0x00, 0x20, 0x5F,                                // Manufacturer ID
                                                          0x00,                                                  // Transmit device
                                                          0x50, 0x33 };                                       // MCU and packet version
        public static byte[] AltPktHdr = new byte[] { 0xF0, 0x43, 0x4A, 0x46, 0x00, 0x50, 0x33};  // For experimentation
        public static byte[] FwPktHdr = new byte[] { 0xF0, 0x00, 0x20, 0x5F};              // Firmware response header

        private byte[] _Bytes;
        private byte[] _Data;
        private PacketType _PacketType = PacketType.Unknown;
        private ValidationState _ValidationState = ValidationState.OK;
        private bool _EncodedDataCarrier = false;
        /// <summary>
        /// -1 until SetPacketCharacteristics sets it; it is only set for fixed-length types.
        /// </summary>
        private int _ExpectedLength = -1;
        /// <summary>
        /// -1 until SetPacketCharacteristics sets it; it is only set for encoded-data carriers.
        /// </summary>
        private int _EncodeStartIdx = -1;

        /// <summary>
        /// Index 7 is just past the seven-byte PktHdr, so the type byte follows the header.
        /// </summary>
        public const int PktTypeIdx = 7;
        /// <summary>
        /// Firmware responses use the four-byte FwPktHdr, so their type sits at index 4.
        /// </summary>
        public const int FwPktTypeIdx = 4;

        public const int EncodeStartConfigV3 = 8;
        public const int EncodeStartBankFtsV3 = 8;
        public const int EncodeStartPartsPlaylistsV3 = 9;
        public const int EncodeStartPatternV3 = 10;

        public const int EncodeStartConfigV4 = 8;
        public const int EncodeStartBankV4 = 9;
        public const int EncodeStartPartV4 = 9;
        public const int EncodeStartBarV4 = 8;

        public const int ExpecLenPatternReqV3 = 11;
        public const int ExpecLenPartPlayListReqV3 = 10;
        public const int ExpecLenBankFtsReqV3 = 9;
        public const int ExpecLenConfigReqV3 = 9;
        public const int ExpecLenBankTerminateV4 = 11;
        public const int ExpecLenRsp = 9;
        public const int ExpecLenFwRsp = 6;

        //
        // Creates a deep copy of 'pkt' and calls CommonInit() on that copy.
        //
        public Pkt(Pkt pkt)
        {
            // Only the bytes are copied; type, lengths and validation are worked out again from
            // them.
            _Bytes = pkt.Bytes.DuplicateArrayBytes();
            CommonInit();
        }

        public Pkt(byte[] sem)
        {
            // A copy, so later changes to the caller's array can't alter this packet or its
            // checksum.
            _Bytes = sem.DuplicateArrayBytes();     // Take a copy of array
            CommonInit();
        }

        ~Pkt()
        {
            _Data = null;
            _Bytes = null;
        }

        private void CommonInit()
        {
            // Must run first, because the checks below rely on the carrier flag, start index and
            // expected length it sets.
            ValidPacketType();

            if (IsEncodedDataCarrier)
            {
                ValidateCsum();
            }
            else
            {
                ValidateLength();
            }
        }

        public Pkt(PacketType pktType)
        {
            SetPacketCharacteristics(pktType);

            if (_Bytes == null)
            {
                byte[] bytes = null;

                if (IsEncodedDataCarrier)
                {
                    // Always start with a header of data we want to encode
                    ValidateEncodedDataStartIdx();
                    // If the start index is rejected, bytes stays null and the FillArrayWithByte
                    // call below receives null.
                    if (ValidationState == ValidationState.OK)
                    {
                        // Start, header, addr, [data], csum, last
                        bytes = new byte[EncodeStartIdx + 8 + 2];
                        // Memory for encoding buffer is allocated later
                    }
                }
                else
                {
                    // For a type SetPacketCharacteristics doesn't know, _ExpectedLength is still
                    // -1 and this array size throws.
                    bytes = new byte[_ExpectedLength];
                }

                bytes.FillArrayWithByte(0);

                switch (pktType)                        // Yea, this could be abstracted...
                {
                    case PacketType.FwAck:
                        // We need to trim off the '03' - MCU and version - out of these things
                        // otherwise we clobber the MCU/Version as a result of this assignment
                        // hence we had to break out from our common packet header code
                        // pktType represents 03 hdr, 03[packetType] is what the FW knows about
                        FwPktHdr.CopyArrayBytes(bytes);
                        // Index 4 is right after the four-byte firmware header. For example, an
                        // FwAck is F0 00 20 5F 10 F7, six bytes, which matches ExpecLenFwRsp.
                        bytes[FwPktTypeIdx] = (byte)PacketType.Ack;
                        break;
                    case PacketType.FwNak:
                        FwPktHdr.CopyArrayBytes(bytes);
                        bytes[FwPktTypeIdx] = (byte)PacketType.Nak;
                        break;
                    // These freeform and won't need to use 03 at start
                    case PacketType.FwAllOkAck:
                    case PacketType.FwBadCsumNak:
                        FwPktHdr.CopyArrayBytes(bytes);
                        bytes[FwPktTypeIdx] = (byte)pktType;
                        break;
                    default:
                        PktHdr.CopyArrayBytes(bytes);
                        bytes[PktTypeIdx] = (byte)pktType;
                        break;
                }

                // Terminator
                bytes[bytes.Length - 1] = 0xF7;
                // The encoded area is left zeroed; the real data is laid in by Rebuild through
                // ReEncode.
                _Bytes = bytes;
            }

            // Data initialized to empty on demand.
        }

        public byte[] Bytes
        {
            get { return _Bytes; }
        }

        public byte[] Data
        {
            get
            {
                // Lazy init the data array.

                if (_EncodedDataCarrier && ValidationState == ValidationState.OK)       // Else, pretend it's empty
                {
                    if (_Data == null)
                    {
                        // Drops the checksum and the closing F7. For example, a 51-byte bank
                        // packet with start index 9 leaves 40 encoded bytes, which decode to 35.
                        int length = _Bytes.Length - 2 - EncodeStartIdx;
                        // Decoded once and cached; the Data setter replaces the cache and ReEncode
                        // writes it back into Bytes.
                        _Data = DecodeP3Data(_Bytes, EncodeStartIdx, length);
                    }
                }
                else
                {
                    // Non-carriers and packets that failed validation always read as empty, and
                    // any data set on them is thrown away.
                    _Data = new byte[0];
                }

                return _Data;
            }
            // Stores a copy, so Bytes and the checksum only change on the next Rebuild.
            set { _Data = value.DuplicateArrayBytes(); }
        }

        public PacketType PacketType
        {
            get
            {
                var pktType = PacketType.Unknown;
                if (IsFwRsp)
                {
                    // Checked first, because a six-byte firmware reply does not start with PktHdr.
                    pktType = (PacketType)_Bytes[FwPktTypeIdx];
                    switch (pktType)
                    {
                        // Easier to intern these 03's then break things apart everywhere
                        case PacketType.Ack:
                            pktType = PacketType.FwAck;
                            break;
                        case PacketType.Nak:
                            pktType = PacketType.FwNak;
                            break;
                    }
                }
                else if (IsP3Pkt)
                {
                    // IsP3Pkt may rewrite an AltPktHdr header into PktHdr as a side effect of this
                    // read.
                    pktType = (PacketType)_Bytes[PktTypeIdx];
                }

                return pktType;
            }
        }

        protected virtual void PreReBuild()
        {
            // To be implemented by derived classes.
        }

        /// <summary>
        /// Must be called before Bytes is sent or copied, otherwise edits made through Data are
        /// missing from it.
        /// </summary>
        internal void Rebuild()
        {
            // Get the internal data updated to the public before we re-encode
            PreReBuild();

            if (IsEncodedDataCarrier)
            {
                ReEncode();
            }
        }

        public ValidationState ValidationState
        {
            get { return _ValidationState; }
            set
            {
                // Only the first failure is recorded
                if (_ValidationState == ValidationState.OK)
                {
                    // Once a failure is recorded, later assignments, including OK, are ignored, so
                    // the state can never be reset.
                    _ValidationState = value;
                }
            }
        }

        protected bool IsEncodedDataCarrier { get { return _EncodedDataCarrier; } }
        protected int ExpectedLength { get { return _ExpectedLength; } }
        protected int EncodeStartIdx { get { return _EncodeStartIdx; } }

        protected bool IsFwRsp
        {
            get
            {
                bool isValid = false;

                if ((_Bytes.Length == ExpecLenFwRsp) &&
                   _Bytes.ArrayBytesAreEqual(FwPktHdr) &&
                   _Bytes[_Bytes.Length - 1] == 0xF7)
                {
                    isValid = true;         // Got a valid FW response
                }

                return isValid;
            }
        }

        protected bool IsP3Pkt
        {
            get
            {
                bool isValid = _Bytes.ArrayBytesAreEqual(PktHdr);
                if (!isValid)
                {
                    // Allow experimentation with an alt packet header
                    isValid = _Bytes.ArrayBytesAreEqual(AltPktHdr);
                    if (isValid)
                    {
                        // Change the alt header bytes to the real header
                        for (int i = 0; i < PktHdr.Length; i++)
                        {
                            // Rewrites the packet bytes in place, so the first read of PacketType
                            // changes Bytes.
                            _Bytes[i] = PktHdr[i];
                        }
                    }
                }

                // Must at least meet the minimum of the header
                isValid = isValid && (_Bytes.Length >= (PktHdr.Length + 2));

                return isValid;
            }
        }

        protected void ValidPacketType()
        {
            try
            {
                // Throws an IndexOutOfRange on a short buffer; that is caught below and reported
                // as UnknownType.
                if (!SetPacketCharacteristics(PacketType))
                {
                    ValidationState = ValidationState.UnknownType;
                }
            }
            catch
            {
                ValidationState = ValidationState.UnknownType;
            }
        }

        protected void ValidateExpectedDataLen()
        {
            if (ValidationState == ValidationState.OK)
            {
                if (!_EncodedDataCarrier)
                {
                    if (_ExpectedLength < PktHdr.Length + 2)
                    {
                        ValidationState = ValidationState.BadExpectedDataLen;
                    }
                }
            }
        }

        protected void ValidateEncodedDataStartIdx()
        {
            if (ValidationState == ValidationState.OK)
            {
                // The start index must leave room for the header and the type byte, so at least 8.
                if (_EncodedDataCarrier && (EncodeStartIdx < (PktHdr.Length + 1)))
                {
                    ValidationState = ValidationState.BadExpectedDataLen;
                }
            }
        }

        protected void ValidateLength()
        {
            bool lengthOK = false;

            ValidateEncodedDataStartIdx();
            if (ValidationState == ValidationState.OK)
            {
                if (_EncodedDataCarrier)
                {
                    // Internal data length must be a multiple of 8.
                    // Packet length must at least be encodeStartIdx + 8 + 2 (CSUM, Last)

                    int trueDataLen = _Bytes.Length - 2 - EncodeStartIdx;
                    if (trueDataLen >= 8)
                    {
                        if ((trueDataLen % 8) == 0)
                        {
                            lengthOK = true;
                        }
                    }
                }
                else
                {
                    lengthOK = (_Bytes.Length == ExpectedLength);
                }
            }

            if (!lengthOK)
            {
                ValidationState = ValidationState.BadLength;
            }
        }

        protected void ValidateCsum()
        {
            bool csumOK = true;

            ValidateLength();
            if (ValidationState == ValidationState.OK)
            {
                // The checksum covers the type and address bytes from index 7 up to the start
                // index, as well as the decoded data.
                byte[] part1 = _Bytes.DuplicateArrayBytes(PktTypeIdx, EncodeStartIdx - PktTypeIdx);
                // Data is only decoded when ValidationState is OK; the length check above
                // guarantees that here.
                byte[] bytesToValidate = Data;

                byte expectedCsum = _Bytes[_Bytes.Length - 2];
                csumOK = P3CsumIsOK(expectedCsum, part1, bytesToValidate);
            }

            if (!csumOK)
            {
                ValidationState = ValidationState.BadCsum;
            }
        }

        /// <summary>
        /// Returns false for an unknown type and leaves the fields unchanged.
        /// </summary>
        private bool SetPacketCharacteristics(PacketType pktType)
        {
            bool knownType = true;
            switch (pktType)
            {
                case PacketType.BankFtsV3:
                    _EncodedDataCarrier = true;
                    _EncodeStartIdx = EncodeStartBankFtsV3;
                    break;
                case PacketType.ConfigV3:
                    _EncodedDataCarrier = true;
                    _EncodeStartIdx = EncodeStartConfigV3;
                    break;
                case PacketType.PartsPlaylistsV3:
                    _EncodedDataCarrier = true;
                    _EncodeStartIdx = EncodeStartPartsPlaylistsV3;
                    break;
                case PacketType.PatternV3:
                    _EncodedDataCarrier = true;
                    _EncodeStartIdx = EncodeStartPatternV3;
                    break;
                // Below here is not encoded data and all have an expected length,
                // set by experimentation
                case PacketType.BankFtsReqV3:
                    _EncodedDataCarrier = false;
                    _ExpectedLength = ExpecLenBankFtsReqV3;
                    break;
                case PacketType.ConfigReqV3:
                    _EncodedDataCarrier = false;
                    _ExpectedLength = ExpecLenConfigReqV3;
                    break;
                case PacketType.PartPlayListReqV3:
                    _EncodedDataCarrier = false;
                    _ExpectedLength = ExpecLenPartPlayListReqV3;
                    break;
                case PacketType.PatternReqV3:
                    _EncodedDataCarrier = false;
                    _ExpectedLength = ExpecLenPatternReqV3;
                    break;
                case PacketType.BankTerminateV4:
                    _EncodedDataCarrier = false;
                    _ExpectedLength = ExpecLenBankTerminateV4;
                    break;
                case PacketType.BankV4:
                    _EncodedDataCarrier = true;
                    _EncodeStartIdx = EncodeStartBankV4;
                    break;
                case PacketType.BarV4:
                    _EncodedDataCarrier = true;
                    _EncodeStartIdx = EncodeStartBarV4;
                    break;
                case PacketType.ConfigV4:
                    _EncodedDataCarrier = true;
                    _EncodeStartIdx = EncodeStartConfigV4;
                    break;
                case PacketType.PartV4:
                    _EncodedDataCarrier = true;
                    _EncodeStartIdx = EncodeStartPartV4;
                    break;
                case PacketType.Ack:
                    _EncodedDataCarrier = false;
                    _ExpectedLength = ExpecLenRsp;
                    break;
                case PacketType.Nak:
                    _EncodedDataCarrier = false;
                    _ExpectedLength = ExpecLenRsp;
                    break;
                // This is used to synthesize the OK response after bank packets are sent
                case PacketType.FwAck:
                    _EncodedDataCarrier = false;
                    _ExpectedLength = ExpecLenFwRsp;
                    break;
                case PacketType.FwNak:
                    _EncodedDataCarrier = false;
                    _ExpectedLength = ExpecLenFwRsp;
                    break;
                // This is used to synthesize the "I got your F006, all is well" response after bank packets are sent
                // although it may already be defined as respond with NAK and this is extraneous 
                // (but, we know this works so no point eliminating belts and braces)
                case PacketType.FwAllOkAck:
                    _EncodedDataCarrier = false;
                    _ExpectedLength = ExpecLenFwRsp;
                    break;
                // This is used to synthesize the "I got your F006 but your CSUM is unhappy" response after bank F007s sent
                case PacketType.FwBadCsumNak:
                    _EncodedDataCarrier = false;
                    _ExpectedLength = ExpecLenFwRsp;
                    break;
                default:
                    knownType = false;
                    break;
            }
            return knownType;
        }

        /// <summary>
        /// Undoes EncodeP3Data. The last byte of each 8-byte block holds the top bits of the 7
        /// bytes before it, first byte first. Any leftover bytes beyond a whole block are ignored.
        /// </summary>
        protected static byte[] DecodeP3Data(byte[] bytesToDecode, int startIdx, int length)
        {
            // Number of 'length' bytes = the number of 8 byte blocks
            // The 8th byte of each block holds the MSBs of the 7 bytes before it
            int numBlocks = length / 8;
            int sizeDecodedBuffer = numBlocks * 7;

            byte[] decodedData = new byte[sizeDecodedBuffer];

            int objIdx = startIdx;
            int decDataIdx = 0;
            byte msbByte = 0;
            byte lsbByte = 0;

            for (int i = 0; i < numBlocks; i++)
            {
                lsbByte = bytesToDecode[objIdx + 7];
                for (int j = 0; j < 7; j++)
                {
                    // Each shift moves the next stored top bit into bit 7, where the mask picks it
                    // up. Bit 6 of the block's last byte belongs to its first byte.
                    lsbByte <<= 1;
                    msbByte = (byte)(lsbByte & 0x80);
                    // Adding works as OR here because the low byte is 7-bit and msbByte is either
                    // 0 or 0x80.
                    decodedData[decDataIdx++] = (byte)(bytesToDecode[objIdx++] + msbByte);
                }
                // Hop over the lsb8 byte
                objIdx++;
            }

            return decodedData;
        }

        private void ReEncode()
        {
            if (_EncodedDataCarrier)
            {
                byte[] encodedData = EncodeP3Data(Data);
                // For example, 35 data bytes make 5 blocks, 40 bytes in all; with start index 9
                // the new length is 9 + 40 + 2 = 51.
                int newLength = EncodeStartIdx + encodedData.Length + 2;
                byte[] newBytes = new byte[newLength];

                // Keep the header and address bytes, then lay the encoded data over them
                _Bytes.CopyArrayBytes(0, newBytes, 0, EncodeStartIdx + 1);
                encodedData.CopyArrayBytes(0, newBytes, EncodeStartIdx, encodedData.Length);

                byte[] part1 = newBytes.DuplicateArrayBytes(PktTypeIdx, EncodeStartIdx - PktTypeIdx);
                // The checksum is computed over the unencoded Data, not the 7-bit bytes, the same
                // way ValidateCsum checks it.
                newBytes[newBytes.Length - 2] = CalcP3Csum(part1, Data);
                newBytes[newBytes.Length - 1] = 0xF7;
                _Bytes = newBytes;
            }
        }

        #region EncodeP3Data
        private static byte[] EncodeP3Data(byte[] bytesToEncode)
        {
            // Rounds up to whole 7-byte groups; the padding is zeros. For example, 147 bytes make
            // 21 groups, and 148 would make 22.
            int numNibbleBytesToEncode = (bytesToEncode.Length + 6) / 7;
            int msbByteLen = numNibbleBytesToEncode * 7;
            byte[] msbData = new byte[msbByteLen];

            msbData.FillArrayWithByte(0);
            bytesToEncode.CopyArrayBytes(msbData);

            int nibbledMsbByteLen = numNibbleBytesToEncode * 8;
            byte[] nibbledMsbData = new byte[nibbledMsbByteLen];

            int encDataIdx = 0;
            int nibbleIdx = 0;
            byte lsbByte = 0x00;

            // Take on batch of 7 bytes
            for (int i = 0; i < numNibbleBytesToEncode; i++)
            {
                // For each batch, process each byte of it turning HSB into LSB
                for (int j = 0; j < 7; j++)
                {
                    nibbledMsbData[nibbleIdx++] = (byte)(msbData[encDataIdx] & 0x7F);    // Just the data skipping bit7
                    lsbByte <<= 1;
                    // The first byte's top bit ends up in bit 6 of the trailer byte, which is what
                    // DecodeP3Data expects.
                    lsbByte |= (byte)((msbData[encDataIdx] & 0x80) >> 7);
                    encDataIdx++;
                }

                // Now add in that lsb byte
                nibbledMsbData[nibbleIdx++] = lsbByte;
                lsbByte = 0;
            }

            return nibbledMsbData;
        }

        #endregion

        #region P3Csums

        private static bool P3CsumIsOK(byte expectedCsum,
                                      params byte[][] arraysList)
        {
            bool csumOK = false;
            try
            {
                byte csumToValidate = CalcP3Csum(arraysList);
                if (csumToValidate == expectedCsum)
                {
                    csumOK = true;
                }
            }
            catch { csumOK = false; }

            return csumOK;
        }

        private static byte CalcP3Csum(params byte[][] arraysList)
        {
            int sum = 0;
            foreach (byte[] bArray in arraysList)
            {
                foreach (byte b in bArray)
                {
                    sum += b;
                }
            }
            // Kept to 7 bits so the checksum byte can never look like a status byte such as F7.
            return (byte)(sum % 0x80);
        }
        #endregion
    }
}

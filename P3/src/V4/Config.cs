/*
 * Wraps a configuration packet whose first data byte holds its version. The parameterless
 * constructor builds one from a fixed byte image and throws unless it validates as a V4 config.
 * PacketSequence rebuilds the bytes and returns this packet as the only item of a new list.
 */
using System;
using System.Collections.Generic;
using P3.Pkts;
using Utilities;

namespace P3.V4
{
    /// <summary>
    /// Single configuration packet. Its Data[0] carries the packet version.
    /// </summary>
    public class Config : Pkt
    {
        #region Constants

        /// <summary>
        /// Data index of the version byte, which Version reads and the parameterless constructor
        /// writes.
        /// </summary>
        private const Int32 DOffsetVersion = 0;
        private const Int32 EncodedDataSize = 35;

        #endregion

        #region Instance Variables

        private P3 _P3;

        #endregion

        #region Constructors

        public Config(Pkt pkt)
            : base(pkt)
        {
        }

        // Create a new V4 config entity from validated image.
        public Config()
            : base(ArrayFuncs.StringAsBytes("F0 00 20 5F 00 50 33 30 04 06 00 00 06 11 11 00 60 02 00 18 3D 18 3D 40 " +
                "18 3D 18 3D 18 3D 18 00 3D 18 3D 18 3D 3C 24 00 00 7F 00 00 00 00 00 00 4B F7"))
        {
            // Both checks must pass, so an image that parses as another packet type also throws.
            if (this.ValidationState != ValidationState.OK || this.PacketType != PacketType.ConfigV4)
            {
                throw new Exception("Invalid image");
            }
            // Forces the version byte to V4 on a fresh config.
            this.Data[DOffsetVersion] = (Byte)PacketVersion.V4;
        }

        ~Config()
        {
            _P3 = null;
        }

        #endregion

        #region Properties

        public P3 P3
        {
            get { return _P3; }
            // Only code in this assembly can set the owner; other callers can only read it.
            internal set { _P3 = value; }
        }

        public PacketVersion Version
        {
            get { return (PacketVersion)this.Data[DOffsetVersion]; }
        }

        // Informative properties.
        public List<Pkt> PacketSequence
        {
            get {
                List<Pkt> retVal = new List<Pkt>();
                // Rebuild runs before the packet is returned, so callers get its current bytes.
                this.Rebuild();
                retVal.Add(this);
                return retVal;
            }
        }
        #endregion
    }
}

/*
 * Results of checking a packet: OK is zero and each nonzero member names one failure, each with an
 * AltString label.
 */
using System;
using Utilities;

namespace P3.Pkts
{
    public enum ValidationState
    {
        [AltString("OK")]
        OK = 0,
        [AltString("Unknown Package Type")]
        UnknownType = 1,
        [AltString("Bad Checksum")]
        BadCsum = 2,
        [AltString("Bad Length")]
        BadLength = 3,
        [AltString("Bad Data Start Index")]
        BadDataStartIdx = 4,
        [AltString("Bad Expected Data Length")]
        BadExpectedDataLen = 5
    }
}

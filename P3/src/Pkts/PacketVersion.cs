/*
 * Protocol versions; each member's value equals its version number.
 */
namespace P3.Pkts
{
    public enum PacketVersion
    {
        V3 = 3,
        V4 = 4
    }
}

// Stand-in for MODAPI's SPD decoder: reads the fields of a 512-byte DDR4 SPD dump by the JEDEC
// layout, and the XMP profiles that follow it.
using System.Text;

namespace MODAPI.SPD
{
    public class Spd
    {
        /// <summary>
        /// Offsets of the two XMP profiles.
        /// </summary>
        private const int XmpProfile1 = 393, XmpProfile2 = 440;

        public Spd(byte[] bytes)
        {
            Byte = bytes;
        }

        public byte[] Byte { get; }

        public ModuleType ModuleType
        {
            get { return (ModuleType)Byte[2]; }
        }

        /// <summary>
        /// Bytes: die density (256 Mbit shifted by byte 4 bits 3-0) / 8 x bus width / device width
        /// x package ranks.
        /// </summary>
        public long Capacity
        {
            get { return (256L * 1024 * 1024 << (Byte[4] & 0x0F)) / 8 * BusWidth / (4 << (Byte[12] & 0x07)) * Ranks; }
        }

        public string PartNumber
        {
            get { return Encoding.ASCII.GetString(Byte, 329, 20).Trim(); }
        }

        /// <summary>
        /// Bank groups (byte 4 bits 7-6) x banks per group (byte 4 bits 5-4).
        /// </summary>
        public int Banks
        {
            get { return (1 << (Byte[4] >> 6 & 0x03)) * (4 << (Byte[4] >> 4 & 0x03)); }
        }

        public int Ranks
        {
            get { return (Byte[12] >> 3 & 0x07) + 1; }
        }

        public int BusWidth
        {
            get { return 8 << (Byte[13] & 0x07); }
        }

        public bool SupportsXmp
        {
            get { return Byte[384] == 0x0C && Byte[385] == 0x4A; }
        }

        public Profile Jedec
        {
            get { return new Profile(Time(18, 125), Time(24, 123), Time(25, 122), Time(26, 121), Ras(27)); }
        }

        public Profile XmpCertified
        {
            get { return Xmp(XmpProfile1); }
        }

        public Profile XmpExtreme
        {
            get { return Xmp(XmpProfile2); }
        }

        private Profile Xmp(int start)
        {
            return new Profile(Time(start + 3, start + 38), Time(start + 8, start + 37), Time(start + 9, start + 36), Time(start + 10, start + 35), Ras(start + 11));
        }

        /// <summary>
        /// A time in picoseconds: medium timebase (125 ps) units plus the signed fine timebase byte.
        /// </summary>
        private int Time(int mtb, int ftb)
        {
            return Byte[mtb] * 125 + (sbyte)Byte[ftb];
        }

        /// <summary>
        /// tRAS in picoseconds: bits 3-0 of the first byte over the second, in medium timebase units.
        /// </summary>
        private int Ras(int offset)
        {
            return ((Byte[offset] & 0x0F) << 8 | Byte[offset + 1]) * 125;
        }
    }
}

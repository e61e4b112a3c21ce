/*
 * Computes CRC-32 over a byte array, building the 256-entry lookup table on the first call and
 * caching it in a static field.
 */
namespace DalraDor.Utility
{
    /// <summary>
    /// Checks over byte arrays.
    /// </summary>
    public static class BinaryBuffer
    {
        static uint[] crcTable;

        /// <summary>
        /// The CRC-32 (IEEE 802.3) of the data.
        /// </summary>
        public static uint GetCheckSum(byte[] data)
        {
            if (crcTable == null)
            {
                var table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        // Reflected polynomial: each of the eight shifts divides out one bit,
                        // giving the remainder for byte n.
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            // The register starts at all ones and is inverted at the end, so empty data yields 0.
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in data)
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}

using System;

namespace Rennevio
{
    /// <summary>
    /// Options for the Rennevio encryptors.
    /// </summary>
    public class EncryptionOptions
    {
        /// <summary>
        /// AES key sizes in bits.
        /// </summary>
        public enum AESBits
        {
            BITS128 = 128,
            BITS192 = 192,
            BITS256 = 256
        }
    }
}

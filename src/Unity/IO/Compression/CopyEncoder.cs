using System;

namespace Unity.IO.Compression
{
    /// <summary>
    /// Writes stored (uncompressed) deflate blocks: a 3-bit header, byte alignment, LEN and NLEN,
    /// then the raw bytes.
    /// </summary>
    internal class CopyEncoder
    {
        private const int PaddingSize = 5;              //3 header bits + maximum 7 bits to byte align

        private const int MaxUncompressedBlockSize = 65536; // ensure never get a too large block

        public CopyEncoder() { }

        /// <summary>
        /// modifies input's startIndex
        /// </summary>
        public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal)
        {
            int bufSize = 0;
            if (input != null)
            {
                // PaddingSize bytes are left for the header and alignment. The cap below is 65536
                // - 5 - 1 = 65530, so the length fits the ushort LEN.
                bufSize = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);
                if (bufSize > MaxUncompressedBlockSize - PaddingSize - 1)
                {
                    bufSize = MaxUncompressedBlockSize - PaddingSize - 1;
                }
            }

            // Header value 1 sets the final flag, and the block type 00 means stored.
            if (isFinal)
                output.WriteBits(3, 1); // 1 = final block
            else
                output.WriteBits(3, 0);
            output.FlushBits();

            // With null input bufSize stays 0, and an empty stored block is written.
            WriteLenNLen((ushort)bufSize, output);

            if (input != null && bufSize > 0)
            {
                output.WriteBytes(input.Buffer, input.StartIndex, bufSize);
                input.ConsumeBytes(bufSize);
            }
        }

        private void WriteLenNLen(ushort len, OutputBuffer output)
        {
            output.WriteUInt16(len);    // - length of the chunk data block.
            // For example, len 0x0005 gives NLEN 0xFFFA.
            ushort negLen = (ushort)~len;
            output.WriteUInt16(negLen); // - ones complement of length
        }
    }
}

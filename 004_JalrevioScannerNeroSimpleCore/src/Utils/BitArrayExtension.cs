/*
 * Copies a run of bits into a new BitArray; an index past either end throws from the source
 * indexer.
 */
using System.Collections;

namespace Jalrevio.Scanner.NeroSimple.Core.Utils
{
    internal static class BitArrayExtension
    {
        public static BitArray CopySlice(this BitArray source, int startIndex, int length)
        {
            var bitSlice = new BitArray(length);
            for (var i = 0; i < length; i++)
            {
                bitSlice[i] = source[startIndex + i];
            }

            return bitSlice;
        }
    }
}

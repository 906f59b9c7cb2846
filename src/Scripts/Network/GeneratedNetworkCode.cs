/*
 * Serializes string and int arrays for Mirror messages. Each writer sends a packed element count
 * and then each element in order. The matching reader reads the count, rebuilds the array and
 * returns null when the count is negative.
 */
using System.IO;
using Mirror;
using UnityEngine;

namespace Mirror
{
    public class GeneratedNetworkCode
    {
        // Write
        public static void _WriteArrayString_None(NetworkWriter writer, string[] value)
        {
            // A null array is written as count -1 with no elements, so the reader can tell it
            // apart from an empty array, which writes 0.
            if (value == null) { NetworkWriterExtensions.WritePackedInt32(writer, -1); return; }
            NetworkWriterExtensions.WritePackedInt32(writer, value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                NetworkWriterExtensions.WriteString(writer, value[i]);
            }
        }
        public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value)
        {
            if (value == null) { NetworkWriterExtensions.WritePackedInt32(writer, -1); return; }
            NetworkWriterExtensions.WritePackedInt32(writer, value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                // Each value is packed on its own, so {5, 7, 9} writes the packed values 3, 5, 7
                // and 9.
                NetworkWriterExtensions.WritePackedInt32(writer, value[i]);
            }
        }

        // Read
        public static string[] _ReadArrayString_None(NetworkReader reader)
        {
            int length = NetworkReaderExtensions.ReadPackedInt32(reader);
            // Any negative count reads back as null, matching the -1 written for a null array.
            if (length < 0) { return null; }
            // A count larger than the unread byte count throws before allocation, so a bogus
            // length cannot allocate a huge array.
            if (length > reader.Length - reader.Position) { throw new EndOfStreamException("Array length " + length + " exceeds remaining data"); }
            string[] array = new string[length];
            for (int i = 0; i < length; i++)
            {
                array[i] = NetworkReaderExtensions.ReadString(reader);
            }
            return array;
        }
        public static int[] _ReadArrayInt32_None(NetworkReader reader)
        {
            int length = NetworkReaderExtensions.ReadPackedInt32(reader);
            if (length < 0) { return null; }
            // Same guard as the string reader, applied before the int array is allocated.
            if (length > reader.Length - reader.Position) { throw new EndOfStreamException("Array length " + length + " exceeds remaining data"); }
            int[] array = new int[length];
            for (int i = 0; i < length; i++)
            {
                array[i] = NetworkReaderExtensions.ReadPackedInt32(reader);
            }
            return array;
        }

    }
}

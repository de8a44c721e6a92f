/*
 * Serializes int arrays for UnityEngine.Networking as a UInt16 element count followed by each
 * element in packed unsigned form. Both writers emit identical bytes, and the reader undoes either
 * of them; for example, [3, 300] is written as count 2 followed by the two packed values.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

namespace Unity
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class GeneratedNetworkCode
    {
        public GeneratedNetworkCode()
        {
        }

        public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value)
        {
            // A null array is written as count 0, so it reads back as an empty array, not as null.
            if (value == null)
            {
                writer.Write((UInt16)0);
                return;
            }
            UInt16 num = (UInt16)value.Length;
            writer.Write(num);
            UInt16 num2 = 0;
            while (num2 < value.Length)
            {
                // Negative ints are cast to uint, and the reader's cast back to int restores them;
                // for example, -1 is sent as 4294967295 and read back as -1.
                writer.WritePackedUInt32((uint)value[(int)num2]);
                num2 += 1;
            }
        }

        public static int[] _ReadArrayInt32_None(NetworkReader reader)
        {
            int num = (int)reader.ReadUInt16();
            if (num == 0)
            {
                return new int[0];
            }
            int[] array = new int[num];
            for (int i = 0; i < num; i++)
            {
                array[i] = (int)reader.ReadPackedUInt32();
            }
            return array;
        }

        /// <summary>
        /// Produces the same byte layout as _WriteArrayInt32_None, so its output also pairs with
        /// _ReadArrayInt32_None.
        /// </summary>
        public static void WriteArrayInt32(NetworkWriter writer, int[] value)
        {
            if (value == null)
            {
                writer.Write((UInt16)0);
                return;
            }
            UInt16 num = (UInt16)value.Length;
            writer.Write(num);
            UInt16 num2 = 0;
            while (num2 < value.Length)
            {
                writer.WritePackedUInt32((uint)value[(int)num2]);
                num2 += 1;
            }
        }
    }
}

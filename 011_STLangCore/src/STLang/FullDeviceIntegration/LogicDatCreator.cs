/*
 * Writes a binary file made of a 32-byte header followed by the given bytes. The header holds
 * twenty zero bytes, then the first five area sizes as 2-byte values, then two zero flag bytes,
 * all in BitConverter's machine byte order. Any existing file at the path is removed first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Jalmenex.STLang.FullDeviceIntegration
{
    internal static class LogicDatCreator
    {
        public static void CreateDatFile(string filePath,
            ushort[] defaultAreaSizes, IEnumerable<byte> dataF)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            using (var fileStream = File.Create(filePath))
            {
                for (int i = 0; i < 5; i++)
                {
                    var bytes = BitConverter.GetBytes(0);
                    fileStream.Write(bytes, 0, 4);
                }
                for (int i = 0; i < 5; i++)
                {
                    // defaultAreaSizes needs at least five entries, or this throws
                    // IndexOutOfRangeException.
                    var bytes = BitConverter.GetBytes(defaultAreaSizes[i]);
                    fileStream.Write(bytes, 0, 2);
                }

                // GetBytes(0u) yields four bytes, but only the first two are written.
                var useOperatingSystemFlags = BitConverter.GetBytes(0u);
                fileStream.Write(useOperatingSystemFlags, 0, 2);

                var rawByteCodeArray = dataF.ToArray();
                fileStream.Write(rawByteCodeArray, 0, rawByteCodeArray.Length);
            }
        }
    }
}

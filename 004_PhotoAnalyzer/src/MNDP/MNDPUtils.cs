/*
 * Byte-order helpers for BinaryReader and BinaryWriter, plus an immutable holder for four
 * interface strings that implements IMndpInterfaceInfo. Each helper reverses the bytes
 * BitConverter produces in host order, so on a little-endian host the values are read and written
 * most-significant byte first.
 */
using System;
using System.IO;

namespace MNDP
{
    internal static class BinaryReaderExtensions
    {
        internal static UInt16 ReadUInt16Reverse(this BinaryReader self)
        {
            // At end of stream ReadBytes returns fewer than 2 bytes, and BitConverter.ToUInt16
            // then throws instead of returning a partial value.
            var tmp = self.ReadBytes(2);
            Array.Reverse(tmp);
            return BitConverter.ToUInt16(tmp, 0);
        }

        internal static UInt32 ReadUInt32Reverse(this BinaryReader self)
        {
            var tmp = self.ReadBytes(4);
            Array.Reverse(tmp);
            return BitConverter.ToUInt32(tmp, 0);
        }
    }

    internal static class BinaryWriterExtensions
    {
        internal static void WriteUInt16Reverse(this BinaryWriter self, UInt16 data)
        {
            // Example on a little-endian host: 0x1234 gives bytes 34 12, which are reversed and
            // written as 12 34.
            var tmp = BitConverter.GetBytes(data);
            Array.Reverse(tmp);
            self.Write(tmp);
        }

        internal static void WriteUInt32Reverse(this BinaryWriter self, UInt32 data)
        {
            var tmp = BitConverter.GetBytes(data);
            Array.Reverse(tmp);
            self.Write(tmp);
        }
    }

    public class MndpInterfaceInfo : IMndpInterfaceInfo
    {
        #region Interface properties
        public string BroadcastAddress { get; }

        public string InterfaceName { get; }

        public string MacAddress { get; }

        public string UnicastAddress { get; }
        #endregion

        /// <summary>
        /// Values are stored as given, with no parsing or null checks, and the properties are
        /// read-only afterwards.
        /// </summary>
        public MndpInterfaceInfo(string broadcastAddress, string interfaceName, string macAddress, string unicastAddress)
        {
            BroadcastAddress = broadcastAddress;
            InterfaceName = interfaceName;
            MacAddress = macAddress;
            UnicastAddress = unicastAddress;
        }
    }
}

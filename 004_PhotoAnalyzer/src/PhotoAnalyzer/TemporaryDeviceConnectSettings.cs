/*
 * Keeps a list of addresses, each wrapped in an IpAddress, and tells whether a given string is
 * already among them.
 */
using System;
using System.Collections.Generic;

using PhotoAnalyzerDrawing.Xml;

namespace PhotoAnalyzer
{
    /// <summary>
    /// The device IP list kept between runs in Constants.ConnectionSettingsFilename.
    /// </summary>
    [NodeName("TemporaryDeviceConnectSettings")]
    public class TemporaryDeviceConnectSettings
    {
        [PropertyName("LastIpAddresses")]
        public List<IpAddress> LastIpAddresses { get; } = new List<IpAddress>();

        public bool Contains(string address)
        {
            return LastIpAddresses.Exists(ip => ip.Address == address);
        }
    }

    [NodeName("IpAddress")]
    public class IpAddress
    {
        [PropertyName("Address")]
        public string Address { get; set; }

        public IpAddress()
        {
        }

        public IpAddress(string address)
        {
            Address = address;
        }
    }
}

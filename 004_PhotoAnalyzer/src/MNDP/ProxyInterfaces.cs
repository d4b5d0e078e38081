/*
 * Read-only contracts describing a host (board, identity, platform, software id and version) and
 * its list of network interfaces, each with name, MAC, unicast and broadcast addresses.
 */
using System;
using System.Collections.Generic;

namespace MNDP
{
    public interface IMndpHostInfo
    {
        string BoardName { get; }
        string Identity { get; }
        List<IMndpInterfaceInfo> InterfaceInfos { get; }
        string Platform { get; }
        string SoftwareId { get; }
        string Version { get; }
    }

    public interface IMndpInterfaceInfo
    {
        string BroadcastAddress { get; }
        string InterfaceName { get; }
        string MacAddress { get; }
        string UnicastAddress { get; }
    }
}

/*
 * Matches GroupedPortsUI.ShowCorePortRxData: an output port ID plus its received message.
 */
namespace _151_MFC_Emulator
{
    public delegate void CorePortDataReceivedHandler(int outputPortID, string message);
}

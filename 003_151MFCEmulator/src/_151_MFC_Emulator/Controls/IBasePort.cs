/*
 * Port views expose a disabled switch. Output views add a settable port ID, and input views take a
 * CorePortWriter.
 */
namespace _151_MFC_Emulator.Controls
{
    internal interface IBasePort
    {
        bool IsDisabled();
        void SetDisabled(bool disabled);
    }

    internal interface IBaseOutputPort : IBasePort
    {
        int PortID
        {
            get;
            set;
        }
    }

    internal interface IBaseInputPort : IBasePort
    {
        void SetCorePortWriter(CorePortWriter writer);
    }
}

/*
 * Callback signatures and contracts for a configuration dialog, which reports messages through an
 * event and accepts credentials, network settings, an event-processing switch and a close check,
 * and for a source of IP addresses.
 */
namespace PhotoAnalyzer
{
    public delegate void MessageDisplayHandler(string message, bool promptRequired);
    public delegate void IPAddressAddingHandler(string ip);

    public interface IConfigurationDialog
    {
        event MessageDisplayHandler MessageDisplayEvent;

        void UpdateCredentials(bool loggedIn, string username, string password);
        void UpdateMfcNetworkConfiguration(MfcNetworkCfg cfg);
        void EnableMfcTransactionEventProcessing(bool enable);
        bool IsReadyToClose();
    }

    public interface IIPAddressAdding
    {
        event IPAddressAddingHandler IPAddressAddingEvent;
    }
}

/*
 * Event data for a connection status change, carrying the new status together with the affected
 * project and domain.
 */
using IXVEVO.Utt.ConnectionService;

namespace IXVEVO.Utt.QcConnection
{
    public class QcConnectionStatusEventArgs: ConnectionStatusChangedEventArgs
    {
        public ConnectionStatus Status
        {
            get;
            set;
        }

        public string Project
        {
            get;
            set;
        }

        public string Domain
        {
            get;
            set;
        }
    }
}

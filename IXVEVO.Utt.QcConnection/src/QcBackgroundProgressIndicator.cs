/*
 * Shows QC connection progress text while a background progress indication is visible. After the
 * indicator is shown, it subscribes to the shared connection service's status event, and it
 * unsubscribes before the indicator hides. Each status event is mapped to a dialog string, so the
 * user sees the connection step currently under way.
 */
using System;
using IXVEVO.Utt.ConnectionService;
using IXVEVO.Utt.ProgressDialog;
using IXVEVO.Utt.UttResources;

namespace IXVEVO.Utt.QcConnection
{
    public class QcBackgroundProgressIndicator : BackgroundProgressIndicator
    {
        /// <summary>
        /// Holds the exact delegate instance that was subscribed, so that the same instance can be
        /// removed later; null means no subscription is active.
        /// </summary>
        private EventHandler<ConnectionStatusChangedEventArgs> _connectionStatusChangedHandler;

        public QcBackgroundProgressIndicator() : base()
        {
        }

        private void UttConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            // Ignores events that arrive after the indication has ended, so no text is written to
            // a dialog that is gone.
            if (!IsIndicationAlive)
            {
                return;
            }

            // Only QC-specific event args are handled; any other args type is ignored.
            var args = e as QcConnectionStatusEventArgs;

            if (args == null)
            {
                return;
            }

            // Statuses without a case here leave the current message unchanged.
            switch (args.Status)
            {
                case (ConnectionStatus.ConnectingToServer):
                {
                    UpdateStatusMessage(DialogStrings.Utt_ConnectionDialog_QCConnectingToServer);

                    break;
                }
                case (ConnectionStatus.AuthenticatingUser):
                {
                    UpdateStatusMessage(DialogStrings.Utt_ConnectionDialog_QCLoggingIn);

                    break;
                }
                case (ConnectionStatus.ConnectingToProject):
                {
                    UpdateStatusMessage(DialogStrings.Utt_ConnectionDialog_QcConnectingToProject);

                    break;
                }
            }
        }

        protected override void AfterShowProgressIndicationAsync()
        {
            _connectionStatusChangedHandler = UttConnectionStatusChanged;

            UttConnectionService.Instance.ConnectionStatusChanged += _connectionStatusChangedHandler;
        }

        protected override void BeforeHideProgressIndication()
        {
            // Clearing the field after unsubscribing means a repeated hide call does nothing.
            if (_connectionStatusChangedHandler != null)
            {
                UttConnectionService.Instance.ConnectionStatusChanged -= _connectionStatusChangedHandler;

                _connectionStatusChangedHandler = null;
            }
        }
    }
}

namespace IXVEVO.Utt.QcConnection.Addins
{
    using System;
    using IXVEVO.Utt.ConnectionService;
    using IXVEVO.Utt.ErrorHandling;
    using IXVEVO.Utt.UttCore;
    using UttResources = IXVEVO.Utt.UttResources.DialogStrings;

    /// <summary>
    /// An AutoStartCommand for QCConnection ALM connection service.
    /// </summary>
    internal class QcConnectionServiceAutoStartCommand : UttAutoStartCommand
    {
        #region Public Methods

        /// <summary>
        /// Auto start command
        /// </summary>
        public override void BeforeWorkbenchCreated()
        {
            // The base startup step runs before any connection is restored.
            base.BeforeWorkbenchCreated();

            QcBackgroundProgressIndicator progressIndicator = null;
            try
            {
                // The progress indicator is shown only when command-line connection arguments were
                // prepared or the saved history asks for a restore. Otherwise the restore runs
                // without one.
                if (UttConnectionService.HavePreparedConnectionArguments || QcConnectionHistory.LoadWithRestoreConnectionValueOnly().ShouldRestoreConnection)
                {
                    progressIndicator = new QcBackgroundProgressIndicator();
                    progressIndicator.ShowProgressIndicationAsync(UttResources.Utt_ConnectionDialog_QcPreparingConnection);
                }

                UttConnectionService.Instance.RestoreConnection(Constants.AddinId);
                // We hide the progress indicatior here (and not in the finally clause) because it contains the UI of restoring
                // the last connection (e.g. asking the user for login, selecting domain & project and etc.) 
                if (progressIndicator != null)
                {
                    progressIndicator.HideProgressIndication();
                }
            }
            catch (Exception ex)
            {
                // The indicator is hidden here too, because an exception skips the hide in the try
                // block.
                if (progressIndicator != null)
                {
                    progressIndicator.HideProgressIndication();
                }

                UttExceptionHandler.HandleFrontEndException(ex, "UTT", null);
            }
            finally
            {
                // Prepared arguments are cleared after success or failure, so they are used by
                // this startup only.
                UttConnectionService.PreparedConnectionArguments = null;

                if (progressIndicator != null)
                {
                    progressIndicator.Dispose();
                }
            }
        }

        #endregion Public Methods
    }
}

namespace IXVEVO.Utt.QcConnection.CommandLine
{
    using IXVEVO.Utt.Common.CommandLine;
    using IXVEVO.Utt.ConnectionService;

    /// <summary>
    /// Processes prepared connection arguments.
    /// </summary>
    public class QcPreparedArgumentsProcessor : UttCommandLineArgumentsProcessor<QcConnectionPreparedAgruments>
    {
        #region UttCommandLineArgumentsProcessor Overrides

        /// <summary>
        /// Check the argument and intialize
        /// </summary>
        /// <param name="preparedArguments">Argument to intialize</param>
        protected override void InternalProcessArguments(QcConnectionPreparedAgruments preparedArguments)
        {
            // Only arguments that request a connection are stored. Other arguments leave any
            // earlier prepared arguments unchanged. The auto-start command clears them after one
            // restore attempt.
            if(preparedArguments.IsConnectToQcRequested)
            {
                UttConnectionService.PreparedConnectionArguments = preparedArguments;
            }
        }
        #endregion UttCommandLineArgumentsProcessor Overrides
    }
}

namespace IXVEVO.Utt.QcConnection
{
    public enum ConnectionStatus
    {
        // initial connection state, no QC connection established
        DisconnectedFromServer,

        // there's a connection to QC installation found, but it should be upgraded
        InstallingQC,

        // there's a valid connection to QC server, but not authenticated
        InstalledQc,

        // there's a valid connection to QC server, trying to authenticate
        ConnectingToServer,

        // there's a valid connection to QC server, authenticating user
        AuthenticatingUser,

        // there's a valid connection to QC server
        ConnectedToServer,

        // trying to connect to QC project
        ConnectingToProject,

        // there's a connection to QC project
        ConnectedToProject,

        // tried to connect to QC server and failed, cancelling that connection
        CancelConnectionToServer,

        // tried to connect to QC project and failed, cancelling that connection
        CancelConnectionToProject,

        // the COM object that we're working with was replaced due to upgrade    
        ConnectionComObjectReplaced
    }
}

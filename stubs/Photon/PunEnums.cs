// Stand-in for the enums of Photon PUN (classic) that the game uses: RPC targets, connection
// states, disconnect causes, cloud regions and the custom authentication type. (MatchmakingMode,
// ViewSynchronization, OwnershipOption and others are declared by the game in src/GameEnums.cs.)

/// <summary>Who runs an RPC.</summary>
public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

/// <summary>Coarse connection state (PhotonNetwork.connectionState).</summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    InitializingApplication
}

/// <summary>Detailed client state (PhotonNetwork.connectionStateDetailed).</summary>
public enum ClientState
{
    Uninitialized,
    PeerCreated,
    Queued,
    Authenticated,
    JoinedLobby,
    DisconnectingFromMasterserver,
    ConnectingToGameserver,
    ConnectedToGameserver,
    Joining,
    Joined,
    Leaving,
    DisconnectingFromGameserver,
    ConnectingToMasterserver,
    QueuedComingFromGameserver,
    Disconnecting,
    Disconnected,
    ConnectedToMaster,
    ConnectingToNameServer,
    ConnectedToNameServer,
    DisconnectingFromNameServer,
    Authenticating
}

/// <summary>Why a connection failed or ended (OnFailedToConnectToPhoton, OnConnectionFail).</summary>
public enum DisconnectCause
{
    DisconnectByServerUserLimit = 1042,
    ExceptionOnConnect = 1023,
    DisconnectByServerTimeout = 1041,
    DisconnectByServerLogic = 1043,
    Exception = 1026,
    InvalidAuthentication = 32767,
    MaxCcuReached = 32757,
    InvalidRegion = 32756,
    SecurityExceptionOnConnect = 1022,
    DisconnectByClientTimeout = 1040,
    InternalReceiveException = 1039,
    AuthenticationTicketExpired = 32753
}

/// <summary>Photon Cloud regions; none means "best region".</summary>
public enum CloudRegionCode
{
    eu = 0,
    us = 1,
    asia = 2,
    jp = 3,
    au = 5,
    usw = 6,
    sa = 7,
    cae = 8,
    none = 4
}

/// <summary>Kinds of custom authentication (AuthenticationValues.AuthType).</summary>
public enum CustomAuthenticationType : byte
{
    Custom = 0,
    Steam = 1,
    Facebook = 2,
    None = byte.MaxValue
}

/// <summary>Lobby kinds (TypedLobby.Type).</summary>
public enum LobbyType : byte
{
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3
}

/// <summary>Photon operation return codes the room operations report (first element of codeAndMsg).</summary>
public static class ErrorCode
{
    public const int Ok = 0;
    public const int OperationNotAllowedInCurrentState = -3;
    public const int InvalidOperation = -2;
    public const int InternalServerError = -1;
    public const int GameIdAlreadyExists = 32766;
    public const int GameFull = 32765;
    public const int GameClosed = 32764;
    public const int NoRandomMatchFound = 32760;
    public const int GameDoesNotExist = 32758;
}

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
    Disconnecting
}

/// <summary>Detailed client state (PhotonNetwork.connectionStateDetailed).</summary>
public enum ClientState
{
    Uninitialized,
    PeerCreated,
    JoinedLobby,
    Joining,
    Joined,
    Leaving,
    ConnectingToMasterserver,
    Disconnecting,
    Disconnected,
    ConnectedToMaster,
    Authenticating
}

/// <summary>Why a connection failed or ended (OnFailedToConnectToPhoton, OnConnectionFail).</summary>
public enum DisconnectCause
{
    DisconnectByServerTimeout = 1041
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
    None = byte.MaxValue
}

/// <summary>Photon operation return codes the room operations report (first element of codeAndMsg).</summary>
public static class ErrorCode
{
    public const int GameIdAlreadyExists = 32766;
    public const int GameFull = 32765;
    public const int GameClosed = 32764;
    public const int GameDoesNotExist = 32758;
}

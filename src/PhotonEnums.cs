/// <summary>
/// Available authentication types for CustomAuthenticationRequest.
/// </summary>
public enum CustomAuthenticationType : byte
{
    /// <summary>
    /// Explicit byte values; keep them when adding members.
    /// </summary>
    Custom = 0,
    Steam = 1,
    Facebook = 2,
    None = 255
}
/// <summary>
/// States of the high-level Photon client, mainly managed inside class PhotonNetwork.
/// </summary>
public enum ConnectionState
{
    Disconnected = 0,
    Connecting = 1,
    Connected = 2,
    Disconnecting = 3,
    InitializingApplication = 4
}

/// <summary>
/// Available server (types) for internally used field: server.
/// </summary>
public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer
}

/// <summary>
/// Current "payload" for serialization of transform data. Used as flag in a OnSerializeTransform field "syncData".
/// </summary>
public enum OnSerializeTransform
{
    /// <summary>
    /// PositionAndRotation has its own value and is not a bit combination of OnlyPosition and
    /// OnlyRotation.
    /// </summary>
    OnlyPosition = 0,
    OnlyRotation = 1,
    OnlyScale = 2,
    PositionAndRotation = 3,
    All = 4
}

public enum OnSerializeRigidBody
{
    OnlyVelocity = 0,
    OnlyAngularVelocity = 1,
    All = 2
}

/// <summary>
/// Photon lobby types. Each type defines another set of features and defaults.
/// </summary>
public enum LobbyType : byte
{
    /// <summary>
    /// Values are explicit and 1 is unused, so new members must not assume a continuous range.
    /// </summary>
    Default = 0, SqlLobby = 2
}

/// <summary>
/// Internally used enum to make clear when OpJoin or OpCreate should be called by PUN (anybody calling JoinRoom, JoinRandomRoom or CreateRoom)
/// </summary>
enum JoinType
{
    CreateGame = 0, JoinGame = 1, JoinRandomGame = 2, JoinOrCreateOnDemand = 3
}

/// <summary>
/// Amount of log output.
/// </summary>
public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational,
    Full
}

public enum MatchmakingMode : byte
{
    FillRoom,
    SerialMatching,
    RandomMatching
}

public enum CloudRegionCode
{
    /// <summary>
    /// none is 4 and au is 5, so declaration order does not match numeric order.
    /// </summary>
    eu = 0, us = 1, asia = 2, jp = 3, au = 5, none = 4
}

public enum ViewSynchronization
{
    Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange
}

/// <summary>
/// Implemented by components that write and read their state in OnPhotonSerializeView.
/// </summary>
public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public enum OwnershipOption
{
    Fixed, Takeover, Request
}

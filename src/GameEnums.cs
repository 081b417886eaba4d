using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Backed by byte, and members take values 0 to 2 by declaration order, so reordering or inserting
/// changes existing numeric values.
/// </summary>
public enum MatchmakingMode : byte
{
    FillRoom,

    SerialMatching,

    RandomMatching
}

public enum ViewSynchronization
{
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange
}

/// <summary>
/// Available options for a PhotonView's Ownership settings.
/// </summary>
public enum OwnershipOption
{
    Fixed,
    Takeover,
    Request
}
public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All,
}
public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,
    All,
}
public enum Platforms
{
    EDITOR,
    MOBILE_PC_LINUX,
    XONE,
    PS4_VITA
}


public enum ServerConnection
{
    /// <summary>The server responsible for connection and load-balancing management.</summary>
    MasterServer,
    /// <summary>The server running the actual games.</summary>
    GameServer,
    NameServer
}

public enum ReceiverGroup : byte
{
    Others = 0,
    All = 1,
    MasterClient = 2
}
public enum PhotonLogLevel
{
    /// <summary>ErrorsOnly is the default and logs errors and exceptions.</summary>
    ErrorsOnly,
    /// <summary>Informational gets you very basic logs about what is going on in Photon. Useful to know when PhotonServerSettings are wrong.</summary>
    Informational,
    /// <summary>Full logs lots of operations, internal changes and ouput for almost every method call. Useful only during development.</summary>
    Full
}

/// <summary>
/// GameAndActor equals Game | Actor (1 | 2 = 3), so a bitmask test for Game or for Actor also
/// matches it.
/// </summary>
[Flags]
public enum PropertyTypeFlag : byte
{
    /// <summary>Property with no content.</summary>
    None = 0,
    /// <summary>A property for the game (comon value for all players).</summary>
    Game = 1,
    /// <summary>A property of an actor.</summary>
    Actor = 2,
    /// <summary>Property's value affects game and actor.</summary>
    GameAndActor = 3
}
/// <summary>
/// Holds one set of enemy lists and limits per player count, 1 to 4. Assigning this struct copies
/// the numbers, but the copies share the same List objects.
/// </summary>
[Serializable]
public struct WaveConfig
{
	[Header("Time")]
	public float f_waveTime;

	/// <summary>
	/// Range clamps the value only in the inspector slider; values set from code are not clamped.
	/// </summary>
	[Range(0.0f, 1.0f)]
	[Header("Sporadic Enemies")]
	public float f_sporadicPerc;

	//1 player
	[Header("Enemies for 1 player")]
	public List<PlayableCharacter> list_enemiesFor1Player;
	public List<PlayableCharacter> list_sporadicEnemiesFor1Player;
	public int i_maxEnemiesInSceneFor1Player;
	public int i_maxEnemiesAttackFor1Player;

	//2 player
	[Header("Enemies for 2 player")]
	public List<PlayableCharacter> list_enemiesFor2Player;
	public List<PlayableCharacter> list_sporadicEnemiesFor2Player;
	public int i_maxEnemiesInSceneFor2Player;
	public int i_maxEnemiesAttackFor2Player;

	//3 player
	[Header("Enemies for 3 player")]
	public List<PlayableCharacter> list_enemiesFor3Player;
	public List<PlayableCharacter> list_sporadicEnemiesFor3Player;
	public int i_maxEnemiesInSceneFor3Player;
	public int i_maxEnemiesAttackFor3Player;

	//4 player
	[Header("Enemies for 4 player")]
	public List<PlayableCharacter> list_enemiesFor4Player;
	public List<PlayableCharacter> list_sporadicEnemiesFor4Player;
	public int i_maxEnemiesInSceneFor4Player;
	public int i_maxEnemiesAttackFor4Player;

}

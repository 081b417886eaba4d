/*
 * Versus variant of GameSession. CreateVersus mirrors Create but names the object
 * GameVersusSession, and CreateDefaultVersus sets up two local players instead of one. It shares
 * the base class's slots, stats and OnDestroy cleanup.
 */
using UnityEngine;

public class GameVersusSession : GameSession
{

    public static GameVersusSession CreateVersus( PlayerSlot[] aSlots )
    {
        GameObject go = new GameObject( "GameVersusSession" );
        GameVersusSession session = go.AddComponent<GameVersusSession>();

        session.m_players = aSlots;

        //init
        session.ResetStats();


        return session;
    }

    /// <summary>
    /// Goes offline, binds the first two connected controllers to players 0 and 1, and joins them
    /// with characters 1 and 2. At least two controllers must be connected. Slots 2 and 3 stay as
    /// constructed.
    /// </summary>
    public static GameVersusSession CreateDefaultVersus()
    {
        GameState.isOnline = false;
        PhotonManager.PlayInOfflineMode( null );

        PlayerSlot[] defaultSlots = new PlayerSlot[4];
        for( int i = 0; i < defaultSlots.Length; ++i )
        {
            defaultSlots[i] = new PlayerSlot( i, true );
        }
        PlatformEnvironment.GetConnectedControllerList()[0].AssociateWithPlayer( 0 );
        PlatformEnvironment.GetConnectedControllerList()[1].AssociateWithPlayer( 1 );
        defaultSlots[0].JoinGame( PlayableCharacterList.GetCharacter( 1 ), PlatformEnvironment.GetPlayerInput( 0 ) );
        defaultSlots[1].JoinGame( PlayableCharacterList.GetCharacter( 2 ), PlatformEnvironment.GetPlayerInput( 1 ) );
        return CreateVersus( defaultSlots );
    }
}

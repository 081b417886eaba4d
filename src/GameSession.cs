/*
 * Holds the player slots for a play session, plus score and combo stats, on a scene GameObject.
 * There are three ways to build one. CreateOrUpdate reuses any existing GameSession and rebuilds
 * four slots from networked room properties. Create makes a new object around slots passed in and
 * resets the stats. CreateDefault goes offline and joins one local player. OnDestroy reads
 * m_players to unsubscribe each slot from PhotonManager's static player-properties event, so slots
 * must be assigned before the object is destroyed.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;

public class GameSession : MonoBehaviour
{

    protected GameState.Level m_curLevel;

    protected PlayerSlot[] m_players;

    protected int m_totalScore;
    protected int m_bestCombo;

    private void OnDestroy()
    {
        // Removes each slot's handler from the static event so that it is no longer called after
        // this session is gone.
        for (int i=0; i<m_players.Length; ++i)
        {
            PhotonManager.OnPlayerPropertiesChangedEvent -= m_players[i].OnPlayerPropertiesChanged;
        }
    }

    public static GameSession CreateOrUpdate( ExitGames.Client.Photon.Hashtable roomProperties, PlayableCharacter[] playableCharacters )
    {
        GameSession session = FindObjectOfType<GameSession>();
        if( session == null )
        {
            GameObject go = new GameObject( "GameSession" );
            session = go.AddComponent<GameSession>();
        }

        // Always builds four fresh slots. The room property "Slot_i" is read as two ';'-separated
        // integers. For example, "3;2" gives character id 3 and action id 2. A part that fails to
        // parse stays 0.
        PlayerSlot[] slots = new PlayerSlot[4];
        for( int i = 0; i < slots.Length; ++i )
        {
            slots[i] = new PlayerSlot( i, true );
            string prefix = "Slot_" + i;
            if( roomProperties.ContainsKey( prefix ) )
            {
                string strData = (string)roomProperties[prefix];
                string[] strDataArray = strData.Split( ';' );
                int characterId = 0;
                int actionId = 0;
                int.TryParse( strDataArray[0], out characterId );
                int.TryParse( strDataArray[1], out actionId );
                // All three selection states mark the slot as selecting. Play joins the slot with
                // the first character whose id matches, scanning from the end of the array, and
                // gives it a network dummy input; with no match the slot stays as constructed.
                // Exit drops the slot.
                switch( (PlayerSlot.SelectActionState)actionId )
                {
                    case PlayerSlot.SelectActionState.SelectCharacter:
                    case PlayerSlot.SelectActionState.SelectDifficulty:
                    case PlayerSlot.SelectActionState.SelectLevel:
                        slots[i].SetSelectingCharacter();
                        break;

                    case PlayerSlot.SelectActionState.Play:
                        for( int c = playableCharacters.Length - 1; c >= 0; --c )
                        {
                            if( playableCharacters[c].characterID == characterId )
                            {
                                slots[i].JoinGame( playableCharacters[c], new Platform.NetworkDummyInput() );
                                break;
                            }
                        }
                        break;

                    case PlayerSlot.SelectActionState.Exit:
                        slots[i].DropFromGame();
                        break;
                }
            }
        }

        // Replaces the slots but, unlike Create, leaves the score and combo untouched on a reused
        // session.
        session.m_players = slots;

        return session;
    }

    public static GameSession Create( PlayerSlot[] aSlots )
    {
        GameObject go = new GameObject( "GameSession" );
        GameSession session = go.AddComponent<GameSession>();

        session.m_players = aSlots;

        //init
        session.ResetStats();


        return session;
    }

    public static GameSession CreateDefault()
    {
        // Switches to offline mode before building the slots. Binds the first connected controller
        // to player 0 and joins slot 0 with character 1, so at least one controller must be
        // connected.
        GameState.isOnline = false;
        PhotonManager.PlayInOfflineMode( null );

        PlayerSlot[] defaultSlots = new PlayerSlot[4];
        for( int i=0; i<defaultSlots.Length; ++i )
        {
            defaultSlots[i] = new PlayerSlot( i, true );
        }
        PlatformEnvironment.GetConnectedControllerList()[0].AssociateWithPlayer( 0 );
        defaultSlots[0].JoinGame( PlayableCharacterList.GetCharacter( 1 ), PlatformEnvironment.GetPlayerInput( 0 ) );
        return Create( defaultSlots );
    }

    public void InitGameSession()
    {
        InitGameSession( GameState.Level.Level1 );
    }

    /// <summary>
    /// Only the current level is stored; the loop over in-game slots has no effect.
    /// </summary>
    public void InitGameSession( GameState.Level aStartLevel )
    {
        m_curLevel = aStartLevel;

        for( int i=0; i < m_players.Length; ++i )
        {
            if( m_players[i].SlotState == PlayerSlot.PlayableState.InGame )
            {

            }
        }
    }


    public void ResetStats()
    {
        m_totalScore = 0;
        m_bestCombo  = 0;
    }

    public PlayerSlot GetPlayer( int aIdx )
    {
        return m_players[aIdx];
    }

    public PlayerSlot[] GetAllPlayers()
    {
        return m_players;
    }

    /// <summary>
    /// A slot counts as local when it is in game and its input is not a NetworkDummyInput, the
    /// input CreateOrUpdate gives remote players. The loop runs to kMaxPlayerSlots (4), so
    /// m_players needs at least four entries.
    /// </summary>
    public bool HasLocalPlayersAlive()
    {
        for( int i=0; i < GameState.kMaxPlayerSlots; ++i )
        {
            if( m_players[i].SlotState == PlayerSlot.PlayableState.InGame && !(m_players[i].AssignedInput is Platform.NetworkDummyInput) )
            {
                return true;
            }
        }
        return false;
    }
}

/*
 * Runs a single stage. It counts down the stage clock, cycles the Bora on/off signal between waves
 * and tracks the current wave. It keeps lists of players, enemies, bosses and items, and spawns
 * characters either through PhotonNetwork or by loading resources locally. Update and the
 * ControlBora coroutine poll the pause flags every frame, and listeners learn of changes through
 * the static Action events. Online, the photon view's owner runs the countdown and streams
 * timeLeft and the last beaten wave to the other clients, and only the master client starts
 * time-up. Enemy AI asks this object for targets, chosen from the player list by distance,
 * attacker count and player state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class StageController : Photon.MonoBehaviour
{
  /// <summary>
  /// Update only starts time-up while this has at least one subscriber; with none, timeLeft keeps
  /// falling below zero and nothing is raised.
  /// </summary>
  public static Action OnTimeUp;

  public static Action OnTimerPause;
  public static Action OnTimerResume;

  public static Action OnGamePause;
  public static Action OnGameResume;

  /// <summary>
  /// Receives the value of m_useLeftBora at the moment each on-phase starts.
  /// </summary>
  public static Action<bool> OnBoraOn;
  public static Action OnBoraOff;

  /// <summary>
  /// While true, ControlBora ends the current on-phase early and starts no further on-phases.
  /// </summary>
  private bool m_isBoraSuppressed = false;
  private bool m_useLeftBora = false;

  private const string RPC_TIMEUP = "RPCOnTimeUp";

  private bool isSendingRPC = false;

  public Action SHAKE_CAM;

  /// <summary>
  /// Static, so the pause state is shared by every StageController and outlives this one; OnDestroy
  /// clears it so the next stage does not start paused.
  /// </summary>
  public static bool IsGamePaused
  {
    get;
    set;
  }

  public static bool SpecialInAction
  {
    get;
    set;
  }

  public bool isTimerPaused
  {
    get;
    private set;
  }

  public bool isBoraOn
  {
    get;
    private set;
  }

  public CameraController cameraController_camera;
  /// <summary>
  /// Counts down from timeLimit. Update changes it on the view's owner or offline, ResetTime
  /// restores it, and OnPhotonSerializeView overwrites it on the other clients.
  /// </summary>
  public float timeLeft
  {
    get;
    private set;
  }

  public int LastWaveId
  {
    get { return i_lastBeatenWave; }
  }

  public StageReferences stageRef_stageReferences;

  [Header("Bosses")]
  public List<PlayerController> bosses = new List<PlayerController>();

  /// <summary>
  /// At the default gameTimeScale of 0.5 the clock reaches zero after 198 seconds of unpaused
  /// Time.deltaTime.
  /// </summary>
  public const float timeLimit = 99;

  /// <summary>
  /// Multiplier applied to Time.deltaTime for the countdown only.
  /// </summary>
  [SerializeField]
  [Range(0, 1)]
  private float gameTimeScale = 0.5f;

  private PlayerController localPlayer;
  private List<PlayerController> players = new List<PlayerController>();
  private List<PlayerController> enemies = new List<PlayerController>();

  [SerializeField]
  private List<Item> itens = new List<Item>();

  /// <summary>
  /// Start adds every object tagged Respawn to the inspector entries; Respawn() picks the one
  /// nearest the camera.
  /// </summary>
  public List<GameObject> spawnPoints = new List<GameObject>();

  public CollisionMap map_collision;
  public MasterAudioBank masterAudioBank_audiBank;

  private GameSession gameSession;

  /// <summary>
  /// Rebuilt in each Update that gets past the pause and time-up checks; Respawn(deadPos) limits
  /// its result to this region.
  /// </summary>
  [HideInInspector]
  public AABBObject CameraBasedWalkableRegion;

  ///////////////////////////////////////

  private void Awake()
  {
    // Online, the main camera must carry a PhotonManager, because the GetComponent result is used
    // without a null check.
    if (GameState.isOnline)
    {
      PhotonManager mng = Camera.main.GetComponent<PhotonManager>();
      mng.ReceiveMessageQueue = true;
    }
    // Created in Awake so it exists before the first Update and before any Respawn(deadPos) call.
    CameraBasedWalkableRegion = new AABBObject();
  }

  private void Start()
  {
    isTimerPaused = false;
    IsGamePaused = false;
    m_isBoraSuppressed = false;
    m_useLeftBora = false;

    // Observing this component makes Photon call OnPhotonSerializeView; unreliable mode sends the
    // latest values and may drop some in between.
    photonView.synchronization = ViewSynchronization.Unreliable;
    photonView.ObservedComponents.Add(this);
    spawnPoints.AddRange(GameObject.FindGameObjectsWithTag("Respawn"));
    timeLeft = timeLimit;
    // The coroutine never ends on its own and runs for the life of this object.
    StartCoroutine(ControlBora());
  }

  private void OnDestroy()
  {
    isTimerPaused = false;
    IsGamePaused = false;
  }

  private bool timeIsUp;

  private void Update()
  {
    // While either pause is on, neither the clock nor the walkable region is updated.
    if (IsGamePaused || isTimerPaused)
      return;

    if (timeIsUp)
      return;

    // Other clients take timeLeft from the stream instead. Example: at 60 fps and gameTimeScale
    // 0.5, each frame takes about 0.0083 off timeLeft.
    if (photonView.isMine || PhotonNetwork.room == null)
    {
      timeLeft -= Time.deltaTime * gameTimeScale;
    }

    // timeIsUp is set before the time-up event is raised, so the event fires once and a handler
    // that calls ResetTime (the campaign HUD's) starts the clock again. Online, isSendingRPC also
    // stops a second RPC until RPCOnTimeUp clears it.
    if (timeLeft <= 0)
    {
      if (OnTimeUp != null)
      {
        if (GameState.isOnline)
        {
          if (PhotonNetwork.isMasterClient && !isSendingRPC)
          {
            timeIsUp = true;
            RPCSendOnTimeUp();
          }
        }
        else
        {
          timeIsUp = true;
          OnTimeUp();
        }
      }
    }

    UpdateCameraAABBObject();
  }

  private void RPCSendOnTimeUp()
  {
    isSendingRPC = true;
    // PhotonTargets.All includes the sender, so the master runs RPCOnTimeUp too and OnTimeUp fires
    // on every client.
    photonView.RPC(RPC_TIMEUP, PhotonTargets.All);
  }

  [PunRPC]
  private void RPCOnTimeUp()
  {
    // Non-master clients reach this without setting timeIsUp, because their Update never takes the
    // time-up branch.
    if (OnTimeUp != null)
      OnTimeUp();
    isSendingRPC = false;
  }

  private void UpdateCameraAABBObject()
  {
    if (stageRef_stageReferences == null)
      return;

    // The region spans the two anchors horizontally, and vertically runs from 5 to 90 above the
    // lower-left anchor. Example: an anchor y of 0 gives y from 5 to 90.
    int lowerOffset = 5;
    int upperOffset = 95 - 5;

    Vector2 lowerLeft = new Vector2(stageRef_stageReferences.anchor_lowerLeft.transform.position.x,
        stageRef_stageReferences.anchor_lowerLeft.transform.position.y + lowerOffset);
    Vector2 upperRight = new Vector2(stageRef_stageReferences.anchor_upperRight.transform.position.x,
        stageRef_stageReferences.anchor_lowerLeft.transform.position.y + upperOffset);

    CameraBasedWalkableRegion.SetArea(lowerLeft, upperRight);
  }

  public void SupressBora(bool p_supressed)
  {
    m_isBoraSuppressed = p_supressed;
  }

  public void UseLeftBora(bool p_useLeft)
  {
    m_useLeftBora = p_useLeft;
  }

  /// <summary>
  /// Loops forever. While no wave is active and the Bora is not suppressed, the Bora is on for up
  /// to 4 seconds, then off for up to 3 seconds, both counted in Time.deltaTime. Either phase ends
  /// early when the game or timer pauses or a wave starts. While a wave is active the Bora is kept
  /// off.
  /// </summary>
  private IEnumerator ControlBora()
  {
    float counter = 0;
    while (true)
    {
      while (wave_currentWave == null && !m_isBoraSuppressed)
      {
        if (isBoraOn == false)
        {
          isBoraOn = true;
          if (OnBoraOn != null)
            OnBoraOn(m_useLeftBora);
        }
        // The counter restarts on every cycle, so an interrupted phase starts over instead of
        // resuming.
        counter = 0;
        while (!m_isBoraSuppressed && counter < 4 && !IsGamePaused && wave_currentWave == null && !isTimerPaused)
        {
          counter += Time.deltaTime;
          yield return null;
        }
        isBoraOn = false;
        if (OnBoraOff != null)
          OnBoraOff();
        counter = 0;
        // The off-phase does not check suppression, so a suppression that arrives during it takes
        // effect only after this phase and any pause wait end.
        while (counter < 3 && !IsGamePaused && wave_currentWave == null && !isTimerPaused)
        {
          counter += Time.deltaTime;
          yield return null;
        }

        // After a phase is interrupted by the game or timer pause, this waits here so the next
        // on-phase does not start while the game or timer is paused.
        while (IsGamePaused || isTimerPaused)
        {
          yield return null;
        }

        yield return null;
      }

      if (m_isBoraSuppressed && isBoraOn)
      {
        isBoraOn = false;
        if (OnBoraOff != null)
          OnBoraOff();
      }

      // WaveStarted sets wave_currentWave and WaveEnded clears it; this waits for the clear.
      while (wave_currentWave != null)
      {
        if (isBoraOn)
        {
          isBoraOn = false;
          if (OnBoraOff != null)
            OnBoraOff();
        }
        yield return null;
      }
      yield return null;
    }
  }

  //////////////////////////////////////////////////////
  ///////////////// Character List /////////////////////

  public void AddRemoveCharacters(PlayerController player, bool remove = false)
  {
    // b_isEnemy picks the list. Adding does not check for duplicates, so adding the same
    // controller twice stores it twice, and one Remove takes out only one copy. Each call also
    // drops entries equal to null, which includes destroyed Unity objects.
    if (player.b_isEnemy)
    {
      if (!remove)
      {
        enemies.Add(player);
      }
      else
      {
        enemies.Remove(player);
      }

      enemies.RemoveAll(item => item == null);
    }
    else
    {

      if (!remove)
      {
        players.Add(player);
      }
      else
      {
        players.Remove(player);
      }

      players.RemoveAll(item => item == null);
    }
  }

  /// <summary>
  /// Same add, remove and null purge as AddRemoveCharacters, applied to the itens list.
  /// </summary>
  public void AddRemoveItem(Item item, bool remove)
  {
    if (!remove)
    {
      itens.Add(item);
    }
    else
    {
      itens.Remove(item);
    }
    itens.RemoveAll(x => x == null);
  }

  /// <summary>
  /// Linear search that skips items without a photon view and returns the first match, or null when
  /// none has this viewID.
  /// </summary>
  public Item GetItemByViewID(int viewID)
  {
    foreach (Item item in itens)
    {
      if (item == null)
        continue;

      if (item.GetPhotonView() == null)
        continue;

      if (object.Equals(viewID, item.GetPhotonView().viewID))
        return item;
    }

    return null;
  }

  public void InstantiateItem(Item item)
  {
    GameObject go = null;

    // Network-instantiated from the item's resource path at the item's position, in group 0.
    go = PhotonNetwork.Instantiate(item.str_resourcersPath, item.transform.position, Quaternion.identity, 0);

  }


  /// <summary>
  /// Flips IsGamePaused and raises OnGamePause or OnGameResume to match the new state.
  /// </summary>
  public void TogglePause()
  {
    if (IsGamePaused)
    {
      IsGamePaused = false;
      if (OnGameResume != null)
      {
        OnGameResume();
      }
    }
    else
    {
      IsGamePaused = true;
      if (OnGamePause != null)
      {
        OnGamePause();
      }
    }
  }

  public void TogglePause(bool state)
  {
    // Highly stateful and error prone call.

    IsGamePaused = state;
    // The event is raised on every call even when the state is unchanged, so TogglePause(true)
    // twice raises OnGamePause twice.
    if (IsGamePaused)
    {
      if (OnGamePause != null)
      {
        OnGamePause();
      }
    }
    else
    {
      if (OnGameResume != null)
      {
        OnGameResume();
      }
    }
  }

  /// <summary>
  /// Works like TogglePause but flips isTimerPaused; Update and ControlBora both stop for either
  /// flag.
  /// </summary>
  public void ToggleTimerPause()
  {
    if (isTimerPaused)
    {
      isTimerPaused = false;
      if (OnTimerResume != null)
      {
        OnTimerResume();
      }
    }
    else
    {
      isTimerPaused = true;
      if (OnTimerPause != null)
      {
        OnTimerPause();
      }
    }
  }

  // Same as TogglePause(bool state)
  public void ToggleTimerPause(bool state)
  {
    isTimerPaused = state;
    if (!isTimerPaused)
    {
      if (OnTimerResume != null)
      {
        OnTimerResume();
      }
    }
    else
    {
      if (OnTimerPause != null)
      {
        OnTimerPause();
      }
    }
  }

  public int GetTimeLeft()
  {
    // Rounds up, so 0.2 shows as 1 and 98.1 as 99; values above -1 and up to 0 show as 0.
    return Mathf.CeilToInt(timeLeft);
  }

  public void ResetTime()
  {
    // Clearing timeIsUp lets Update count down again and raise time-up again.
    timeLeft = timeLimit;
    timeIsUp = false;
  }

  ///////////////////////////////////////////////////
  ////////////////// Network ///////////////////////

  private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
  {
    // The reader must take values in the order the writer sends them: timeLeft as a float, then
    // the last beaten wave id as an int.
    if (stream.isWriting)
    {
      stream.SendNext(timeLeft);
      stream.SendNext(i_lastBeatenWave);
    }
    else
    {
      timeLeft = (float)stream.ReceiveNext();
      i_lastBeatenWave = (int)stream.ReceiveNext();
    }
  }

  /// <summary>
  /// Returns the spawn point nearest the main camera. A point 999 or more away is never chosen, so
  /// with an empty list or no point nearer than that the result is Vector2.zero.
  /// </summary>
  public Vector2 Respawn()
  {
    Vector2 target = Vector2.zero;

    Vector2 currentPos = Camera.main.transform.position;
    float distance = 999f;

    foreach (GameObject go in spawnPoints)
    {
      Vector2 goPos = go.transform.position;
      float d = Vector2.Distance(goPos, currentPos);
      if (d < distance)
      {
        target = goPos;
        distance = d;
      }
    }

    return target;
  }

  public Vector2 Respawn(Vector2 deadPos)
  {
    // The collision map chooses the point, limited to the walkable region built in the last
    // Update.
    CollisionStruct validPoint = map_collision.GetValidPoint(deadPos, CameraBasedWalkableRegion);
    return validPoint.v2_point;
  }





  /// <summary>
  /// In a room, the character is network-instantiated from aResourcePath and set up before this
  /// returns. Offline, CreatePlayerController loads playableCharacter.resourcePath asynchronously,
  /// so setup and loadCallback happen frames later.
  /// </summary>
  public void InstantiatePlayer(PlayableCharacter playableCharacter, PlayerSlot slot, string aResourcePath, Action<NormalPlayerController> loadCallback = null)
  {
    Debug.Log("InstantiatePlayer");

    GameObject player = null;

    // Slot indexes are zero-based, so slot 0 is logged as P 1.
    GoogleAnalyticsHelper.LogEvent("P " + (slot.SlotIdx + 1),
      playableCharacter.characterName, 0);

    // Subscribed on every call, so calling this twice for the same slot runs OnLivesEmpty twice
    // per death.
    slot.actionDead += OnLivesEmpty;

    if (PhotonNetwork.room != null)
    {
      player = PhotonNetwork.Instantiate(aResourcePath, Vector2.zero, Quaternion.identity, 0);

      NormalPlayerController controller = player.GetComponent<NormalPlayerController>();
      NetworkPlayer netPlayer = player.GetComponent<NetworkPlayer>();
      netPlayer.Slot = slot;

      // Placed at the spawn point nearest the camera.
      controller.ResetPlayer(Respawn(), 2);

      controller.SetStageController(this);
      controller.SetStageReferences(stageRef_stageReferences);

      if (loadCallback != null)
      {
        loadCallback(controller);
      }

      // Stores the new view id in the local player's custom properties under Slot_New_ plus the
      // slot index, e.g. Slot_New_0 for slot 0. Any earlier value is replaced before the
      // properties are set on the player.
      PhotonView pv = player.GetComponent<PhotonView>();
      ExitGames.Client.Photon.Hashtable playerHash = PhotonNetwork.player.customProperties;
      string hashKey = "Slot_New_" + slot.SlotIdx;
      if (!playerHash.ContainsKey(hashKey))
      {
        playerHash.Add(hashKey, pv.viewID);
      }
      else
      {
        playerHash[hashKey] = pv.viewID;
      }

      PhotonNetwork.player.SetCustomProperties(playerHash);
    }
    else
    {
      StartCoroutine(CreatePlayerController(playableCharacter, slot, loadCallback));
    }

  }

  private IEnumerator CreatePlayerController(PlayableCharacter playableCharacter, PlayerSlot slot,
    Action<NormalPlayerController> loadCallback = null)
  {
    ResourceRequest loadRequest = Resources.LoadAsync<GameObject>(playableCharacter.resourcePath);

    // Polls once a frame until the asynchronous load finishes.
    while (!loadRequest.isDone)
    {
      yield return null;
    }

    GameObject go = null;
    // Created at the origin; ResetPlayer then moves it to the nearest spawn point.
    go = (GameObject)Instantiate(loadRequest.asset, Vector2.zero, Quaternion.identity);

    NormalPlayerController playerController = go.GetComponent<NormalPlayerController>();
    NetworkPlayer net = go.GetComponent<NetworkPlayer>();
    net.Slot = slot;

    playerController.ResetPlayer(Respawn(), 2);
    playerController.SetStageController(this);
    playerController.SetStageReferences(stageRef_stageReferences);

    if (loadCallback != null)
    {
      loadCallback(playerController);
    }
  }


  public void InstantiateEnemy(PlayableCharacter playableCharacter, Vector2 position, Action<Enemy> loadCallback = null)
  {
    GameObject go = null;

    if (PhotonNetwork.room != null)
    {
      // Only the master creates network enemies; other clients get loadCallback(null) at once.
      if (PhotonNetwork.isMasterClient)
      {
        go = PhotonNetwork.Instantiate(playableCharacter.resourcePath, position, Quaternion.identity, 0);

        Enemy t = go.GetComponent<Enemy>();
        if (t != null)
        {
          if (t.GetPlayerController() != null)
          {
            t.GetPlayerController().SetStageController(this);
            if (t.GetPlayerController() is NormalPlayerController)
            {
              NormalPlayerController npc = (NormalPlayerController)t.GetPlayerController();
              npc.SetStageReferences(stageRef_stageReferences);
            }
          }

          if (loadCallback != null)
          {
            loadCallback(t);
          }
        }
      }
      else
      {
        if (loadCallback != null)
        {
          loadCallback(null);
        }
      }
    }
    else
    {
      // Offline, CreateEnemy instantiates at the origin, so position is used only on the network
      // path.
      StartCoroutine(CreateEnemy(playableCharacter, loadCallback));
    }
  }
  private IEnumerator CreateEnemy(PlayableCharacter playableCharacter, Action<Enemy> loadCallback)
  {
    ResourceRequest loadRequest = Resources.LoadAsync<GameObject>(playableCharacter.resourcePath);

    while (!loadRequest.isDone)
    {
      yield return null;
    }

    GameObject go = null;
    go = (GameObject)Instantiate(loadRequest.asset, Vector2.zero, Quaternion.identity);

    Enemy t = go.GetComponent<Enemy>();
    if (t != null)
    {
      if (t.GetPlayerController() != null)
      {
        t.GetPlayerController().SetStageController(this);
        if (t.GetPlayerController() is NormalPlayerController)
        {
          NormalPlayerController npc = (NormalPlayerController)t.GetPlayerController();
          npc.SetStageReferences(stageRef_stageReferences);
          // Only this offline path calls AddPlayerInGlobalList.
          npc.AddPlayerInGlobalList();
        }
      }

      if (loadCallback != null)
      {
        loadCallback(t);
      }
    }
  }

  /// <summary>
  /// Invocado quando nao tem mais vidas para aquela PlayerController
  /// </summary>
  void OnLivesEmpty(PlayerSlot playerSlot, Vector2 deadPos, bool lifeEmpty)
  {
    // Handler for the slot's actionDead. When lifeEmpty is false the player is reset at a valid
    // point near where it died; when true, nothing happens here.
    if (!lifeEmpty)
    {
      playerSlot.PlayerController.ResetPlayer(Respawn(deadPos), 2);
    }
  }

  //Método para resgatar o Controller do Enemy
  public List<PlayerController> GetEnemyList()
  {
    // Returns the live list after purging nulls, so a caller that changes it changes this
    // controller's list; GetPlayers and GetBossesList work the same way.
    enemies.RemoveAll(item => item == null);
    return enemies;
  }

  ////Método para resgatar o Controller do Player
  public List<PlayerController> GetPlayers()
  {
    players.RemoveAll(item => item == null);
    return players;
  }

  ////Método para resgatar o Controller do Boss
  public List<PlayerController> GetBossesList()
  {
    bosses.RemoveAll(item => item == null);
    return bosses;
  }




  //Track the current wave
  private Wave wave_currentWave = null;
  /// <summary>
  /// Set by WaveEnded on the master and streamed to other clients by OnPhotonSerializeView.
  /// </summary>
  int i_lastBeatenWave = 0;
  /// <summary>
  /// A wave whose id is at most ignoreIDsLessThan is finished at once and not tracked. With the
  /// default of -1, every wave with id 0 or more starts. Example: a value of 3 finishes wave 3 and
  /// starts wave 4. Tracking a wave also turns the Bora off through ControlBora.
  /// </summary>
  public bool WaveStarted(Wave wave, int ignoreIDsLessThan = -1)
  {
    if (wave.i_id <= ignoreIDsLessThan)
    {
      wave.FinishWave();
      return false;
    }

    wave_currentWave = wave;

    // Drag the camera
    if (wave_currentWave != null && cameraController_camera != null)
    {
      cameraController_camera.SetInWave(wave_currentWave.GetLeftLimit(),
                                        wave_currentWave.GetRightLimit());
    }

    return true;
  }

  public void WaveEnded(Wave wave)
  {
    if (PhotonNetwork.isMasterClient)
    {
      // Analytics code
      i_lastBeatenWave = wave.i_id;
    }

    // Stop tracking the wave
    wave_currentWave = null;

    if (cameraController_camera != null)
    {
      cameraController_camera.DisableWave();
    }

    // Award 25% of Special to each player at the end of a wave
    foreach (NormalPlayerController player in players)
    {
      // The foreach casts each entry, so every entry in players must be a non-null
      // NormalPlayerController here; nulls are not purged first.
      player.AddSpecial(0.25f);
    }
  }

  public Wave GetCurrentWave()
  {
    return wave_currentWave;
  }

  /// <summary>
  /// Searches players, then enemies, then bosses, and returns the first controller with this view
  /// id, or null.
  /// </summary>
  public PlayerController GetControllerByViewID(int viewID)
  {
    foreach (PlayerController controller in players)
    {
      if (controller == null)
        continue;

      if (object.Equals(viewID, controller.GetPhotonView().viewID))
        return controller;
    }

    foreach (PlayerController controller in enemies)
    {
      if (controller == null)
        continue;

      if (object.Equals(viewID, controller.GetPhotonView().viewID))
        return controller;
    }

    foreach (PlayerController controller in bosses)
    {
      if (controller == null)
        continue;

      if (object.Equals(viewID, controller.GetPhotonView().viewID))
        return controller;
    }

    return null;
  }

  /// <summary>
  /// A player is a valid target when it is not in DEAD_TIME and fewer than maxAttackers enemies
  /// target it with an action other than PEEKING or NONE. Example: with maxAttackers 2, a player
  /// with two such attackers is skipped and one with a single attacker stays valid. The nearest
  /// valid player by ground reference is returned, or null when none is valid.
  /// </summary>
  public PlayerController GetNewTarget(PlayerController controller)
  {
    PlayerController target = null;

    // What is the maximum amount of enemies that can attack at the same time?
    int maxAttackers = 2;
    // While a wave is active, its own limit replaces the default of 2.
    if (wave_currentWave != null)
    {
      maxAttackers = wave_currentWave.GetMaxEnemiesAttack();
    }

    List<PlayerController> validTargets = new List<PlayerController>();
    foreach (PlayerController player in GetPlayers())
    {
      if (player is NormalPlayerController)
      {
        NormalPlayerController npc = (NormalPlayerController)player;
        if (npc.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME)
        {
          // Does this player already has enemies assigned to him?
          int attackers = 0;
          foreach (PlayerController enemy in GetEnemyList())
          {
            if (enemy.enemy_config != null)
            {
              if (enemy.enemy_config.GetCurrentTarget() == player)
              {
                if (enemy.enemy_config.GetCurrentAction() != Enemy.IA_ACTION.PEEKING && 
                    enemy.enemy_config.GetCurrentAction() != Enemy.IA_ACTION.NONE )
                  attackers++;
              }
            }
          }

          if (attackers < maxAttackers)
          {
            validTargets.Add(player);
          }
        }
      }
    }

    if (validTargets.Count > 0)
    {
      // A player 99999 or more away is never chosen; the other closest-player searches use the
      // same bound.
      float distance = 99999;
      foreach (PlayerController player in validTargets)
      {
        float d = Vector2.Distance(player.GetGroundReference(), controller.GetGroundReference());
        if (d < distance)
        {
          target = player;
          distance = d;
        }
      }
    }

    return target;
  }

  /// <summary>
  /// Get a player closest to posi. Ignore dead players.
  /// </summary>
  public NormalPlayerController GetClosestPlayer(Vector2 posi)
  {
    // Players that are not NormalPlayerController are skipped as well as dead ones.
    NormalPlayerController target = null;

    List<NormalPlayerController> validTargets = new List<NormalPlayerController>();
    foreach (PlayerController player in GetPlayers())
    {
      if (player is NormalPlayerController)
      {
        NormalPlayerController npc = (NormalPlayerController)player;
        if (npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME)
          continue;
        
        validTargets.Add(npc);
      }
    }

    if (validTargets.Count > 0)
    {
      float distance = 99999;
      foreach (NormalPlayerController player in validTargets)
      {
        float d = Vector2.Distance(player.GetGroundReference(), posi);
        if (d < distance)
        {
          target = player;
          distance = d;
        }
      }
    }

    return target;
  }

  /// <summary>
  /// Same search as GetClosestPlayer, but it also skips players in STUN or RECOVERY.
  /// </summary>
  public NormalPlayerController GetValidClosestPlayer(Vector2 posi)
  {
    NormalPlayerController target = null;

    List<NormalPlayerController> validTargets = new List<NormalPlayerController>();
    foreach (PlayerController player in GetPlayers())
    {
      if (player is NormalPlayerController)
      {
        NormalPlayerController npc = (NormalPlayerController)player;
        if (npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME 
            || npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN
            || npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY )
          continue;

        validTargets.Add(npc);
      }
    }

    if (validTargets.Count > 0)
    {
      float distance = 99999;
      foreach (NormalPlayerController player in validTargets)
      {
        float d = Vector2.Distance(player.GetGroundReference(), posi);
        if (d < distance)
        {
          target = player;
          distance = d;
        }
      }
    }

    return target;
  }

  public NormalPlayerController GetRandomTarget()
  {
    NormalPlayerController target = null;

    if (GetPlayers().Count > 0)
    {
      // The integer Range excludes its maximum, so every index in the list can be picked. If the
      // pick is not a NormalPlayerController the result is null, with no retry.
      int index = UnityEngine.Random.Range(0, GetPlayers().Count);

      if (GetPlayers()[index] is NormalPlayerController)
      {
        target = (NormalPlayerController)GetPlayers()[index];
      }
    }

    return target;
  }

  /// <summary>
  /// Relays the controller's SHAKE_CAM through this object's SHAKE_CAM; registering the same
  /// controller twice relays each shake twice.
  /// </summary>
  public void RegisterInShakeCam(PlayerController controller)
  {
    if (controller != null)
    {
      controller.SHAKE_CAM += ShakeCam;
    }
  }

  private void ShakeCam()
  {
    if (SHAKE_CAM != null)
    {
      SHAKE_CAM();
    }
  }

  public CollisionMap GetCollisionMap()
  {
    return map_collision;
  }

  public MasterAudioBank GetMasterAudioBank()
  {
    return masterAudioBank_audiBank;
  }

  ///////////////////////////////

  public void Playerkiller(NormalPlayerController victim, NormalPlayerController killer)
  {
    // Counts a kill toward the killer's campaign statistics. Nothing is counted outside campaign
    // mode or for character ids below 50. The killer is matched against the four session slots;
    // the first match gets its count for the victim's id raised by one. The achievement is
    // requested whenever the count is 99 or more afterwards, so every later kill of that id
    // requests it again.
    if (victim == null || killer == null)
      return;

    // Adding by mining Victim's character type.
    // There's only one enemy per id so we do not distinguish by id.
    int enemyIdx = victim.GetCharacterId();

    // The session is looked up once and then reused, and this happens before the mode check.
    if (gameSession == null)
      gameSession = GameObject.FindObjectOfType<GameSession>();

    if (GameState.currentPlayMode != GameState.Game_Mode.CAMPAIGN)
      return;

    if (enemyIdx < 50)
      return;

    for (int i = 0; i < 4; i++)
    {
      PlayerSlot slot = gameSession.GetPlayer(i);
      if (slot.PlayerController == killer)
      {
        SaveData pdata = slot.PlayerSaveData;
        if (pdata != null)
        {
          pdata.GetPlayerStatistics().IncreaseDefeatedEnemy(enemyIdx);

          if (pdata.GetPlayerStatistics().DefeatedEnemies(enemyIdx) >= 99) // 100th killed
          {
            PlatformEnvironment.UnlockAchievement(GameAchievement.Beat100SameEnemy, slot.AssignedInput);
          }
        }

        break;
      }
    }
  }
}

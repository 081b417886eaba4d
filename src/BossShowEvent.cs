/*
 * Plays a boss introduction before a fight: a display copy of the boss replaces the level boss, a
 * second camera zooms toward a point and back, banners slide in, the copy eases toward a middle
 * point, then the name text and a drop shadow appear before the banners retract. Run drives the
 * sequence and starts AnimateShowBG and AnimateHideBG, which share the banner start heights that
 * Run records. Awake must run first to hide every piece and set the name text. Most timing counts
 * real time, and the loops hold while the game is paused or a special is in action.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


/*
 In-game boss show event animator.
 
 Portuguese:
Esse script anima a UI de apresentação do miniboss/boss na tela no começo das batalhas.

Inglês:
This script animates all the Miniboss/boss presentation UI as the animation starts.
*/

 public class BossShowEvent : MonoBehaviour
{

    //Game Object Variables
    [Header("DynamicObject")]
    public DynamicLevelObject Boss;
    /// <summary>
    /// Display copy that Run places at Boss's position, animates and moves to MiddlePosition while
    /// Boss itself stays hidden; Boss gets the copy's final position back at the end.
    /// </summary>
    public DynamicLevelObject BossUI;

    /// <summary>
    /// Reset to local zero in Awake and slid toward BossUIShadowFinalDistance in Run; when it has
    /// its own tk2dSpriteAnimator it mirrors SpecialAction and the copy's pause and resume.
    /// </summary>
    public GameObject BossUIShadow;
    [Header("Boss")]
    public Bosses BossType;

    /// <summary>
    /// Kept inactive from Awake until the end of Run. Startbattle casts it to the concrete
    /// controller type picked by BossType, so the assigned component must match that type or the
    /// cast throws InvalidCastException.
    /// </summary>
    public PlayerController BossController;
    /// <summary>
    /// Hidden in Awake and shown only by Startbattle.
    /// </summary>
    public GameObject Bosswave;

    /// <summary>
    /// Source of the localized boss names read in Awake.
    /// </summary>
    public BossHUD BossHUD;
    /// <summary>
    ///What animation should be triggered when it starts.
    /// Portuguese-Br
    /// Qual animação deve ser executada se ele deve ser executada ao iniciar.
    ///</summary>
    public string StartSpecialAction;
    /// <summary>
    /// What animation should be triggered if it should execute a special animation on zoom.
    /// Portuguese-Br
    /// Qual animação deve ser executada se ele deve ser executada no período de zoom. 
    /// </summary>
    public string SpecialAction;

    //Animation variables

    [Header("Animations")]
    public string Idle = "Idle";




    /// <summary>
    /// Real seconds, counted from the start of the move loop, before the copy begins to move; the
    /// loop still ticks during that time without moving it.
    /// </summary>
    [Header("Positions")]
    //Positioning
    public float DelayOnMove;

    /// <summary>
    /// Where the boss will stop. This should be near the camera center.
    /// </summary>
    public Transform MiddlePosition;

    /// <summary>
    /// Units per real second: the move step goes from StartSpeed when the copy is far from
    /// MiddlePosition down to EndSpeed as it arrives.
    /// </summary>
    [Header("Speeds")]
    //Speed
    public float StartSpeed =150f;
    public float EndSpeed = 80f;
    /// <summary>
    /// Seconds Run waits with WaitForSeconds after the shadow settles and before hiding the
    /// banners, so this one follows scaled time.
    /// </summary>
    public float TimeOnPose = 3f;

    /// <summary>
    /// Zoom in and zoom out durations count real time, while TimeOnZoom is waited with
    /// WaitForSeconds and follows scaled time. ZoomAmount is the tk2dCamera ZoomFactor reached at
    /// full zoom.
    /// </summary>
    [Header("Times")]
    public float ZoomInDuration = 1.2f;
    public float ZoomOutDuration = 0.8f;
    public float TimeOnZoom = 0.8f;
    public float ZoomAmount = 8f;
    public float MiddleBgShowTime = 0.4f;
    /// <summary>
    /// Multiplies elapsed real time in both banner animations, so each takes 1 / ShowBGSpeed
    /// seconds; the default of 5 gives 0.2 s.
    /// </summary>
    public float ShowBGSpeed = 5f;





    [Header("Zoom Camera Settings")]
    //-----ZOOM STUFF-------

    /// <summary>
    /// Should play an special animation at zoom or not. If this option is off, it'll run during the move phase.
    /// </summary>
    public bool PlaySpecialAnimationOnZoom;

    /// <summary>
    /// Renders in place of the main camera during the zoom; Run first copies the main camera's
    /// ZoomFactor into it and puts it at the stage's middle-center anchor.
    /// </summary>
    public tk2dCamera ZoomCam;

    [Header("References")]
    //Where the zoom camera should go
    public Transform ZoomPos;
    /// <summary>
    /// Clip played on both banner animators when they are activated.
    /// </summary>
    public string IntroClip = "IntroA";

    [Header("UI")]
    //UI STUFF

    public bool ShowBgOnMove;

    /// <summary>
    /// Its x scale grows from 0 in AnimateShowBG and its alpha fades to 0 in AnimateHideBG.
    /// </summary>
    public tk2dSprite TransparentBG;
    public tk2dSpriteAnimator TopBG;
    public tk2dSpriteAnimator BottomBG;

    public tk2dTextMesh NameText;

    public GameObject Hud;

    /// <summary>
    /// Local y that both banners move to when shown and start from when hidden.
    /// </summary>
    float m_topAndBottomEndYPos = 120f;

    /// <summary>
    /// Banner local y values captured in Run just before the show animation; AnimateHideBG returns
    /// the banners to them, so they must be set before either coroutine runs.
    /// </summary>
    float m_topInitialPos, m_bottomInitialPos;

    [Header("Sounds")]
    //SOUNDS

    public AudioClip AlarmSound;
    public AudioClip OnShowSound;

    /// <summary>
    /// Added in Awake when none is assigned; plays OnShowSound once the copy reaches the middle.
    /// </summary>
    public AudioSource AudioPlayer;



    //Logics.
    //Logics.
    public Vector2 BossUIShadowFinalDistance = new Vector2(2f, -1f);
    public float ShowShadowSpeed = 2;
    //Logics.
    //Logics.

    bool _isPlayngAnimation;

    /// <summary>
    /// Selects which controller type Startbattle casts BossController to.
    /// </summary>
    public enum Bosses
    {
        SrRoberto,
        HardIzzy,
        Espirro,
        Jujurandir,
        CyberBruno,
        Boss,
    }


    /// <summary>
    /// Hides every piece of the show so nothing appears until Run turns it on, makes sure an
    /// AudioSource and an AudioSFX exist, and sets the name text to the Portuguese name when the
    /// current language is Portuguese and to the English name otherwise.
    /// </summary>
    void Awake()
    {
        //Game objects
        BossUI.gameObject.SetActive(false);
        BossUIShadow.gameObject.SetActive(false);
        BossUIShadow.transform.localPosition = Vector3.zero;
        TransparentBG.gameObject.SetActive(false);
        NameText.gameObject.SetActive(false);
        TopBG.gameObject.SetActive(false);
        BottomBG.gameObject.SetActive(false);
        BossController.gameObject.SetActive(false);
        Bosswave.SetActive(false);
        //

        if (AudioPlayer == null)
        {
            AudioPlayer = gameObject.AddComponent<AudioSource>();
        }

        var _as = GetComponent<AudioSFX>();
        if (_as == null)
        {
            _as = gameObject.AddComponent<AudioSFX>();
        }

        NameText.text = GalbeLor.Tools.Localization.LocalizationTool.CurrentLanguage== GalbeLor.Tools.Localization.Language.Portuguese? BossHUD.localizedName_BR:  BossHUD.localizedName_EN;
    }


    IEnumerator Run()
    {
        #region ANCHORING
        //Settings
        //The starting position
        Transform bossPos = BossUI.transform; ///parent transform
        // The copy starts exactly where the level boss stands, and Boss is then hidden so only the
        // copy shows.
        bossPos.position = Boss.transform.position;
        Boss.gameObject.SetActive(false);
        BossUI.gameObject.SetActive(true);


        yield return null;


        Hud.gameObject.SetActive(false);

        float total = 600;
        float timePassed = 0, lastRealtime = 0;


        // Starting horizontal gap to MiddlePosition; the move loop divides the remaining gap by it
        // to get a progress value that runs from 1 down toward 0.
        var distance = Mathf.Abs(MiddlePosition.position.x - bossPos.position.x);
        // When a start action is set, Run waits until AnimationEnd clears the flag through the
        // copy animator's AnimationCompleted event.
        if (!string.IsNullOrEmpty(StartSpecialAction))
        {
            BossUI.TryPlayAnimation(StartSpecialAction);
            _isPlayngAnimation = true;
            BossUI._animatedSprite.animation.AnimationCompleted += AnimationEnd;
            while (_isPlayngAnimation)
            {
                yield return null;
            }
        }

        var shadowAnimator = BossUIShadow.GetComponent<tk2dSpriteAnimator>();

        
        // With PlaySpecialAnimationOnZoom the special action plays through the zoom; otherwise the
        // copy idles during the zoom and the special action starts right after it.
        if (PlaySpecialAnimationOnZoom)
        {
            BossUI.TryPlayAnimation(SpecialAction);

            if (shadowAnimator!=null)
            {
                BossUIShadow.gameObject.SetActive(true);
                shadowAnimator.Play(SpecialAction);
            }
              
        }
        else
        {
            BossUI.TryPlayAnimation(Idle);
        }

        // The main camera's zoom factor and the middle-center anchor give the zoom camera its
        // starting zoom and position.
        var camController = Camera.main.GetComponent<CameraController>();
        var stageReferences = Camera.main.GetComponent<StageReferences>();
        var _main = Camera.main.gameObject;
        Camera mainCam = Camera.main;
        float mainCamZoom = mainCam.GetComponent<tk2dCamera>().ZoomFactor;
        ZoomCam.transform.position = stageReferences.anchor_middleCenter.transform.position;
        ZoomCam.ZoomFactor = mainCamZoom;
        Vector3 _initialPos = ZoomCam.transform.position;

        // The zoom camera is enabled one frame later, then the main camera is disabled so only the
        // zoom camera renders.
        yield return null;
        ZoomCam.gameObject.SetActive(true);
        _main.GetComponent<Camera>().enabled = false;

        #region Zoom Camera

        float time = 0;
      
        // Deltas of realtimeSinceStartup make the zoom ignore Time.timeScale. t can pass 1 on the
        // last frame, and Vector3.Lerp and Mathf.Lerp clamp it. Example: with ZoomInDuration 1.2,
        // after 0.6 s t is 0.5, so ZoomFactor is halfway between the main zoom and ZoomAmount.
        while (time < ZoomInDuration)
        {
            lastRealtime = Time.realtimeSinceStartup;
            yield return null;
            time += Time.realtimeSinceStartup - lastRealtime;
            var t = time / ZoomInDuration;
            Vector3 endPos = new Vector3(ZoomPos.position.x, ZoomPos.position.y, -100);
            ZoomCam.transform.position = Vector3.Lerp(_initialPos, endPos, t);
            ZoomCam.ZoomFactor = Mathf.Lerp(mainCamZoom,ZoomAmount, t);
        }

        yield return new WaitForSeconds(TimeOnZoom);

        time = 0;
        // The same real-time lerp in reverse, back to the start position and the main zoom.
        while (time < ZoomOutDuration)
        {
            lastRealtime = Time.realtimeSinceStartup;
            yield return null;
            time += Time.realtimeSinceStartup - lastRealtime;
            var t = time / ZoomOutDuration;
            Vector3 endPos = new Vector3(ZoomPos.position.x, ZoomPos.position.y, -100);
            ZoomCam.transform.position = Vector3.Lerp(endPos, _initialPos, t);
            ZoomCam.ZoomFactor = Mathf.Lerp(ZoomAmount, mainCamZoom , t);
        }
        // One more frame at the restored framing, then control goes back to the main camera.
        yield return null;
        ZoomCam.gameObject.SetActive(false);
        _main.GetComponent<Camera>().enabled = true;

#endregion

        if (!PlaySpecialAnimationOnZoom)
        {
            BossUI.TryPlayAnimation(SpecialAction);

            if (shadowAnimator != null)
            {
                BossUIShadow.gameObject.SetActive(true);
                shadowAnimator.Play(SpecialAction);
            }

        }


        // While the game is paused or a special is in action, the copy's animation and the
        // shadow's are paused once and the coroutine waits; afterward both resume only if the copy
        // was left paused.
        while (StageController.IsGamePaused || StageController.SpecialInAction)
        {
            if (!BossUI._animatedSprite.animation.Paused)
            {
                BossUI._animatedSprite.animation.Pause();

                if (shadowAnimator != null)
                {
                    shadowAnimator.Pause();
                }
                   
            }
            yield return null;
        }

        if (BossUI._animatedSprite.animation.Paused)
        {
            BossUI._animatedSprite.animation.Resume();

            if (shadowAnimator != null)
            {
                shadowAnimator.Resume();
            }
            


        }



        //Start the background and start it at low height.
        TopBG.gameObject.SetActive(true);
        // The banners start active at their scene heights, which are recorded next for both the
        // show and the hide animation.
        BottomBG.gameObject.SetActive(true);

        TopBG.Play(IntroClip);
        BottomBG.Play(IntroClip);

        TransparentBG.gameObject.SetActive(true);

        
        m_topInitialPos = TopBG.transform.localPosition.y;
        m_bottomInitialPos = BottomBG.transform.localPosition.y;

        // With ShowBgOnMove the banners animate alongside the move; otherwise they run after the
        // move and Run waits for them to finish.
        if (ShowBgOnMove)
        {
           


            StartCoroutine(AnimateShowBG());
        }
        #endregion

        #region BOSS MOVE
        // The loop ends once the copy is within 1 unit of MiddlePosition horizontally; MoveTowards
        // may also move it in y, but only x is checked.
        while (Mathf.Abs(MiddlePosition.position.x - bossPos.position.x) > 1)
        {
            lastRealtime = Time.realtimeSinceStartup;
            yield return null;

            timePassed += Time.realtimeSinceStartup - lastRealtime;
            var lerp = Mathf.Abs(MiddlePosition.position.x - bossPos.position.x) / (distance);
            float t = lerp;
            float ts = lerp;

            // Sine easing keeps the speed near StartSpeed for most of the trip. Example: halfway,
            // lerp is 0.5 and sin(0.25π) ≈ 0.707, so with the defaults the speed is 80 + 0.707 ×
            // 70 ≈ 129.5 units per real second.
            t =Mathf.Sin(t *(Mathf.PI*0.5f));

            t = t > 1 ? 1 : t;

            // Speed times this frame's real-time delta; MoveTowards does not overshoot
            // MiddlePosition.
            var step = Mathf.Lerp(EndSpeed, StartSpeed, t) * (Time.realtimeSinceStartup - lastRealtime);

            ts = ts * -1 + 1;
            if (timePassed >= DelayOnMove)
            {
                bossPos.position = Vector3.MoveTowards(bossPos.position, MiddlePosition.position, step);
            }

            // lastRealtime is reset at the top of each pass, so frames spent waiting here add
            // nothing to timePassed.
            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }

        }
        #endregion

        if (!ShowBgOnMove)
        {
            yield return StartCoroutine(AnimateShowBG());
        }

        // Played once without looping, and only when a clip is assigned.
        if (OnShowSound!=null)
        {
            AudioPlayer.loop = false;
            AudioPlayer.clip = OnShowSound;
            AudioPlayer.Play();
        }

        yield return new WaitForSeconds(.2f);

        NameText.gameObject.SetActive(true);

        BossUIShadow.gameObject.SetActive(true);
        timePassed =0;
        Vector2 bossShadowPos = Vector2.zero;

        // The loop runs for about one real second. Example: with ShowShadowSpeed 2, the shadow
        // reaches BossUIShadowFinalDistance after 0.5 s and Vector2.Lerp holds it there for the
        // rest.
        while (timePassed <1)
        {
            lastRealtime = Time.realtimeSinceStartup;
            yield return null;

            timePassed += Time.realtimeSinceStartup - lastRealtime;
            

            bossShadowPos = Vector2.Lerp(Vector2.zero, BossUIShadowFinalDistance, timePassed * ShowShadowSpeed);

            BossUIShadow.transform.localPosition = bossShadowPos;
            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }
        }

        //Wait
        yield return new WaitForSeconds(TimeOnPose);

        // The name text hides first, then Run waits for the banners to retract and deactivate.
        NameText.gameObject.SetActive(false);
        yield return StartCoroutine(AnimateHideBG());




        // The copy's final position goes back to the level boss before the battle controller is
        // swapped in.
        Boss.transform.position = bossPos.position;
        Boss.TryPlayAnimation(Idle);
        BossUI.TryPlayAnimation(Idle);
        BossUIShadow.gameObject.SetActive(false);

        Hud.gameObject.SetActive(true);
       
        //Start the boss battle and remove the Boss UI.
        Boss.gameObject.SetActive(false);
        BossUI.gameObject.SetActive(false);
        // The level boss and the copy both end inactive, and the battle controller object is
        // activated last.
        BossController.gameObject.SetActive(true);
    }


    /// <summary>
    /// Over 1 / ShowBGSpeed real seconds, widens the transparent strip's x scale from 0 to 55 at a
    /// y scale of 30 and moves both banners from the recorded heights to m_topAndBottomEndYPos.
    /// </summary>
    IEnumerator AnimateShowBG()
    {
        //Animate Bg 

        float transpFinalXSize = 55;
        float transpFinalYSize = 30;

        Vector3 transpScale = new Vector3(0, transpFinalYSize, 0);
        Vector3 topPos = TopBG.transform.localPosition;
        Vector3 bottomPos = BottomBG.transform.localPosition;

        float timePassed = 0;
        float lastRealtime = 0;



        // timePassed can pass 1 on the last frame; Mathf.Lerp clamps, so every value ends exactly
        // on its target.
        while (timePassed < 1)
        {
            lastRealtime = Time.realtimeSinceStartup;
            yield return null;

            timePassed += (Time.realtimeSinceStartup - lastRealtime) * ShowBGSpeed;

            transpScale.x = Mathf.Lerp(0, transpFinalXSize, timePassed);

            TransparentBG.scale = transpScale;

            topPos.y = Mathf.Lerp(m_topInitialPos, m_topAndBottomEndYPos, timePassed);

            bottomPos.y = Mathf.Lerp(m_bottomInitialPos, m_topAndBottomEndYPos, timePassed);

            TopBG.transform.localPosition = topPos;
            BottomBG.transform.localPosition = bottomPos;

            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }
        }
    }
    /// <summary>
    /// Reverses AnimateShowBG over the same duration: fades the strip's alpha from its current
    /// value to 0 and moves the banners back to the heights Run recorded, then deactivates all
    /// three objects.
    /// </summary>
    IEnumerator AnimateHideBG()
    {
        Vector3 topPos = TopBG.transform.localPosition;
        Vector3 bottomPos = BottomBG.transform.localPosition;

        float timePassed = 0;
        float lastRealtime = 0;
        float alpha = TransparentBG.color.a;

        float initialAlpha = TransparentBG.color.a;
        Color transpColor = TransparentBG.color;

        while (timePassed < 1)
        {
            lastRealtime = Time.realtimeSinceStartup;
            yield return null;

            timePassed += (Time.realtimeSinceStartup - lastRealtime)*ShowBGSpeed;


            alpha = Mathf.Lerp(initialAlpha, 0, timePassed);
            transpColor.a = alpha;

            TransparentBG.color = transpColor;

            // Starts from m_topAndBottomEndYPos, the height where AnimateShowBG leaves the
            // banners.
            topPos.y = Mathf.Lerp(m_topAndBottomEndYPos, m_topInitialPos, timePassed);

            bottomPos.y = Mathf.Lerp(m_topAndBottomEndYPos, m_bottomInitialPos, timePassed);

            TopBG.transform.localPosition = topPos;
            BottomBG.transform.localPosition = bottomPos;


            // Paused frames are left out of the timing because lastRealtime is reset on the next
            // pass.
            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }
        }

        TransparentBG.gameObject.SetActive(false);
        TopBG.gameObject.SetActive(false);
        BottomBG.gameObject.SetActive(false);
    }

    /// <summary>
    /// AnimationCompleted handler that ends Run's wait on StartSpecialAction, whatever clip has
    /// finished.
    /// </summary>
    void AnimationEnd(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        _isPlayngAnimation = false;
    }

    /// <summary>
    /// Casts BossController to the controller type matching BossType, calls its StartBattle, then
    /// shows the wave object. Each case casts to a different concrete type, so BossType and the
    /// assigned controller must agree.
    /// </summary>
    public void Startbattle()
    {
        switch (BossType)
        {
            case BossShowEvent.Bosses.SrRoberto:
                ((SrRobertoController)BossController).StartBattle();
                break;
            case Bosses.HardIzzy:
                ((HardIzzyController)BossController).StartBattle();
                break;
            case Bosses.Espirro:
                ((EspirroController)BossController).StartBattle();
                break;
            case Bosses.Jujurandir:
                ((JujurandirController)BossController).StartBattle();
                break;
            case Bosses.CyberBruno:
                ((CyberBrunoController)BossController).StartBattle();
                break;
            case Bosses.Boss:
                ((BossController)BossController).StartBattle();
                break;
            // Reached only for a BossType value outside the named members; the wave still
            // activates.
            default:
                break;
        }
        Bosswave.SetActive(true);
    }
}

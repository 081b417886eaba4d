/*
 * Shows a boss's localized name, a health bar and a face portrait for the PlayerController it
 * watches. Init picks the name by language, chooses the face sprite prefix from bossType, shows
 * frame 0 and subscribes OnEnemyHit to the controller's RECEIVE_HIT event. Each frame, Update
 * reads current and max life, clips and colors the bar, and picks a face frame by life level.
 * OnEnemyHit starts ShowHit, which shows frame 1 for 0.2 seconds while m_inAnimHit stops Update
 * from replacing it. Start calls Init only when playerController is already set, so a controller
 * assigned later needs its own Init call.
 */
using UnityEngine;
using System.Collections;
using GalbeLor.Tools.Localization;

public class BossHUD : MonoBehaviour {

    public enum BossType
    {
        SrRoberto,
        Harddy,
        Espirro,
        Jujurandir,
        Cybr1,
        Boss,
        BigBoss
    }

    public PlayerController playerController;

    public BossType bossType;
    public tk2dTextMesh characterName;
    public string localizedName_EN;
    public string localizedName_BR;
    public tk2dClippedSprite hpBar;
    public tk2dSprite faceSprite;

    public Color[] hpBarColors;

    private float curLife;
    private float maxLife;
    private string faceBaseName;
    private bool m_inAnimHit;

    void Start()
    {
        if (playerController != null)
        {
            Init();
        }
    }

    public void Init()
    {
        // Portuguese uses the BR string and every other language uses the EN string.
        characterName.text = LocalizationTool.CurrentLanguage == Language.Portuguese ? localizedName_BR : localizedName_EN;
        characterName.Commit();

        faceBaseName = string.Empty;
        switch (bossType)
        {
            case BossType.SrRoberto:
                faceBaseName = "Hud_SrRoberto/";
                break;
            case BossType.Harddy:
                faceBaseName = "Hud_HardIzzy/";
                break;
            case BossType.Espirro:
                faceBaseName = "Hud_Espirro/";
                break;
            case BossType.Jujurandir:
                faceBaseName = "Hud_Jujurandir/";
                break;
            case BossType.Cybr1:
                faceBaseName = "Hud_CyberBruno/";
                break;
            case BossType.Boss:
                faceBaseName = "Hud_MiniBoss/";
                break;
            case BossType.BigBoss:
                faceBaseName = "Hud_BigBoss/";
                break;
            // Reached only by values outside the declared enum members, and it uses the same
            // prefix as Boss.
            default:
                faceBaseName = "Hud_MiniBoss/";
                break;
        }

        // Face frames are the prefix plus a digit: 0 for high or mid life, 1 while a hit plays, 2
        // for low life and 3 at zero life.
        faceSprite.SetSprite(faceBaseName + "0");

        // This subscription is what lets a hit on the watched controller start the hit face.
        playerController.RECEIVE_HIT += OnEnemyHit;
    }

    void Update()
    {
        if (playerController == null)
        {
            return;
        }

        curLife = playerController.CurrentLife;
        maxLife = playerController.GetMaxLife();

        // The bar's width is the life fraction, so life 30 of 120 gives a width of 0.25. The clamp
        // keeps negative life at width 0 and keeps overflow at full width.
        hpBar.ClipRect = new Rect(0, 0, 1 * Mathf.Clamp(curLife, 0, maxLife) / maxLife, 1);

        // hpBarColors needs at least three entries, in the order HIGH, MID, LOW. Any other level
        // leaves the color unchanged.
        switch (playerController.GetCurrentLifeLevel())
        {
            case PlayerController.LIFE_LEVEL.HIGH:
                hpBar.color = hpBarColors[0];
                break;

            case PlayerController.LIFE_LEVEL.MID:
                hpBar.color = hpBarColors[1];
                break;

            case PlayerController.LIFE_LEVEL.LOW:
                hpBar.color = hpBarColors[2];
                break;
        }

        // While the hit animation runs, the face is not touched, so frame 1 stays visible for the
        // whole 0.2 seconds.
        if (!m_inAnimHit)
        {
            if (playerController.CurrentLife > 0)
            {
                switch (playerController.GetCurrentLifeLevel())
                {
                    case PlayerController.LIFE_LEVEL.HIGH:
                    case PlayerController.LIFE_LEVEL.MID:
                        faceSprite.SetSprite(faceBaseName + "0");
                        break;

                    case PlayerController.LIFE_LEVEL.LOW:
                        faceSprite.SetSprite(faceBaseName + "2");
                        break;
                }
            }
            else
            {
                faceSprite.SetSprite(faceBaseName + "3");
            }
        }
    }

    public void OnEnemyHit(PlayerController aPlayerController, PlayerController aEnemyController)
    {
        // Hits that arrive while the game is paused or a special is in action do not animate the
        // face.
        if (!StageController.IsGamePaused && !StageController.SpecialInAction)
        {
            // Unity does not start coroutines on an inactive GameObject, so the method returns
            // here instead.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            StartCoroutine(ShowHit());
        }
    }

    IEnumerator ShowHit()
    {
        // A hit that arrives during the animation is dropped and does not restart the timer.
        if (m_inAnimHit)
        {
            yield break;
        }

        m_inAnimHit = true;

        faceSprite.SetSprite(faceBaseName + "1");

        // WaitForSeconds uses scaled time, so a time scale of zero keeps frame 1 on screen.
        yield return new WaitForSeconds(0.2f);

        m_inAnimHit = false;
    }
}

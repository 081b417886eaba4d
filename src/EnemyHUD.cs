/*
 * Shows a temporary panel with the face, name and stacked health bars of the enemy character
 * involved in the latest hit. OnPlayerHit and OnEnemyHit activate the panel, reset a three-second
 * timer and call DisplayWith when the enemy changes. DisplayWith maps the character ID range to a
 * face sprite prefix and a palette, stores the controller and counts how many bars its max life
 * needs. Update splits current life into bars of baseHPBarFullValue, colors the top bar and the
 * bar below it, updates the face frame, then counts the timer down and hides the panel. ShowHit
 * keeps frame 1 up for about 0.2 seconds, and the countdown is paused while it runs.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyHUD : MonoBehaviour
{
    /// <summary>
    /// This is how many seconds the panel stays up after the latest hit event. It only counts down
    /// while no hit animation is running.
    /// </summary>
    private const float kTimeVisible = 3f;

    [Serializable]
    public class PalletList
    {
        public List<Texture2D> palletList;
    }

    public NormalPlayerController playerController;

    [Header("Labels")]
    public tk2dTextMesh characterName;
    [Header("Face")]
    public tk2dSprite faceSprite;
    public MaterialPropertyApplyPalette palletProp;
    /// <summary>
    /// The outer index follows the groups in DisplayWith, from 0 for IDs 50–54 to 9 for IDs
    /// 140–145. Each inner list must hold an entry for every bonusIndex its group can produce.
    /// </summary>
    public List<PalletList> facePallets;
    [Header("Bars")]
    public tk2dClippedSprite hpBar;
    public tk2dClippedSprite hpBarBelow;
    /// <summary>
    /// The amount of life shown by one full bar; later bars stack on top of it.
    /// </summary>
    public float baseHPBarFullValue;
    [Header("Bar Colors")]
    public Color[] hpBarColors;

    private float m_maxLife;
    private float m_maxSpecial;
    private int numOfBars;
    private int curBarIdx;
    private float curLife;
    private float curLifeReal;

    private bool m_isShowing;
    private float m_remainingDisplayTime;
    private string faceBaseName;
    private bool m_inAnimHit;

    /// <summary>
    /// Set once in Start. DisplayWith compares it with LevelEX1 to choose the palette.
    /// </summary>
    private GameState.Level m_levelBonus;

    void Start()
    {
        m_levelBonus = Utils.IsPlayingInBonusLevel();
    }

    void Update()
    {
        // With no enemy assigned, the panel hides itself.
        if (playerController == null)
        {
            gameObject.SetActive(false);
            return;
        }

        curLifeReal = playerController.CurrentLife;
        // With a bar value of 100 and life of 250, curBarIdx is 2 and curLife is 50. The top bar
        // uses color 2, the bar below uses color 1, and the top bar is clipped to half width.
        curBarIdx = (int)(curLifeReal / baseHPBarFullValue);
        curLife = (playerController.CurrentLife % baseHPBarFullValue);

        // Life below one bar's worth shows a single bar with the first color and nothing
        // underneath.
        if (curBarIdx <= 0)
        {
            hpBar.color = hpBarColors[0];
            hpBarBelow.gameObject.SetActive(false);
        }
        else if (curBarIdx == numOfBars)
        {
            hpBar.color = hpBarColors[Mathf.Min(curBarIdx, hpBarColors.Length) - 1];
            hpBarBelow.color = hpBarColors[Mathf.Min(curBarIdx, hpBarColors.Length) - 1];
            hpBarBelow.gameObject.SetActive(true);
        }
        else
        {
            // When there are more bars than colors, the top bar uses the last color and the bar
            // below uses the one before it. curLife is forced to a full bar, so the top bar draws
            // at full width.
            if (curBarIdx >= hpBarColors.Length)
            {
                hpBar.color = hpBarColors[hpBarColors.Length - 1];
                hpBarBelow.color = hpBarColors[hpBarColors.Length - 2];
                hpBarBelow.gameObject.SetActive(true);
                hpBar.ClipRect = new Rect(0, 0, 1, 1);
                curLife = baseHPBarFullValue;
            }
            else
            {
                hpBar.color = hpBarColors[curBarIdx];
                hpBarBelow.color = hpBarColors[curBarIdx - 1];
                hpBarBelow.gameObject.SetActive(true);
            }
        }
        hpBar.ClipRect = new Rect(0, 0, 1 * Mathf.Clamp(curLife, 0, baseHPBarFullValue) / baseHPBarFullValue, 1);

        // The face update and the visibility countdown both pause while a hit animation is
        // running.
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

            m_remainingDisplayTime -= Time.deltaTime;
            if (m_remainingDisplayTime < 0)
            {
                m_inAnimHit = false;
                gameObject.SetActive(false);
            }
        }
    }

    public void DisplayWith(NormalPlayerController aEnemyController)
    {
        // An unknown character leaves the panel showing whatever it showed before.
        PlayableCharacter playerCharacter = PlayableCharacterList.GetCharacter(aEnemyController.i_characterID);

        if (playerCharacter == null)
        {
            return;
        }

        characterName.text = playerCharacter.characterName;
        characterName.Commit();

        // At LevelEX1 or later, bonusIndex stays 0, so every ID in a group uses the group's first
        // palette. Before that, it is the offset within the group, so ID 53 selects palette 3.
        int bonusIndex = 0;

        switch (aEnemyController.i_characterID)
        {
            // IDs come in blocks of ten, and each block maps to one face prefix and one entry of
            // facePallets.
            case 50:
            case 51:
            case 52:
            case 53:
            case 54:
                faceBaseName = "Hud_Sujinho/";
                if(m_levelBonus < GameState.Level.LevelEX1)
                {
                    bonusIndex = aEnemyController.i_characterID - 50;
                }
                palletProp.ApplyPallete(facePallets[0].palletList[bonusIndex]);
                break;

            case 60:
            case 61:
            case 62:
            case 63:
            case 64:
                faceBaseName = "Hud_Sapo/";
                if (m_levelBonus < GameState.Level.LevelEX1)
                {
                    bonusIndex = aEnemyController.i_characterID - 60;
                }
                palletProp.ApplyPallete(facePallets[1].palletList[bonusIndex]);
                break;

            case 70:
            case 71:
            case 72:
            case 73:
            case 74:
                faceBaseName = "Hud_Allejo/";
                if (m_levelBonus < GameState.Level.LevelEX1)
                {
                    bonusIndex = aEnemyController.i_characterID - 70;
                }
                palletProp.ApplyPallete(facePallets[2].palletList[bonusIndex]);
                break;

            case 80:
            case 81:
            case 82:
            case 83:
            case 84:
                faceBaseName = "Hud_Tetinha/";
                if (m_levelBonus < GameState.Level.LevelEX1)
                {
                    bonusIndex = aEnemyController.i_characterID - 80;
                }
                palletProp.ApplyPallete(facePallets[3].palletList[bonusIndex]);
                break;

            case 90:
            case 91:
            case 92:
            case 93:
            case 94:
                faceBaseName = "Hud_Punk/";
                if (m_levelBonus < GameState.Level.LevelEX1)
                {
                    bonusIndex = aEnemyController.i_characterID - 90;
                }
                palletProp.ApplyPallete(facePallets[4].palletList[bonusIndex]);
                break;

            case 100:
            case 101:
            case 102:
            case 103:
            case 104:
                faceBaseName = "Hud_Tigre/";
                if (m_levelBonus < GameState.Level.LevelEX1)
                {
                    bonusIndex = aEnemyController.i_characterID - 100;
                }
                palletProp.ApplyPallete(facePallets[5].palletList[bonusIndex]);
                break;

            case 110:
            case 111:
            case 112:
            case 113:
            case 114:
                faceBaseName = "Hud_Alice/";
                if (m_levelBonus < GameState.Level.LevelEX1)
                {
                    bonusIndex = aEnemyController.i_characterID - 110;
                }
                palletProp.ApplyPallete(facePallets[6].palletList[bonusIndex]);
                break;

            // This group and the 140 group hold six IDs, so their palette lists need six entries.
            case 120:
            case 121:
            case 122:
            case 123:
            case 124:
            case 125:
                faceBaseName = "Hud_DonaGraca/";
                if (m_levelBonus < GameState.Level.LevelEX1)
                {
                    bonusIndex = aEnemyController.i_characterID - 120;
                }
                palletProp.ApplyPallete(facePallets[7].palletList[bonusIndex]);
                break;
			
			case 130:
            case 131:
            case 132:
            case 133:
            case 134:
			    faceBaseName = "Hud_Boxeador/";
                if (m_levelBonus < GameState.Level.LevelEX1)
                {
                    bonusIndex = aEnemyController.i_characterID - 130;
                }
                palletProp.ApplyPallete(facePallets[8].palletList[bonusIndex]);
                break;
            case 140:
            case 141:
            case 142:
            case 143:
            case 144:
            case 145:
			    faceBaseName = "Hud_Sadiv/";
                if (m_levelBonus < GameState.Level.LevelEX1)
                {
                    bonusIndex = aEnemyController.i_characterID - 140;
                }
                palletProp.ApplyPallete(facePallets[9].palletList[bonusIndex]);
                break;
            // Any ID outside these ranges returns before playerController is replaced, so the
            // previous enemy stays displayed.
            default:
                return;
        }
        
        // The controller is assigned only after a face matched, so Update never runs with a stale
        // faceBaseName for a new enemy.
        playerController = aEnemyController;
        faceSprite.SetSprite(faceBaseName + "0");

        m_maxLife = playerController.GetMaxLife();
        m_maxSpecial = playerController.GetMaxSpecial();

        // This rounds up: a max life of 250 with a bar value of 100 gives 2, plus 1 for the
        // remainder of 50, so 3 bars.
        numOfBars = (int)(m_maxLife / baseHPBarFullValue);
        if (m_maxLife % baseHPBarFullValue > 0)
        {
            numOfBars++;
        }
    }

    public void OnPlayerHit(PlayerController aPlayerController, PlayerController aEnemyController)
    {
        if (aEnemyController == null)
        {
            return;
        }

        if (!(aEnemyController is NormalPlayerController))
        {
            return;
        }

        NormalPlayerController tempCont = (NormalPlayerController)aEnemyController;
        // IDs below 50 are ignored, so only characters in the enemy ID ranges open this panel.
        if (tempCont.i_characterID < 50)
        {
            return;
        }

        // The panel is re-enabled on every qualifying hit, and Update disables it again when the
        // timer runs out.
        gameObject.SetActive(true);

        m_remainingDisplayTime = kTimeVisible;

        // DisplayWith runs only when the enemy changes, so the name, face and palette are not set
        // again on every hit.
        if (playerController != aEnemyController)
        {
            DisplayWith(tempCont);
        }
    }

    public void OnEnemyHit(PlayerController aPlayerController, PlayerController aEnemyController)
    {
        if (aEnemyController == null)
        {
            return;
        }

        if (!(aEnemyController is NormalPlayerController))
        {
            return;
        }

        NormalPlayerController tempCont = (NormalPlayerController)aEnemyController;
        // Only this path rejects IDs above 6660; OnPlayerHit checks only the lower bound.
        if (tempCont.i_characterID < 50 || tempCont.i_characterID > 6660)
        {
            return;
        }

        gameObject.SetActive(true);

        m_remainingDisplayTime = kTimeVisible;

        if (playerController != aEnemyController)
        {
            DisplayWith(tempCont);
        }

        // Only this event plays the hit face; OnPlayerHit only shows and refreshes the panel.
        StartCoroutine(ShowHit());
    }

    IEnumerator ShowHit()
    {
        // An overlapping hit is ignored instead of restarting the 0.2-second window.
        if (m_inAnimHit)
        {
            yield break;
        }

        m_inAnimHit = true;

        float waitTime = 0.2f;

        // The loop counts down 0.2 seconds using per-frame deltaTime, sets frame 1 every frame,
        // and leaves early if the flag is cleared.
        while (waitTime > 0)
        {
            if (!m_inAnimHit)
            {
                yield break;
            }

            faceSprite.SetSprite(faceBaseName + "1");

            waitTime -= Time.deltaTime;

            yield return null;
        }

        m_inAnimHit = false;
    }
}

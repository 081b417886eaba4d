/*
 * Holds a list of combos and a level index that picks the active one, plus finisher and unlock
 * flags that both start true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ComboList : MonoBehaviour 
{
    public string str_comboName;
    public bool b_finisherPunch;
    public bool b_comboUnlocked;

    public int i_currentComboLevel;

    public List<Combo> comboList;

    /// <summary>
    /// Seeds one default Combo, so a fresh list already returns a combo from GetCurrentValidCombo.
    /// </summary>
    public ComboList()
    {

        this.b_finisherPunch = true;
        this.b_comboUnlocked = true;

        List<Combo> lComboList = new List<Combo>();

        lComboList.Add(new Combo());

        this.comboList = lComboList;

    }

    /// <summary>
    /// Returns null for a null or empty list and clamps levels past the end to the last combo: with
    /// 3 combos, level 5 returns comboList[2].
    /// </summary>
    public Combo GetCurrentValidCombo()
    {
        if (this.comboList == null)
        {
            return null;
        }

        if (this.comboList.Count == 0)
        {
            return null;
        }

        if (this.i_currentComboLevel >= this.comboList.Count)
        {
            return this.comboList[this.comboList.Count - 1];
        }
        else
        {
            return this.comboList[this.i_currentComboLevel];
        }
    }

    public bool FinisherWithPunch()
    {
        return this.b_finisherPunch;
    }

    public bool GetComboUnlocked()
    {
        return this.b_comboUnlocked;
    }

    public void UnlockCombo()
    {
        this.b_comboUnlocked = true;
    }

    public void ComboLevelUp()
    {
        // Unbounded increment; reads past the end are clamped by GetCurrentValidCombo.
        this.i_currentComboLevel++;
    }

    public void ComboForceLevel(int level)
    {
        this.i_currentComboLevel = level;
    }
}

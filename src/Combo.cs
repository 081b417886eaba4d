/*
 * Serializable combo record: an id, a display name, an enable flag and attacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class Combo
{
    public int comboId;
    public string comboName = "Combo";
    public bool enable = true;

    public List<AttackInfo> attackList = new List<AttackInfo>();
}

/*
 * Calls RefreshString on every non-null LocalizedText_tk2d in list, so a language change reaches
 * all registered labels; null entries are skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using GalbeLor.Tools.Localization;

public class RefreshLocalizedStrings : MonoBehaviour
{
    public List<LocalizedText_tk2d> list;
    
    
    public void ForceRefresh()
    {
        for (int i = 0; i < list.Count; i++)
        {
            if(list[i] != null)
                list[i].RefreshString();
        }
    }
}

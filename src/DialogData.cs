/*
 * Stores a level's dialog script as an asset: scenes, each with four conditions, each a list of
 * DialogInfo entries. DialogBox reads a condition by active player count minus one, groups its
 * entries by id and chooses among them by character mask. Editing helpers add, copy, sort and
 * remove entries, and FixAllIds resolves every entry's localization name to a numeric referenceID.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class DialogData : ScriptableObject
{
    [Flags]
    public enum Players
    {
        Juras = 0x0001,
        Izzy = 0x0002,
        Bruno = 0x0004,
        Evandro = 0x0008,
        Sadiv66 = 0x0010,
        Hannah = 0x0020,
        Bebba = 0x0040,
        Renata = 0x0080,
        Dri = 0x0100,
        Daniel = 0x0200,
        Miguel = 0x0400,
        /// <summary>
        /// Null shares its bits with Juras and Miguel (0x0001 | 0x0400), so a mask matches it only
        /// when both are set.
        /// </summary>
        Null = 0x0401
    }

    [Serializable]
    public class Scene
    {
        public bool isEnabled;
        public string description;
        public int id;

        [Space]
        public Condition[] conditions;

        public Scene()
        {
            // Four conditions, one for each count of active players from one to four.
            conditions = new Condition[] { new Condition(), new Condition(), new Condition(), new Condition() };
        }

        public void CopyDown(int copyTo)
        {
            // The last condition has no next slot, so copying from it does nothing.
            if (copyTo >= conditions.Length - 1) return;

            // Replaces the next condition with a copy of this one's entries; the copy's isEnabled
            // is left false.
            conditions[copyTo + 1] = new Condition(conditions[copyTo]);
        }
    }

    [Serializable]
    public class Condition
    {
        public bool isEnabled;
        public List<DialogInfo> dialogs;

        public Condition()
        {
            dialogs = new List<DialogInfo>();
        }

        public Condition(Condition condition)
        {
            dialogs = new List<DialogInfo>();

            for (int i = 0; i < condition.dialogs.Count; i++)
            {
                // Copies every field except charactersInMask, which DialogBox rebuilds when it
                // reads the entry.
                dialogs.Add(new DialogInfo(condition.dialogs[i].description, condition.dialogs[i].referenceID, condition.dialogs[i].referenceName, condition.dialogs[i].id, condition.dialogs[i].charId, condition.dialogs[i].charIds, condition.dialogs[i].type, condition.dialogs[i].playerId, condition.dialogs[i].forceIfCharacterPresent));
            }
        }

        public void Sort()
        {
            // Orders entries by type, ascending; List.Sort is not stable, so entries of equal type
            // may change order.
            dialogs.Sort((a, b) => a.type.CompareTo(b.type));
        }

        public void AddDialog()
        {
            dialogs.Add(new DialogInfo());
        }

        public void AddDialog(DialogInfo p_source)
        {
            dialogs.Add(new DialogInfo(p_source.description, p_source.referenceID, p_source.referenceName, p_source.id, p_source.charId, p_source.charIds, p_source.type, p_source.playerId, p_source.forceIfCharacterPresent));
        }

        public DialogInfo AddDialogReturn()
        {
            DialogInfo tempDialogInfo = new DialogInfo();
            dialogs.Add(tempDialogInfo);
            return tempDialogInfo;
        }

        public void RemoveDialog(int index)
        {
            dialogs.RemoveAt(index);
        }
    }

    [Serializable]
    public class DialogInfo
    {
        public string description;
        [Space]
        public int referenceID = -1;
        public string referenceName;
        public int id;
        public int charId;
        /// <summary>
        /// Bit mask of Players; an entry with 0 is the fallback DialogBox takes when no other entry
        /// matches.
        /// </summary>
        public int charIds;
        public int type;
        public int playerId;
        public bool forceIfCharacterPresent;

        /// <summary>
        /// Filled by DialogBox from charIds at run time.
        /// </summary>
        public List<int> charactersInMask;

        public DialogInfo()
        {
        }

        public DialogInfo(string description, int referenceID, string referenceName, int id, int charId, int charIds, int type, int playerId, bool forceIfCharacterPresent)
        {
            this.description = description;
            this.referenceID = referenceID;
            this.referenceName = referenceName;
            this.id = id;
            this.charId = charId;
            this.charIds = charIds;
            this.type = type;
            this.playerId = playerId;
            this.forceIfCharacterPresent = forceIfCharacterPresent;
        }

        public void FixID()
        {
            // Enum.GetNames orders names by value, so referenceID becomes the name's position in
            // that order. It stays -1 when referenceName is not found.
            string[] AllIDs = Enum.GetNames(typeof(LocalizedTextID));

            referenceID = -1;

            for (int i = 0; i < AllIDs.Length; i++)
            {
                if (referenceName == AllIDs[i])
                {
                    referenceID = i;
                    break;
                }
            }
        }
    }

    public List<Scene> Scenes;

    public void FixAllIds()
    {
        for (int i = 0, i2 = Scenes.Count; i < i2; i++)
        {
            for (int j = 0, j2 = Scenes[i].conditions.Length; j < j2; j++)
            {
                for (int k = 0, k2 = Scenes[i].conditions[j].dialogs.Count; k < k2; k++)
                {
                    Scenes[i].conditions[j].dialogs[k].FixID();
                }
            }
        }
    }

    public void AddScene()
    {
        Scenes.Add(new Scene());
    }

    public void RemoveScene(int index)
    {
        Scenes.RemoveAt(index);
    }
}

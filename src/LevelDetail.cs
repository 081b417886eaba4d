/*
 * Holds per-stage level-select data: unlock flag, index, scene name, sprites, and direction
 * neighbours.
 */
using UnityEngine;

public class LevelDetail : MonoBehaviour {
    public bool isUnlocked;
    public int idx;
    public string sceneToLoad;

    public tk2dSprite[] levelSprites;

    public LevelDetail[] upRedirect;
    public LevelDetail[] downRedirect;
    public LevelDetail[] leftRedirect;
    public LevelDetail[] rightRedirect;
}

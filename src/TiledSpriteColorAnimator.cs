/*
 * Copies AnimatedColor every frame onto whichever tk2d sprites are assigned, so an animation that
 * drives this field also recolors them.
 */
using UnityEngine;

public class TiledSpriteColorAnimator : MonoBehaviour
{
    public Color AnimatedColor;
    public tk2dTiledSprite ColorToSync;
    public tk2dSprite ColorToSyncA;

    private void Update()
    {
        if (ColorToSync != null)
        {
            ColorToSync.color = AnimatedColor;
        }

        if (ColorToSyncA != null)
        {
            ColorToSyncA.color = AnimatedColor;
        }
    }
}

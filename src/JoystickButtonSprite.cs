/*
 * Sets the target sprite once in Awake from the runtime platform: PS4, PS3 and PSP2 get the
 * DualShock sprite name, Xbox One gets its own, and every other platform gets the generic one.
 */
using UnityEngine;

public class JoystickButtonSprite : MonoBehaviour {

    public tk2dSprite targetSprite;

    public string buttonXBox360;
    public string buttonXBoxOne;
    public string buttonDualShock;
    public string buttonGeneric;

    void Awake () {
        if (Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.PSP2 || Application.platform == RuntimePlatform.PS3) {
            targetSprite.SetSprite (buttonDualShock);
        } else if (Application.platform == RuntimePlatform.XboxOne) {
            targetSprite.SetSprite (buttonXBoxOne);
        } else {
            targetSprite.SetSprite (buttonGeneric);
        }
    }
}

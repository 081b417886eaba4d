/*
 * Swaps a Light's cookie texture every frame, picking it from elapsed game time and
 * framesPerSecond.
 */
using UnityEngine;

public class AnimatedLightCookie : MonoBehaviour
{
    
    public Texture[] CookieFrames;
    private Light myLight;
    public float framesPerSecond = 10;
    void Awake()
    {
        myLight = GetComponent<Light>();
    }
    void Update()
    {
        int animationStep = (int)(Time.time * framesPerSecond);
        // For example, step 23 over 4 frames shows frame 3.
        animationStep = animationStep % CookieFrames.Length;
        
        myLight.cookie = CookieFrames[animationStep];
    }
}

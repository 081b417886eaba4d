// Stand-in for Amplify Color's AmplifyColorEffect (a colour-grading camera effect): a
// MonoBehaviour that only holds its BlendAmount (0 = no grading, 1 = full grading). Nothing is drawn.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    /// <summary>How far the grading is blended in; the game fades it from 0 to 1.</summary>
    public float BlendAmount = 0f;
}

/*
 * Holds inspector-assigned references to a stage's camera, two effect objects and three camera
 * anchors, with no behaviour.
 */
using UnityEngine;

public class StageReferences : MonoBehaviour
{
	public tk2dCamera camera_stageCamera;
	public GameObject go_gbEffect;
	public AmplifyColorEffect amplifyC_pbEffect;
	public tk2dCameraAnchor anchor_lowerLeft;
	public tk2dCameraAnchor anchor_upperRight;
	public tk2dCameraAnchor anchor_middleCenter;
}

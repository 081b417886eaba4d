/*
 * Waits until this object has moved into the stage band measured from the main camera's
 * StageReferences anchors. After waitTimeBeforeDispatch it then either activates eventReceiver or
 * sends it Interact, just once.
 */
using UnityEngine;
using System.Collections;

public class VisibleInFrustum : MonoBehaviour {

	public GameObject eventReceiver;
	public float waitTimeBeforeDispatch;
	public bool TurnOnReceiver;

	void Start () {
		StartCoroutine(CheckVisibleInFrustum());
	}
	
	IEnumerator CheckVisibleInFrustum()
	{
		Camera cam = Camera.main;

		StageReferences stageReferences = cam.GetComponent<StageReferences>();
		Transform stageTransform =  stageReferences.anchor_upperRight.transform;
		Transform stageLowerPosition = stageReferences.anchor_lowerLeft.transform;

		while(true)
		{
			yield return null;
            
			// Only x is tested: with lowerLeft at 0 and upperRight at 400, x 30 keeps waiting and
			// x 100 ends the loop.
			if(stageTransform.position.x > this.transform.position.x)
			{
				if((this.transform.position.x) < (stageTransform.position.x + 50) )
				{
					if((stageLowerPosition.position.x + 50 ) < this.transform.position.x)
					{
						break;
					}
				}
			}
			
		}
		yield return new WaitForSeconds(waitTimeBeforeDispatch);

		if(TurnOnReceiver)
		{
			eventReceiver.SetActive(true);
		}
		else
		{
			eventReceiver.SendMessage("Interact");
		}
	}
}

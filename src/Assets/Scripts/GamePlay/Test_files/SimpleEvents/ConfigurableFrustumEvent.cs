/*
 * Picks one of three stage anchors from the main camera's StageReferences, then polls once per
 * frame until that anchor's x is greater than this object's x. It then waits the inherited
 * waitTimeBeforeDispatch and sends Message to the inherited eventReceiver, once per Start.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.GamePlay.Test_files.SimpleEvents
{
	internal class ConfigurableFrustumEvent : VisibleInFrustum
	{
		private Transform _stageTransform;

		public enum Anchor
		{
			anchor_lowerLeft,
			anchor_upperRight,
			anchor_middleCenter
		}

		public string Message = "Interact";

		public Anchor ActivationPoint = Anchor.anchor_upperRight;

		private void Start()
		{
			Camera main = Camera.main;
			StageReferences component = main.GetComponent<StageReferences>();
			switch (ActivationPoint)
			{
			case Anchor.anchor_lowerLeft:
				_stageTransform = component.anchor_lowerLeft.transform;
				break;
			case Anchor.anchor_upperRight:
				_stageTransform = component.anchor_upperRight.transform;
				break;
			case Anchor.anchor_middleCenter:
				_stageTransform = component.anchor_middleCenter.transform;
				break;
			default:
				_stageTransform = component.anchor_upperRight.transform;
				break;
			}
			StartCoroutine(CheckVisibleInFrustum());
		}

		private IEnumerator CheckVisibleInFrustum()
		{
			while (true)
			{
				yield return null;
				// The first check happens one frame after Start because of the yield above. The
				// loop exits as soon as the chosen anchor has moved to the right of this object.
				if (_stageTransform.position.x > base.transform.position.x && base.transform.position.x < _stageTransform.position.x + 50f)
				{
					break;
				}
			}
			yield return new WaitForSeconds(waitTimeBeforeDispatch);
			eventReceiver.SendMessage(Message);
		}
	}
}

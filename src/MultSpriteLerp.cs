/*
 * Fades lists of tk2d sprites by alpha as a progress value t grows from 0 to 1, so that the
 * sprites fade out one after another in index order; subclasses supply t. Start caches the main
 * camera's center anchor from StageReferences for subclasses to read. Sky sprites, cloud sprites
 * and, when enabled, cloud groups all use the same per-index formula.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


public class MultSpriteLerp : MonoBehaviour
{
	[Serializable]
	public class CloudGroup
	{
		public string description;
		public List<tk2dSprite> Sprites;
	}

	public List<tk2dSprite> SkySprites;
	public List<tk2dSprite> CloudsSprites;

	public bool UseCloudGroup;
	public List<CloudGroup> CloudGroupSprites = new List<CloudGroup>()
	{
		new CloudGroup { description = "Time of Day 1" },
		new CloudGroup { description = "Time of Day 2" },
		new CloudGroup { description = "Time of Day 3" }
	};


	public Transform LimitIni;
	public Transform LimitEnd;

	protected bool _hasFinished;
	protected float _lastT;
	protected Transform _centerCameraPosition;

	private void Start()
	{
		StageReferences stageReference = Camera.main.GetComponent<StageReferences>();
		_centerCameraPosition = stageReference.anchor_middleCenter.transform;
	}

	protected void Interpolate(float t)
	{
		// Progress only moves forward: a t below the last one is ignored, and since _lastT starts
		// at 0, a negative t is ignored too.
		if (_lastT > t)
			return;

		_lastT = t;

		if (UseCloudGroup)
		{
			// A group's index sets one alpha, which is shared by all of that group's sprites.
			for (int i = 1, count = CloudGroupSprites.Count; i <= count; ++i)
				for (int j = 0, j_count = CloudGroupSprites[i - 1].Sprites.Count; j < j_count; ++j)

				{
					float lerpMax = (float)i / (float)count;
					// This reduces to i - t * count, clamped to 0..1. With 3 sprites and t = 0.5,
					// sprite 1 gets 0, sprite 2 gets 0.5 and sprite 3 gets 1, so sprite i fades
					// out between t = (i-1)/count and t = i/count.
					float lerp = ((lerpMax - t) * (1f / lerpMax) * (i));
					lerp = (lerp > 1) ? 1 : (lerp < 0) ? 0 : lerp;
					Color tempCloudColor = CloudGroupSprites[i - 1].Sprites[j].color;
					tempCloudColor.a = lerp;
					CloudGroupSprites[i - 1].Sprites[j].color = tempCloudColor;
				}
		}


		// When the lengths match, one loop updates sky and cloud pairs; otherwise each list gets
		// its own loop with the same formula.
		if (SkySprites.Count == CloudsSprites.Count)
		{
			for (int i = 1, count = SkySprites.Count; i <= count; ++i)
			{
				float lerpMax = (float)i / (float)count;
				float lerp = ((lerpMax - t) * (1f / lerpMax) * (i));
				lerp = (lerp > 1) ? 1 : (lerp < 0) ? 0 : lerp;

				Color tempSkyColor = SkySprites[i - 1].color;
				tempSkyColor.a = lerp;
				SkySprites[i - 1].color = tempSkyColor;

				tempSkyColor = CloudsSprites[i - 1].color;
				tempSkyColor.a = lerp;
				CloudsSprites[i - 1].color = tempSkyColor;
			}
		}
		else
		{
			for (int i = 1, count = SkySprites.Count; i <= count; ++i)
			{
				float lerpMax = (float)i / (float)count;
				float lerp = ((lerpMax - t) * (1f / lerpMax) * (i));
				lerp = (lerp > 1) ? 1 : (lerp < 0) ? 0 : lerp;

				Color tempSkyColor = SkySprites[i - 1].color;
				tempSkyColor.a = lerp;
				SkySprites[i - 1].color = tempSkyColor;
			}

			for (int i = 1, count = CloudsSprites.Count; i <= count; ++i)
			{
				float lerpMax = (float)i / (float)count;
				float lerp = ((lerpMax - t) * (1f / lerpMax) * (i));
				lerp = (lerp > 1) ? 1 : (lerp < 0) ? 0 : lerp;

				Color tempCloudColor = CloudsSprites[i - 1].color;
				tempCloudColor.a = lerp;
				CloudsSprites[i - 1].color = tempCloudColor;
			}
		}
	}
}

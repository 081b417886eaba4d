/*
 * Loads a loading-screen texture from the LoadingImages resources folder by index. Resources.Load
 * returns null when no asset matches.
 */
using UnityEngine;

public class LoadingArtList : MonoBehaviour
{
	public string[] imagePath;

	public Texture2D LoadImageAt(int i)
	{
		return Resources.Load<Texture2D>("LoadingImages/" + imagePath[i]);
	}
}

/*
 * Sets the renderer's material shader once at start, then in each LateUpdate while a texture is
 * set, reapplies the shader and a property block carrying that texture as _MainTex.
 */
using UnityEngine;

public class ChangeMaterialShader : MonoBehaviour {
	public Texture2D newTexture;
	private MeshRenderer mesh;
	private MaterialPropertyBlock properties;
	public Shader newShader;

	// Use this for initialization
	void Start () {
		mesh = GetComponent<MeshRenderer> ();
		mesh.material.shader = newShader;
		if (newTexture != null) {
			ApplyPallete(newTexture);
		}
	}

	void LateUpdate()
	{
		if (newTexture != null) 
		{
					mesh.material.shader = newShader;
					mesh.SetPropertyBlock(properties);
		}
	}

	public void ApplyPallete(Texture2D aNewTexture)
	{
		newTexture = aNewTexture;
		int newTextureId = Shader.PropertyToID("_MainTex");
		// A new block on each call drops any values set earlier.
		properties = new MaterialPropertyBlock();
		properties.SetTexture(newTextureId, newTexture);
	}
}

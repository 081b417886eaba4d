/*
 * Sends a palette texture to the renderer's _Palette shader property through a property block that
 * is reapplied each LateUpdate while a palette is set. A component flagged destroyable removes
 * itself when the level value exceeds 5.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class MaterialPropertyApplyPalette : MonoBehaviour
{
    public Texture2D palette;
    public bool isDestroyable;
    private MeshRenderer mesh;
    private MaterialPropertyBlock properties;
    private int _Palette_ID;
    
       void Awake()
       {
        GameState.Level levelOrder = Utils.IsPlayingInBonusLevel();
        bool notOnCorrectLevel = (int)levelOrder > 5;
        if (isDestroyable && notOnCorrectLevel)
        {
        Destroy(this);
        }

        // The ID and block are created in Awake so that ApplyPallete can run before Start.
        _Palette_ID = Shader.PropertyToID("_Palette");
        properties = new MaterialPropertyBlock();
       }
       
       // Use this for initialization
	void Start ()
    {
        if (palette != null)
        {
            ApplyPallete(palette);
        }

        mesh = GetComponent<MeshRenderer>();
	}
	void LateUpdate()
    {
        if (palette != null)
        {
            mesh.SetPropertyBlock(properties);
        }
    }

    public void ApplyPallete(Texture2D aPallete)
    {
        // Clearing first leaves only the new palette in the block.
        properties.Clear();
        palette = aPallete;
        properties.SetTexture(_Palette_ID, palette);
    }
}

#define REUSABLE_PMOD

using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
public class MaterialPropertyApplyMultiPalettes : MonoBehaviour
{
    public Texture2D[] palettes;
    public bool isDestroyable;
    private MeshRenderer mesh;
    private MaterialPropertyBlock properties;
    private int _paletteId;
    private int _materialIdx = -1;
    private tk2dSprite sprite;

#if REUSABLE_PMOD
       void Awake()
       {
        GameState.Level levelOrder = Utils.IsPlayingInBonusLevel();
        bool notOnCorrectLevel = (int)levelOrder > 5;
        if (isDestroyable && notOnCorrectLevel)
        {
        Destroy(this);
        }
       }
#endif
    private void Start()
    {
        sprite = this.GetComponent<tk2dSprite>();
        mesh = GetComponent<MeshRenderer>();
        properties = new MaterialPropertyBlock();
        _paletteId = Shader.PropertyToID("_Palette");
    }
    void LateUpdate()
    {
        if (_materialIdx != sprite.Collection.spriteDefinitions[sprite.spriteId].materialId)
        {
            _materialIdx = sprite.Collection.spriteDefinitions[sprite.spriteId].materialId;
            properties.SetTexture(_paletteId, palettes[_materialIdx]);
            mesh.SetPropertyBlock(properties);
        }
    }
}

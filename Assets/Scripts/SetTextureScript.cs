/*
 * Assigns a texture to _MainTex on the material that the overridable GetMaterial returns for an
 * index.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetTextureScript : MonoBehaviour
{ 
    public virtual Material GetMaterial(int index)
    {
        return null;
    }

    public virtual void SetTexture(Texture2D texture, int index)
    {
        this.GetMaterial(index).SetTexture("_MainTex", texture);
    }
}

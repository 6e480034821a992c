/*
 * On Awake, copies the attached Graphic's material, applies the stencil to the copy and assigns it
 * back, so the original material object is not edited. Text Mesh Pro text uses its font material
 * and forces a mesh rebuild.
 */
using MiteZa.Core.UI;
using UnityEngine;
using UnityEngine.UI;

public class StencilApplier : MonoBehaviour
{
    [SerializeField]
    private Stencil stencil;

    private void Awake()
    {
        // Without a Graphic component nothing is changed.
        if (!TryGetComponent(out Graphic component))
            return;
        
        if (component is TMPro.TMP_Text text)
        {
            Material material = new Material(text.fontMaterial);
            stencil.Apply(ref material);
            text.fontMaterial = material;
            text.ForceMeshUpdate();
            return;
        }
            
        {
            Material material = new Material(component.material);
            stencil.Apply(ref material);
            component.material = material;    
        }
    }
}

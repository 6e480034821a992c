/*
 * Moves each character of a TextMeshPro text along a small looping path every frame. Whenever the
 * text is rebuilt, OnPreRenderText sizes one scratch vertex buffer per submesh. Update then copies
 * each character's four vertices from the mesh info into that buffer with an offset and pushes the
 * buffer to the submesh.
 */
using MiteZa.Extensions;
using UnityEngine;

public class TextMeshProWobbleEffect : MonoBehaviour
{
    [SerializeField] private float magnitude = 1;
    [SerializeField] private float frequency = 1;
    
    private TMPro.TMP_Text textMesh;
    private Vector3[][] cachcedVerts;
    
    void Start()
    {
        textMesh = GetComponent< TMPro.TMP_Text >();
        textMesh.OnPreRenderText += OnPreRendText;
        // Forcing a mesh update makes the pre-render callback run once, so the buffers exist
        // before the first Update.
        textMesh.ForceMeshUpdate();
    }
    
    private void OnPreRendText(TMPro.TMP_TextInfo tInfo)
    {
        // The buffers are only sized here and filled in Update. They are reallocated on every
        // rebuild, so their lengths match the new vertex counts.
        cachcedVerts = new Vector3[tInfo.meshInfo.Length][];

        for (var i = 0; i < tInfo.meshInfo.Length; i++)
        {
            cachcedVerts[i] = new Vector3[tInfo.meshInfo[i].vertices.Length];                
        }
    }

    void Update()
    {
        if(textMesh == null || cachcedVerts.IsNullOrEmpty())
            return;
        
        var tInfo = textMesh.textInfo;
        for (var i = 0; i <  tInfo.characterCount; i++)
        {
            var c = tInfo.characterInfo[i];
            var index = c.vertexIndex;
            if (!tInfo.meshInfo.IndexInRange(c.materialReferenceIndex) || !cachcedVerts.IndexInRange(c.materialReferenceIndex))
            {
                Debug.LogError($"Invalid mesh index. Cached submesh count: {cachcedVerts.Length} meshInfoCount: {tInfo.meshInfo.Length}. {DebugCharacterInfo(c)}");
                continue;
            }
            var meshInfo = tInfo.meshInfo[c.materialReferenceIndex];
            var mesh = meshInfo.mesh;
            var vertices = cachcedVerts[c.materialReferenceIndex];
            // Adding the character index shifts each character's phase, so neighbouring characters
            // do not move together.
            var wobble = Wobble(Time.time * frequency + i);
            // Each character is a quad of four vertices starting at its vertexIndex.
            for (var j = index; j < index + 4; j++)
            {
                if(!meshInfo.vertices.IndexInRange(j))
                {
                    Debug.LogError(DebugCharacterInfo(c));
                    break;
                }
                // The offset is added to the unmodified vertices from the mesh info, not to last
                // frame's buffer, so offsets do not build up over time.
                vertices[j] = meshInfo.vertices[j] + wobble;
            }
            mesh.vertices = vertices;
            textMesh.UpdateGeometry(mesh, c.materialReferenceIndex);
        }
    }

    private string DebugCharacterInfo(in TMPro.TMP_CharacterInfo charInfo)
    {
        return $"Char: {charInfo.character} vertInd: {charInfo.vertexIndex} charInd: {charInfo.index} visible: " +
               $"{charInfo.isVisible} matInd: {charInfo.materialReferenceIndex}";
    }

    /// <summary>
    /// Sine and cosine run at different rates, so the path is a looping curve rather than a circle,
    /// scaled by magnitude; at time 0 the offset is (0, magnitude).
    /// </summary>
    private Vector3 Wobble(float time) => new Vector3(Mathf.Sin(time * 3.3f), Mathf.Cos(time * 1.8f)) * magnitude;
}

/*
 * Mesh effect that changes character spacing in a Text on the same GameObject by shifting each
 * character's six vertices horizontally. It walks the text line by line and treats the vertex
 * stream as one six-vertex quad per character, in string order. The i-th character of a line moves
 * by i letter offsets, minus a line-wide shift that keeps left, centre or right alignment in
 * place. Setting spacing marks the graphic dirty so the mesh is rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/_LetterSpacing")]
public class LetterSpacing : BaseMeshEffect
{
    [SerializeField]
    private float m_spacing;

    protected LetterSpacing() { }

    #region Unity Inspector

    /// <summary>
    /// Text spacing
    /// </summary>
    public float spacing
    {
        get
        {
            return m_spacing;
        }

        set
        {
            // An unchanged value returns early, so no rebuild is requested.
            if (m_spacing == value)
                return;

            m_spacing = value;

            if(graphic != null)
                graphic.SetVerticesDirty();
        }
    }

#endregion

    /// <summary>
    /// Changes vertices
    /// </summary>
    /// <param name="vertexHelper">Vertex helper</param>
    public override void ModifyMesh(VertexHelper vertexHelper)
    {
        //If it's not active or there is no text component - don't do anything
        if (!IsActive())
            return;
        
        var vertexList = new List<UIVertex>();
        vertexHelper.GetUIVertexStream(vertexList);

        var text = GetComponent<Text>();

        if(text == null)
        {
            Debug.LogWarning("LetterSpacing: Missing Text component");
            return;
        } //if

        // Splitting on '\n' drops the newline characters themselves, so the letter counter
        // advances only for characters inside lines.
        string[] lines = text.text.Split('\n');
        Vector3 cur;
        // spacing is measured in hundredths of the font size: spacing 10 at font size 20 gives
        // 10*20/100 = 2 units per character.
        float letterOffset = spacing * text.fontSize / 100.0f;
        float alignmentFactor = 0;

        int letter = 0;
        switch (text.alignment)
        {
            case TextAnchor.LowerLeft:
            case TextAnchor.MiddleLeft:
            case TextAnchor.UpperLeft:
                {
                    alignmentFactor = 0f;
                    break;
                }

            case TextAnchor.LowerCenter:
            case TextAnchor.MiddleCenter:
            case TextAnchor.UpperCenter:
                {
                    alignmentFactor = 0.5f;
                    break;
                }

            case TextAnchor.LowerRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.UpperRight:
                {
                    alignmentFactor = 1f;
                    break;
                }
        }

        for (var lineIndex = 0; lineIndex < lines.Length; lineIndex++)
        {
            string line = lines[lineIndex];
            // Example: a centred five-character line with letterOffset 2 gives 2*0.5*4 = 4, so its
            // characters move by -4, -2, 0, 2 and 4, and the line stays centred.
            float lineOffset = letterOffset * alignmentFactor * (line.Length - 1);

            for (var i = 0; i < line.Length; i++)
            {
                int idx1 = letter * 6;
                int idx2 = letter * 6 + 1;
                int idx3 = letter * 6 + 2;
                int idx4 = letter * 6 + 3;
                int idx5 = letter * 6 + 4;
                int idx6 = letter * 6 + 5;
                // This returns before the helper is rewritten, so none of the offsets applied so
                // far reach the mesh.
                if (idx6 > vertexList.Count - 1)
                {
                    return;    
                } //if
                
                var vert1 = vertexList[idx1];
                var vert2 = vertexList[idx2];
                var vert3 = vertexList[idx3];
                var vert4 = vertexList[idx4];
                var vert5 = vertexList[idx5];
                var vert6 = vertexList[idx6];
                cur = Vector3.right * (letterOffset * i - lineOffset);
                vert1.position += cur;
                vert2.position += cur;
                vert3.position += cur;
                vert4.position += cur;
                vert5.position += cur;
                vert6.position += cur;
                vertexList[idx1] = vert1;
                vertexList[idx2] = vert2;
                vertexList[idx3] = vert3;
                vertexList[idx4] = vert4;
                vertexList[idx5] = vert5;
                vertexList[idx6] = vert6;
                letter++;
            } //for
        } //for

        vertexHelper.Clear();
        vertexHelper.AddUIVertexTriangleStream(vertexList);
    } //ModifyMesh
} //LetterSpacing

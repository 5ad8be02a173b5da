/*
 * Mesh effect that tints UI vertices with a two-colour gradient by multiplying each vertex colour
 * by a blend of vertex1 and vertex2. In Global mode the blend is interpolated across the mesh's
 * extent, either vertically or horizontally. Otherwise each six-vertex quad gets fixed colours
 * chosen by each vertex's position within the quad. The rewritten list replaces the helper's mesh
 * as a triangle stream.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/_Gradient")]
public class C_Gradient : BaseMeshEffect
{
    public Color vertex1 = Color.white;
    public Color vertex2 = Color.black;
    public GradientMode gradientMode;
    public GradientDir gradientDir;
    
    /// <summary>
    /// Leaves gradientMode unchanged and does not mark the graphic dirty, so the new values apply
    /// at the next mesh rebuild.
    /// </summary>
    public void SetBaseInfo(Color startColor, Color endColor, GradientDir gd)
    {
        this.gradientDir = gd;
        this.vertex1 = startColor;
        this.vertex2 = endColor;
    }

    protected override void Awake() 
    {
        base.Awake();
    }

    public override void ModifyMesh(VertexHelper vertexHelper)
    {
        List<UIVertex> verts = new List<UIVertex>();
        vertexHelper.GetUIVertexStream(verts);
        // The stream is read before this check; an inactive effect or an empty stream leaves the
        // mesh untouched.
        if (!IsActive() || verts.Count == 0)
        {
            return;
        }
        if (gradientMode == GradientMode.Global)
        {
            // The field itself is overwritten, so a diagonal setting stays Vertical afterwards,
            // even if the mode later changes.
            if (gradientDir == GradientDir.DiagonalLeftToRight || gradientDir == GradientDir.DiagonalRightToLeft)
                gradientDir = GradientDir.Vertical;

            //这里的顶点顺序，类似四叉树结构
            float bottomY =  verts[0].position.y;
            float leftX =  verts[0].position.x;
            float topY = bottomY;
            float rightX = leftX;
            // bottomY and leftX keep the first vertex's coordinates; the loop only lowers topY to
            // the smallest y and raises rightX to the largest x.
            for (int i= 0; i < verts.Count;i++)    
            {
                if (verts[i].position.y < topY)
                    topY = verts[i].position.y;
                if (verts[i].position.x > rightX)
                    rightX = verts[i].position.x;
            }

            if (gradientDir == GradientDir.Vertical)
                {
                    for (int i = 0; i < verts.Count; i++)
                    {
                        UIVertex uiVertex = verts[i];
                        // Example: the first vertex has y=10 and the smallest y is -10, so a
                        // vertex at y=0 gets t=(0-10)/(-20)=0.5, halfway between vertex1 and
                        // vertex2.
                        uiVertex.color = verts[i].color * Color.Lerp(vertex1, vertex2, (uiVertex.position.y - bottomY) / (topY - bottomY));
                        verts[i] = uiVertex;
                    }
                }
                else 
                {
                    for (int i = 0; i < verts.Count; i++)
                    {
                        UIVertex uiVertex = verts[i];
                        uiVertex.color = verts[i].color * Color.Lerp(vertex1, vertex2, (uiVertex.position.x - leftX) / (rightX - leftX));
                        verts[i] = uiVertex;
                    }
                }
        }else{
            // i is 1-based, so i%6 equal to 1, 2, 3, 4, 5 or 0 marks quad positions 0 to 5.
            // Vertical gives positions 0, 1 and 5 vertex1. Horizontal gives positions 0, 4 and 5
            // vertex1. The diagonals colour positions 0 and 5 with one end colour, positions 2 and
            // 3 with the other, and blend positions 1 and 4.
            for (int i = 1; i <= verts.Count; i++)
            {
                UIVertex uiVertex = verts[i-1];
                switch (gradientDir)
                {
                    case GradientDir.Vertical:
                        uiVertex.color = verts[i - 1].color * (((i % 6)==0 || (i % 6)==1 || (i % 6) ==2) ? vertex1 : vertex2);
                        break;
                    case GradientDir.Horizontal:
                        uiVertex.color = verts[i - 1].color * ((i % 6) == 0 ||  (i % 6) == 1 ||  (i % 6) == 5? vertex1 : vertex2);
                        break;
                    case GradientDir.DiagonalLeftToRight:
                        uiVertex.color = verts[i - 1].color * ( ((i % 6) == 0 || (i % 6) == 1) ? vertex1 : ( ((i%6) == 3 ||  (i%6) == 4) ? vertex2 : Color.Lerp(vertex1, vertex2, 0.6f)));
                        break;
                    case GradientDir.DiagonalRightToLeft:
                        uiVertex.color = verts[i - 1].color * (((i % 6) == 0 || (i % 6) == 1) ? vertex2 : (((i % 6) == 3 || (i % 6) == 4) ? vertex1 : Color.Lerp(vertex1, vertex2, 0.4f)));
                        break;
                }
                verts[i - 1] = uiVertex; 
            }
        }
    

        // GetUIVertexStream expanded each quad into six vertices, which is the layout the per-quad
        // pattern depends on; the list is written back in that same triangle form.
        vertexHelper.Clear();
        vertexHelper.AddUIVertexTriangleStream(verts);
    }

    
} 

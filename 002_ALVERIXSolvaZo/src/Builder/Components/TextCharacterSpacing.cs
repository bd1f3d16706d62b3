/*
 * A UI mesh effect that spreads the glyphs of a line apart by Spacing and moves each new line
 * down. It reads the triangle stream, where each glyph quad is six vertices, shifts every vertex,
 * then writes the stream back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.SolvaZo.Builder.Components
{
    public class TextCharacterSpacing : BaseMeshEffect
    {
        private List<UIVertex> _vertexList;
        private const int VERTEX_RANGE = 6;
        public float Spacing = 0f;

        public override void ModifyMesh(VertexHelper vh)
        {
            // Zero spacing, an inactive effect or an empty mesh leaves the mesh untouched.
            if (Mathf.Approximately(Spacing, 0))
                return;
            if (!IsActive())
                return;
            int vertexCount = vh.currentVertCount;
            if (vertexCount == 0)
                return;
            if (_vertexList == null)
            {
                _vertexList = new List<UIVertex>();
            }
            vh.GetUIVertexStream(_vertexList);
            
            var lineCount = 1;
            var wordCount = 2;
            List<UIVertex> tmpList = _vertexList.GetRange(0, VERTEX_RANGE);
            float currentLinePosition = tmpList.Min(v => v.position.x);
            int vertexListCount = _vertexList.Count;
            for (int i = VERTEX_RANGE; i < vertexListCount; )
            {
                if((i % VERTEX_RANGE == 0))
                {
                    tmpList = _vertexList.GetRange(i, VERTEX_RANGE);
                    float tmpPosition = tmpList.Min(v => v.position.x);
                    // A glyph starts a new line when its left edge is no more than 10 units right
                    // of the first glyph of the current line, that is, when the text has wrapped
                    // back.
                    if (currentLinePosition - tmpPosition >= -10f)
                    {
                        currentLinePosition = tmpPosition;
                        lineCount ++;
                        wordCount = 1;
                    }
                }
                for (int j = 0; j < VERTEX_RANGE; j ++)
                {
                    UIVertex tmpVertex = _vertexList[i];
                    // Example with Spacing 3: the first glyph of a line stays put, the second
                    // moves 3 and the third moves 6, and each later line also drops one more unit.
                    tmpVertex.position += (wordCount - 1) * Spacing * Vector3.right;
                    tmpVertex.position += Vector3.down * (lineCount - 1);
                    _vertexList[i] = tmpVertex;
                    i ++;
                }
                wordCount ++;
            }
            vh.Clear();
            vh.AddUIVertexTriangleStream(_vertexList);
        }
    }
}

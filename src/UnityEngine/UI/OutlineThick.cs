/*
 * Draws an outline by stamping the UI mesh several times at offsets spread evenly around a circle,
 * tinted with the shadow color, beneath the original mesh.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/OutlineThick")]
    public class OutlineThick : Shadow
    {
        public int directions = 4;

        protected OutlineThick()
        { }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            var verts = new List<UIVertex>();

            vh.GetUIVertexStream(verts);

            // This reserves room for the mesh plus four shifted copies, which matches the default
            // of four directions; with more directions the list simply grows.
            int neededCapacity = verts.Count * 5;
            if (verts.Capacity < neededCapacity)
                verts.Capacity = neededCapacity;

            var start = 0;
            var end = verts.Count;
            // Four directions give angles of 0, 90, 180 and 270 degrees, which with an
            // effectDistance of (x, y) yield offsets of (x, 0), (0, y), (-x, 0) and (0, -y). Each
            // pass shifts the latest block and appends an unshifted copy of it, leaving the plain
            // mesh last so it draws on top.
            for (int i = 0; i < directions; i++)
            {
                var radians = i * (360f / directions) * Mathf.Deg2Rad;
                var offset = Vector2.Scale(new Vector2(Mathf.Cos(radians), Mathf.Sin(radians)), effectDistance);

                ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, offset.x, offset.y);

                start = end;
                end = verts.Count;
            }


            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}

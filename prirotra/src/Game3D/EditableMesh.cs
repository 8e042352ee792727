/*
 * Keeps a mesh's vertices and indices in growable lists that Mesh3D's builders append to, handing
 * out the live lists and setting the inherited dirtyBuild flag on each request. buildVerts copies
 * both lists into the inherited arrays before the base build, and UVector and VVector hold a
 * projection basis set by CalcUVVectors and read by CalcUV.
 */
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace prirotra.Game3D
{
    public class EditableMesh : Primitive3D
    {
        public override int VertexCount { get { return verts.Count; } }
        /// <summary>
        /// Integer division, so 7 indices count as 2 triangles.
        /// </summary>
        public override int TriangleCount { get { return inds.Count / 3; } }

        private List<VertexPNTC> verts = new List<VertexPNTC>();
        private List<int> inds = new List<int>();

        public Vector3 UVector { get; set; }
        public Vector3 VVector { get; set; }

        public EditableMesh() : base(0, 0) { }

        /// <summary>
        /// Callers edit this list in place, and the flag is already set before any edit happens.
        /// </summary>
        public List<VertexPNTC> EditVertices()
        {
            dirtyBuild = true;
            return verts;
        }

        public List<int> EditIndices()
        {
            dirtyBuild = true;
            return inds;
        }

        protected override void buildVerts()
        {
            vertices = verts.ToArray();
            indices = inds.ToArray();
            base.buildVerts();
        }

        public override void Draw(ref Matrix view, ref Matrix proj)
        {
            base.Draw(ref view, ref proj);
        }

        public void CalcUVVectors(Vector3 normal)
        {
            Vector3 U;
            Vector3 V;
            Mesh3D.FindUVVectors(normal, out U, out V);
            UVector = U;
            VVector = V;
        }

        public Vector2 CalcUV(Vector3 point)
        {
            return Mesh3D.ProjectUV(point, UVector, VVector, TextureScale);
        }
    }
}

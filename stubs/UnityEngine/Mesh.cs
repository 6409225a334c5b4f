// Stand-in for UnityEngine.Mesh and MeshFilter (Unity engine, UnityEngine.CoreModule).
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] meshVertices = Array.Empty<Vector3>();
        private Color[] meshColors = Array.Empty<Color>();

        public Mesh() { name = ""; }

        internal Mesh(Mesh source)
        {
            name = source.name + " Instance";
            meshVertices = (Vector3[])source.meshVertices.Clone();
            meshColors = (Color[])source.meshColors.Clone();
        }

        public int vertexCount => meshVertices.Length;

        public Vector3[] vertices
        {
            get => (Vector3[])meshVertices.Clone();
            set => meshVertices = value != null ? (Vector3[])value.Clone() : Array.Empty<Vector3>();
        }

        public Color[] colors
        {
            get => (Color[])meshColors.Clone();
            set => meshColors = value != null ? (Color[])value.Clone() : Array.Empty<Color>();
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh instanceMesh;

        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get
            {
                if (instanceMesh == null || !ReferenceEquals(instanceMesh, sharedMesh))
                {
                    instanceMesh = sharedMesh != null ? new Mesh(sharedMesh) : new Mesh();
                    sharedMesh = instanceMesh;
                }
                return instanceMesh;
            }
            set
            {
                sharedMesh = value;
                instanceMesh = value;
            }
        }
    }
}

// Stand-in for UnityEngine.Terrain, TerrainData and TerrainLayer (Unity engine, UnityEngine.TerrainModule).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }

    public sealed class TerrainData : Object
    {
        private readonly List<Texture2D> alphamaps = new List<Texture2D>();

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public int alphamapResolution { get; set; } = 16;
        public TerrainLayer[] terrainLayers { get; set; } = Array.Empty<TerrainLayer>();

        /// <summary>
        /// Any non-negative index gets a texture here, unlike Unity, where the number of alphamap
        /// textures follows the terrain layers.
        /// </summary>
        public Texture2D GetAlphamapTexture(int index)
        {
            while (alphamaps.Count <= index)
            {
                alphamaps.Add(new Texture2D(alphamapResolution, alphamapResolution, TextureFormat.RGBA32, false) { name = "alphamap" + alphamaps.Count });
            }
            return alphamaps[index];
        }
    }

    public sealed class TerrainLayer : Object
    {
        public Texture2D diffuseTexture { get; set; }
        public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);
    }
}

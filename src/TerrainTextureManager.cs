using UnityEngine;

public class TerrainTextureManager : MonoBehaviour
{
    private void Start()
    {
        // Expects at least four terrain layers; fewer would throw on the indexing below.
        Terrain terrain = Main.Terrain;

        // Pass the control texture to the shader
        Shader.SetGlobalTexture("_TerrainControlTex", terrain.terrainData.GetAlphamapTexture(0));

        // Pass the diffuse textures of the terrain layers to the shader
        Shader.SetGlobalTexture("_TerrainDiffuse0", terrain.terrainData.terrainLayers[0].diffuseTexture);
        Shader.SetGlobalTexture("_TerrainDiffuse1", terrain.terrainData.terrainLayers[1].diffuseTexture);
        Shader.SetGlobalTexture("_TerrainDiffuse2", terrain.terrainData.terrainLayers[2].diffuseTexture);
        Shader.SetGlobalTexture("_TerrainDiffuse3", terrain.terrainData.terrainLayers[3].diffuseTexture);

        // Pass additional terrain information to the shader
        Shader.SetGlobalVector("_TerrainSize", terrain.terrainData.size);
        Shader.SetGlobalVector("_TerrainLayer0Tiling", terrain.terrainData.terrainLayers[0].tileSize);
        Shader.SetGlobalVector("_TerrainLayer1Tiling", terrain.terrainData.terrainLayers[1].tileSize);
        Shader.SetGlobalVector("_TerrainLayer2Tiling", terrain.terrainData.terrainLayers[2].tileSize);
        Shader.SetGlobalVector("_TerrainLayer3Tiling", terrain.terrainData.terrainLayers[3].tileSize);
    }
}

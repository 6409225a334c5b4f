using UnityEngine;

public class TerrainTextureManager : MonoBehaviour
{
    private void Start()
    {
        // Expects at least four terrain layers; fewer would throw on the indexing below.
        Terrain terrain = Main.Terrain;

        // Pass the control texture to the shader
        Texture2D controlTexture = terrain.terrainData.GetAlphamapTexture(0);
        Shader.SetGlobalTexture("_TerrainControlTex", controlTexture);

        // Pass the diffuse textures of the terrain layers to the shader
        Texture2D diffuse0 = terrain.terrainData.terrainLayers[0].diffuseTexture;
        Shader.SetGlobalTexture("_TerrainDiffuse0", diffuse0);
        Texture2D diffuse1 = terrain.terrainData.terrainLayers[1].diffuseTexture;
        Shader.SetGlobalTexture("_TerrainDiffuse1", diffuse1);
        Texture2D diffuse2 = terrain.terrainData.terrainLayers[2].diffuseTexture;
        Shader.SetGlobalTexture("_TerrainDiffuse2", diffuse2);
        Texture2D diffuse3 = terrain.terrainData.terrainLayers[3].diffuseTexture;
        Shader.SetGlobalTexture("_TerrainDiffuse3", diffuse3);

        // Pass additional terrain information to the shader
        Shader.SetGlobalVector("_TerrainSize", terrain.terrainData.size);
        Vector2 layer0Tiling = terrain.terrainData.terrainLayers[0].tileSize;
        Shader.SetGlobalVector("_TerrainLayer0Tiling", layer0Tiling);
        Vector2 layer1Tiling = terrain.terrainData.terrainLayers[1].tileSize;
        Shader.SetGlobalVector("_TerrainLayer1Tiling", layer1Tiling);
        Vector2 layer2Tiling = terrain.terrainData.terrainLayers[2].tileSize;
        Shader.SetGlobalVector("_TerrainLayer2Tiling", layer2Tiling);
        Vector2 layer3Tiling = terrain.terrainData.terrainLayers[3].tileSize;
        Shader.SetGlobalVector("_TerrainLayer3Tiling", layer3Tiling);
    }
}

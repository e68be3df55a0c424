/*
 * Static helpers that read the active terrain's alphamap weights for one cell, either from a world
 * position or from raw alphamap indices, and report which layer has the largest weight.
 */
using UnityEngine;

public class TerrainSurface : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static float[] GetTextureMix (Vector3 worldPos) {

		Terrain terrain = Terrain.activeTerrain;
		TerrainData terrainData = terrain.terrainData;
		Vector3 terrainPos = terrain.transform.position;

		// World position becomes a cell index: with the terrain at x 0, size 1000 and
		// alphamapWidth 512, world x 500 gives cell 256.
		int x = (int)(((worldPos.x - terrainPos.x) / terrainData.size.x) * terrainData.alphamapWidth);
		int z = (int)(((worldPos.z - terrainPos.z) / terrainData.size.z) * terrainData.alphamapHeight);

		float[,,] alphamaps = terrainData.GetAlphamaps(x, z, 1, 1);

		float[] cellMix = new float[alphamaps.GetUpperBound(2) + 1];
		for (int n = 0; n < cellMix.Length; ++n)
		{
			cellMix[n] = alphamaps[0, 0, n];
		}

		return cellMix;

	}

	public static float[] GetTextureMix(Vector2 index) {

		Terrain terrain = Terrain.activeTerrain;
		TerrainData terrainData = terrain.terrainData;
		Vector3 terrainPos = terrain.transform.position;

		float x = index.x;
		float z = index.y;

		// index.x is the alphamap x and index.y the z, truncated to int.
		float[,,] alphamaps = terrainData.GetAlphamaps((int) x, (int) z, 1, 1);

		float[] cellMix = new float[alphamaps.GetUpperBound(2) + 1];
		for (int n = 0; n < cellMix.Length; ++n)
		{
			cellMix[n] = alphamaps[0, 0, n];
		}

		return cellMix;

	}

	public static int GetMainTexture (Vector3 worldPos) {

		float[] mix = GetTextureMix (worldPos);

		float maxMix = 0;
		int maxMixIndex = 0;

		// Strict > keeps the lowest index on ties, and all-zero weights return 0.
		for(int i = 0; i < mix.Length; i++) {

			if (mix [i] > maxMix) {

				maxMixIndex = i;
				maxMix = mix [i];

			}

		}

		return maxMixIndex;

	}

	public static int GetMainTexture (Vector2 index) {

		float[] mix = GetTextureMix (index);

		float maxMix = 0;
		int maxMixIndex = 0;

		// Same selection as the world-position overload: ties keep the lowest index and all zeros
		// give 0.
		for(int i = 0; i < mix.Length; i++) {

			if (mix [i] > maxMix) {

				maxMixIndex = i;
				maxMix = mix [i];

			}

		}

		return maxMixIndex;

	}



}

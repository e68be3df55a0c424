/*
 * Repaints the attached terrain at startup according to the inspector switches: SplatMap sets
 * texture weights from height and steepness, DetailMap places grass wherever layer 1 dominates,
 * and RemoveTrees keeps only trees above treeHeight on slopes gentler than cliffSteepness. Start
 * runs them in that order, so DetailMap reads the alphamap SplatMap has just written, through
 * TerrainSurface and the active terrain.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class TerrainGeneration : MonoBehaviour {

	public float beachHeight;
	public float beachSize;

	/// <summary>
	/// Steepness in degrees as returned by GetSteepness; above it SplatMap paints layer 2 and
	/// RemoveTrees drops trees.
	/// </summary>
	public float cliffSteepness;

	public int detailGrassDensity;

	public float treeHeight;
	public bool GenerateSplatMap;
	public bool GenerateDetailMap;
	public bool UpdateTrees;

	void Start () {

		if(GenerateSplatMap)
			SplatMap ();

		if(GenerateDetailMap)
			DetailMap ();

		if (UpdateTrees)
			RemoveTrees ();
	}

	void Update () {

	}

	void SplatMap () {

		TerrainData terrainData = GetComponent<Terrain> ().terrainData;

		// Layers 0, 1 and 2 are written directly, so the terrain needs at least three alphamap
		// layers; any further layer gets weight 0.
		float[,,] splatMapData = new float[terrainData.alphamapWidth, terrainData.alphamapHeight, terrainData.alphamapLayers];

		for(int y = 0; y < terrainData.alphamapHeight; y++) {

			for(int x = 0; x < terrainData.alphamapWidth; x++) {

				// a and b are the cell's 0..1 position, reused for the heightmap sample and the
				// steepness lookup.
				float a = (float) y / terrainData.alphamapHeight;
				float b = (float) x / terrainData.alphamapWidth;

				float height = terrainData.GetHeight(Mathf.RoundToInt(a * terrainData.heightmapHeight), Mathf.RoundToInt(b * terrainData.heightmapWidth));

				float steepness = terrainData.GetSteepness(a, b);

				float[] splat = new float[terrainData.alphamapLayers];

				if (steepness > cliffSteepness) {

					splat[0] = 0;
					splat[1] = 0;
					splat[2] = 1;

				} else if (height < (beachHeight - beachSize)) {
						
					splat[0] = 1;
					splat[1] = 0;
					splat[2] = 0;

				} else if (height > (beachHeight - beachSize) && height < (beachHeight + beachSize)) {
						
					// Inside the beach band layer 0 fades into layer 1: with beachHeight 10 and
					// beachSize 2 the band is 8..12, and height 9 gives t = 0.25, so weights 0.75
					// and 0.25.
					splat[0] = Mathf.Lerp(1, 0, (height - (beachHeight - beachSize)) / ((beachHeight + beachSize) - (beachHeight - beachSize)));
					splat[1] = Mathf.Lerp(0, 1, (height - (beachHeight - beachSize)) / ((beachHeight + beachSize) - (beachHeight - beachSize)));
					splat[2] = 0;

				} else {

					splat[0] = 0;
					splat[1] = 1;
					splat[2] = 0;

				}

				// Every branch already sums to 1, so the division keeps the weights normalized and
				// never divides by zero.
				float splatSum = splat.Sum ();

				for (int i = 0; i < terrainData.alphamapLayers; i++) {

					splat[i] /= splatSum;

					splatMapData[x, y, i] = splat[i];

				}

			}
		}

		terrainData.SetAlphamaps (0, 0, splatMapData);

	}

	void DetailMap () {

		TerrainData terrainData = GetComponent<Terrain> ().terrainData;

		// Keeps the current detail resolution and sets 8 cells per patch.
		terrainData.SetDetailResolution(terrainData.detailResolution, 8);
		int[,] detailMap = new int[terrainData.detailResolution, terrainData.detailResolution];

		for(int y = 0; y < terrainData.detailResolution; y++) {

			for(int x = 0; x < terrainData.detailResolution; x++) {

				// Detail cell indices are passed straight through as alphamap indices.
				int texture = TerrainSurface.GetMainTexture(new Vector2(y, x));

				// Layer 1 is the one SplatMap gives to ground above the beach band.
				if (texture == 1) {

					detailMap[x, y] = detailGrassDensity;

				} else {

					detailMap[x, y] = 0;

				}

			}
		}

		terrainData.SetDetailLayer (0, 0, 0, detailMap);

	}

	void RemoveTrees() {

		TerrainData terrainData = GetComponent<Terrain> ().terrainData;

		Terrain terrain = GetComponent<Terrain> ();

		ArrayList newTreeInstances = new ArrayList ();



		for (int i = 0; i < terrainData.treeInstances.Length; i++) {

			TreeInstance instance = terrainData.treeInstances [i];

			Vector3 actual = instance.position;

			// Tree positions are stored 0..1 across the terrain, so they are scaled by its size
			// and offset by this object's position to reach world space, then normalized again for
			// the steepness lookup.
			actual = gameObject.transform.position + new Vector3(actual.x * terrainData.size.x, actual.y * terrainData.size.y, actual.z * terrainData.size.z);

			Vector3 normalized = GetNormalizedTerrainPosition (terrain, actual);

			float steepness = terrainData.GetSteepness (normalized.x, normalized.z);

			if (terrain.SampleHeight(actual) >= treeHeight && steepness < cliffSteepness) {

				newTreeInstances.Add(instance);

			}

		}

		terrainData.treeInstances = new TreeInstance[newTreeInstances.Count];

		terrainData.treeInstances =  (TreeInstance[]) newTreeInstances.ToArray (typeof(TreeInstance));

		// Flush applies the new tree list to the rendered terrain.
		terrain.Flush ();

	}

	/// <summary>
	/// InverseLerp clamps to 0..1; with the terrain at x 100 and size 500, world x 350 gives 0.5. y
	/// stays 0 since only x and z are used.
	/// </summary>
	private Vector3 GetNormalizedTerrainPosition(Terrain terrain, Vector3 worldPos)
	{
		worldPos -= terrain.transform.position;  //translate to terrain space
		return new Vector3(
			Mathf.InverseLerp(0f, terrain.terrainData.size.x, worldPos.x),
			0f,
			Mathf.InverseLerp(0f, terrain.terrainData.size.z, worldPos.z));
	}

}

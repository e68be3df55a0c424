using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Scenario tests that build a world through Game.World, drive it with text commands through
/// Game.Run on the returned Shell, and then inspect Unity objects directly.
/// </summary>
public class WorldTests
{
    [Fact]
    public void TwentyPlayersDropByParachuteAndLandOnLoot()
    {
        Shell shell = Game.World();
        // One frame is run so that players and items have been spawned before the counts below are
        // checked.
        Game.Run(shell, "frames 1");
        Assert.Contains("Players Alive: \"20\"", Game.Run(shell, "show"));
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        Assert.Equal(20, players.Length);
        // A height above 250 for every player checks that all twenty start in the air rather than
        // on the ground.
        Assert.All(players, p => Assert.True(p.transform.position.y > 250f));
        Assert.True(Game.Player.GetComponent<AudioSource>().isPlaying);
        Assert.True(Game.Player.GetComponent<Parachute>().arms.activeSelf);

        GameObject[] items = GameObject.FindGameObjectsWithTag("Item");
        GameObject[] points = GameObject.FindGameObjectsWithTag("Item Spawn Point");
        // Each spawn point yields between one and two items, so the total lies between the point
        // count and twice that count.
        Assert.InRange(items.Length, points.Length, 2 * points.Length);
        Assert.All(items, item => Assert.Contains(points, p => Vector3.Distance(p.transform.position, item.transform.position) < 1f));
        Assert.Equal(0.6f, Terrain.activeTerrain.detailObjectDensity);
        Assert.Equal(1920, Screen.width);
        Assert.Equal(1000f, Host.Find<NetworkScopeCamera>().GetComponent<Camera>().farClipPlane);
        Assert.Equal(DepthTextureMode.Depth, Game.Player.playerCamera.GetComponent<Camera>().depthTextureMode);

        Game.Land(shell);
        Terrain terrain = Terrain.activeTerrain;
        Vector3 p = Game.Player.transform.position;
        // After landing, the player's position sits one unit above the sampled ground height, with
        // a tolerance of 0.05 either way.
        Assert.InRange(p.y - 1f - terrain.SampleHeight(p), -0.05f, 0.05f);
        Assert.False(Game.Player.GetComponent<Parachute>().arms.activeSelf);
    }

    [Fact]
    public void LowQualityDropsTheGrassAndTheScaleShrinksTheScreen()
    {
        // Graphics quality 2 is expected to turn grass off, and a resolution scale of 50 halves
        // 1920 by 1080 to 960 by 540.
        Shell shell = Game.World(1, "call MenuManager.OpenSettings", "slide Graphics Quality 2", "slide Resolution Scale 50", "frames 1");
        Game.Run(shell, "frames 1");
        Assert.Equal(0f, Terrain.activeTerrain.detailObjectDensity);
        Assert.Equal(960, Screen.width);
        Assert.Equal(540, Screen.height);
        // The full resolution is restored here because the other test asserts a width of 1920.
        Screen.SetResolution(1920, 1080, true);
    }

    [Fact]
    public void TheTerrainIsPaintedByHeightAndSteepness()
    {
        Shell shell = Game.World();
        Game.Run(shell, "frames 1");
        TerrainData data = Terrain.activeTerrain.terrainData;
        TerrainGeneration generation = Terrain.activeTerrain.GetComponent<TerrainGeneration>();
        int sand = 0, grass = 0, rock = 0;
        int[,] details = data.GetDetailLayer(0, 0, data.detailResolution, data.detailResolution, 0);
        // Only every third alphamap cell is checked along each axis, to keep the loop short.
        for (int i = 0; i < data.alphamapWidth; i += 3)
        {
            for (int j = 0; j < data.alphamapHeight; j += 3)
            {
                float a = (float)i / data.alphamapHeight, b = (float)j / data.alphamapWidth;
                float height = data.GetHeight(Mathf.RoundToInt(a * data.heightmapHeight), Mathf.RoundToInt(b * data.heightmapWidth));
                int main = TerrainSurface.GetMainTexture(new Vector2(i, j));
                // The expected index is rock (2) when the slope is steeper than cliffSteepness,
                // otherwise sand (0) below beachHeight, and otherwise grass (1); steepness is
                // checked first, so a steep cell below the beach height is still expected to be
                // rock.
                Assert.Equal(data.GetSteepness(a, b) > generation.cliffSteepness ? 2 : height < generation.beachHeight ? 0 : 1, main);
                // Grass cells must carry exactly detailGrassDensity in detail layer 0, and every
                // other cell must carry none.
                Assert.Equal(main == 1 ? generation.detailGrassDensity : 0, details[j, i]);
                sand += main == 0 ? 1 : 0;
                grass += main == 1 ? 1 : 0;
                rock += main == 2 ? 1 : 0;
            }
        }
        Assert.True(sand > 0 && grass > 0 && rock > 0);
        Assert.InRange(data.treeInstances.Length, 1, 299);
        foreach (TreeInstance tree in data.treeInstances)
        {
            // Tree positions are normalized, so scaling by the terrain size and adding the terrain
            // origin gives a world point.
            Vector3 at = Terrain.activeTerrain.transform.position + Vector3.Scale(tree.position, data.size);
            Assert.True(Terrain.activeTerrain.SampleHeight(at) >= generation.treeHeight);
            Assert.True(data.GetSteepness(tree.position.x, tree.position.z) < generation.cliffSteepness);
        }
    }

    /// <summary>
    /// Scans a grid from -400 to 400 in steps of 2 for a point whose texture matches and whose
    /// diagonal neighbour two units away also matches, and returns it one unit above the ground; it
    /// returns Vector3.zero if no point matches.
    /// </summary>
    private static Vector3 Find(int texture)
    {
        for (float x = -400f; x < 400f; x += 2f)
        {
            for (float z = -400f; z < 400f; z += 2f)
            {
                Vector3 p = new Vector3(x, 0f, z);
                if (TerrainSurface.GetMainTexture(p) == texture && TerrainSurface.GetMainTexture(p + new Vector3(2f, 0f, 2f)) == texture)
                {
                    p.y = Terrain.activeTerrain.SampleHeight(p) + 1f;
                    return p;
                }
            }
        }
        return Vector3.zero;
    }

    [Fact]
    public void FootstepsSoundByTheSurfaceUnderfoot()
    {
        Shell shell = Game.World();
        Game.Land(shell);
        Game.Calm();
        AudioSource source = Game.Player.GetComponent<AudioSource>();
        Game.Player.transform.position = Find(2);
        // A touch that begins and then moves makes the player walk for three frames on rock.
        Game.Run(shell, "touch 0 began 300 300", "touch 0 moved 1 1", "frames 3");
        Assert.StartsWith("Concrete Step", source.clip.name);
        Game.Player.transform.position = Find(1);
        // The wait gives time for the next step sound to be chosen from the grass surface.
        Game.Run(shell, "wait 0.6");
        Assert.StartsWith("Grass Step", source.clip.name);
    }
}

// Stand-in for UnityEngine's terrain: Terrain and TerrainData with a real heightfield (bilinear
// heights, steepness from the gradient), alphamaps, detail layers and tree instances as plain arrays.

namespace UnityEngine
{
    /// <summary>
    /// Keeps the terrain's heights, paint weights, detail densities and trees as plain arrays that
    /// the getters read back. Heights are stored 0..1, scaled to world units by size.y and
    /// interpolated bilinearly between samples. GetGradient and NormalAt, which Unity lacks, get
    /// slopes and normals from height differences one sample apart.
    /// </summary>
    public struct TreeInstance
    {
        // Normalized 0..1 in each axis over the terrain's size.
        public Vector3 position;
    }

    public class TerrainData : Object
    {
        private int m_HeightmapResolution = 33;
        private float[,] m_Heights = new float[33, 33];
        private Vector3 m_Size = new Vector3(1000f, 600f, 1000f);

        private int m_AlphamapResolution = 16;
        private int m_AlphamapLayers = 1;
        private float[,,] m_Alphamaps;

        private int m_DetailResolution = 64;
        private System.Collections.Generic.Dictionary<int, int[,]> m_DetailLayers = new System.Collections.Generic.Dictionary<int, int[,]>();

        private TreeInstance[] m_TreeInstances = new TreeInstance[0];

        public TerrainData()
        {
            m_Alphamaps = NewAlphamaps(m_AlphamapResolution, m_AlphamapLayers);
        }

        // Heightmap

        public int heightmapResolution
        {
            get { return m_HeightmapResolution; }
            // Any value from 2 up is kept as given, where Unity rounds the resolution to a power
            // of two plus one; the new heights are all zero.
            set
            {
                m_HeightmapResolution = Mathf.Max(value, 2);
                m_Heights = new float[m_HeightmapResolution, m_HeightmapResolution];
            }
        }

        public int heightmapWidth
        {
            get { return m_HeightmapResolution; }
        }

        public int heightmapHeight
        {
            get { return m_HeightmapResolution; }
        }

        // x: width (world X), y: maximum height, z: length (world Z).
        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        // heights indexed [y, x], values 0..1.
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            // Cells falling outside the heightmap are skipped, where Unity rejects a block that
            // does not fit.
            int res = m_HeightmapResolution;
            for (int y = 0; y < heights.GetLength(0); y++)
            {
                int ty = yBase + y;
                if (ty < 0 || ty >= res)
                {
                    continue;
                }
                for (int x = 0; x < heights.GetLength(1); x++)
                {
                    int tx = xBase + x;
                    if (tx < 0 || tx >= res)
                    {
                        continue;
                    }
                    m_Heights[ty, tx] = Mathf.Clamp(heights[y, x], 0f, 1f);
                }
            }
        }

        // World-units height at sample x (along world X), y (along world Z).
        public float GetHeight(int x, int y)
        {
            int last = m_HeightmapResolution - 1;
            return m_Heights[Mathf.Clamp(y, 0, last), Mathf.Clamp(x, 0, last)] * m_Size.y;
        }

        // Bilinear world-units height at normalized coordinates.
        public float GetInterpolatedHeight(float x, float y)
        {
            int last = m_HeightmapResolution - 1;
            float fx = Mathf.Clamp(x, 0f, 1f) * last;
            float fy = Mathf.Clamp(y, 0f, 1f) * last;
            int x0 = Mathf.Min((int)fx, last - 1);
            int y0 = Mathf.Min((int)fy, last - 1);
            float tx = fx - x0;
            float ty = fy - y0;
            float h00 = m_Heights[y0, x0];
            float h10 = m_Heights[y0, x0 + 1];
            float h01 = m_Heights[y0 + 1, x0];
            float h11 = m_Heights[y0 + 1, x0 + 1];
            float h0 = h00 + (h10 - h00) * tx;
            float h1 = h01 + (h11 - h01) * tx;
            return (h0 + (h1 - h0) * ty) * m_Size.y;
        }

        // World-units height gradient (dh/dX, dh/dZ) at normalized coordinates.
        internal void GetGradient(float x, float y, out float dx, out float dz)
        {
            float d = 1f / (m_HeightmapResolution - 1);
            x = Mathf.Clamp(x, 0f, 1f);
            y = Mathf.Clamp(y, 0f, 1f);
            float x0 = Mathf.Max(x - d, 0f);
            float x1 = Mathf.Min(x + d, 1f);
            float y0 = Mathf.Max(y - d, 0f);
            float y1 = Mathf.Min(y + d, 1f);
            dx = 0f;
            dz = 0f;
            if (x1 > x0 && m_Size.x > 0f)
            {
                dx = (GetInterpolatedHeight(x1, y) - GetInterpolatedHeight(x0, y)) / ((x1 - x0) * m_Size.x);
            }
            if (y1 > y0 && m_Size.z > 0f)
            {
                dz = (GetInterpolatedHeight(x, y1) - GetInterpolatedHeight(x, y0)) / ((y1 - y0) * m_Size.z);
            }
        }

        // Slope angle in degrees (0..90) at normalized coordinates.
        public float GetSteepness(float x, float y)
        {
            float dx;
            float dz;
            GetGradient(x, y, out dx, out dz);
            float slope = (float)System.Math.Sqrt(dx * dx + dz * dz);
            return (float)(System.Math.Atan(slope) * 180.0 / System.Math.PI);
        }

        // Alphamaps

        public int alphamapResolution
        {
            get { return m_AlphamapResolution; }
            set
            {
                m_AlphamapResolution = Mathf.Max(value, 1);
                m_Alphamaps = NewAlphamaps(m_AlphamapResolution, m_AlphamapLayers);
            }
        }

        public int alphamapWidth
        {
            get { return m_AlphamapResolution; }
        }

        public int alphamapHeight
        {
            get { return m_AlphamapResolution; }
        }

        public int alphamapLayers
        {
            get { return m_AlphamapLayers; }
            set
            {
                m_AlphamapLayers = Mathf.Max(value, 0);
                m_Alphamaps = NewAlphamaps(m_AlphamapResolution, m_AlphamapLayers);
            }
        }

        // A fresh map is all first layer.
        private static float[,,] NewAlphamaps(int res, int layers)
        {
            float[,,] map = new float[res, res, layers];
            if (layers > 0)
            {
                for (int y = 0; y < res; y++)
                {
                    for (int x = 0; x < res; x++)
                    {
                        map[y, x, 0] = 1f;
                    }
                }
            }
            return map;
        }

        // Result [height, width, layers] indexed [y, x, layer]; positions clamped into range.
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            // Out-of-range positions repeat the edge cell, where Unity rejects a region outside
            // the map.
            int layers = m_AlphamapLayers;
            float[,,] result = new float[Mathf.Max(height, 0), Mathf.Max(width, 0), layers];
            int last = m_AlphamapResolution - 1;
            for (int j = 0; j < height; j++)
            {
                int sy = Mathf.Clamp(y + j, 0, last);
                for (int i = 0; i < width; i++)
                {
                    int sx = Mathf.Clamp(x + i, 0, last);
                    for (int l = 0; l < layers; l++)
                    {
                        result[j, i, l] = m_Alphamaps[sy, sx, l];
                    }
                }
            }
            return result;
        }

        // map [h, w, layers] indexed [y, x, layer].
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            int res = m_AlphamapResolution;
            int layers = Mathf.Min(map.GetLength(2), m_AlphamapLayers);
            for (int j = 0; j < map.GetLength(0); j++)
            {
                int ty = y + j;
                if (ty < 0 || ty >= res)
                {
                    continue;
                }
                for (int i = 0; i < map.GetLength(1); i++)
                {
                    int tx = x + i;
                    if (tx < 0 || tx >= res)
                    {
                        continue;
                    }
                    for (int l = 0; l < layers; l++)
                    {
                        m_Alphamaps[ty, tx, l] = map[j, i, l];
                    }
                }
            }
        }

        // Details

        public int detailResolution
        {
            get { return m_DetailResolution; }
        }

        public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
        {
            // resolutionPerPatch is ignored, and every detail layer is dropped.
            m_DetailResolution = Mathf.Max(detailResolution, 0);
            m_DetailLayers.Clear();
        }

        private int[,] DetailLayer(int layer)
        {
            int[,] map;
            if (!m_DetailLayers.TryGetValue(layer, out map))
            {
                map = new int[m_DetailResolution, m_DetailResolution];
                m_DetailLayers[layer] = map;
            }
            return map;
        }

        // details indexed [y, x].
        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details)
        {
            int res = m_DetailResolution;
            int[,] map = DetailLayer(layer);
            for (int y = 0; y < details.GetLength(0); y++)
            {
                int ty = yBase + y;
                if (ty < 0 || ty >= res)
                {
                    continue;
                }
                for (int x = 0; x < details.GetLength(1); x++)
                {
                    int tx = xBase + x;
                    if (tx < 0 || tx >= res)
                    {
                        continue;
                    }
                    map[ty, tx] = details[y, x];
                }
            }
        }

        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
        {
            int[,] result = new int[Mathf.Max(height, 0), Mathf.Max(width, 0)];
            int res = m_DetailResolution;
            int[,] map;
            if (res == 0 || !m_DetailLayers.TryGetValue(layer, out map))
            {
                return result;
            }
            for (int y = 0; y < height; y++)
            {
                int sy = Mathf.Clamp(yBase + y, 0, res - 1);
                for (int x = 0; x < width; x++)
                {
                    result[y, x] = map[sy, Mathf.Clamp(xBase + x, 0, res - 1)];
                }
            }
            return result;
        }

        // Trees

        public TreeInstance[] treeInstances
        {
            get { return (TreeInstance[])m_TreeInstances.Clone(); }
            set { m_TreeInstances = value == null ? new TreeInstance[0] : (TreeInstance[])value.Clone(); }
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
        public float detailObjectDensity = 1f;

        // The first enabled terrain on an active object of the scene, or null.
        public static Terrain activeTerrain
        {
            get
            {
                foreach (Terrain terrain in Host.Active<Terrain>())
                {
                    if (terrain.enabled)
                    {
                        return terrain;
                    }
                }
                return null;
            }
        }

        // Height of the surface at worldPosition's x,z, above the terrain's own y.
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null)
            {
                return 0f;
            }
            Vector3 pos = transform.position;
            Vector3 size = terrainData.size;
            float u = size.x > 0f ? (worldPosition.x - pos.x) / size.x : 0f;
            float v = size.z > 0f ? (worldPosition.z - pos.z) / size.z : 0f;
            return terrainData.GetInterpolatedHeight(u, v);
        }

        // Up-facing surface normal at worldPosition's x,z.
        internal Vector3 NormalAt(Vector3 worldPosition)
        {
            if (terrainData == null)
            {
                return Vector3.up;
            }
            Vector3 pos = transform.position;
            Vector3 size = terrainData.size;
            float u = size.x > 0f ? (worldPosition.x - pos.x) / size.x : 0f;
            float v = size.z > 0f ? (worldPosition.z - pos.z) / size.z : 0f;
            float dx;
            float dz;
            terrainData.GetGradient(u, v, out dx, out dz);
            return new Vector3(-dx, 1f, -dz).normalized;
        }

        /// <summary>
        /// Does nothing here; in Unity it pushes changed terrain data to the rendered terrain.
        /// </summary>
        public void Flush()
        {
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }
    }
}

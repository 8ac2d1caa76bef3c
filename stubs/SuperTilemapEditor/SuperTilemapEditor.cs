// Stand-in for Super Tilemap Editor (CreativeSpore.SuperTilemapEditor): a grid of tile data with its tileset's tiles; no meshes, no colliders.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public enum eTileCollider { None, Full }

    public struct TileColliderData
    {
        public eTileCollider type;
    }

    public class ParameterContainer
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public int GetIntParam(string name, int defaultValue = 0) => ints.TryGetValue(name, out var v) ? v : defaultValue;
        public void SetValue(string name, int value) { ints[name] = value; }
    }

    public class Tile
    {
        public TileColliderData collData;
        public ParameterContainer paramContainer = new ParameterContainer();
    }

    public class Tileset : ScriptableObject
    {
        public const uint k_TileData_Empty = 0xFFFFFFFF;
        public const uint k_TileDataMask_TileId = 0x0000FFFF;
        public List<Tile> Tiles = new List<Tile>();
    }

    public class STETilemap : MonoBehaviour
    {
        public Tileset Tileset;
        public Vector2 CellSize { get; set; } = Vector2.one;
        // Cells kept in one array (copied by Instantiate) covering [originX, originX + width) x [originY, originY + height).
        uint[] cells = new uint[0];
        int originX, originY, width, height;

        public int MinGridX { get; private set; }
        public int MinGridY { get; private set; }
        public int MaxGridX { get; private set; }
        public int MaxGridY { get; private set; }
        public int GridWidth => MaxGridX - MinGridX + 1;
        public int GridHeight => MaxGridY - MinGridY + 1;

        public uint GetTileData(int gridX, int gridY)
        {
            int x = gridX - originX, y = gridY - originY;
            return x >= 0 && y >= 0 && x < width && y < height ? cells[y * width + x] : Tileset.k_TileData_Empty;
        }

        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            int x = gridX - originX, y = gridY - originY;
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                if (tileData == Tileset.k_TileData_Empty) return;
                int nx = Math.Min(originX, gridX - 8), ny = Math.Min(originY, gridY - 8);
                int nw = Math.Max(originX + width, gridX + 9) - nx, nh = Math.Max(originY + height, gridY + 9) - ny;
                var n = new uint[nw * nh];
                Array.Fill(n, Tileset.k_TileData_Empty);
                for (int j = 0; j < height; j++) Array.Copy(cells, j * width, n, (j + originY - ny) * nw + originX - nx, width);
                cells = n; originX = nx; originY = ny; width = nw; height = nh;
                x = gridX - originX; y = gridY - originY;
            }
            cells[y * width + x] = tileData;
            if (tileData == Tileset.k_TileData_Empty) return;
            MinGridX = Math.Min(MinGridX, gridX); MinGridY = Math.Min(MinGridY, gridY);
            MaxGridX = Math.Max(MaxGridX, gridX); MaxGridY = Math.Max(MaxGridY, gridY);
        }

        public Tile GetTile(int gridX, int gridY)
        {
            uint data = GetTileData(gridX, gridY);
            if (data == Tileset.k_TileData_Empty || Tileset == null) return null;
            int id = (int)(data & Tileset.k_TileDataMask_TileId);
            return id < Tileset.Tiles.Count ? Tileset.Tiles[id] : null;
        }

        public void ClearMap() { cells = new uint[0]; originX = originY = width = height = 0; MinGridX = MinGridY = MaxGridX = MaxGridY = 0; }

        public void UpdateMesh() { }
    }

    public class TilemapGroup : MonoBehaviour
    {
        [NonSerialized] List<STETilemap> tilemaps;

        // The tilemaps are this object's children, as the editor lists them.
        public List<STETilemap> Tilemaps
        {
            get
            {
                if (tilemaps == null || tilemaps.Count == 0 || tilemaps[0] == null || tilemaps[0].transform.parent != transform)
                    tilemaps = new List<STETilemap>(GetComponentsInChildren<STETilemap>(true));
                return tilemaps;
            }
        }
    }
}

// Stand-in for Super Tilemap Editor (CreativeSpore.SuperTilemapEditor): a grid of tile data with its tileset's tiles, the tiles' prefabs placed as children and solid boxes over the tiles that have a collider; no meshes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    /// <summary>
    /// STE also has a Polygon collider type; here a tile collider is either None or the whole cell.
    /// </summary>
    public enum eTileCollider { None, Full }

    public struct TileColliderData
    {
        public eTileCollider type;
    }

    public class ParameterContainer : Dictionary<string, int>
    {
        public int GetIntParam(string name, int defaultValue = 0) => TryGetValue(name, out var v) ? v : defaultValue;
    }

    public class Tile
    {
        public TileColliderData collData;
        public ParameterContainer paramContainer = new ParameterContainer();
        public GameObject prefab;
    }

    public class Tileset : ScriptableObject
    {
        public const uint k_TileData_Empty = 0xFFFFFFFF;
        public const uint k_TileDataMask_TileId = 0x0000FFFF;
        public List<Tile> Tiles = new List<Tile>();
    }

    public class STETilemap : MonoBehaviour, ISerializationCallbackReceiver
    {
        public Tileset Tileset;
        public Vector2 CellSize { get; set; } = Vector2.one;
        // Cells kept in one array (copied by Instantiate) covering [originX, originX + width) x [originY, originY + height).
        uint[] cells = new uint[0];
        int originX, originY, width, height;
        // The prefab file's cells: rows of text, top row first, a character a cell ('.' empty, '0'-'9' then 'a'-'z' a tile id).
        string[] rows = new string[0];
        readonly Dictionary<(int, int), KeyValuePair<Tile, GameObject>> tileObjs = new Dictionary<(int, int), KeyValuePair<Tile, GameObject>>();
        List<BoxCollider2D> colliders = new List<BoxCollider2D>();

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

        /// <summary>
        /// The stub rebuilds its cells from the serialized text rows after loading, where STE keeps
        /// tile data in chunk objects under the tilemap.
        /// </summary>
        public void OnAfterDeserialize()
        {
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    if (rows[y][x] != '.') SetCell(x, rows.Length - 1 - y, (uint)"0123456789abcdefghijklmnopqrstuvwxyz".IndexOf(rows[y][x]));
        }

        // As in STE, setting a tile whose tile has a prefab places a copy of it at the cell's centre, and a changed tile loses its old copy.
        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            SetCell(gridX, gridY, tileData);
            Tile tile = GetTile(gridX, gridY);
            if (tileObjs.TryGetValue((gridX, gridY), out var had))
            {
                if (had.Key == tile) return;
                Destroy(had.Value);
                tileObjs.Remove((gridX, gridY));
            }
            if (tile == null || tile.prefab == null) return;
            GameObject g = Instantiate(tile.prefab, transform);
            g.transform.localPosition = new Vector3((gridX + 0.5f) * CellSize.x, (gridY + 0.5f) * CellSize.y);
            tileObjs[(gridX, gridY)] = new KeyValuePair<Tile, GameObject>(tile, g);
        }

        void SetCell(int gridX, int gridY, uint tileData)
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

        public void ClearMap()
        {
            cells = new uint[0]; originX = originY = width = height = 0; MinGridX = MinGridY = MaxGridX = MaxGridY = 0;
            foreach (var o in tileObjs.Values) Destroy(o.Value);
            tileObjs.Clear();
            UpdateMesh();
        }

        // The tilemap's collider: solid boxes over the cells whose tile has one, each row's runs merged and equal runs above each other joined.
        public void UpdateMesh()
        {
            // Builds only colliders, as BoxCollider2D components on the tilemap's own object that
            // are reused between calls; STE's UpdateMesh instead rebuilds the tile meshes and the
            // colliders of the tilemap's chunk objects.
            var boxes = new List<(int x0, int x1, int y0, int y1)>();
            var below = new Dictionary<(int, int), int>();
            for (int y = originY; y < originY + height; y++)
            {
                var row = new Dictionary<(int, int), int>();
                for (int x = originX; x < originX + width; x++)
                {
                    if (!Solid(x, y)) continue;
                    int x0 = x;
                    while (Solid(x + 1, y)) x++;
                    if (below.TryGetValue((x0, x), out int i)) boxes[i] = (x0, x, boxes[i].y0, y);
                    else { i = boxes.Count; boxes.Add((x0, x, y, y)); }
                    row[(x0, x)] = i;
                }
                below = row;
            }
            for (int i = 0; i < boxes.Count; i++)
            {
                if (i == colliders.Count) colliders.Add(gameObject.AddComponent<BoxCollider2D>());
                var b = boxes[i];
                colliders[i].size = new Vector2((b.x1 - b.x0 + 1) * CellSize.x, (b.y1 - b.y0 + 1) * CellSize.y);
                colliders[i].offset = new Vector2((b.x0 + b.x1 + 1) * 0.5f * CellSize.x, (b.y0 + b.y1 + 1) * 0.5f * CellSize.y);
            }
            for (int i = colliders.Count - 1; i >= boxes.Count; i--) { Destroy(colliders[i]); colliders.RemoveAt(i); }
        }

        bool Solid(int x, int y) => GetTile(x, y) is Tile t && t.collData.type != eTileCollider.None;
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

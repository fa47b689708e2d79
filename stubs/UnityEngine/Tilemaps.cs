// Stands in for Unity's UnityEngine.Tilemaps: tiles and a tilemap of 1-unit cells with the grid at the origin.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Tilemaps {
    public abstract class TileBase : ScriptableObject { }

    public class Tile : TileBase {
        public enum ColliderType { None, Sprite, Grid }

        public Sprite sprite;
        public Color color = Color.white;
        public ColliderType colliderType = ColliderType.Sprite;
    }

    public class Tilemap : Behaviour {
        [SerializeField] Dictionary<Vector3Int, TileBase> cells = new Dictionary<Vector3Int, TileBase>();

        /// <summary>A null tile empties the cell.</summary>
        public void SetTile(Vector3Int position, TileBase tile) {
            if (tile == null) cells.Remove(position);
            else cells[position] = tile;
        }
        public void SetTiles(Vector3Int[] positionArray, TileBase[] tileArray) {
            for (int i = 0; i < positionArray.Length; i++) SetTile(positionArray[i], tileArray[i]);
        }
        public TileBase GetTile(Vector3Int position) => cells.TryGetValue(position, out TileBase tile) ? tile : null;
        public void ClearAllTiles() => cells.Clear();

        /// <summary>The bounds are always tight already.</summary>
        public void CompressBounds() { }

        /// <summary>The tight bounds of the non-empty cells; an empty map has size 0.</summary>
        public BoundsInt cellBounds {
            get {
                if (cells.Count == 0) return new BoundsInt();
                var min = new Vector3Int(cells.Keys.Min(p => p.x), cells.Keys.Min(p => p.y), cells.Keys.Min(p => p.z));
                var max = new Vector3Int(cells.Keys.Max(p => p.x), cells.Keys.Max(p => p.y), cells.Keys.Max(p => p.z));
                return new BoundsInt(min, max - min + Vector3Int.one);
            }
        }

        /// <summary>In the order of bounds.allPositionsWithin.</summary>
        public TileBase[] GetTilesBlock(BoundsInt bounds) {
            var tiles = new List<TileBase>();
            foreach (Vector3Int position in bounds.allPositionsWithin) tiles.Add(GetTile(position));
            return tiles.ToArray();
        }

        public Vector3 CellToWorld(Vector3Int cellPosition) => cellPosition;
        public Vector3Int WorldToCell(Vector3 worldPosition) => Vector3Int.FloorToInt(worldPosition);

        /// <summary>From the cell's Tile; an empty cell has none.</summary>
        public Tile.ColliderType GetColliderType(Vector3Int position) => GetTile(position) is Tile tile ? tile.colliderType : Tile.ColliderType.None;
        /// <summary>From the cell's Tile; an empty cell is clear.</summary>
        public Color GetColor(Vector3Int position) => GetTile(position) is Tile tile ? tile.color : Color.clear;
    }

    public class TilemapRenderer : Renderer { }
}

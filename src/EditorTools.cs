/*
 * Scans the first Tilemap found in the scene and collects the world position of each occupied cell
 * into a list, which is rebuilt from empty on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class EditorTools : MonoBehaviour
{
    private List<Vector3> tileWorldLocations = new List<Vector3>();
 
    public void TileMapTest()
    {
        Tilemap t = FindObjectOfType<Tilemap>();
        tileWorldLocations = new List<Vector3>();

        foreach (var pos in t.cellBounds.allPositionsWithin)
        {
            Vector3Int localPlace = new Vector3Int(pos.x, pos.y, pos.z);
            Vector3 place = t.CellToWorld(localPlace);

            // The cell bounds can include empty cells, so HasTile filters them out, and only
            // occupied cells add their CellToWorld origin to the list.
            if (t.HasTile(localPlace))
            {
                //Tile at "place"
                tileWorldLocations.Add(place);
                TileBase tb = t.GetTile(localPlace);
            }
        }

        BoundsInt bounds = t.cellBounds;
        TileBase[] allTiles = t.GetTilesBlock(bounds);
    }

    private void CreateTilePolygonCollider()
    {
    }

}

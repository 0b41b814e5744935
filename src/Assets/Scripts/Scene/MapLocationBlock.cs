/*
 * Groups the map locations below it into one page of the map. A block is available when GameMaster
 * does not lock it by its object name and at least one of its locations is marked Ready; both are
 * recomputed on every IsAvailable query.
 */
using UnityEngine;

public class MapLocationBlock : ScreenObject
{
    public string MapBlockNameID;

    private MapLocation[] MyLocations;

    public bool _blocked;
    public bool _visited;

    /// <summary>
    /// Returns the first child location containing the scene, or null.
    /// </summary>
    public MapLocation GetLocation(string location)
    {
        foreach (MapLocation loc in MyLocations)
        {
            if (loc.ContainsScene(location))
            {
                return loc;
            }
        }
        return null;
    }

    public bool ContainsLocation(string location)
    {
        MapLocation mapLoc = GetLocation(location);
        return mapLoc != null;
    }

    public bool IsAvailable
    {
        get
        {
            UpdateStatus(); // asked when needed: MapGui.Start may ask before this block's Start, its locations' Awake has run by then
            if (_blocked)
            {
                return false;
            }
            return _visited;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Includes inactive children, so hidden locations still count.
        MyLocations = transform.GetComponentsInChildren<MapLocation>(true);
    }

    protected void UpdateStatus()
    {
        _blocked = GameMaster.MapBlockLocked(name);
        _visited = false;
        foreach (MapLocation loc in MyLocations)
        {
            if (loc.Ready)
            {
                _visited = true;
                break;
            }
        }
    }
}

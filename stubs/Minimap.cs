// Stand-in for the minimap asset, which can't be had here: only the members the scripts set.
using UnityEngine;

/// <summary>
/// The minimap; it follows playerTransform.
/// </summary>
public class MapCanvasController : MonoBehaviour
{
    public Transform playerTransform;
}

/// <summary>
/// Whether its object shows on the minimap.
/// </summary>
public class MapMarker : MonoBehaviour
{
    public bool isActive = true;
}

/*
 * Marker type for a medikit item; it only inherits the section lookup.
 */
using UnityEngine;

public class Medikit : LevelObject 
{
}

/*
 * Marker type for a money item; it only inherits the section lookup.
 */
using UnityEngine;

public class Money : LevelObject
{
}

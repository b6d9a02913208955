using UnityEngine;

public class Treasure : LevelObject
{
}

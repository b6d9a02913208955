/*
 * Lets every level item, the player included, find which level section it stands in by shifting
 * its world x and z by half the outer level size and flooring.
 */
using UnityEngine;

public class LevelObject : MonoBehaviour 
{
	public Vector2 GetSectionIndices()
	{
		/** 
		 *Returns indices that indicate in which section of the 
		 *generated level this LevelObject is currently in.
		 **/
		
		Vector2 sectionIndices = Vector2.zero;
		int levelsize = Game.GetOuterLevelSize();
		
		// With a level size of 5, an x of -2.3 becomes 0.2 and floors to section 0.
		sectionIndices.x = Mathf.Floor(transform.position.x + (levelsize / 2.0f));
		sectionIndices.y = Mathf.Floor(transform.position.z + (levelsize / 2.0f));
		
		return sectionIndices;
	}
}

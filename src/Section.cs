/*
 * Gives one level section random floor and wall textures. Awake loads ten textures, collects floor
 * planes under the TilePlane child and wall planes under DoubleSidedPlane, and textures the walls
 * once. Floors are textured only through AllowMove, which Awake calls with true. A later
 * AllowMove(false) swaps every floor to the fixed floor texture, and AllowMove(true) rolls them
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Section : MonoBehaviour 
{
	private const float SPECIAL_TEXTURE_CHANCE = 0.1f; // Chance that a special textures replaced the default textures
	/// <summary>
	/// Eight is only the starting capacity; the lists grow as needed, are filled once in Awake and
	/// reused by every AllowMove call.
	/// </summary>
	private List<GameObject> floorPlanes = new List<GameObject>(8);
	private List<GameObject> innerWallPlanes = new List<GameObject>(8);
	private List<GameObject> outerWallPlanes = new List<GameObject>(8);

	private Texture fixedFloorTexture;
	private Texture floorTexture;
	private Texture floorTexture1;
	private Texture floorTexture2;
	private Texture innerWallTexture;
	private Texture innerWallTexture1;
	private Texture innerWallTexture2;
	private Texture outerWallTexture;
	private Texture outerWallTexture1;
	private Texture outerWallTexture2;
	
	public void Awake()
	{
		//Load the textures
		fixedFloorTexture = (Texture)Resources.Load("Textures/fixedFloor");
		floorTexture =      (Texture)Resources.Load("Textures/floor");
		floorTexture1 =     (Texture)Resources.Load("Textures/floor_1");
		floorTexture2 =     (Texture)Resources.Load("Textures/floor_2");
		innerWallTexture =  (Texture)Resources.Load("Textures/innerWall");
		innerWallTexture1 = (Texture)Resources.Load("Textures/innerWall_1");
		innerWallTexture2 = (Texture)Resources.Load("Textures/innerWall_2");
		outerWallTexture =  (Texture)Resources.Load("Textures/outerWall");
		outerWallTexture1 = (Texture)Resources.Load("Textures/outerWall_1");
		outerWallTexture2 = (Texture)Resources.Load("Textures/outerWall_2");
		
		// Anisotropic filtering keeps the textures sharp at the grazing angles seen from the low
		// following camera.
		fixedFloorTexture.anisoLevel = 4;
		floorTexture.anisoLevel = 4;
		floorTexture1.anisoLevel = 4;
		floorTexture2.anisoLevel = 4;
		innerWallTexture.anisoLevel = 4;
		innerWallTexture1.anisoLevel = 4;
		innerWallTexture2.anisoLevel = 4;
		outerWallTexture.anisoLevel = 4;
		outerWallTexture1.anisoLevel = 4;
		outerWallTexture2.anisoLevel = 4;
		
		//Get all planes and separate them ito three groups

		foreach(Transform child in transform)
		{
			if(child.name == "TilePlane")
			{
				foreach(Transform tilePlane in child)
				{
					floorPlanes.Add(tilePlane.gameObject);
				}
			}
			else if(child.name == "DoubleSidedPlane")
			{
				foreach(Transform plane in child)
				{
					if(plane.name == "Plane_inner")
					{
						innerWallPlanes.Add(plane.gameObject);
					}
					else //Other plane, must be outer plane
					{
						// Any child of DoubleSidedPlane not named Plane_inner lands here, whatever
						// its name.
						outerWallPlanes.Add(plane.gameObject);
						
					}
				}
			}
		}
		
		//Assign random textures with the chance of SPECIAL_TEXTURE_CHANCE to have a special texture
		//We store the planes in the section, since in having them here, we keep a reference
		//to the planes instead of looking up the tile plane objects by name, which would be far slower
		
		foreach(GameObject innerWallPlane in innerWallPlanes)
		{
			// A first roll above 0.1 keeps the default texture; otherwise a second roll picks _1
			// below 0.5 and _2 above it, so a roll of 0.07 then 0.3 gives _1, and each alternate
			// appears about 5% of the time.
			if(Random.Range(0f, 1f) > SPECIAL_TEXTURE_CHANCE)
			{
				// Reading renderer.material gives this plane its own material instance, so setting
				// mainTexture changes only this plane.
				innerWallPlane.renderer.material.mainTexture = innerWallTexture;
			}
			else if(Random.Range(0f, 1f) < 0.5f)
			{
				innerWallPlane.renderer.material.mainTexture = innerWallTexture1;
			}
			else
			{
				innerWallPlane.renderer.material.mainTexture = innerWallTexture2;
			}
			
		}
		
		// Outer walls use the same two-roll rule as inner walls.
		foreach(GameObject outerWallPlane in outerWallPlanes)
		{
			if(Random.Range(0f, 1f) > SPECIAL_TEXTURE_CHANCE)
			{
				outerWallPlane.renderer.material.mainTexture = outerWallTexture;
			}
			else if(Random.Range(0f, 1f) < 0.5f)
			{
				outerWallPlane.renderer.material.mainTexture = outerWallTexture1;
			}
			else
			{
				outerWallPlane.renderer.material.mainTexture = outerWallTexture2;
			}
			
		}
		
		// Floors get their first random textures through the same method used to re-enable
		// movement.
		AllowMove(true);
	}

	public void Update()
	{

	}
	
	public void AllowMove(bool moveAllowed)
	{
		/**
		 *Memory efficient hack to avoid having to check wether
		 *a section has already been removed in the Level.cs file
		 *to make sure there are no collisions with level object corners
		 *due to a lack of floor. The player will be able to see a difference
		 *between the movable floor and the fixed floor tiles.
		 **/

		if(moveAllowed)
		{
			// Every call rolls each floor plane again, so re-enabling a section also changes its
			// floor pattern.
			foreach(GameObject floorPlane in floorPlanes)
			{
				if(Random.Range(0f, 1f) > SPECIAL_TEXTURE_CHANCE)
				{
					floorPlane.renderer.material.mainTexture = floorTexture; //Original texture
				}
				else if(Random.Range(0f, 1f) < 0.5f)
				{
					floorPlane.renderer.material.mainTexture = floorTexture1; //Other textures
				}
				else
				{
					floorPlane.renderer.material.mainTexture = floorTexture2;
				}
			}
		}
		else
		{
			foreach(GameObject floorPlane in floorPlanes)
			{
				floorPlane.renderer.material.mainTexture = fixedFloorTexture;
			}
		}
	}
}

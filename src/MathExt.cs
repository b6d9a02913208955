/*
 * Float helpers: a tolerant equality test used to read the player's facing, and a Vector3 lerp
 * built from three Mathf.Lerp calls.
 */
using UnityEngine;

public class MathExt
{
	public static bool Equals(float a, float b)
	{
		/**
		 *Because small amounts of inaccuracy in the computation of 
		 *floating points, simple comparisons bare be inaccurate.
		 *Use this function to circumvent these inaccuracies.
		 **/
		
		return (Mathf.Abs(a - b) < 0.1); //Values closer than 0.1 count as equal
	}
	
	/// <summary>
	/// Mathf.Lerp clamps t to 0..1, so values outside that range return a or b.
	/// </summary>
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		/** 
		 * Linearly interpolates between two Vector3 by interpolating
		 * each component separately with Mathf.Lerp.
		 **/
		
		return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
	}
}

/*
 * Static helpers: a float formatter with a fixed decimal count built by plain concatenation, and a
 * mouse position flipped into GUI coordinates for hit-testing the HUD rects.
 */
using UnityEngine;

public class Util
{
	public static string FloatToString(float value, int decimals)
	{
		/**
		 * Transforms the float into a string with decimals. Only the amount of decimals is decided
		 *by the programmer, not the input float to prevent Garbage Collection.
		 *
		 *Implementation based on: http://answers.unity3d.com/questions/294974/setting-precision-on-a-float-c.html
		 **/

		int intValue = (int)(Mathf.Abs(value)); //The sign is written in front of the absolute value
		// For 3.14159 and 2 decimals this gives 314 - 300 = 14, so the result is 3.14; extra
		// digits are truncated, not rounded.
		int decimalValue = (int)(Mathf.Abs(value) * Mathf.Pow(10, decimals)) - intValue * (int)Mathf.Pow(10, decimals);

		string decimalString = "" + decimalValue;
		// Left-pads with zeros, so 7.0625 with 3 decimals gives 62, which becomes 062 and yields
		// 7.062.
		while(decimalString.Length < decimals)
		{
			decimalString = "0" + decimalString;
		}

		return (value < 0 ? "-" : "")+intValue+"."+decimalString; //Custom string concatentation due to the lack of String.Format() support
	}

	public static Vector2 GetInvertedMousePosition()
	{
		/**
		 *We return the inverted mouse position since we are using the IMGUI
		 *which is backwards compatible with iOS. In IMGUI, the y-axis is flipped.
		 **/

		Vector3 mousePosition = Input.mousePosition;
		return new Vector2(mousePosition.x, Screen.height - mousePosition.y);
	}
}

using UnityEngine;

public class FontWriter : MonoBehaviour {
	//Private static fields
	private static Vector2 characterSize = new Vector2 (15, 15);
	private const float spacing = 15;
	private const string PATH = "Textures/";
	private static Texture[] textures;
	
	//Please set up the textures in the desired order.
	private enum Characters
	{
		_0 = 0,
		_1 = 1, 
		_2 = 2, 
		_3 = 3, 
		_4 = 4, 
		_5 = 5, 
		_6 = 6, 
		_7 = 7, 
		_8 = 8, 
		_9 = 9,
		PERCENTAGE = 10,
		COUNT = 11 //Used simply to retrieve Characters array's size.
	};
	
	///////////////////////////////////////////////////////////////////////////////
	// Initialization
	///////////////////////////////////////////////////////////////////////////////

	public void Awake() {
		//Load all textures.
		textures = new Texture[] {
						Resources.Load(PATH + "0") as Texture, 
						Resources.Load(PATH + "1") as Texture,
						Resources.Load(PATH + "2") as Texture,
						Resources.Load(PATH + "3") as Texture,
						Resources.Load(PATH + "4") as Texture,
						Resources.Load(PATH + "5") as Texture,
						Resources.Load(PATH + "6") as Texture,
						Resources.Load(PATH + "7") as Texture,
						Resources.Load(PATH + "8") as Texture,
						Resources.Load(PATH + "9") as Texture,
						Resources.Load(PATH + "percentage") as Texture
					};
	}
	
	///////////////////////////////////////////////////////////////////////////////
	// Public methods
	///////////////////////////////////////////////////////////////////////////////
	
	public static void WriteString(Rect rect, string s) {
		bool ignore = false;
		Rect area = new Rect(rect.x + rect.width - s.Length * spacing, rect.y, characterSize.x, characterSize.y);
		for (int i = 0; i < s.Length; i++) {
			ignore = false;
			int num = (int)Characters.PERCENTAGE; //By default, percentage.
			
			//Determine which character it is.
			if ('0' <= s[i] && s[i] <= '9') {
				num = s[i] - '0';
			} else if (s[i] == ' ') {
				ignore = true; //We'll skip drawing textures for this character.
			} else if (s[i] == '.') {
				ignore = true; //We'll skip drawing textures for this character.
			}
			
			if (!ignore) {
				GUI.DrawTexture(area, textures[num]);
			}

			area.x += spacing;
		}
	}
}

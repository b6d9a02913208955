/*
 * Turns input into grid moves for the player, but only while the game is in the moving state.
 * Input comes from clicks on the drawn HUD buttons or from the arrow keys, and each frame applies
 * at most one step or quarter turn. Update latches input into the *ButtonUsed flags and acts on
 * them at once, LateUpdate clears them after all Updates, and OnGUI draws the buttons at the same
 * rects used for hit-testing. Other code gates forward and backward steps through the two setters.
 * Each step costs one health point and plays one of four footstep clips.
 */
using UnityEngine;

public class Player : LevelObject
{
	/// <summary>
	/// Set from outside; when false the matching input is ignored, and for forward the button is
	/// also hidden.
	/// </summary>
	private bool moveForwardPossible = true;
	private bool moveBackwardPossible = true;

	private bool moveForwardButtonUsed = false;
	private bool moveLeftButtonUsed = false;
	private bool moveRightButtonUsed = false;
	private bool moveBackwardButtonUsed = false;

	/// <summary>
	/// GUI-space rects with y growing downward, shared by hit tests and drawing, which is why
	/// clicks are tested against the flipped mouse position.
	/// </summary>
	private Rect LEFT_BUTTON_RECT = new Rect(198f, 379f, 61f, 62f);
	private Rect RIGHT_BUTTON_RECT = new Rect(342f, 379f, 60f, 57f);
	private Rect FORWARD_BUTTON_RECT = new Rect(266f, 379f, 67f, 64f);

	private Texture hudTex_controllerForward;
	private Texture hudTex_controllerLeft;
	private Texture hudTex_controllerRight;

	private AudioClip sfxSteps1;
	private AudioClip sfxSteps2;
	private AudioClip sfxSteps3;
	private AudioClip sfxSteps4;

	private void Awake()
	{
		hudTex_controllerForward = (Texture)Resources.Load("Textures/controller_forward");
		hudTex_controllerLeft = (Texture)Resources.Load("Textures/controller_left");
		hudTex_controllerRight = (Texture)Resources.Load("Textures/controller_right");

		sfxSteps1 = (AudioClip)Resources.Load("Sfx/steps1");
		sfxSteps2 = (AudioClip)Resources.Load("Sfx/steps2");
		sfxSteps3 = (AudioClip)Resources.Load("Sfx/steps3");
		sfxSteps4 = (AudioClip)Resources.Load("Sfx/steps4");
	}

	public void Update()
	{
		if(Game.GetState() == Game.State.MOVING) //Only move when the game in in the moving state
		{
			/** We check the state of the buttons and keyboard inputs
			 *We also set whether the buttons are used.
			 *We do this in a seperate list in order to enable keyboard
			 *and mouse button unity. If we were to leave out the second
			 *definition, we cannot decide whether to disable both buttons 
			 *(since they share the same lock). 
			 **/

			if((LEFT_BUTTON_RECT.Contains(Util.GetInvertedMousePosition()) && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.LeftArrow))
			{
				if(!Game.ignoringInput) //If the input is allowed, set the button to used.
				{
					moveLeftButtonUsed = true;
				}
			}

			if((RIGHT_BUTTON_RECT.Contains(Util.GetInvertedMousePosition()) && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.RightArrow))
			{
				if(!Game.ignoringInput)
				{
					moveRightButtonUsed = true;
				}
			}

			if(moveForwardPossible) //We only allow the user to move forward if that is actually possible
			{
				if((FORWARD_BUTTON_RECT.Contains(Util.GetInvertedMousePosition()) && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.UpArrow))
				{
					if(!Game.ignoringInput)
					{
						moveForwardButtonUsed = true;
					}
				}
			}

			// Backward has no on-screen button; only the down arrow triggers it.
			if(moveBackwardPossible && Input.GetKeyDown(KeyCode.DownArrow))
			{
				if(!Game.ignoringInput)
				{
					moveBackwardButtonUsed = true;
				}
			}

			//Rotate or move the player based on the button used
			if(moveForwardButtonUsed)
			{
				// The else-if chain gives forward priority, then left, right and backward, so
				// several inputs in one frame still yield one action; the step is one unit along
				// the facing.
				transform.position += transform.forward;
				Game.health--;
				PlayRandomMoveSound();
			}
			else if(moveLeftButtonUsed)
			{
				// The two-argument RotateAround takes its angle in radians, hence the conversion;
				// a negative angle about world up is a left turn.
				transform.RotateAround(Vector3.up, -90 * Mathf.Deg2Rad);
			}
			else if(moveRightButtonUsed)
			{
				transform.RotateAround(Vector3.up, 90 * Mathf.Deg2Rad);
			}
			else if(moveBackwardButtonUsed)
			{
				transform.position -= transform.forward;
				Game.health--;
				PlayRandomMoveSound();
			}
		}
	}

	public void LateUpdate()
	{
		/**
		 *We reset all button input values once their value has been used
		 *in the Update() code. 
		 **/

		moveForwardButtonUsed = false;
		moveLeftButtonUsed = false;
		moveRightButtonUsed = false;
		moveBackwardButtonUsed = false;
	}

	public void OnGUI()
	{
		/** 
		 *We draw the buttons if the game is in the move mode
		 *and we will conditionally draw the forward button.
		 **/

		if(Game.GetState() == Game.State.MOVING)
		{
			GUI.DrawTexture(LEFT_BUTTON_RECT, hudTex_controllerLeft);
			GUI.DrawTexture(RIGHT_BUTTON_RECT, hudTex_controllerRight);

			if(moveForwardPossible)
			{
				GUI.DrawTexture(FORWARD_BUTTON_RECT, hudTex_controllerForward);
			}
		}
	}

	public void SetMoveForwardPossible(bool moveForwardPossible)
	{
		this.moveForwardPossible = moveForwardPossible;
	}

	public void SetMoveBackwardPossible(bool moveBackwardPossible)
	{
		this.moveBackwardPossible = moveBackwardPossible;
	}

	// Returns the direction N/E/S/W 
	public string GetDirection()
	{
		// Stays empty when forward matches none of the four axes within MathExt's 0.1 tolerance.
		string direction = string.Empty;
		
		//North
		if(MathExt.Equals(transform.forward.x, 0f) && MathExt.Equals(transform.forward.z, 1f))
		{
			direction = "N";
		}
		//East
		else if(MathExt.Equals(transform.forward.x, 1f) && MathExt.Equals(transform.forward.z, 0f))
		{
			direction = "E";
		}
		//South
		else if(MathExt.Equals(transform.forward.x, 0f) && MathExt.Equals(transform.forward.z, -1f))
		{
			direction = "S";
		}
		//West
		else if(MathExt.Equals(transform.forward.x, -1f) && MathExt.Equals(transform.forward.z, 0f))
		{
			direction = "W";
		}
		
		return direction;
	}

	private void PlayRandomMoveSound()
	{
		// The int overload of Random.Range excludes the maximum, so the index is 0 to 3, one per
		// clip.
		int randomIndex = Random.Range(0, 4);

		if(randomIndex == 0) //If 0 is chosen, play the first sound
		{
			// PlayOneShot plays the clip without replacing the source's own clip, so footsteps
			// from quick moves can overlap.
			audio.PlayOneShot(sfxSteps1);
		}
		else if(randomIndex == 1)
		{
			audio.PlayOneShot(sfxSteps2);
		}
		else if(randomIndex == 2)
		{
			audio.PlayOneShot(sfxSteps3);
		}
		else if(randomIndex == 3)
		{
			audio.PlayOneShot(sfxSteps4);
		}
	}
}

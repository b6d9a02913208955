/*
 * Runs a sliding-maze game as a Unity component. It builds a square grid of randomly typed and
 * rotated path sections, places the player, an exit and pickups, and drives play through a static
 * state machine. Update does the per-frame work of each state: pickups and win/loss checks while
 * moving, animating a slide, then easing every section back into its grid slot. OnGUI draws the
 * HUD and message boxes and turns a click or the space bar into a forward slide or a state change.
 * ChangeState is where transitions happen, and Reset rebuilds the whole level from innerLevelSize.
 */
using UnityEngine;
using System.Collections;

public class Game : MonoBehaviour
{
	//GUI
	private const float SLIDE_BUTTON_OFFSET_X = 150.0f;
	private const float SLIDE_BUTTON_OFFSET_Y = 150.0f;
	private const float SLIDE_BUTTON_SIZE_X = 75.0f;
	private const float SLIDE_BUTTON_SIZE_Y = 75.0f;

	//Game constants
	private const int MIN_LEVEL_SIZE = 2;
	private const int MAX_LEVEL_SIZE = 5;
	public const int HEALTH_DECREASE_WALK = 1;
	/// <summary>
	/// Subtracted in OnGUI each time a forward slide starts. From 100 health, twenty slides with no
	/// medikit bring it to 0.
	/// </summary>
	private const int HEALTH_DECREASE_SLIDE = 5;
	/// <summary>
	/// Paid only when every cell was visited. Otherwise the bonus equals the truncated explored
	/// percentage.
	/// </summary>
	private const int SCORE_INCREASE_FULL_EXPLORATION = 150;
	private const int SCORE_INCREASE_MONEY = 25;
	private const int SCORE_INCREASE_TREASURE = 50;
	/// <summary>
	/// Durations in seconds. Update counts them down with Time.deltaTime.
	/// </summary>
	private const float SLIDING_TIME = 1.875f;
	private const float ADJUSTING_TIME = 0.75f;

	/// <summary>
	/// Number of fixed cells per grid side. It grows by one per won level and goes back to
	/// MIN_LEVEL_SIZE in ResetGame. Level 1 uses 2, so the current value is also the number of the
	/// next level.
	/// </summary>
	private static int innerLevelSize = MIN_LEVEL_SIZE;
	/// <summary>
	/// Public and static so other code can read and change it. It may go below zero; the HUD and
	/// final score clamp it with Mathf.Max.
	/// </summary>
	public static int health = 100;

	//Rotation
	private Quaternion[] sectionRotationQuaternions = {Quaternion.AngleAxis(0, Vector3.up),
							  Quaternion.AngleAxis(90, Vector3.up),
							  Quaternion.AngleAxis(180, Vector3.up),
							  Quaternion.AngleAxis(270, Vector3.up)};

	//GUI texture positioning
	private Rect CONTINUE_BUTTON_RECT;
	/// <summary>
	/// Fixed pixel position that does not follow the screen size. The other message rectangles are
	/// computed once in Awake from Screen.width and Screen.height.
	/// </summary>
	private Rect PUSH_BUTTON_RECT;
	private Rect MESSAGE_BOX_TEXT_RECT;

	//Scene objects
	private GameObject[] sections;
	private GameObject floor;
	/// <summary>
	/// Fetched as a LevelObject component and cast, so the cast succeeds only if that component is
	/// a Player.
	/// </summary>
	private Player player;
	private LevelObject target;
	/// <summary>
	/// These lists hold the LevelObject components of live pickups. Update removes an entry when
	/// its object is collected, and CreateOtherLevelObjects rebuilds them every level.
	/// </summary>
	private ArrayList moneyObjects;
	private ArrayList medikitObjects;
	private ArrayList treasureObjects;
	private GameObject moneyPrefab;
	private GameObject medikitPrefab;
	private GameObject treasurePrefab;

	//States
	public enum State
	{
		/// <summary>
		/// Reset assigns INITIAL directly before calling ChangeState, so ChangeState has no cleanup
		/// to run. COUNT is not a state the game enters.
		/// </summary>
		INITIAL,
		SHOWING_WELCOME_MESSAGE,
		MOVING,
		SLIDING,
		SLIDING_ADJUSTING,
		SHOWING_LEVEL_WON_MESSAGE,
		GAME_COMPLETE,
		SHOWING_GAME_OVER_MESSAGE,
		COUNT
	}

	//LevelGenData
	private SectionInfo[,] maze;
	/// <summary>
	/// Outer indices of the exit. Both are always odd, so the exit sits on a fixed, unslidable
	/// cell.
	/// </summary>
	private Vector2 targetPosition = Vector2.zero;

	//GUI
	private Rect SLIDE_LEFT_BUTTON_RECT;
	private Rect SLIDE_RIGHT_BUTTON_RECT;
	private Rect SLIDE_BACKWARD_BUTTON_RECT;

	//States
	private static State state;

	//HUD data
	private int score;

	//HUD textures
	private Texture hudTex_scoreHealthBg;
	private Texture hudTex_scoreHealthText;
	private Texture hudTex_messageBox;
	private Texture hudTex_explored;
	private Texture hudTex_minimapBg;
	private Texture hudTex_minimapPlayerN;
	private Texture hudTex_minimapPlayerE;
	private Texture hudTex_minimapPlayerS;
	private Texture hudTex_minimapPlayerW;
	private Texture hudTex_minimapFixed;
	private Texture hudTex_minimapFixedVisited;
	private Texture hudTex_minimapRegular;
	private Texture hudTex_minimapRegularVisited;
	private Texture hudTex_minimapExit;
	private Texture hudTex_controllerPush;

	//Sfx
	private AudioClip sfxGameCompleted;
	private AudioClip sfxGameOver;
	private AudioClip sfxLevelCompleted;
	private AudioClip sfxMedikit;
	private AudioClip sfxMoney;
	private AudioClip sfxSliding1;
	private AudioClip sfxSliding2;
	private AudioClip sfxSliding3;
	private AudioClip sfxTreasure;

	//Music
	private AudioClip level1Music;
	private AudioClip level2Music;
	private AudioClip level3Music;

	//GameObject script stuff
	public static bool ignoringInput;

	//Sliding
	private SectionInfo slidingSectionInfo;
	/// <summary>
	/// The original GameObject of the edge section being wrapped. It stays in the scene through the
	/// slide and is destroyed when adjusting ends.
	/// </summary>
	private GameObject slidingSectionObject;
	/// <summary>
	/// New instance of the wrapped section, spawned one grid length away on the opposite side. It
	/// is animated one unit into the vacated slot and becomes the SectionInfo's sectionObject.
	/// </summary>
	private GameObject slidingSectionObjectCopy;
	private Vector3 slidingSectionObjectCopyStartPosition;
	private Vector3 slidingSectionObjectCopyEndPosition;
	/// <summary>
	/// Counts down from SLIDING_TIME. Update derives the 0 to 1 interpolation factor from it.
	/// </summary>
	private float slidingTimeLeft;
	/// <summary>
	/// Player start and end points of the slide. They differ by one unit only when the player
	/// stands in the sliding row or column.
	/// </summary>
	private Vector3 slidingPlayerStartPosition;
	private Vector3 slidingPlayerEndPosition;

	//Adjusting
	private Vector3[,] adjustingStartPositions;
	/// <summary>
	/// Snapshots taken on entering SLIDING_ADJUSTING. Interpolation always starts from them rather
	/// than from the current transform, which keeps the motion linear. They are cleared when
	/// adjusting ends.
	/// </summary>
	private Quaternion[,] adjustingStartQuaternions;
	private float adjustingTimeLeft;

	/// <summary>
	/// Loads every resource and finds the scene objects before calling Reset. Reset needs the
	/// floor, player, target, prefabs, section prefabs and music to be assigned first.
	/// </summary>
	public void Awake()
	{
		//GUI texture positioning
		this.CONTINUE_BUTTON_RECT = new Rect((Screen.width - 100f) / 2f - 10f, Screen.height - 135f + 25f, 140f, 60f);
		// The continue rectangle is roughly centred horizontally and placed near the bottom; the
		// message text area keeps a 125-pixel margin on both sides.
		this.PUSH_BUTTON_RECT = new Rect(265, 310, 66, 60);
		this.MESSAGE_BOX_TEXT_RECT = new Rect(125, 0, Screen.width - 250f, Screen.height - 100f);

		//Get scene objects
		this.floor = GameObject.Find("Floor");
		this.player = (Player)GameObject.Find("Player").GetComponent(typeof(LevelObject));
		this.target = (LevelObject)GameObject.Find("Target").GetComponent(typeof(LevelObject));

		//Get level object prefabs
		this.moneyPrefab = (GameObject)Resources.Load("Prefabs/Money");
		this.medikitPrefab = (GameObject)Resources.Load("Prefabs/Medikit");
		this.treasurePrefab = (GameObject)Resources.Load("Prefabs/Treasure");

		//Get HUD textures
		this.hudTex_scoreHealthBg = (Texture)Resources.Load("Textures/score-health_bg");
		this.hudTex_scoreHealthText = (Texture)Resources.Load("Textures/score-health");
		this.hudTex_messageBox = (Texture)Resources.Load("Textures/messagebox");
		this.hudTex_explored = (Texture)Resources.Load("Textures/explored");
		this.hudTex_minimapBg = (Texture)Resources.Load("Textures/minimap_bg");
		this.hudTex_minimapPlayerN = (Texture)Resources.Load("Textures/playerN");
		this.hudTex_minimapPlayerE = (Texture)Resources.Load("Textures/playerE");
		this.hudTex_minimapPlayerS = (Texture)Resources.Load("Textures/playerS");
		this.hudTex_minimapPlayerW = (Texture)Resources.Load("Textures/playerW");
		this.hudTex_minimapFixed = (Texture)Resources.Load("Textures/fixed");
		this.hudTex_minimapFixedVisited = (Texture)Resources.Load("Textures/fixed_visited");
		this.hudTex_minimapRegular = (Texture)Resources.Load("Textures/regular");
		this.hudTex_minimapRegularVisited = (Texture)Resources.Load("Textures/regular_visited");
		this.hudTex_minimapExit = (Texture)Resources.Load("Textures/exit");
		this.hudTex_controllerPush = (Texture)Resources.Load("Textures/controller_push");

		//Get sfx AudioClips
		this.sfxGameCompleted = (AudioClip)Resources.Load("Sfx/game_completed");
		this.sfxGameOver = (AudioClip)Resources.Load("Sfx/game_over");
		this.sfxLevelCompleted = (AudioClip)Resources.Load("Sfx/level_completed");
		this.sfxMedikit = (AudioClip)Resources.Load("Sfx/medikit");
		this.sfxMoney = (AudioClip)Resources.Load("Sfx/money");
		this.sfxSliding1 = (AudioClip)Resources.Load("Sfx/sliding1");
		this.sfxSliding2 = (AudioClip)Resources.Load("Sfx/sliding2");
		this.sfxSliding3 = (AudioClip)Resources.Load("Sfx/sliding3");
		this.sfxTreasure = (AudioClip)Resources.Load("Sfx/treasure");

		//Get music AudioClips
		this.level1Music = (AudioClip)Resources.Load("Music/level1");
		this.level2Music = (AudioClip)Resources.Load("Music/level2");
		this.level3Music = (AudioClip)Resources.Load("Music/level3");

		//Get and populate the sections array
		this.sections = new GameObject[] {(GameObject)Resources.Load("Prefabs/Section_I"),
										  (GameObject)Resources.Load("Prefabs/Section_L"),
										  (GameObject)Resources.Load("Prefabs/Section_T"),
										  (GameObject)Resources.Load("Prefabs/Section_X"),
										  (GameObject)Resources.Load("Prefabs/Section_S")};

		//Make sure that the PlayerColliders cannot interfere with the FloorCollider
		Physics.IgnoreLayerCollision(8, 9);

		//Reset
		Reset();
	}

	public void Start()
	{

	}

	//Set "ignoreInput" to false at the end of the frame, so controls are ignored only for the sliding section and the following Update cycle
	public void LateUpdate()
	{
		// Unity runs LateUpdate after Update and before OnGUI. A flag set during OnGUI therefore
		// still holds for the next frame's Update, and is then cleared.
		ignoringInput = false;
	}

	/// <summary>
	/// Only the MOVING, SLIDING and SLIDING_ADJUSTING states have per-frame logic here. The message
	/// states wait for OnGUI to report a confirmation.
	/// </summary>
	public void Update()
	{
		// While moving: refresh what the player may do, mark the cell visited, then check for
		// winning, health and pickups.
		if (Game.state == Game.State.MOVING)
		{
			//Check if we've found the target and continue to next level
			Vector2 playerIndices = player.GetSectionIndices();

			// Recomputed every frame because a slide can change the sections around the player at
			// any time.
			player.SetMoveForwardPossible(this.IsMoveForwardPossible());
			player.SetMoveBackwardPossible(this.IsMoveBackwardPossible());

			// Feeds the minimap's visited textures and GetPercentageExplored.
			this.maze[(int)playerIndices.x, (int)playerIndices.y].visited = true;

			// The exit is tested before health. A player who arrives at the exit with zero or less
			// health still wins and does not lose.
			if (playerIndices == targetPosition)
			{
				//Won game?
				if (innerLevelSize == MAX_LEVEL_SIZE)
				{
					// At the largest level, reaching the exit ends the game instead of advancing.
					this.ChangeState(State.GAME_COMPLETE);

					//Play sound
					audio.Stop();
					// Stopping the looping level music first leaves only the one-shot jingle
					// playing.
					audio.PlayOneShot(this.sfxGameCompleted);
				}
				else
				{
					//Won level
					this.ChangeState(Game.State.SHOWING_LEVEL_WON_MESSAGE);

					//Play sound
					audio.Stop();
					// Same pattern as the game-complete case: music off, then the level jingle.
					audio.PlayOneShot(this.sfxLevelCompleted);
				}
			}
			//Check if we have ran out of health and set to game over state
			else if (health <= 0)
			{
				//Game over
				this.ChangeState(Game.State.SHOWING_GAME_OVER_MESSAGE);

				//Play sound
				audio.Stop();
				// Game over is only detected in MOVING. A slide that drops health to zero is
				// noticed once the maze has settled back into MOVING.
				audio.PlayOneShot(this.sfxGameOver);
			}
			else
			{
				//1. Did we pick any level objects up?

				//a. Money
				bool done = false;
				// The break after Remove is required: changing an ArrayList while it is being
				// enumerated makes the next MoveNext throw. The break also limits collection to
				// one money object per frame.
				foreach (LevelObject o in moneyObjects)
				{
					if (o.GetSectionIndices() == playerIndices)
					{
						//Play sound
						audio.PlayOneShot(this.sfxMoney);

						//Destroy object
						Destroy(o.gameObject);

						//Remove from arraylist
						this.moneyObjects.Remove(o);

						//Change score
						score += Game.SCORE_INCREASE_MONEY;

						break;
					}
				}

				if (!done)
				{
					//b. Treasure
					foreach (LevelObject o in treasureObjects)
					{
						// Treasure follows the same detect, destroy, remove and break pattern,
						// worth SCORE_INCREASE_TREASURE.
						if (o.GetSectionIndices() == playerIndices)
						{
							//Play sound
							audio.PlayOneShot(this.sfxTreasure);

							//Destroy object
							Destroy(o.gameObject);

							//Remove from arraylist
							this.treasureObjects.Remove(o);

							//Change score
							score += Game.SCORE_INCREASE_TREASURE;

							break;
						}
					}

					if (!done)
					{
						//c. Medikit
						foreach (LevelObject o in medikitObjects)
						{
							// Medikits restore health to exactly 100, not by a fixed amount.
							if (o.GetSectionIndices() == playerIndices)
							{
								//Play sound
								audio.PlayOneShot(this.sfxMedikit);

								//Destroy object
								Destroy(o.gameObject);

								//Remove from arraylist
								this.medikitObjects.Remove(o);

								//Restore health
								health = 100;

								// Break here for the same reason as the money loop.
								break;
							}
						}
					}
				}
			}
		}
		else if (Game.state == Game.State.SLIDING)
		{
			//Determine percentage (time left is 1 - 0)
			float percentage = 1.0f - this.slidingTimeLeft/SLIDING_TIME;

			//1. Interpolate sectionObjectCopy's position to the position where it will be replaced
			this.slidingSectionObjectCopy.transform.position = MathExt.Lerp(this.slidingSectionObjectCopyStartPosition,
																	        this.slidingSectionObjectCopyEndPosition,
																	        percentage);

			//2. Interpolate player's position
			player.transform.position = MathExt.Lerp(this.slidingPlayerStartPosition,
													  this.slidingPlayerEndPosition,
												      percentage);

			//3. Subtract time
			this.slidingTimeLeft -= Time.deltaTime;

			//4. Check if sliding time is over
			if (this.slidingTimeLeft < 0)
			{
				//Start readjusting
				this.ChangeState(Game.State.SLIDING_ADJUSTING);
			}
		}
		else if (Game.state == Game.State.SLIDING_ADJUSTING)
		{
			//1. Interpolate rotation and positions
			float percentage = 1.0f - this.adjustingTimeLeft/ADJUSTING_TIME;

			// The sections are physics bodies and may drift or tilt during a slide. This loop
			// eases each one from its snapshot to the exact slot and rotation its SectionInfo
			// dictates. Example: a section snapshotted at x=1.2 whose slot is 1.0 sits at 1.1 once
			// half of ADJUSTING_TIME (0.375 s) has passed.
			for (int x = 0; x < GetOuterLevelSize(); ++x)
			{
				// z is the second maze index. SectionIndexToCoordinate maps it onto world z
				// through the Vector2's y.
				for (int z = 0; z < GetOuterLevelSize(); ++z)
				{
					//1. Interpolate position
					this.maze[x, z].sectionObject.transform.position = MathExt.Lerp(this.adjustingStartPositions[x, z],
																				    SectionIndexToCoordinate(new Vector2(x, z)),
																				    percentage);
					
					//2. Interpolate rotation
					this.maze[x, z].sectionObject.transform.rotation = Quaternion.Lerp(this.adjustingStartQuaternions[x, z], this.sectionRotationQuaternions[this.maze[x, z].rotation], percentage);
				}
			}

			//2. Subtract time
			this.adjustingTimeLeft -= Time.deltaTime;

			//3. Check if adjusting is over and all sections are back in place
			if (this.adjustingTimeLeft < 0)
			{
				//Back to moving
				this.ChangeState(Game.State.MOVING);
			}
		}
	}

	/// <summary>
	/// Unity may call OnGUI several times per frame. Each action changes state or sets
	/// ignoringInput, so a second call in the same frame does not repeat it.
	/// </summary>
	public void OnGUI()
	{
		//Set font color
		GUI.skin.label.normal.textColor = Color.black;

		//GUI
		if (Game.state == Game.State.MOVING)
		{
			//Push button
			if (this.IsSlidingForwardPossible())
			{
				{
					// The push button is only drawn, and only reacts, when a forward slide is
					// allowed from the player's cell and facing.
					GUI.DrawTexture(PUSH_BUTTON_RECT, this.hudTex_controllerPush);

					if ((PUSH_BUTTON_RECT.Contains(Util.GetInvertedMousePosition()) && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.Space))
					{
						// Blocks the press that just dismissed a message or ended adjusting from
						// also starting a slide.
						if (!ignoringInput)
						{
							// StartSlideForward switches to SLIDING, so any later OnGUI call this
							// frame takes the SLIDING branch.
							this.StartSlideForward();

							//Health cost
							health -= HEALTH_DECREASE_SLIDE;
						}
					}
				}
			}

			//HUD
			this.OnGUI_HUD();
		}
		else if (Game.state == Game.State.SLIDING)
		{
			//HUD
			this.OnGUI_HUD();
		}
		else if (Game.state == Game.State.SLIDING_ADJUSTING)
		{
			//HUD
			this.OnGUI_HUD();
		}
		else if (Game.state == Game.State.SHOWING_LEVEL_WON_MESSAGE)
		{
			//Message box
			string message = "Congratulations!\nYou will now continue to level " + Game.innerLevelSize + "!\n\nScore: " + score + "\n";
			// The bonus is only previewed here and rebuilt on every GUI call. score itself changes
			// only when the box is confirmed.
			int newScore = this.score;

			// The percentage is truncated to an int. On a 5x5 grid, 24 visited cells give 96 and a
			// bonus of 96; all 25 give 100 and the flat 150.
			int percentageExplored = (int)Mathf.Abs(this.GetPercentageExplored());
			if (percentageExplored == 100)
			{
				message += "Full exploration bonus: " + Game.SCORE_INCREASE_FULL_EXPLORATION + "\n";
				newScore += Game.SCORE_INCREASE_FULL_EXPLORATION;
			}
			else
			{
				message += "Exploration bonus: " + percentageExplored + "\n";
				newScore += percentageExplored;
			}
			// Half of the missing health, using integer division. For example, health 35 regains
			// 65/2 = 32.
			message += "Health regenerated: " + GetLevelEndHealthIncrement();
			message += "\n\nNew score: " + newScore;

			if (this.ShowMessageBox(message))
			{
				// The increment is computed from health before it is added, matching the figure
				// shown in the message.
				health += GetLevelEndHealthIncrement();

				// Still measured on the finished level, because maze is only replaced by the Reset
				// below.
				int percentage = (int)Mathf.Abs(this.GetPercentageExplored());
				if (percentage == 100)
				{
					score += Game.SCORE_INCREASE_FULL_EXPLORATION;
				}
				else
				{
					score += percentage;
				}

				// Must happen before Reset, so the new grid is built larger and the matching music
				// track is chosen.
				innerLevelSize += 1;

				this.Reset();
			}
		}
		else if (Game.state == Game.State.GAME_COMPLETE)
		{
			//Message box
			string message = "Congratulations!\nYou completed the game.\n\n";
			message += "Score: " + score + "\n";
			int newScore = this.score;

			int percentageExplored = (int)Mathf.Abs(this.GetPercentageExplored());
			if (percentageExplored == 100)
			{
				message += "Full exploration bonus: " + Game.SCORE_INCREASE_FULL_EXPLORATION + "\n";
				newScore += Game.SCORE_INCREASE_FULL_EXPLORATION;
			}
			else
			{
				message += "Exploration bonus: " + percentageExplored + "\n";
				newScore += percentageExplored;
			}
			// Remaining health becomes bonus points. Health at or below zero (possible, since the
			// exit is checked first) adds nothing.
			message += "Health remaining: " + Mathf.Max(health, 0) + "\n\n";
			newScore += Mathf.Max(health, 0);

			message += "FINAL SCORE: " + newScore;

			if (this.ShowMessageBox(message))
			{
				// A full restart: level, score and health all go back to their starting values.
				this.ResetGame();
			}
		}
		else if (Game.state == Game.State.SHOWING_GAME_OVER_MESSAGE)
		{
			//Message box
			string message = "You ran out of health\n\n";
			message += "FINAL SCORE: " + score + "\n\n\n";
			message += "Please try again!";

			if (this.ShowMessageBox(message))
			{
				// Game over leads to the same full restart as finishing the game.
				this.ResetGame();
			}
		}
		else if (Game.state == Game.State.SHOWING_WELCOME_MESSAGE)
		{
			//Message box
			string message = "-[ Scarab Amazing ]-\n\n\n";
			message += "You just woke up in the top floor of a pyramid.\n\n";
			message += "Try to find as much presents as possible, and then take the door to the next floor.\n ";
			message += "\nNavigate trough the maze by using the on-screen buttons or your keyboard's arrow buttons and space bar.\n";
			message += "If you're stuck, you can move the maze and reach new places. Be careful though, this takes a lot of your powers! If your health runs out before reaching the exit, you're in trouble!\n\n";
			message += "You cannot move the maze anywhere: the circles on the map cannot be moved.\n\n";
			message += "Good luck!";

			if (this.ShowMessageBox(message))
			{
				// Entering MOVING sets ignoringInput, so the space press that closed this box does
				// not also trigger a slide.
				this.ChangeState(Game.State.MOVING);
			}
		}
	}

	//GUI
	private void OnGUI_HUD()
	{
		//Background texture
		GUI.DrawTexture(new Rect(Screen.width - 256 + 60, -5, 256, 128.5f), this.hudTex_scoreHealthBg);

		//Score and health
		GUI.DrawTexture(new Rect(Screen.width - 144 - 50 + 50, 20, 144, 34), this.hudTex_scoreHealthText);
		// Fixed pixel positions. Values are clamped at zero because health can go negative.
		FontWriter.WriteString(new Rect(440, 55, 60, 0), "" + Mathf.Max(0, score));
		FontWriter.WriteString(new Rect(530, 55, 60, 0), "" + Mathf.Max(0, health));

		//Minimap
		GUI.DrawTexture(new Rect(-80, -20, 266, 202.5f), this.hudTex_minimapBg);

		// - Minimap level objects
		Rect minimapSectionSize = new Rect(5, 5, 145, 145);
		// Cell pitch of the minimap: 145 pixels divided by the grid side, for example 29 pixels on
		// a 5x5 grid. Icons are drawn 1.5 times that size, so neighbouring icons overlap.
		Vector2 minimapSectionOffset = new Vector2(minimapSectionSize.width / GetOuterLevelSize(), minimapSectionSize.height / GetOuterLevelSize());
		Rect minimapSectionRect = new Rect(3, 3, minimapSectionOffset.x * 1.5f, minimapSectionOffset.y * 1.5f);

		// Rows are drawn from the highest z index down, because GUI y grows downward; north ends
		// up at the top of the minimap.
		for (int y = GetOuterLevelSize() - 1; y >= 0; --y)
		{
			for (int x = 0; x < GetOuterLevelSize(); ++x)
			{
				//Determine what texture got to go where
				if (x == (int)player.GetSectionIndices().x && y == (int)player.GetSectionIndices().y)
				{
					// A facing letter other than N, E, S or W draws nothing for the player's cell.
					string dir = player.GetDirection();

					if (dir == "N")
						GUI.DrawTexture(minimapSectionRect, this.hudTex_minimapPlayerN);
					else if (dir == "E")
						GUI.DrawTexture(minimapSectionRect, this.hudTex_minimapPlayerE);
					else if (dir == "S")
						GUI.DrawTexture(minimapSectionRect, this.hudTex_minimapPlayerS);
					else if (dir == "W")
						GUI.DrawTexture(minimapSectionRect, this.hudTex_minimapPlayerW);
				}
				else if (x == this.targetPosition.x && y == this.targetPosition.y)
				{
					// The player icon has priority, so the exit icon is hidden while the player
					// stands on the exit.
					GUI.DrawTexture(minimapSectionRect, this.hudTex_minimapExit);
				}
				else
				{
					// Visited cells use the visited variants, and the moveable or fixed look
					// follows IsMoveablePosition.
					if (this.maze[x, y].visited)
					{
						if (this.IsMoveablePosition(x, y))
							GUI.DrawTexture(minimapSectionRect, this.hudTex_minimapRegularVisited);
						else
							GUI.DrawTexture(minimapSectionRect, this.hudTex_minimapFixedVisited);
					}
					else
					{
						if (this.IsMoveablePosition(x, y))
							GUI.DrawTexture(minimapSectionRect, this.hudTex_minimapRegular);
						else
							GUI.DrawTexture(minimapSectionRect, this.hudTex_minimapFixed);
					}
				}

				// Steps one cell right within the row.
				minimapSectionRect.x += minimapSectionOffset.x;
			}

			//Reset minimap section position
			minimapSectionRect.x = 3;
			// Moves to the next row down, after x was rewound to the left margin.
			minimapSectionRect.y += minimapSectionOffset.y;
		}

		//Explore percentage
		GUI.DrawTexture(new Rect(Screen.width - 144 - 50 + 30, 80, 69, 33), this.hudTex_explored);
		// Truncated toward zero, the same as the bonus in the end-of-level message.
		string textPercentage = "" + (int)this.GetPercentageExplored() + "%";
		FontWriter.WriteString(new Rect(520, 85, 60, 0), textPercentage);
	}

	/// <summary>
	/// Grid side length derived from the inner size; inner 3 gives 7.
	/// </summary>
	public static int GetOuterLevelSize()
	{
		return InnerCoordinateToOuter(Game.innerLevelSize);
	}

	/// <summary>
	/// Static accessor for the current state.
	/// </summary>
	public static State GetState()
	{
		return Game.state;
	}

	/// <summary>
	/// Full restart. Reset alone keeps the score, health and level number.
	/// </summary>
	private void ResetGame()
	{
		//Go back to level 1
		Game.innerLevelSize = MIN_LEVEL_SIZE;

		//Reset score and health
		score = 0;
		health = 100;

		//Reset
		this.Reset();
	}

	/// <summary>
	/// Rebuilds the level for the current innerLevelSize. It leaves the state machine showing the
	/// welcome message, clears old objects, rolls the grid, places player, exit and pickups,
	/// instantiates sections and restarts the music.
	/// </summary>
	private void Reset()
	{
		//Set model state
		Game.state = Game.State.INITIAL;

		//Show welcome message
		this.ChangeState(Game.State.SHOWING_WELCOME_MESSAGE);

		//Destroy existing sections
		foreach (Section section in FindObjectsOfType(typeof(Section)))
		{
			// Destroy is deferred to the end of the frame, so old objects still exist briefly
			// alongside the new ones.
			Destroy(section.gameObject);
		}

		//Destroy existing objects (treasure, money, medikit)
		foreach (Money money in FindObjectsOfType(typeof(Money)))
		{
			Destroy(money.gameObject);
		}
		foreach (Medikit medikit in FindObjectsOfType(typeof(Medikit)))
		{
			Destroy(medikit.gameObject);
		}
		foreach (Treasure treasure in FindObjectsOfType(typeof(Treasure)))
		{
			Destroy(treasure.gameObject);
		}

		//Determine floor and area size
		this.floor.transform.localScale = new Vector3((float)GetOuterLevelSize()/10, 1, (float)GetOuterLevelSize()/10);

		//Create and populate the square array
		this.maze = new SectionInfo[GetOuterLevelSize(),GetOuterLevelSize()];
		// Every cell, fixed or slidable, gets a random type and rotation. No GameObjects exist
		// yet, so cells can still be re-rolled freely below.
		for (int x = 0; x < GetOuterLevelSize(); ++x)
		{
			for (int z = 0; z < GetOuterLevelSize(); ++z)
			{
				this.maze[x, z] = this.GetRandomSectionInfo();
			}
		}

		//Create player
		this.RandomizePlayerPosition();

		//Create target
		this.RandomizeTargetPosition();

		//Create money, medikit, treasure
		this.CreateOtherLevelObjects();
		
		//Check if at least one side is attached. If not, generate a new section and add to that side
		SectionInfo targetSectionInfo = this.maze[(int)targetPosition.x,(int)targetPosition.y];

		if (targetSectionInfo.IsNorthAccessible() && (int)(this.targetPosition.y) < (GetOuterLevelSize() - 1))
		{
			while (!this.maze[(int)this.targetPosition.x, (int)this.targetPosition.y + 1].IsSouthAccessible())
			{
				this.maze[(int)targetPosition.x,(int)targetPosition.y + 1] = this.GetRandomSectionInfo();
			}
		}

		// East side: the neighbour at x+1 must open west.
		if (targetSectionInfo.IsEastAccessible() && (int)(this.targetPosition.x) < (GetOuterLevelSize() - 1))
		{
			while (!this.maze[(int)this.targetPosition.x + 1, (int)this.targetPosition.y].IsWestAccessible())
			{
				this.maze[(int)targetPosition.x + 1,(int)targetPosition.y] = this.GetRandomSectionInfo();
			}
		}

		// South side: the neighbour at z-1 must open north.
		if (targetSectionInfo.IsSouthAccessible() && (int)(this.targetPosition.y) > 0)
		{
			while (!this.maze[(int)this.targetPosition.x, (int)this.targetPosition.y - 1].IsNorthAccessible())
			{
				this.maze[(int)targetPosition.x,(int)targetPosition.y - 1] = this.GetRandomSectionInfo();
			}
		}

		// West side: the neighbour at x-1 must open east.
		if (targetSectionInfo.IsWestAccessible() && (int)(this.targetPosition.x) > 0)
		{
			while (!this.maze[(int)this.targetPosition.x - 1, (int)this.targetPosition.y].IsEastAccessible())
			{
				this.maze[(int)targetPosition.x - 1,(int)targetPosition.y] = this.GetRandomSectionInfo();
			}
		}

		//Instantiate the sections to their real coordinates
		for (int x = 0; x < GetOuterLevelSize(); ++x)
		{
			for (int z = 0; z < GetOuterLevelSize(); ++z)
			{
				//Instantiate
				GameObject obj = this.CreateSectionObject(this.maze[x,z], SectionIndexToCoordinate(new Vector2(x, z)));

				//Set name
				obj.transform.name += "(" + x + ", " + z + ")";

				//Make proper sections moveable
				((Section)obj.GetComponent(typeof(Section))).AllowMove(IsMoveablePosition(x, z));

				//Set to sectionData
				this.maze[x,z].sectionObject = obj;
			}
		}

		//Change music
		audio.Stop();
		// Inner 2 picks track 1, inner 3 picks track 2, and inner 4 and 5 both clamp to track 3.
		int index = Mathf.Min(2, Game.innerLevelSize - MIN_LEVEL_SIZE);
		if (index == 0)
			audio.clip = this.level1Music;
		else if (index == 1)
			audio.clip = this.level2Music;
		else if (index == 2)
			audio.clip = this.level3Music;
		audio.loop = true;
		audio.Play();
	}

	//Level generation
	private Vector2 GetRandomTargetPosition()
	{
		//Get random inner coordinate
		int x = Random.Range(0, Game.innerLevelSize);
		int y = Random.Range(0, Game.innerLevelSize);

		//Convert inner coordinate to outer coordinate
		return new Vector2(Game.InnerCoordinateToOuter(x), Game.InnerCoordinateToOuter(y));
	}

	private Vector2 GetRandomPlayerPosition()
	{
		// Any cell of the grid. The caller rejects fixed cells.
		return new Vector2(Random.Range(0, GetOuterLevelSize()), Random.Range(0, GetOuterLevelSize()));
	}

	private static int InnerCoordinateToOuter(int innerCoordinate)
	{
		// Maps inner index i to the odd outer index 2i+1, so 0 becomes 1 and 2 becomes 5. Applied
		// to a size, it turns inner 2 into a 5-wide grid.
		return (innerCoordinate*2)+1;
	}

	private void RandomizePlayerPosition()
	{
		//Create random player position on a moveable section
		Vector2 playerSectionPosition = this.GetRandomPlayerPosition();
		// Rejection sampling until the cell is slidable. On a 5x5 grid, 21 of 25 cells qualify.
		// The player can therefore never start on the exit or on a pickup, which all sit on
		// odd-odd cells.
		while (!IsMoveablePosition((int)playerSectionPosition.x, (int)playerSectionPosition.y))
			playerSectionPosition = this.GetRandomPlayerPosition();
		// Same centring as SectionIndexToCoordinate. On a 5x5 grid, index 0 gives -2 and index 4
		// gives 2; the player keeps its current height.
		this.player.transform.position = new Vector3(playerSectionPosition.x - GetOuterLevelSize() / 2f + 0.5f, this.player.transform.position.y, playerSectionPosition.y - GetOuterLevelSize() / 2f + 0.5f);
	}

	private void RandomizeTargetPosition()
	{
		this.targetPosition = this.GetRandomTargetPosition();
		// Places the exit marker at height 0 over the chosen cell.
		this.target.transform.position = new Vector3(targetPosition.x - GetOuterLevelSize()/2f + 0.5f, 0, targetPosition.y - GetOuterLevelSize()/2f + 0.5f);
	}

	private bool IsMoveablePosition(int x, int z)
	{
		// Every row and column with an even index can slide, so the fixed cells are exactly those
		// with both indices odd.
		return x % 2 == 0 || z % 2 == 0;
	}

	//Returns a random SectionInfo
	private SectionInfo GetRandomSectionInfo()
	{
		// The section type is 0 to 4, with COUNT excluded by the exclusive upper bound; the
		// rotation is 0 to 3.
		return new SectionInfo((SectionType)Random.Range(0, (int)SectionType.COUNT), Random.Range(0, 4));
	}

	private bool IsMoveForwardPossible()
	{
		// Both the current cell's side facing ahead and the next cell's opposite side must be
		// open, and the player must not face the border.
		return this.CanLeaveSectionForward() && this.CanEnterSectionForward() && !IsFacingEdge();
	}

	private bool IsMoveBackwardPossible()
	{
		return this.CanLeaveSectionBackward() && this.CanEnterSectionBackward() && !IsBackingEdge();
	}

	/// <summary>
	/// The facing letter selects which side of the current cell must be open. Any other letter
	/// leaves the result false.
	/// </summary>
	private bool CanLeaveSectionForward()
	{
		//Get index of current section
		Vector2 currentSectionIndex = player.GetSectionIndices();
		bool accessable = false;

		//Check if player may leave section
		string dir = player.GetDirection();

		if (dir == "N")
		{
			//Check if current section has accessable north
			accessable = (this.maze[(int)currentSectionIndex.x, (int)currentSectionIndex.y].IsNorthAccessible());
		}
		else if (dir == "E")
		{
			//Check if current section has accessable east
			accessable = (this.maze[(int)currentSectionIndex.x, (int)currentSectionIndex.y].IsEastAccessible());
		}
		else if (dir == "S")
		{
			//Check if current section has accessable south
			accessable = (this.maze[(int)currentSectionIndex.x, (int)currentSectionIndex.y].IsSouthAccessible());
		}
		else if (dir == "W")
		{
			//Check if current section has accessable west
			accessable = (this.maze[(int)currentSectionIndex.x, (int)currentSectionIndex.y].IsWestAccessible());
		}

		return accessable;
	}

	/// <summary>
	/// N means the next z index (y + 1) and E means the next x index. Bounds are checked before
	/// indexing, and an out-of-range neighbour counts as closed.
	/// </summary>
	private bool CanEnterSectionForward()
	{
		//Get index of current section
		Vector2 currentSectionIndex = player.GetSectionIndices();
		bool accessable = false;

		//Check if player may enter section
		string dir = player.GetDirection();

		if (dir == "N")
		{
			//Check if target section has accessable south
			if (currentSectionIndex.y < GetOuterLevelSize() - 1)
			{
				accessable = (this.maze[(int)currentSectionIndex.x, (int)currentSectionIndex.y + 1].IsSouthAccessible());
			}
		}
		else if (dir == "E")
		{
			//Check if target section has accessable west
			if (currentSectionIndex.x < GetOuterLevelSize() - 1)
			{
				accessable = (this.maze[(int)currentSectionIndex.x + 1, (int)currentSectionIndex.y].IsWestAccessible());
			}
		}
		else if (dir == "S")
		{
			//Check if target section has accessable north
			if (currentSectionIndex.y > 0)
			{
				accessable = (this.maze[(int)currentSectionIndex.x, (int)currentSectionIndex.y - 1].IsNorthAccessible());
			}
		}
		else if (dir == "W")
		{
			//Check if target section has accessable east
			if (currentSectionIndex.x > 0)
			{
				accessable = (this.maze[(int)currentSectionIndex.x - 1, (int)currentSectionIndex.y].IsEastAccessible());
			}
		}

		return accessable;
	}

	/// <summary>
	/// Moving backward leaves through the side opposite the facing; when facing N, the current cell
	/// must open south.
	/// </summary>
	private bool CanLeaveSectionBackward()
	{
		//Get index of current section
		Vector2 currentSectionIndex = player.GetSectionIndices();
		bool accessable = false;

		//Check if player may leave section
		string dir = player.GetDirection();

		if (dir == "N")
		{
			//Check if current section has accessable south
			accessable = (this.maze[(int)currentSectionIndex.x, (int)currentSectionIndex.y].IsSouthAccessible());
		}
		else if (dir == "E")
		{
			//Check if current section has accessable west
			accessable = (this.maze[(int)currentSectionIndex.x, (int)currentSectionIndex.y].IsWestAccessible());
		}
		else if (dir == "S")
		{
			//Check if current section has accessable north
			accessable = (this.maze[(int)currentSectionIndex.x, (int)currentSectionIndex.y].IsNorthAccessible());
		}
		else if (dir == "W")
		{
			//Check if current section has accessable east
			accessable = (this.maze[(int)currentSectionIndex.x, (int)currentSectionIndex.y].IsEastAccessible());
		}

		return accessable;
	}

	/// <summary>
	/// The cell behind must open toward the player. When facing N, the cell at y-1 must open north.
	/// </summary>
	private bool CanEnterSectionBackward()
	{
		//Get index of current section
		Vector2 currentSectionIndex = player.GetSectionIndices();
		bool accessable = false;

		//Check if player may enter section
		string dir = player.GetDirection();

		if (dir == "N")
		{
			//Check if target section has accessable north
			if (currentSectionIndex.y > 0)
			{
				accessable = (this.maze[(int)currentSectionIndex.x, (int)currentSectionIndex.y - 1].IsNorthAccessible());
			}
		}
		else if (dir == "E")
		{
			//Check if target section has accessable east
			if (currentSectionIndex.x > 0)
			{
				accessable = (this.maze[(int)currentSectionIndex.x - 1, (int)currentSectionIndex.y].IsEastAccessible());
			}
		}
		else if (dir == "S")
		{
			//Check if target section has accessable south
			if (currentSectionIndex.y < GetOuterLevelSize() - 1)
			{
				accessable = (this.maze[(int)currentSectionIndex.x, (int)currentSectionIndex.y + 1].IsSouthAccessible());
			}
		}
		else if (dir == "W")
		{
			//Check if target section has accessable west
			if (currentSectionIndex.x < GetOuterLevelSize() - 1)
			{
				accessable = (this.maze[(int)currentSectionIndex.x + 1, (int)currentSectionIndex.y].IsWestAccessible());
			}
		}

		return accessable;
	}

	//Sliding
	private void StartSlideLeft()
	{
		// Left is relative to the facing: facing N, left is -x, so the player's row shifts toward
		// -x.
		string dir = player.GetDirection();

		if (dir == "N")
			this.StartSlideXAxis((int)player.GetSectionIndices().y, -1);
		else if (dir == "E")
			this.StartSlideZAxis((int)player.GetSectionIndices().x, 1);
		else if (dir == "S")
			this.StartSlideXAxis((int)player.GetSectionIndices().y, 1);
		else if (dir == "W")
			this.StartSlideZAxis((int)player.GetSectionIndices().x, -1);
	}

	private void StartSlideRight()
	{
		string dir = player.GetDirection();

		if (dir == "N")
			this.StartSlideXAxis((int)player.GetSectionIndices().y, 1);
		else if (dir == "E")
			this.StartSlideZAxis((int)player.GetSectionIndices().x, -1);
		else if (dir == "S")
			this.StartSlideXAxis((int)player.GetSectionIndices().y, -1);
		else if (dir == "W")
			this.StartSlideZAxis((int)player.GetSectionIndices().x, 1);
	}

	/// <summary>
	/// Pushes the player's column or row away from them along the facing. Facing N shifts column x
	/// toward +z.
	/// </summary>
	private void StartSlideForward()
	{
		string dir = player.GetDirection();

		if (dir == "N")
			this.StartSlideZAxis((int)player.GetSectionIndices().x, 1);
		else if (dir == "E")
			this.StartSlideXAxis((int)player.GetSectionIndices().y, 1);
		else if (dir == "S")
			this.StartSlideZAxis((int)player.GetSectionIndices().x, -1);
		else if (dir == "W")
			this.StartSlideXAxis((int)player.GetSectionIndices().y, -1);
	}

	private void StartSlideBackward()
	{
		string dir = player.GetDirection();

		if (dir == "N")
			this.StartSlideZAxis((int)player.GetSectionIndices().x, -1);
		else if (dir == "E")
			this.StartSlideXAxis((int)player.GetSectionIndices().y, -1);
		else if (dir == "S")
			this.StartSlideZAxis((int)player.GetSectionIndices().x, 1);
		else if (dir == "W")
			this.StartSlideXAxis((int)player.GetSectionIndices().y, 1);
	}

	/// <summary>
	/// Shifts row z one cell along x and wraps the edge cell to the opposite end, both in maze and
	/// visually. Only the wrapped copy and the player are interpolated by Update. The other
	/// sections keep their rigidbodies, and the adjusting phase then snaps every section to its
	/// slot.
	/// </summary>
	private void StartSlideXAxis(int z, int direction)
	{
		//Play sound
		this.PlayRandomSlideSound();

		//Determine edge and copy it to other side
		if (direction < 0)
		{
			//Determine edge section
			this.slidingSectionInfo = this.maze[0, z];

			//Create copy
			Vector3 pos = this.slidingSectionInfo.sectionObject.transform.position;
			// On a 5x5 grid, the cell at world x -2 gets a copy at x 3, one past the last slot; it
			// then slides to 2, the slot of index 4.
			pos.x += GetOuterLevelSize();
			this.slidingSectionObjectCopy = this.CreateSectionObject(this.slidingSectionInfo, pos);

			//Set start/end stuff for first component
			this.slidingSectionObjectCopyStartPosition = pos;
			this.slidingSectionObjectCopyEndPosition = pos;

			//Set start/end stuff for second component
			this.slidingPlayerStartPosition = player.transform.position;
			this.slidingPlayerEndPosition = player.transform.position;
			Vector2 indices = player.GetSectionIndices();
			// The player rides along only when standing in the shifted row.
			if (indices.y == z)
			{
				this.slidingPlayerEndPosition.x += direction;
			}

			//Subtract 1 from x to make the sliding copy move into place
			this.slidingSectionObjectCopyEndPosition.x -= 1;

			//Change maze array
			for (int i = 1; i < GetOuterLevelSize(); ++i)
			{
				// Ascending order reads each cell before it is overwritten. Every entry moves one
				// index toward 0.
				this.maze[i - 1, z] = this.maze[i, z];
			}
			// The same SectionInfo object moves, so its visited flag and rotation travel with it.
			this.maze[GetOuterLevelSize() - 1, z] = this.slidingSectionInfo;

			//Store section object to destory later
			slidingSectionObject = this.slidingSectionInfo.sectionObject;

			//Switch around section object
			this.slidingSectionInfo.sectionObject = this.slidingSectionObjectCopy;
		}
		else
		{
			//Determine edge section
			this.slidingSectionInfo = this.maze[GetOuterLevelSize() - 1, z];

			//Create copy
			Vector3 pos = this.slidingSectionInfo.sectionObject.transform.position;
			// Positive direction: the last cell wraps to index 0. Its copy spawns one slot before
			// index 0 and moves +1 into that slot.
			pos.x -= GetOuterLevelSize();
			this.slidingSectionObjectCopy = this.CreateSectionObject(this.slidingSectionInfo, pos);

			//Set start/end stuff for first component
			this.slidingSectionObjectCopyStartPosition = pos;
			this.slidingSectionObjectCopyEndPosition = pos;
			this.slidingSectionObjectCopyEndPosition.x += 1;

			//Set start/end stuff for second component
			this.slidingPlayerStartPosition = player.transform.position;
			this.slidingPlayerEndPosition = player.transform.position;
			if (player.GetSectionIndices().y == z)
			{
				this.slidingPlayerEndPosition.x += direction;
			}

			//Change maze array
			for (int i = GetOuterLevelSize() - 2; i >= 0; --i)
			{
				// Descending order so no entry is overwritten before it is copied one index up.
				this.maze[i + 1, z] = this.maze[i, z];
			}
			this.maze[0, z] = this.slidingSectionInfo;

			//Store section object to destory later
			slidingSectionObject = this.slidingSectionInfo.sectionObject;

			//Switch around section object
			this.slidingSectionInfo.sectionObject = this.slidingSectionObjectCopy;
		}

		// Must come last: entering SLIDING makes slidingSectionObjectCopy kinematic, so the copy
		// has to exist by now.
		this.ChangeState(Game.State.SLIDING);
	}

	/// <summary>
	/// Column counterpart of StartSlideXAxis. It shifts column x along z with the same wrap, copy
	/// and player handling.
	/// </summary>
	private void StartSlideZAxis(int x, int direction)
	{
		//Play sound
		PlayRandomSlideSound();

		//Determine edge and copy it to other side
		if (direction > 0)
		{
			//Determine edge section
			this.slidingSectionInfo = this.maze[x, GetOuterLevelSize() - 1];

			//Create copy
			Vector3 pos = this.slidingSectionInfo.sectionObject.transform.position;
			// The last cell wraps to index 0; its copy starts one grid length lower on z and ends
			// one unit higher.
			pos.z -= GetOuterLevelSize();
			this.slidingSectionObjectCopy = this.CreateSectionObject(this.slidingSectionInfo, pos);

			//Set start/end stuff for first component
			this.slidingSectionObjectCopyStartPosition = pos;
			this.slidingSectionObjectCopyEndPosition = pos;
			this.slidingSectionObjectCopyEndPosition.z += 1;

			//Set start/end stuff for second component
			this.slidingPlayerStartPosition = player.transform.position;
			this.slidingPlayerEndPosition = player.transform.position;
			Vector2 indices = player.GetSectionIndices();
			if (indices.x == x)
			{
				this.slidingPlayerEndPosition.z += direction;
			}

			//Change maze array
			for (int i = GetOuterLevelSize() - 2; i >= 0; --i)
			{
				// Descending loop, as in the positive x case.
				this.maze[x, i + 1] = this.maze[x, i];
			}
			this.maze[x, 0] = this.slidingSectionInfo;

			//Store section object to destory later
			slidingSectionObject = this.slidingSectionInfo.sectionObject;

			//Switch around section object
			this.slidingSectionInfo.sectionObject = this.slidingSectionObjectCopy;
		}
		else
		{
			//Determine edge section
			this.slidingSectionInfo = this.maze[x, 0];

			//Create copy
			Vector3 pos = this.slidingSectionInfo.sectionObject.transform.position;
			// Negative direction: the cell at index 0 wraps to the end, and its copy starts one
			// length higher on z.
			pos.z += GetOuterLevelSize();
			this.slidingSectionObjectCopy = this.CreateSectionObject(this.slidingSectionInfo, pos);

			//Set start/end stuff for first component
			this.slidingSectionObjectCopyStartPosition = pos;
			this.slidingSectionObjectCopyEndPosition = pos;
			this.slidingSectionObjectCopyEndPosition.z -= 1;

			//Set start/end stuff for second component
			this.slidingPlayerStartPosition = player.transform.position;
			this.slidingPlayerEndPosition = player.transform.position;
			if (player.GetSectionIndices().x == x)
			{
				this.slidingPlayerEndPosition.z += direction;
			}

			//Change maze array
			for (int i = 1; i < GetOuterLevelSize(); ++i)
			{
				// Ascending loop; each entry moves one index toward 0.
				this.maze[x, i - 1] = this.maze[x, i];
			}
			this.maze[x, GetOuterLevelSize() - 1] = this.slidingSectionInfo;

			//Store section object to destory later
			slidingSectionObject = this.slidingSectionInfo.sectionObject;

			//Switch around section object
			this.slidingSectionInfo.sectionObject = this.slidingSectionObjectCopy;
		}

		// Same ordering reason as in StartSlideXAxis.
		this.ChangeState(Game.State.SLIDING);
	}

	/// <summary>
	/// A left slide needs a neighbour on the left and a slidable row or column under the player.
	/// </summary>
	private bool IsSlidingLeftPossible()
	{
		//Left button
		bool possible = true;

		if (IsLeftSideAtEdge())
		{
			possible = false;
		}
		else if (!this.IsPlayerSectionMoveableLeftRight())
		{
			possible = false;
		}

		return possible;
	}

	private bool IsSlidingRightPossible()
	{
		//Right button
		bool possible = true;

		if (IsRightSideAtEdge())
		{
			possible = false;
		}
		else if (!IsPlayerSectionMoveableLeftRight())
		{
			possible = false;
		}

		return possible;
	}

	/// <summary>
	/// Drives the push button. Facing N at an even x and not on the top row, the column can slide;
	/// at an odd x it cannot.
	/// </summary>
	private bool IsSlidingForwardPossible()
	{
		bool possible = true;

		if (IsFacingEdge())
		{
			possible = false;
		}
		else if (!IsPlayerSectionMoveableForwardBackward())
		{
			possible = false;
		}

		return possible;
	}

	private bool IsSlidingBackwardPossible()
	{
		//Back button
		bool possible = true;

		if (IsBackingEdge())
		{
			possible = false;
		}
		else if (!IsPlayerSectionMoveableForwardBackward())
		{
			possible = false;
		}

		return possible;
	}

	/// <summary>
	/// True when the cell ahead would lie outside the grid.
	/// </summary>
	private bool IsFacingEdge()
	{
		Vector2 indices = this.player.GetSectionIndices();
		bool atEdge = false;

		string dir = player.GetDirection();

		if (dir == "N")
			atEdge = indices.y >= GetOuterLevelSize() - 1;
		else if (dir == "E")
			atEdge = indices.x >= GetOuterLevelSize() - 1;
		else if (dir == "S")
			atEdge = indices.y <= 0;
		else if (dir == "W")
			atEdge = indices.x <= 0;

		return atEdge;
	}

	/// <summary>
	/// True when the cell behind would lie outside the grid.
	/// </summary>
	private bool IsBackingEdge()
	{
		Vector2 indices = this.player.GetSectionIndices();
		bool atEdge = false;

		string dir = player.GetDirection();

		if (dir == "N")
			atEdge = indices.y <= 0;
		else if (dir == "E")
			atEdge = indices.x <= 0;
		else if (dir == "S")
			atEdge = indices.y >= GetOuterLevelSize() - 1;
		else if (dir == "W")
			atEdge = indices.x >= GetOuterLevelSize() - 1;

		return atEdge;
	}

	/// <summary>
	/// Left of the facing: north's left is -x, and east's left is +z.
	/// </summary>
	private bool IsLeftSideAtEdge()
	{
		Vector2 indices = this.player.GetSectionIndices();
		bool atEdge = false;

		string dir = player.GetDirection();

		if (dir == "N")
			atEdge = indices.x <= 0;
		else if (dir == "E")
			atEdge = indices.y >= GetOuterLevelSize() - 1;
		else if (dir == "S")
			atEdge = indices.x >= GetOuterLevelSize() - 1;
		else if (dir == "W")
			atEdge = indices.y <= 0;

		return atEdge;
	}

	/// <summary>
	/// Mirror of IsLeftSideAtEdge.
	/// </summary>
	private bool IsRightSideAtEdge()
	{
		Vector2 indices = this.player.GetSectionIndices();
		bool atEdge = false;

		string dir = player.GetDirection();

		if (dir == "N")
			atEdge = indices.x >= GetOuterLevelSize() - 1;
		else if (dir == "E")
			atEdge = indices.y <= 0;
		else if (dir == "S")
			atEdge = indices.x <= 0;
		else if (dir == "W")
			atEdge = indices.y >= GetOuterLevelSize() - 1;

		return atEdge;
	}

	/// <summary>
	/// True when a neighbour exists ahead and the player's index along the facing axis is odd, so
	/// the cell ahead has an even index.
	/// </summary>
	private bool IsNextSectionMoveableLeftRight()
	{
		bool movable = false;

		Vector2 playerIndices = player.GetSectionIndices();
		string dir = player.GetDirection();

		if (dir == "N")
		{
			if (playerIndices.y + 1 < GetOuterLevelSize() && playerIndices.y % 2 == 1)
				movable = true;
		}
		else if (dir == "E")
		{
			if (playerIndices.x + 1 < GetOuterLevelSize() && playerIndices.x % 2 == 1)
				movable = true;
		}
		else if (dir == "S")
		{
			if (playerIndices.y - 1 >= 0 && playerIndices.y % 2 == 1)
				movable = true;
		}
		else if (dir == "W")
		{
			if (playerIndices.x - 1 >= 0 && playerIndices.x % 2 == 1)
				movable = true;
		}

		return movable;
	}

	/// <summary>
	/// Sideways slides run across the facing. Facing N or S they move along x, so the row index z
	/// must be even.
	/// </summary>
	private bool IsPlayerSectionMoveableLeftRight()
	{
		bool movable = false;

		string dir = player.GetDirection();
		Vector2 indices = player.GetSectionIndices();

		if (dir == "N" || dir == "S")
			movable = (indices.y % 2 == 0);
		else
			movable = (indices.x % 2 == 0);

		return movable;
	}

	/// <summary>
	/// Forward and backward slides run along the facing. Facing N or S they move column x, so x
	/// must be even.
	/// </summary>
	private bool IsPlayerSectionMoveableForwardBackward()
	{
		bool movable = false;

		string dir = player.GetDirection();
		Vector2 indices = player.GetSectionIndices();

		if (dir == "N" || dir == "S")
			movable = (indices.x % 2 == 0);
		else
			movable = (indices.y % 2 == 0);

		return movable;
	}

	/// <summary>
	/// Runs cleanup for the state being left, then setup for the new one, then stores it. The
	/// cleanup reads Game.state, so the assignment must stay last.
	/// </summary>
	private void ChangeState(State newState)
	{
		//Cleanup
		if (Game.state == State.MOVING)
		{

		}
		else if (Game.state == State.SLIDING)
		{
			//Make sliding section non-kinematic again
			this.slidingSectionObjectCopy.rigidbody.isKinematic = false;
		}
		else if (Game.state == State.SLIDING_ADJUSTING)
		{
			//Make all components non-kinematic again
			foreach (SectionInfo sectionInfo in maze)
			{
				// Physics resumes for every section once they have been snapped back into place.
				sectionInfo.sectionObject.rigidbody.isKinematic = false;
			}

			//Destroy old section object
			Destroy(this.slidingSectionObject);
			// The original object of the wrapped section is removed only now, after the copy has
			// fully replaced it.
			this.slidingSectionObject = null;

			// The snapshots are only valid for one adjusting phase.
			this.adjustingStartPositions = null;
			this.adjustingStartQuaternions = null;
		}
		
		//Other stuff
		if (newState == State.MOVING)
		{
			//Ignore all input this frame and the next
			Game.ignoringInput = true;
		}
		else if (newState == State.SLIDING)
		{
			// Update lerps with factor 1 - timeLeft/SLIDING_TIME. After 0.9375 s of the 1.875 s,
			// the copy and the player are halfway.
			this.slidingTimeLeft = Game.SLIDING_TIME;

			//Change sliding section to kinimatic so it won't move
			this.slidingSectionObjectCopy.rigidbody.isKinematic = true;
		}
		else if (newState == State.SLIDING_ADJUSTING)
		{
			// Every section becomes kinematic so physics does not fight the interpolation in
			// Update.
			this.adjustingTimeLeft = Game.ADJUSTING_TIME;

			//Change all components to kinimatic to we can interpolate easier
			foreach (SectionInfo sectionInfo in maze)
			{
				sectionInfo.sectionObject.rigidbody.isKinematic = true;
			}

			//Store current positions and rotations for interpolation
			this.adjustingStartPositions = new Vector3[GetOuterLevelSize(), GetOuterLevelSize()];
			this.adjustingStartQuaternions = new Quaternion[GetOuterLevelSize(), GetOuterLevelSize()];

			for (int x = 0; x < GetOuterLevelSize(); ++x)
			{
				for (int z = 0; z < GetOuterLevelSize(); ++z)
				{
					// Start points for the adjusting interpolation, taken after the slide's
					// physics has settled each body wherever it ended.
					this.adjustingStartPositions[x, z] = this.maze[x, z].sectionObject.transform.position;
					this.adjustingStartQuaternions[x, z] = this.maze[x, z].sectionObject.transform.rotation;
				}
			}
		}

		//Update state
		Game.state = newState;
	}

	//General functions
	private GameObject CreateSectionObject(SectionInfo sectionInfo, Vector3 position)
	{
		// The prefab is chosen by section type. The rotation index 0 to 3 selects 0, 90, 180 or
		// 270 degrees about the up axis.
		GameObject obj = (GameObject)Instantiate(this.sections[(int)sectionInfo.sectionType], position, this.sectionRotationQuaternions[sectionInfo.rotation]);

		//Return instantiated object
		return obj;
	}

	private Vector3 SectionIndexToCoordinate(Vector2 sectionIndex)
	{
		// Centres the grid on the origin. On a 7x7 grid, index 0 maps to -3 and index 6 to 3; the
		// y of -0.07 is fixed for sections.
		Vector3 coordinate = new Vector3(-(GetOuterLevelSize()/2f) + 0.5f, -0.07f, -(GetOuterLevelSize()/2f) + 0.5f);
		coordinate.x += sectionIndex.x;
		coordinate.z += sectionIndex.y;

		return coordinate;
	}

	private string GetArrowCharacter()
	{
		// Maps the facing letter to one character. Any other letter yields a single space.
		string dir = this.player.GetDirection();
		string chr = " ";

		if (dir == "N")
			chr = "1";
		else if (dir == "E")
			chr = ">";
		else if (dir == "S")
			chr = "v";
		else if (dir == "W")
			chr = "<";

		return chr;
	}

	private int GetLevelEndHealthIncrement()
	{
		int result;

		// Integer division truncates. Health 35 yields 32, and health -5 yields 52.
		result = (100 - Game.health);
		result /= 2;

		return result;
	}

	private float GetPercentageExplored()
	{
		// Counts visited cells over the whole grid. 18 of 25 gives 72.
		int explored = 0;
		foreach (SectionInfo sectionInfo in this.maze)
		{
			if (sectionInfo.visited)
				explored++;
		}

		// Casting explored to float before dividing avoids integer division, which would give 0
		// for anything below 100%.
		float percentage = (float)explored/(GetOuterLevelSize() * GetOuterLevelSize())*100;

		return percentage;
	}

	/// <summary>
	/// Places pickups on distinct fixed cells, away from the exit. Counts are 0.375, 0.125 and 0.25
	/// of (inner squared minus 1), 0.75 of the free fixed cells in total, so the rejection loops
	/// always have room. Inner 5 gives 9 money, 3 treasure and 6 medikits out of 24 free cells;
	/// inner 2 gives only 1 money.
	/// </summary>
	private void CreateOtherLevelObjects()
	{
		//Determine how many money, medikit and treasure objects we want
		int maxMoneyObjects = (int)(((Game.innerLevelSize * Game.innerLevelSize) - 1) * 0.5f * 0.75f);
		int maxTreasureObjects = (int)(((Game.innerLevelSize * Game.innerLevelSize) - 1) * 0.5f * 0.25f);
		int maxMedikitObjects = (int)(((Game.innerLevelSize * Game.innerLevelSize) - 1) * 0.25f);

		//Place them on random spots
		int randomX = 0, randomZ = 0;

		//Matrix
		bool[,] placed = new bool[Game.innerLevelSize, Game.innerLevelSize];

		for (randomX = 0; randomX < Game.innerLevelSize; ++randomX)
		{
			for (randomZ = 0; randomZ < Game.innerLevelSize; ++randomZ)
			{
				placed[randomX, randomZ] = false;
			}
		}

		//Money
		randomX = 0; randomZ = 0;
		moneyObjects = new ArrayList(maxMoneyObjects);
		// Draws inner coordinates, so each pickup lands on an odd-odd outer cell. The placed
		// matrix is shared by all three kinds, so no two pickups share a cell.
		for (int i = 0; i < maxMoneyObjects; ++i)
		{
			//Get a random spot
			randomX = Random.Range(0, Game.innerLevelSize);
			randomZ = Random.Range(0, Game.innerLevelSize);

			//Make sure we don't place it on the end or on an already existing object
			while (targetPosition == new Vector2(Game.InnerCoordinateToOuter(randomX), Game.InnerCoordinateToOuter(randomZ)) ||
				placed[randomX, randomZ])
			{
				randomX = Random.Range(0, Game.innerLevelSize);
				randomZ = Random.Range(0, Game.innerLevelSize);
			}

			//Place it
			this.moneyObjects.Add(((GameObject)Instantiate(this.moneyPrefab, SectionIndexToCoordinate(new Vector2(Game.InnerCoordinateToOuter(randomX), Game.InnerCoordinateToOuter(randomZ))), Quaternion.identity)).GetComponent(typeof(LevelObject)));

			//Mark as placed
			placed[randomX, randomZ] = true;
		}

		//Treasure
		randomX = 0; randomZ = 0;
		this.treasureObjects = new ArrayList(maxTreasureObjects);
		// Treasure uses the same rejection sampling, respecting money already placed.
		for (int i = 0; i < maxTreasureObjects; ++i)
		{
			//Get a random spot
			randomX = Random.Range(0, Game.innerLevelSize);
			randomZ = Random.Range(0, Game.innerLevelSize);

			//Make sure we don't place it on the end or on an already existing object
			while (targetPosition == new Vector2(Game.InnerCoordinateToOuter(randomX), Game.InnerCoordinateToOuter(randomZ)) ||
				placed[randomX, randomZ])
			{
				randomX = Random.Range(0, Game.innerLevelSize);
				randomZ = Random.Range(0, Game.innerLevelSize);
			}

			//Place it
			this.treasureObjects.Add(((GameObject)Instantiate(this.treasurePrefab, SectionIndexToCoordinate(new Vector2(Game.InnerCoordinateToOuter(randomX), Game.InnerCoordinateToOuter(randomZ))), Quaternion.identity)).GetComponent(typeof(LevelObject)));

			//Mark as placed
			placed[randomX, randomZ] = true;
		}

		//Medikit
		randomX = 0; randomZ = 0;
		medikitObjects = new ArrayList(maxMedikitObjects);
		// Medikits come last and avoid every cell taken by money and treasure.
		for (int i = 0; i < maxMedikitObjects; ++i)
		{
			//Get a random spot
			randomX = Random.Range(0, Game.innerLevelSize);
			randomZ = Random.Range(0, Game.innerLevelSize);

			//Make sure we don't place it on the end or on an already existing object
			while (targetPosition == new Vector2(Game.InnerCoordinateToOuter(randomX), Game.InnerCoordinateToOuter(randomZ)) ||
				placed[randomX, randomZ])
			{
				randomX = Random.Range(0, Game.innerLevelSize);
				randomZ = Random.Range(0, Game.innerLevelSize);
			}

			//Place it
			this.medikitObjects.Add(((GameObject)Instantiate(this.medikitPrefab, SectionIndexToCoordinate(new Vector2(Game.InnerCoordinateToOuter(randomX), Game.InnerCoordinateToOuter(randomZ))), Quaternion.identity)).GetComponent(typeof(LevelObject)));

			//Mark as placed
			placed[randomX, randomZ] = true;
		}
	}

	/// <summary>
	/// Draws the box and label. Returns true only on the GUI call in which the player clicks
	/// continue or presses space while input is not being ignored.
	/// </summary>
	private bool ShowMessageBox(string message)
	{
		bool result = false;

		//Draw the modal background
		GUI.DrawTexture(new Rect((Screen.width - 418.5f) / 2, (Screen.height - 411.3f) / 2, 418.5f, 411.3f), this.hudTex_messageBox);

		//Draw the message label and center it
		TextAnchor previousAlignment = GUI.skin.label.alignment;
		// GUI.skin is shared, so the previous alignment is restored right after drawing to keep
		// other labels unaffected.
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Label(MESSAGE_BOX_TEXT_RECT, message);
		GUI.skin.label.alignment = previousAlignment;

		//Check if the user clicked the mouse button
		if (!ignoringInput && ((CONTINUE_BUTTON_RECT.Contains(Util.GetInvertedMousePosition()) && Input.GetMouseButtonDown(0)) ||
			Input.GetKeyDown(KeyCode.Space)))
		{
			// Setting ignoringInput stops later OnGUI calls this frame from treating the same
			// press as another confirmation.
			result = true;

			//Ignore the rest of this frame's input, so the next message or state doesn't take it too
			ignoringInput = true;
		}

		return result;
	}

	private void PlayRandomSlideSound()
	{
		// The integer overload excludes 3, so each of the three clips is picked.
		int random = Random.Range(0, 3);
		if (random == 0)
			this.audio.PlayOneShot(this.sfxSliding1);
		else if (random == 1)
			this.audio.PlayOneShot(this.sfxSliding2);
		else if (random == 2)
			this.audio.PlayOneShot(this.sfxSliding3);
	}

	/// <summary>
	/// Per-cell data. During slides the same instance moves between maze cells, carrying its type,
	/// rotation, visited flag and current GameObject with it.
	/// </summary>
	private class SectionInfo
	{
		public SectionType sectionType;
		/// <summary>
		/// Index 0 to 3 into sectionRotationQuaternions, and the key for GetAccessibilityString.
		/// </summary>
		public int rotation;

		/// <summary>
		/// Set by Update whenever the player stands in the cell.
		/// </summary>
		public bool visited;

		/// <summary>
		/// Assigned in Reset and swapped to the copy when the cell wraps during a slide.
		/// </summary>
		public GameObject sectionObject;

		public SectionInfo(SectionType sectionType, int rotation)
		{
			this.sectionType = sectionType;
			this.rotation = rotation;
		}

		/// <summary>
		/// Tests for the side's letter in the open-sides string.
		/// </summary>
		public bool IsNorthAccessible()
		{
			return GetAccessibilityString().Contains("N");
		}

		public bool IsEastAccessible()
		{
			return GetAccessibilityString().Contains("E");
		}

		public bool IsSouthAccessible()
		{
			return GetAccessibilityString().Contains("S");
		}

		public bool IsWestAccessible()
		{
			return GetAccessibilityString().Contains("W");
		}

		/// <summary>
		/// Lists the open sides as letters for the type and rotation. A T at rotation 0 gives
		/// "NSW", an X ignores rotation, and an S opens on a single side. For I, L, T and S, a
		/// rotation outside 0 to 3 yields no open side.
		/// </summary>
		public string GetAccessibilityString()
		{
			string result = string.Empty;
	
			if (sectionType == SectionType.I)
			{
				if (rotation == 0 || rotation == 2)
				{
					result += "NS";
				}
				else if (rotation == 1 || rotation == 3)
				{
					result += "EW";
				}
			}
			else if (sectionType == SectionType.L)
			{
				if (rotation == 0)
				{
					result += "NW";
				}
				else if (rotation == 1)
				{
					result += "NE";
				}
				else if (rotation == 2)
				{
					result += "ES";
				}
				else if (rotation == 3)
				{
					result += "SW";
				}
			}
			else if (sectionType == SectionType.T)
			{
				if (rotation == 0)
				{
					result += "NSW";
				}
				else if (rotation == 1)
				{
					result += "NEW";
				}
				else if (rotation == 2)
				{
					result += "NES";
				}
				else if (rotation == 3)
				{
					result += "ESW";
				}
			}
			else if (sectionType == SectionType.X)
			{
				result += "NESW";
			}
			else if (sectionType == SectionType.S)
			{
				if (rotation == 0)
				{
					result += "S";
				}
				else if (rotation == 1)
				{
					result += "W";
				}
				else if (rotation == 2)
				{
					result += "N";
				}
				else if (rotation == 3)
				{
					result += "E";
				}
			}

			return result;
		}
	}

	//Section types
	private enum SectionType
	{
		/// <summary>
		/// The order must match the sections array loaded in Awake. COUNT is the exclusive upper
		/// bound used by GetRandomSectionInfo.
		/// </summary>
		I,
		L,
		T,
		X,
		S,
		COUNT
	}
}

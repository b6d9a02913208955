// One test for each job the scripts offer, through the example's scene and frame loop.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests : GameTest
{
	[Fact]
	public void StartGame()
	{
		Assert.Contains("You just woke up", Message());
		Assert.Equal(25, All<Section>().Length);
		Assert.True(IsMovable(Indices(Player).x, Indices(Player).z));
		Assert.False(IsMovable(Indices(Target).x, Indices(Target).z));
		Assert.All(All<Money>(), m => Assert.False(IsMovable(Indices(m).x, Indices(m).z)));
		AudioSource music = ((Game)GameObject.Find("Game").GetComponent(typeof(Game))).audio;
		Assert.Equal("level1", music.clip.name);
		Assert.True(music.loop);
		Assert.Contains("level1", AudioSource.started);

		Example.Play("Space");
		Assert.Equal(Game.State.MOVING, Game.GetState());
		Assert.True(Drew("score-health"));
	}

	[Fact]
	public void WalkAndTurn()
	{
		Example.Play("Space");
		(int x, int z, int facing) = FindPlace("controller_forward");
		AudioSource.started.Clear();

		Example.Play("click 299 411");
		(int dx, int dz) = Step(facing);
		Assert.Equal((x + dx, z + dz), Indices(Player));
		Assert.Equal(99, Game.health);
		Assert.Matches("^steps[1-4]$", AudioSource.started.First());

		Example.Play("RightArrow");
		Assert.True(Drew("player" + FACINGS[(facing + 1) % 4]));
		Example.Play("click 228 410");
		Assert.True(Drew("player" + FACINGS[facing]));
		Example.Play("LeftArrow");
		Assert.True(Drew("player" + FACINGS[(facing + 3) % 4]));
	}

	[Fact]
	public void PushTheMaze()
	{
		Example.Play("Space");
		CheckPush(0);
	}

	[Fact]
	public void PickUpItems()
	{
		Example.Play("Space");
		Money money = All<Money>().Single();
		PlaceOn(money);
		Assert.Equal("25", Score);
		Assert.DoesNotContain(money, All<Money>());

		ReachExit();
		int score = int.Parse(Score);
		PlaceOn(All<Treasure>().Single());
		Assert.Empty(All<Treasure>());
		Assert.Equal(score + 50 + "", Score);
		Game.health = 40;
		PlaceOn(All<Medikit>().First());
		Assert.Single(All<Medikit>());
		Assert.Equal(100, Game.health);
		Assert.Equal(new[] { "money", "treasure", "medikit" }, AudioSource.started.Where(c => !c.StartsWith("level")).ToArray());
	}

	[Fact]
	public void TheHud()
	{
		Example.Play("Space");
		Assert.Equal("0", Score);
		Assert.Equal(new[] { 545f, 560f, 575f }, GUI.drawn.Where(d => d.position.y == 55 && d.position.x >= 530).Select(d => d.position.x));
		Assert.Equal("100", Health);
		Assert.Equal("4%", Hud(520, 85));
		Assert.True(Drew("playerN") && Drew("exit"));
		Assert.Equal(3, GUI.drawn.Count(d => d.image.name == "fixed"));
		Assert.Equal(20, GUI.drawn.Count(d => d.image.name == "regular"));

		(int x, int z) start = Indices(Player);
		Place(start.x == 0 ? 2 : 0, start.z, 1);
		Assert.True(Drew("playerE") && Drew("regular_visited"));
		Assert.Equal("8%", Hud(520, 85));
	}

	[Fact]
	public void ReachTheExitAndGoOn()
	{
		Example.Play("Space");
		Game.health = 60;
		AudioSource.started.Clear();
		PlaceOn(Target);
		Assert.Contains("Score: 0\nExploration bonus: 8\nHealth regenerated: 20\n\nNew score: 8", Message());
		Assert.Equal("level_completed", AudioSource.started.Single());

		Example.Play("Space");
		Example.Play("Space");
		Assert.Equal(49, All<Section>().Length);
		Assert.Contains("level2", AudioSource.started);
		Assert.Equal("8", Score);
		Assert.Equal("80", Health);
	}

	[Fact]
	public void FinishTheGame()
	{
		Example.Play("Space");
		for (int level = 1; level < 4; level++)
			ReachExit();
		Assert.Equal(121, All<Section>().Length);
		Assert.Equal("level3", AudioSource.started.Last());

		PlaceOn(Target);
		// Exploration bonuses 8, 4 and 2 before, 1 now, and the health left.
		Assert.Contains("Score: 14\nExploration bonus: 1\nHealth remaining: 100\n\nFINAL SCORE: 115", Message());
		Assert.Equal("game_completed", AudioSource.started.Last());

		Example.Play("Space");
		Assert.Equal(25, All<Section>().Length);
		Example.Play("Space");
		Assert.Equal("0", Score);
		Assert.Equal("100", Health);
	}

	[Fact]
	public void GameOver()
	{
		Example.Play("Space");
		FindPlace("controller_forward");
		string score = Score;
		Game.health = 1;
		Example.Play("UpArrow");
		Assert.Contains("You ran out of health\n\nFINAL SCORE: " + score, Message());
		Assert.Equal("game_over", AudioSource.started.Last());

		Example.Play("Space");
		Assert.Contains("You just woke up", Message());
		Assert.Equal(100, Game.health);
	}

	[Fact]
	public void CameraFollowsThePlayer()
	{
		Transform camera = GameObject.Find("Main Camera").transform;
		foreach (string turn in new[] { "", "RightArrow" })
		{
			Example.Play(turn);
			Vector3 forward = Player.transform.forward;
			Vector3 expected = Player.transform.position - forward * 0.4f + new Vector3(0, 0.3125f, 0);
			Vector3 look = Player.transform.position + forward * 0.25f + new Vector3(0, 0.3125f, 0) - expected;
			Assert.Equal(0, Distance(expected, camera.position), 3);
			Assert.Equal(0, Distance(look * (1 / Distance(look, Vector3.zero)), camera.forward), 3);
		}
	}

	private static float Distance(Vector3 a, Vector3 b)
	{
		Vector3 d = a - b;
		return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
	}

	[Fact]
	public void SectionLooks()
	{
		int alternates = 0;
		foreach (Section section in All<Section>())
		{
			int x = (int)Math.Round(section.transform.position.x + Size / 2f - 0.5f);
			int z = (int)Math.Round(section.transform.position.z + Size / 2f - 0.5f);
			foreach (Transform part in section.transform)
				foreach (Transform plane in part)
				{
					string texture = plane.gameObject.renderer.material.mainTexture.name;
					string expected = part.name == "TilePlane" ? (IsMovable(x, z) ? "floor" : "fixedFloor") : plane.name == "Plane_inner" ? "innerWall" : "outerWall";
					Assert.Matches("^" + expected + "(_[12])?$", texture);
					alternates += texture == expected ? 0 : 1;
				}
		}
		Assert.InRange(alternates, 1, 25 * 6 / 4);
	}

	[Fact]
	public void FloatToString()
	{
		Assert.Equal("3.14", Util.FloatToString(3.14159f, 2));
		Assert.Equal("7.062", Util.FloatToString(7.0625f, 3));
	}
}

// The rules that the jobs rest on, related cases grouped.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
	[Fact]
	public void StepsAndPushesFollowOpeningsMovableLinesAndTheEdge()
	{
		HashSet<string> kinds = new HashSet<string>();
		int steps = 0, blocked = 0;
		for (int seed = 0; kinds.Count < 20 && seed < 10; seed++)
		{
			UnityEngine.Random.seed = seed;
			Example.BuildScene();
			Example.Play("Space");
			for (int x = 0; x < Size; x++)
				for (int z = 0; z < Size; z++)
				{
					if ((x, z) == Indices(Target))
						continue;
					kinds.Add(Kind(SectionAt(x, z)));
					for (int facing = 0; facing < 4; facing++)
					{
						(int dx, int dz) = Step(facing);
						Game.health = 100;
						Place(x, z, facing);
						bool forward = CanStep(x, z, facing);
						Assert.Equal(forward, Drew("controller_forward"));
						bool line = facing % 2 == 0 ? x % 2 == 0 : z % 2 == 0;
						Assert.Equal(line && InMaze(x + dx, z + dz), Drew("controller_push"));

						if ((x - dx, z - dz) == Indices(Target))
							continue;
						bool backward = CanStep(x, z, (facing + 2) % 4);
						Key(KeyCode.DownArrow);
						Assert.Equal(backward ? (x - dx, z - dz) : (x, z), Indices(Player));
						steps += forward ? 1 : 0;
						blocked += forward ? 0 : 1;
					}
				}
		}
		Assert.True(kinds.Count == 20 && steps > 0 && blocked > 0);
	}

	[Fact]
	public void PushInEveryOtherFacingWrapsTheLineAndCarriesThePlayer()
	{
		Example.Play("Space");
		for (int facing = 1; facing < 4; facing++)
			CheckPush(facing);
	}

	[Fact]
	public void ExitOpensOntoNeighboursThatOpenBack()
	{
		int sides = 0;
		for (int seed = 0; seed < 10; seed++)
		{
			UnityEngine.Random.seed = seed;
			Example.BuildScene();
			(int x, int z) = Indices(Target);
			for (int facing = 0; facing < 4; facing++)
			{
				(int dx, int dz) = Step(facing);
				if (Opens(x, z, facing) && InMaze(x + dx, z + dz))
				{
					Assert.True(CanStep(x, z, facing));
					sides++;
				}
			}
		}
		Assert.True(sides > 0);
	}

	[Fact]
	public void SectionIndicesFloorAtSectionBorders()
	{
		Transform target = Target.transform;
		foreach ((float x, int index) in new[] { (-2.5f, 0), (-1.5001f, 0), (-1.5f, 1), (2.4999f, 4) })
		{
			target.position = new Vector3(x, 0, x);
			Assert.Equal((index, index), Indices(Target));
		}
	}

	[Fact]
	public void FontWriterSkipsSpacesAndDotsAndDrawsPercentage()
	{
		GUI.drawn.Clear();
		FontWriter.WriteString(new Rect(0, 0, 90, 0), "1 2.%");
		Assert.Equal(new[] { "1 15", "2 45", "percentage 75" }, GUI.drawn.Select(d => d.image.name + " " + d.position.x));
	}

	[Fact]
	public void FullExplorationGivesTheFixedBonus()
	{
		Example.Play("Space");
		for (int x = 0; x < Size; x++)
			for (int z = 0; z < Size; z++)
				if ((x, z) != Indices(Target))
					Place(x, z, 0);
		PlaceOn(Target);
		Assert.Contains("Score: 25\nFull exploration bonus: 150\n", Message());
		Assert.Contains("New score: 175", Message());
	}

	[Fact]
	public void ContinueStartsOnlyFromItsRect()
	{
		Example.Play("click 230 370");
		Assert.Equal(Game.State.SHOWING_WELCOME_MESSAGE, Game.GetState());
		Example.Play("click 240 340");
		Assert.Equal(Game.State.MOVING, Game.GetState());
	}

	[Fact]
	public void FloatToStringKeepsTheSignOfNegatives()
	{
		Assert.Equal("-3.14", Util.FloatToString(-3.14159f, 2));
	}
}

/*
 * Plays the game headlessly. Every test object runs Program.Start in its field initializer, so
 * each test begins on a fresh scene with the host's player, Alice, coloured ff8800. Run presses a
 * key for the first of its frames. Other copies the player prefab as a non-local player that the
 * server spawns and that can fire one attack at once. Assertions reach the local player through
 * UIManager.PAtt and drive it through the static Input and Time.
 */
using System.IO;
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Mirror.GeneratedNetworkCode;

// Each test starts the game as the example does and plays it frame by frame.
public class GameTests
{
	UIManager ui = Program.Start("Alice", "ff8800");
	static GameObject me => UIManager.PAtt.gameObject;
	static PlayerData data => me.GetComponent<PlayerData>();
	static Rigidbody2D body => me.GetComponent<Rigidbody2D>();
	static string board => me.GetComponent<ScoreboardUpdater>().Board.text;
	static DebugConsole console => me.GetComponent<DebugConsole>();
	static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);

	/// <summary>
	/// The key counts only for the first frame, because each Frame clears keysDown at its end.
	/// </summary>
	static void Run(int frames = 1, KeyCode? key = null)
	{
		if (key != null)
			Input.keysDown.Add(key.Value);
		for (int i = 0; i < frames; i++)
			SceneManager.Frame();
	}

	// Another client's player, as the server spawns it; it fires an attack if one is given.
	static GameObject Other(string name, float x, float y, float rotation = 0, int attack = -1)
	{
		// StartHost marked only its own copy as local, so this player is neither local nor holds
		// authority, and its Update fires nothing from the mouse.
		GameObject other = Object.Instantiate(NetworkHandler.inst.playerPrefab, new Vector3(x, y), default);
		other.GetComponent<Rigidbody2D>().rotation = rotation;
		other.GetComponent<PlayerData>().Name = name;
		NetworkServer.Spawn(other);
		if (attack >= 0)
			other.GetComponent<PlayerAttack>().CmdAttack(attack);
		return other;
	}

	[Fact]
	public void StartSpawnsTheLocalPlayerWithTheMenusNameAndColour()
	{
		// Hex 88 is 136, so "ff8800" gives green 136/255.
		Assert.Equal(("Alice", new Color(1, 136 / 255f, 0)), (data.Name, data.color));
		Assert.Equal(me.transform, Camera.main.GetComponent<SmoothCamera2D>().target);
	}

	[Theory]
	[InlineData("", "553300", "DEBUG")]
	[InlineData("Bo", "ff880080", "Bo")]
	[InlineData("Bo", "orange", "Bo")]
	public void DarkTransparentOrBadColoursBecomeBrightAndShowEachFixedFrame(string name, string color, string shown)
	{
		Program.Start(name, color);
		data.HP = 25;
		Run();
		Color c = data.color;
		Color.RGBToHSV(c, out float h, out float s, out float v);
		Assert.True(s >= .7f && v >= .6f && c.a == 1 && data.healthBarTransform.localScale.x == .25f && data.nameTagText.text == shown);
		Assert.Equal(new[] { c, c, c, c }, new[] { data.Spriterenderer.material.color, data.SurroundLight.material.color, data.nameTagText.color, data.healthBarImg.color });
	}

	[Fact]
	public void ThePlayerAimsAtTheMouseElseByTheAxesAndItsNameTagFollows()
	{
		// With the camera over the player at the origin, screen x 500 is 100 of 800 pixels right
		// of centre, so the player faces right, and up turned to the right is -90 degrees.
		Input.mousePosition = new Vector3(500, 300);
		Run();
		Assert.Equal(-90, body.rotation, 3);
		Input.mousePosition = new Vector3(400, 400);
		Run();
		Assert.Equal(0, body.rotation, 3);
		Input.axes["Vertical"] = -1;
		Run();
		// 360 is the screen y of a point 1 unit above the origin, which is where nameTagOffset
		// puts the tag: (1 / 10 + 0.5) * 600 = 360.
		Assert.Equal((-180, 360), (Mathf.Round(body.rotation), data.nameTagText.transform.position.y));
		Input.axes["Horizontal"] = 1;
		Run();
		// Horizontal 1 with Vertical -1 points down and right, halfway between -90 and -180.
		Assert.Equal(-135, body.rotation, 3);
	}

	[Fact]
	public void Mouse0FiresAShotOfThePlayerOncePerCooldown()
	{
		// The second press comes 0.02 s later, inside the 1 s cooldown of attack 0, so only one
		// shot exists.
		Run(1, KeyCode.Mouse0);
		Run(1, KeyCode.Mouse0);
		Shoot shot = Assert.Single(Tagged("Shot1")).GetComponent<Shoot>();
		Assert.Equal(("Alice", AttackMode.Normal, data.color), (shot.Author, shot.Mode, shot.GetComponent<SpriteRenderer>().color));
		Assert.True(ui.ManaBar.localScale.x > 0 && ui.Cords.text == "0 / 0");
	}

	[Fact]
	public void AShotTurnsAlongItsVelocityPushesItsAuthorUnharmedAndDiesWhenSlow()
	{
		Run(6, KeyCode.Mouse0);
		Rigidbody2D shot = Tagged("Shot1")[0].GetComponent<Rigidbody2D>();
		shot.transform.position = me.transform.position;
		// Rotation 90 turns up (0, 1) into (-1, 0), the direction of this velocity of -20 along x;
		// the shot pushes its author toward +x without hurting it.
		shot.velocity = new Vector2(-20, 0);
		Run();
		Assert.True(data.HP == 100 && body.velocity.x > 0 && Mathf.Round(shot.rotation) == 90);
		shot.velocity = new Vector2(5, 0);
		Run();
		Assert.False(shot);
	}

	[Fact]
	public void AnotherPlayersShotHurtsKnocksBackAndDiesAndTwoShotsDestroyEachOther()
	{
		// Bob, 3 below and facing up, fires at the player; a force of 1500 over one 0.02 s step
		// gives the shot 30 units per second.
		Other("Bob", 0, -3, 0, 0);
		Run(10);
		Assert.True(data.HP == 100 - 17 && body.velocity.y != 0 && Tagged("Shot1").Length == 0);
		// CmdAttack checks no cooldown, so Bob's second shot starts where his first did, and the
		// two shots meet.
		Other("Bob", 5, 0, 0, 0).GetComponent<PlayerAttack>().CmdAttack(0);
		Run();
		Assert.Empty(Tagged("Shot1"));
	}

	[Fact]
	public void TheBeamFollowsItsPlayerStopsAtAWallPushesItsAuthorAndEnds()
	{
		Run(6, KeyCode.Mouse1);
		Transform beam = Tagged("Beam")[0].transform;
		// Facing up from the origin, the beam stops at the wall's edge, 6 - 1 = 5 away, and its
		// knockback drives the author down.
		Assert.True(Mathf.Round(beam.localScale.y) == 5 && body.velocity.y < 0);
		body.rotation = 180;
		me.transform.position = new Vector3(3, 0);
		Run();
		// Facing down from (3, 0), nothing blocks the beam, so it reaches length 10.
		Assert.Equal((3, 10), (Mathf.Round(beam.position.x), beam.localScale.y));
		Run(100);
		Assert.False(beam);
	}

	[Fact]
	public void AnotherPlayersBeamHurtsEvery007Seconds()
	{
		// Bob, 2 above and turned 180 degrees, aims his beam straight down at the player.
		Other("Bob", 0, 2, 180, 1);
		Run();
		Assert.Equal(83, data.HP);
		// Three frames add 0.06 s, short of the 0.07 s between hits; the fourth reaches 0.08 s, so
		// HP goes 100, 83, 66.
		Run(3);
		Assert.Equal(83, data.HP);
		Run();
		Assert.Equal(66, data.HP);
	}

	[Fact]
	public void TheWaveGrowsAndAnOlderWaveDoesLessDamage()
	{
		Other("Bob", 10, 0, 0, 2);
		Run(1, KeyCode.Mouse2);
		// Bob's wave was made first, so waves[0] is his and waves[1] is the local player's newer
		// wave.
		Transform[] waves = Tagged("Wave").Select(w => w.transform).ToArray();
		float young = waves[1].localScale.x;
		me.transform.position = waves[0].position;
		Run();
		int first = 100 - data.HP;
		me.transform.position = new Vector3(-10, 0);
		// 40 frames carry the wave 0.8 s further in age before the player is put back into it.
		Run(40);
		data.HP = 100;
		me.transform.position = waves[0].position;
		Run();
		Assert.True(waves[1].localScale.x > young);
		Assert.InRange(100 - data.HP, 1, first - 1);
	}

	[Fact]
	public void AtZeroHpThePlayerRespawnsReadyAtASpawnPointAndTheAttackerScores()
	{
		// With HP 10, the 17 damage of one shot kills the player; NextAttack 99 shows that the
		// respawn clears the cooldown.
		data.HP = 10;
		UIManager.PAtt.NextAttack = 99;
		Other("Carl", 0, -3, 0, 0);
		Run(10);
		Assert.Contains(me.transform.position, Tagged("Spawnpoint").Select(s => s.transform.position));
		Assert.True(data.HP == 100 && UIManager.PAtt.NextAttack < Time.time && board.Contains("Carl: 1\n"));
	}

	[Fact]
	public void TheBoardCountsEachAttackersKillsBestFirst()
	{
		foreach (string name in new[] { "Ann", "Ben", "Ben" })
			me.GetComponent<ScoreboardUpdater>().CmdAddScore(name);
		Assert.True(board.StartsWith("Ben: 2\n") && board.Contains("Ann: 1\n"));
	}

	[Fact]
	public void F3OpensTheConsoleWhichTeleportsHealsAndKills()
	{
		Run(1, KeyCode.F3);
		// While the console is open, Mouse0 fires nothing, as the zero shot count below asserts.
		Run(1, KeyCode.Mouse0);
		data.HP = 90;
		console.OnCommandSend("tp 3 4");
		console.OnCommandSend("heal");
		Assert.True(Tagged("Shot1").Length == 0 && data.HP == 100 && me.transform.position.x == 3);
		console.OnCommandSend("kill");
		// The log holds its newest entry first, so kill comes before heal.
		Assert.True(board.Contains("_________________: 1\n") && console.debugConsoleLog.text.StartsWith("kill ->   Kill Erfolgreich\nheal ->   Heilen"));
		// Closing the console with F3 makes Mouse0 fire again.
		Run(1, KeyCode.F3);
		Run(1, KeyCode.Mouse0);
		Assert.Single(Tagged("Shot1"));
	}

	[Fact]
	public void TheConsoleReportsBadCommandsAndLeavesPlayersThatAreNotLocal()
	{
		foreach (string command in new[] { "tp 3", "tp a b", "fly" })
			console.OnCommandSend(command);
		// The newest line comes first: the unknown command, then the two failed teleports.
		Assert.Equal("fly ->   Kommando wurde nicht gefunden\nFehler beim Teleportieren\nFehler beim Teleportieren\n", console.debugConsoleLog.text);
		GameObject bob = Other("Bob", 5, 0);
		Run();
		// After a frame, a player that is not local has no DebugConsole component.
		Assert.Null(bob.GetComponent<DebugConsole>());
	}

	[Fact]
	public void ItemEffectsComeOneAtATimeAndEndAfterTheirTime()
	{
		PlayerItemEffect mine = me.GetComponent<PlayerItemEffect>(), bobs = Other("Bob", 5, 0).GetComponent<PlayerItemEffect>();
		mine.RpcDoVisonUp(1, 2);
		mine.RpcDoVisonUp(1, 3);
		bobs.RpcDoVisionDown(1);
		Run();
		Assert.True(mine.LoadBar.localScale.x > 0);
		Assert.Equal((2.6f, 10f, 0f), (mine.Light.localScale.x, Camera.main.orthographicSize, bobs.Light.localScale.x));
		// 55 frames are 1.1 s, after which every effect has ended and the light, the camera size
		// and the load bar are back at their resting values.
		Run(55);
		Assert.Equal((1f, 5f, 1f, 0f), (mine.Light.localScale.x, Camera.main.orthographicSize, bobs.Light.localScale.x, mine.LoadBar.localScale.x));
	}

	[Fact]
	public void TheCameraFollowsTheLocalPlayerSmoothly()
	{
		me.transform.position = new Vector3(4, 3);
		Run();
		// SmoothDamp covers only part of the distance in one 0.02 s frame, and after 50 more
		// frames (1 s) it has all but arrived.
		Assert.InRange(Camera.main.transform.position.x, .01f, 3.9f);
		Run(50);
		Assert.Equal(4, Camera.main.transform.position.x, 2);
	}

	[Fact]
	public void LeaveStopsTheHost()
	{
		GameObject player = me;
		ui.Leave();
		// A destroyed object converts to false, so this checks that the server stopped and the
		// player is gone.
		Assert.False(NetworkServer.active || player);
	}

	[Fact]
	public void GeneratedNetworkCodeRoundTripsArraysAndRefusesALengthBeyondTheData()
	{
		var writer = new NetworkWriter();
		_WriteArrayString_None(writer, new[] { "Ann", null, "", "Jörg" });
		_WriteArrayInt32_None(writer, new[] { -1, 300, int.MinValue });
		_WriteArrayInt32_None(writer, null);
		var reader = new NetworkReader(writer.ToArray());
		Assert.Equal(new[] { "Ann", null, "", "Jörg" }, _ReadArrayString_None(reader));
		Assert.Equal(new[] { -1, 300, int.MinValue }, _ReadArrayInt32_None(reader));
		Assert.Null(_ReadArrayInt32_None(reader));
		// Two bytes cannot hold the array their header announces, so reading must throw instead of
		// running past the data.
		Assert.Throws<EndOfStreamException>(() => _ReadArrayString_None(new NetworkReader(new byte[] { 4, 2 })));
	}

	[Fact]
	public void DestBulletDestroysTheBullet()
	{
		Run(1, KeyCode.Mouse0);
		GameObject shot = Tagged("Shot1")[0];
		data.DestBullet(shot);
		Assert.False(shot);
	}
}

// Does Unity's part: builds the scene, starts the host and runs the frames, one frame's input per line of input.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Mirror;

/// <summary>
/// Builds a small scene with a camera, a UI holding a mana bar and coordinate text, two spawn
/// points and a wall. It then assembles an inactive player prefab with its children and three
/// attacks, and starts the host; one frame later the local player is running. Main then reads
/// standard input one line at a time. A key name presses that key, "mouse" and "axis" set the
/// pointer or the movement axes, and "leave" quits. Any other line goes to the debug console while
/// it is open. After each line Main runs 25 frames and prints the player's state.
/// </summary>
public static class Program
{
	// Builds the scene and starts the host; returns the UI once the host's player has started.
	public static UIManager Start(string name, string color)
	{
		// Clearing the objects, coroutines, axes and clock lets Start be called again on an empty
		// scene, as each test does.
		SceneManager.LoadEmptyScene();
		GameObject cam = Make("MainCamera"), wall = Make();
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>();
		cam.AddComponent<SmoothCamera2D>();
		UIManager ui = Make().AddComponent<UIManager>();
		ui.ManaBar = Make().transform;
		ui.Cords = Make().AddComponent<Text>();
		Make("Spawnpoint").transform.position = new Vector3(-6, 2);
		Make("Spawnpoint").transform.position = new Vector3(6, 2);
		// The wall's layer is looked up by name, the name raycasts mask on, and the collider below
		// makes the wall a circle of radius 1 centred at (0, 6).
		wall.layer = LayerMask.NameToLayer("Wall");
		wall.transform.position = new Vector3(0, 6);
		wall.AddComponent<Collider2D>().radius = 1;

		// The light, the health bar and the other children hang under the inactive prefab, so
		// Instantiate copies them together with the player.
		GameObject player = Prefab("Player"), light = Make("Untagged", player), healthBar = Make("Untagged", player);
		// With drag 4, each physics step scales the velocity by 1 - 4 * 0.02 = 0.92.
		player.GetComponent<Rigidbody2D>().drag = 4;
		PlayerData data = player.AddComponent<PlayerData>();
		data.Spriterenderer = player.AddComponent<SpriteRenderer>();
		data.SurroundLight = light.AddComponent<Renderer>();
		data.nameTagText = Make("Untagged", player).AddComponent<Text>();
		data.nameTagOffset = 1;
		data.healthBarTransform = healthBar.AddComponent<RectTransform>();
		data.healthBarImg = healthBar.AddComponent<RawImage>();
		player.AddComponent<PlayerMovement>();
		// Attack i fires on Mouse0 + i, and its Duration is the cooldown it sets; the beam has no
		// BulletForce, so it gets no push.
		player.AddComponent<PlayerAttack>().Attacks = new[]
		{
			new Attack { attackMode = AttackMode.Normal, Bullet = Prefab("Shot1", false), BulletForce = 1500, Knockback = 20, Duration = 1 },
			new Attack { attackMode = AttackMode.Beam, Bullet = Prefab("Beam", true), Knockback = 10, Duration = 3 },
			new Attack { attackMode = AttackMode.Wave, Bullet = Prefab("Wave", true), BulletForce = 250, Knockback = 30, Duration = 2 },
		};
		PlayerItemEffect effect = player.AddComponent<PlayerItemEffect>();
		effect.Light = light.transform;
		effect.LoadBar = Make("Untagged", player).transform;
		DebugConsole console = player.AddComponent<DebugConsole>();
		console.debugConsole = Make("Untagged", player);
		console.debugConsole.SetActive(false);
		console.debugConsoleLog = Make("Untagged", console.debugConsole).AddComponent<Text>();
		player.AddComponent<ScoreboardUpdater>().Board = Make("Untagged", player).AddComponent<Text>();

		Make().AddComponent<NetworkHandler>().playerPrefab = player;
		PlayerNameInput menu = Make().AddComponent<PlayerNameInput>();
		menu.SetPlayerName(name);
		menu.SetPlayerColor(color);
		NetworkHandler.inst.StartHost();
		// This frame runs the spawned player's Start, where PlayerAttack sets UIManager.PAtt; Main
		// reads that right after.
		SceneManager.Frame();
		return ui;
	}

	static GameObject Make(string tag = "Untagged", GameObject parent = null)
	{
		var made = new GameObject { tag = tag };
		made.transform.parent = parent?.transform;
		return made;
	}

	// A player, or with a trigger setting a bullet, as an inactive prefab.
	static GameObject Prefab(string tag, bool? trigger = null)
	{
		GameObject prefab = Make(tag);
		// The template is kept inactive so that frames, physics and tag searches skip it;
		// Instantiate makes each copy active.
		prefab.SetActive(false);
		prefab.AddComponent<NetworkIdentity>();
		prefab.AddComponent<Rigidbody2D>();
		// Without a trigger argument this is the player's solid collider; the shot passes false
		// and stays solid, while the beam and the wave pass true.
		prefab.AddComponent<Collider2D>().isTrigger = trigger == true;
		if (trigger != null)
		{
			prefab.AddComponent<SpriteRenderer>();
			prefab.AddComponent<Shoot>().Light = prefab.AddComponent<Renderer>();
		}
		return prefab;
	}

	static void Main(string[] args)
	{
		UIManager ui = Start(args.ElementAtOrDefault(0), args.ElementAtOrDefault(1));
		PlayerData data = UIManager.PAtt.GetComponent<PlayerData>();
		DebugConsole console = data.GetComponent<DebugConsole>();
		for (string line; (line = Console.ReadLine()) != null;)
		{
			string[] w = line.Split(' ');
			// The digit check stops a bare number from parsing as a key value; an empty line fails
			// TryParse, so line[0] is never read for it.
			if (Enum.TryParse(line, out KeyCode key) && !char.IsDigit(line[0]))
				Input.keysDown.Add(key);
			else if (w[0] == "mouse")
				Input.mousePosition = new Vector3(float.Parse(w[1]), float.Parse(w[2]));
			else if (w[0] == "axis")
				(Input.axes["Horizontal"], Input.axes["Vertical"]) = (float.Parse(w[1]), float.Parse(w[2]));
			else if (line == "leave")
				ui.Leave();
			else if (console.debugConsole.activeInHierarchy)
				console.OnCommandSend(line);
			// 25 frames of 0.02 s each advance the game by 0.5 s per input line.
			for (int i = 0; i < 25; i++)
				SceneManager.Frame();
			string hex = string.Concat(new[] { data.color.r, data.color.g, data.color.b }.Select(x => ((int)MathF.Round(x * 255)).ToString("x2")));
			Console.WriteLine($"t={Time.time:0.00} {data.Name} #{hex} HP {data.HP} turned {data.GetComponent<Rigidbody2D>().rotation:0} mana {ui.ManaBar.localScale.x:0.##}"
				+ $" | at {ui.Cords.text} | console {(console.debugConsole.activeInHierarchy ? "open" : "closed")}: {console.debugConsoleLog.text.Split('\n')[0]}"
				+ $" | board {data.GetComponent<ScoreboardUpdater>().Board.text.Replace('\n', ' ')}| shots {GameObject.FindGameObjectsWithTag("Shot1").Length}");
		}
	}
}

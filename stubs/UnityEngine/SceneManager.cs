// Stand-in for the Unity engine (UnityEngine.SceneManagement): the scene's objects and the engine's loop,
// which the host (example/) drives one frame at a time.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
	internal static List<GameObject> objects = new();
	internal static List<(MonoBehaviour owner, IEnumerator routine, float at)> coroutines = new();

	// An empty scene at time 0, as when the game starts.
	public static void LoadEmptyScene()
	{
		objects.Clear();
		coroutines.Clear();
		Input.axes.Clear();
		Time.time = 0;
	}

	// One frame: Start, FixedUpdate, physics and contacts, Update, then the coroutines whose wait is over.
	public static void Frame()
	{
		Time.time += Time.deltaTime;
		// These are raw pixel deltas here. Unity scales them by the axis sensitivity.
		Input.axes["Mouse X"] = Input.mousePosition.x - Input.lastMouse.x;
		Input.axes["Mouse Y"] = Input.mousePosition.y - Input.lastMouse.y;
		Input.lastMouse = Input.mousePosition;
		foreach (var b in Live<MonoBehaviour>().Where(b => !b.started && Runs(b)))
		{
			b.started = true;
			b.Send("Start");
		}
		Call("FixedUpdate");
		Physics2D.Step();
		Call("Update");
		foreach (var c in coroutines.Where(c => c.at <= Time.time).ToList())
			if (coroutines.Remove(c) && c.owner)
				MonoBehaviour.Resume(c.owner, c.routine);
		Input.keysDown.Clear();
	}

	internal static List<T> Live<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToList();
	static bool Runs(Behaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

	static void Call(string method)
	{
		foreach (var b in Live<MonoBehaviour>())
			if (b.started && Runs(b))
				b.Send(method);
	}
}

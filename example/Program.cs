using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The host's part: reads the player's input a line at a time, runs it and prints one line of
// what the screen shows.
Scene.Load();
Print();
string line;
while ((line = Console.ReadLine()) != null)
{
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0)
		continue;
	if (words[0] == "aim")
		// The camera sits at the origin, so the screen point is the world point.
		Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
	else if (words[0] == "hit")
		Scene.player.healthController.TakeDamage(float.Parse(words[1]), HealthController.DamagerType.Enemy);
	else if (words[0] == "close")
		UICanvasController.Instance.DisableCanvases();
	else if (words[0] == "infinity")
	{
		if (Scene.toggle.gameObject.activeSelf)
			Scene.toggle.OnValueChange(words[1] == "on");
	}
	else
	{
		// Holds the inputs and lets go of them in the last frame.
		Input.axes["Horizontal"] = (words.Contains("D") ? 1 : 0) - (words.Contains("A") ? 1 : 0);
		Input.axes["Vertical"] = (words.Contains("W") ? 1 : 0) - (words.Contains("S") ? 1 : 0);
		Input.held.UnionWith(words.Skip(1).Select(w => w == "Click" ? "Mouse0" : w));
		Scene.Run(float.Parse(words[0]) - 1 / 60f);
		Input.axes.Clear();
		Input.held.Clear();
		Scene.Step();
	}
	Print();
}

static string State(GameObject g) => g == null ? "gone" : g.activeSelf ? g.GetComponent<HealthController>().Health.ToString("0") : "off";

static string List(System.Collections.Generic.IEnumerable<string> names) => string.Join(",", names.DefaultIfEmpty("-"));

static void Print()
{
	Vector3 at = Scene.player.transform.position;
	Console.WriteLine($"time {Time.realtimeSinceStartup:0.00} scale {Time.timeScale} | player ({at.x:0.0}, {at.z:0.0}) health "
		+ $"{Scene.player.healthController.Health:0} | canvas {List(UICanvasController.Instance.canvases.Where(c => c.activeSelf).Select(c => c.name))} | tip "
		+ List(Scene.tips.Where(t => t != null && t.activeInHierarchy && (t.GetComponent<Image>()?.color.a ?? 1) > 0).Select(t => t.name))
		+ $" | abilities {List(AbilityContainer.abilityContainers.Select(a => a.abilityName))} | enemy {State(Scene.enemy.gameObject)} "
		+ $"boss {State(Scene.final.boss)} boss2 {State(Scene.final.boss2)} | SkillGuide {PlayerPrefs.GetInt("SkillGuide")} CanInf "
		+ $"{PlayerPrefs.GetInt("CanInf")} Infinity {PlayerPrefs.GetInt("Infinity")} | toggle {(Scene.toggle.gameObject.activeSelf ? "shown" : "hidden")}");
}

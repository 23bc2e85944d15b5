/*
 * Builds a fresh play of the game in code. Load resets the engine and creates every object
 * inactive through Make, which records in made whether each should start active. It then sets the
 * components' fields and adds the UnityEvent listeners, and only at the end activates the objects
 * in the order they were made. Step and Run drive frames through the engine. Step also turns the
 * sword zone's collider off for the one frame after each "Attack" trigger. The static fields
 * expose the built objects to the host and the tests, and made and tips are cleared on each Load.
 */
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Builds, as a scene file would, the objects that the game's jobs use, with their fields and
// UnityEvent wiring. Art is a blank object.
public static class Scene
{
	public static PlayerController player;
	public static Enemy enemy;
	public static Final final;
	public static ToggleController toggle;
	public static GameObject bossAttack;
	public static List<GameObject> tips = new List<GameObject>();
	/// <summary>
	/// Each object with the active state it takes at the end of Load, kept in creation order.
	/// </summary>
	static List<(GameObject, bool)> made = new List<(GameObject, bool)>();
	/// <summary>
	/// The sword zone's collider, switched by Step.
	/// </summary>
	static Collider damageZone;

	// Made inactive, and activated once the scene is built, as Unity's loader sets fields before Awake.
	static GameObject Make(string name, bool active = true, float x = 0, float z = 0, GameObject parent = null)
	{
		var g = new GameObject(name);
		g.SetActive(false);
		// A null parent leaves the object at the root, where the stub's position equals
		// localPosition, so x and z are world coordinates.
		g.transform.parent = parent?.transform;
		g.transform.localPosition = new Vector3(x, 0, z);
		made.Add((g, active));
		return g;
	}

	/// <summary>
	/// Every tip starts hidden and is listed in tips, where the host's printout and the tests'
	/// Shown find it by name.
	/// </summary>
	static GameObject Tip(string name, GameObject parent = null)
	{
		GameObject tip = Make(name, false, parent: parent);
		tips.Add(tip);
		return tip;
	}

	static Collider Body(GameObject g, float radius, bool isTrigger)
	{
		var collider = g.AddComponent<Collider>();
		collider.radius = radius;
		collider.isTrigger = isTrigger;
		return collider;
	}

	/// <summary>
	/// Gives a target a solid body of radius 0.5 on the Enemy side, with maxHealth and the death
	/// listener in place before Load activates it.
	/// </summary>
	static HealthController Health(GameObject g, float maxHealth, UnityAction onDead)
	{
		Body(g, 0.5f, false);
		var hp = g.AddComponent<HealthController>();
		hp.maxHealth = maxHealth;
		hp.damagerType = HealthController.DamagerType.Enemy;
		hp.onDead.AddListener(onDead);
		return hp;
	}

	// Starts a new play and builds the scene.
	public static void Load()
	{
		// Destroys the previous play's objects and reruns the static initializers, so static lists
		// such as AbilityContainer.abilityContainers start empty.
		Engine.Reset();
		made.Clear();
		tips.Clear();
		Make("Main Camera").AddComponent<Camera>();

		var ui = Make("Canvas").AddComponent<UICanvasController>();
		// Index 0 is SkillsSpace. The guide's tips are its children, so they are active in the
		// hierarchy only while that canvas is open.
		ui.canvases = new[] { Make("SkillsSpace", false), Make("Dead", false), Make("Win", false) };
		var guide = Make("SkillGuide").AddComponent<SkillGuide>();
		guide.tips = new[] { Tip("MoveTip", ui.canvases[0]), Tip("AttackTip", ui.canvases[0]), Tip("ItemTip", ui.canvases[0]) };
		guide.firstTip = Tip("FirstTip");
		toggle = Make("InfinityToggle").AddComponent<ToggleController>();
		Make("Abilities").AddComponent<AbilityController>().maxAbilityCount = 2;
		var music = Make("Music").AddComponent<MusicController>();
		music.audioSource = music.gameObject.AddComponent<AudioSource>();

		GameObject p = Make("Player");
		var hp = p.AddComponent<HealthController>();
		hp.damagerType = HealthController.DamagerType.Player;
		p.AddComponent<CharacterController>();
		p.AddComponent<AudioSource>();
		player = p.AddComponent<PlayerController>();
		// The listener is added only once the PlayerController exists, since it is the component's
		// Death method.
		hp.onDead.AddListener(player.Death);
		player.healthController = hp;
		player.speed = 5;
		player.damage = 10;
		player.attackSpeed = 2;
		player.musicController = music;
		player.animator = p.AddComponent<Animator>();
		player.stepsSource = p.AddComponent<AudioSource>();
		player.effectsSource = p.AddComponent<AudioSource>();
		player.hpHelper = Make("HpHelper").AddComponent<Image>();
		player.hpView = Make("HpView").AddComponent<Image>();
		player.hpView.color = Color.clear;
		player.hpBar = Make("HpBar").AddComponent<Image>();
		player.cantPickUpTip = Tip("CantPickUpTip");
		player.cantPickUpTip.AddComponent<Image>();
		Make("Text", parent: player.cantPickUpTip).AddComponent<TMP_Text>();
		player.sword = Make("Sword", parent: p);
		player.swordAnimator = player.sword.AddComponent<Animator>();
		GameObject zone = Make("DamageZone", parent: p);
		player.damageZone = zone.transform;
		player.swordTrigger = zone.AddComponent<SwordTrigger>();
		// A trigger of radius 1 around the zone, which Step switches off after a swing.
		damageZone = Body(zone, 1, true);
		// Kept inactive as a prefab, and its Projectile is left at speed 0. The stub's Instantiate
		// makes copies that start active.
		player.slashObject = Make("Slash", false);
		player.slashObject.AddComponent<Projectile>();
		Body(player.slashObject, 1, true);

		// Three items on the line z = 4, at x = -3, 0 and 3, each with its tip as a child.
		foreach ((string abilityName, float x) in new[] { ("Dash", -3f), ("DamageBack", 0f), ("RangedSlash", 3f) })
		{
			var item = Make(abilityName, true, x, 4).AddComponent<Item>();
			item.abilityName = abilityName;
			item.mainTip = Tip(abilityName + "Tip", item.gameObject);
		}

		GameObject e = Make("Enemy", true, 0, -4);
		enemy = e.AddComponent<Enemy>();
		// The enemy's death only deactivates it, so it stays in the scene and the host prints it
		// as "off".
		enemy.healthController = Health(e, 50, () => e.SetActive(false));

		final = Make("Final").AddComponent<Final>();
		// The arena's trigger of radius 1 sits at x = 10. With the player's 0.5 body, any overlap
		// closer than 1.5 fires onEnter.
		GameObject arena = Make("ArenaTrigger", true, 10);
		arena.AddComponent<Trigger>().onEnter.AddListener(final.StartFinal);
		Body(arena, 1, true);
		final.defaultMap = Make("DefaultMap");
		final.abyssMap = Make("AbyssMap", false);
		final.healthBarBoss = Make("BossHealthBar", false);
		final.portal = Make("Portal", true, 10);
		final.portal.AddComponent<AudioSource>();
		final.powerCharge = Make("PowerCharge", false);
		final.secondPhrase = Make("SecondPhase", false);
		// The point at x = 20 where the final places the player.
		final.playerPostion = Make("PlayerPosition", true, 20).transform;
		final.animatorController = new RuntimeAnimatorController();
		final.secondTheme = new AudioClip();
		final.musicController = music;
		final.virtualCamera = Make("VirtualCamera").AddComponent<CinemachineVirtualCamera>();
		final.virtualCamera.m_Lens.OrthographicSize = 5;
		final.audioSource = final.gameObject.AddComponent<AudioSource>();
		// Both bosses start hidden at (20, 2), beside the player's final position.
		final.boss = Make("Boss", false, 20, 2);
		var boss = final.boss.AddComponent<Boss>();
		boss.animator = final.boss.AddComponent<Animator>();
		boss.healthController = Health(final.boss, 100, final.OnFirstDead);
		final.boss2 = Make("Boss2", false, 20, 2);
		Health(final.boss2, 150, final.Win);
		// A Projectile on the Enemy side with speed 0, so it stays at x = 16. Tests move objects
		// onto it.
		bossAttack = Make("BossAttack", true, 16);
		bossAttack.AddComponent<BossAttack>();
		var shot = bossAttack.AddComponent<Projectile>();
		shot.damage = 10;
		shot.damagerType = HealthController.DamagerType.Enemy;
		Body(bossAttack, 0.5f, true);

		// Awake runs here, in creation order, only after every field above is set.
		foreach ((GameObject g, bool active) in made)
			g.SetActive(active);
	}

	// A frame, with the swing's part that a clip plays in the game: the frame after the sword's
	// "Attack" trigger, the damage zone's collider is off, so what lies in it is entered again.
	public static void Step()
	{
		// Remove is true only on a frame whose step sees a new trigger. The collider is then off
		// for that step, so the engine drops its overlaps, and the next step, with the collider on
		// again, reports what lies in the zone as newly entered.
		damageZone.enabled = !player.swordAnimator.triggers.Remove("Attack");
		Engine.Step();
	}

	public static void Run(float seconds)
	{
		// Rounds to whole frames at 60 a second: 0.1 s gives (int)6.5 = 6 frames and 1.3 s gives
		// 78. Zero or negative time runs none.
		for (int frame = 0; frame < (int)(seconds * 60 + 0.5f); frame++)
			Step();
	}
}

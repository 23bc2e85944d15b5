/*
 * Runs the game's jobs through the built scene and checks positions, health, canvases, tips and
 * prefs. Play starts each test from cleared prefs. Helpers hold a button for one frame, compare
 * floats within 0.02 and find canvases and tips by name. Since the game and the engine keep static
 * state, the tests run one at a time.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Side = HealthController.DamagerType;

// The game keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	static PlayerController player => Scene.player;
	static HealthController enemy => Scene.enemy.healthController;
	static float X => player.transform.position.x;
	/// <summary>
	/// One second of walking along a single axis: speed 5 times 0.707, about 3.535 units.
	/// </summary>
	const float walk = 0.707f * 5;

	// A new play from clean prefs, by default a later one, with the skill guide seen.
	static void Play(int guideSeen = 1)
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("SkillGuide", guideSeen);
		Scene.Load();
		// Runs six frames, so the first frames' Start calls are done before a test acts.
		Scene.Run(0.1f);
	}

	static void Press(string button)
	{
		// A held button for one step and a release on the next, so the first step sees it pressed
		// and the second sees it let go.
		Input.held.Add(button);
		Scene.Step();
		Input.held.Clear();
		Scene.Step();
	}

	static void Near(float expected, float actual) => Assert.Equal(expected, actual, 0.02f);
	static void MoveTo(float x, float z) => player.transform.position = new Vector3(x, 0, z);
	static string Canvas() => UICanvasController.Instance.canvases.SingleOrDefault(c => c.activeSelf)?.name;
	/// <summary>
	/// Single throws when no tip, or more than one, has the name.
	/// </summary>
	static bool Shown(string tip) => Scene.tips.Single(t => t.name == tip).activeSelf;

	// One test a job, through the scene.

	[Fact]
	public void AxesMoveThePlayerWhoFacesTheMouseWithHealthShown()
	{
		Play();
		Input.axes["Horizontal"] = 1;
		Scene.Run(1);
		Near(walk, X);
		Input.axes.Clear();
		// The camera is at the origin, so the mouse points at world (X, 0, 10), straight ahead
		// along +z.
		Input.mousePosition = new Vector3(X, 10, 0);
		player.range = 2;
		// 100 - 70 leaves 30, so the bar reads 0.3.
		player.healthController.TakeDamage(70, Side.Enemy);
		Scene.Step();
		Near(0, Vector3.Distance(player.damageZone.position, new Vector3(X, 0, 1.5f)));
		Near(0.3f, player.hpBar.fillAmount);
		Near(1 - 0.3f / 0.45f, player.hpHelper.color.a);
	}

	[Fact]
	public void TheSwordHitsWhatLiesInTheZoneOnceASwingAndASlashFlies()
	{
		Play();
		enemy.armour = 2;
		MoveTo(0, -2);
		Input.mousePosition = new Vector3(0, -4, 0);
		Input.held.Add("Attack");
		Scene.Run(0.3f);
		// Each swing that reaches the enemy takes 10 minus armour 2, that is 8: 50 to 42, then 34,
		// then 26 from the slash.
		Assert.Equal(42, enemy.Health);
		Assert.True(player.swordAnimator.GetBool("Side"));
		Scene.Run(0.3f);
		Assert.Equal(34, enemy.Health);
		Assert.False(player.swordAnimator.GetBool("Side"));
		Input.held.Clear();
		Input.axes["Horizontal"] = 1;
		Scene.Run(0.3f);
		// Expects 0.8 of the walking distance over these 0.3 s.
		Near(0.3f * 0.8f * walk, X);
		Input.axes.Clear();
		player.rangedSlash = true;
		MoveTo(0, 2);
		Scene.Run(0.5f);
		Press("Attack");
		Scene.Run(0.6f);
		Assert.Equal(26, enemy.Health);
	}

	[Fact]
	public void DashPushesOnlyWithTheAbility()
	{
		Play();
		Input.axes["Horizontal"] = 1;
		Press("Dash");
		Scene.Run(0.5f);
		// Without the ability, Dash does nothing and the player walks for 32 frames: 2 from Press
		// and 30 from Run(0.5).
		Near(walk * 32 / 60, X);
		AbilityController.Instance.CreateAbility("Dash");
		Press("Dash");
		Scene.Run(0.5f);
		// Besides the walk, a push of twice the speed that fades out over 0.5 s.
		Assert.InRange(X - walk * 64 / 60, 0.8f, 0.9f);
	}

	[Fact]
	public void DamageIsCutByArmourFlashesStrikesBackAndHeals()
	{
		Play();
		HealthController hp = player.healthController;
		hp.armour = 3;
		AbilityController.Instance.CreateAbility("DamageBack");
		MoveTo(0, -1);
		hp.TakeDamage(10, Side.Enemy);
		// 10 minus armour 3 takes 7, leaving 93. The enemy, 3 away at (0, -4), drops from 50 to
		// 45.
		Assert.Equal((93f, 45f), (hp.Health, enemy.Health));
		Scene.Run(0.4f);
		Near(0.075f, player.hpView.color.a);
		hp.Heal(500);
		// Healing stops at the maximum of 100.
		Assert.Equal(100, hp.Health);
	}

	[Fact]
	public void DeathOpensTheDeadCanvasFreezesTimeAndFadesTheMusic()
	{
		Play();
		player.healthController.TakeDamage(100, Side.Enemy);
		UICanvasController.Instance.SetActiveCanvas("Win");
		// The death shows Dead and blocks changes, so asking for Win afterwards leaves it.
		Assert.Equal(("Dead", 0f), (Canvas(), Time.timeScale));
		Scene.Run(0.5f);
		// Volume falls from 1 by 1/60 on each of 30 frames while time is frozen, leaving 0.5.
		Near(0.5f, player.musicController.audioSource.volume);
	}

	[Fact]
	public void TheNearestItemIsTakenIntoASlotUntilTheSlotsAreFull()
	{
		Play();
		// One unit from the Dash item at (-3, 4).
		MoveTo(-3, 3);
		Scene.Step();
		Assert.True(Shown("DashTip"));
		Press("PickUp");
		MoveTo(3, 3);
		Press("PickUp");
		MoveTo(0, 3);
		Press("PickUp");
		Assert.True(player.dash && player.rangedSlash && !player.damageBack);
		// Only two are taken, as maxAbilityCount is 2. DamageBack, picked up last, finds the slots
		// full.
		Assert.Equal(["Dash", "RangedSlash"], AbilityContainer.abilityContainers.Select(a => a.abilityName));
		var back = player.cantPickUpTip.GetComponent<UnityEngine.UI.Image>();
		Scene.Run(2.4f);
		Assert.True(player.cantPickUpTip.activeSelf && back.color.a == 1);
		Scene.Run(1.1f);
		Assert.True(back.color.a <= 0);
	}

	[Fact]
	public void TheSkillGuideShowsATipAClickOnTheFirstPlayOnly()
	{
		Play(guideSeen: 0);
		// With the guide unseen, the play opens SkillsSpace and freezes time.
		Assert.Equal(("SkillsSpace", 0f), (Canvas(), Time.timeScale));
		Assert.True(Shown("MoveTip"));
		Press("Mouse0");
		Assert.True(Shown("AttackTip") && !Shown("MoveTip"));
		Press("Mouse0");
		Press("Mouse0");
		Assert.True(Shown("FirstTip"));
		Assert.Equal((null, 1f), (Canvas(), Time.timeScale));
		// Scene.Load leaves PlayerPrefs as they are, so the second play sees what the first
		// stored.
		Scene.Load();
		Scene.Step();
		Assert.True(Shown("FirstTip"));
	}

	[Fact]
	public void ThePlayerEnteringTheArenaStartsTheFinal()
	{
		Play();
		player.healthController.TakeDamage(50, Side.Enemy);
		MoveTo(9, 0);
		// One unit from the arena trigger at x = 10, under the 1.5 sum of the two radii.
		Scene.Run(1.3f);
		Assert.Equal(["Dash", "DamageBack", "RangedSlash"], AbilityController.Instance.destroyedAbilites);
		// The player is placed at PlayerPosition, x = 20.
		Assert.Equal((100f, 20f, 0f), (player.healthController.Health, X, Time.timeScale));
		Final final = Scene.final;
		Scene.Run(5.8f);
		Assert.Equal(7.5f, final.virtualCamera.m_Lens.OrthographicSize);
		Assert.True(final.abyssMap.activeSelf && !final.defaultMap.activeSelf);
		Scene.Run(5.2f);
		Assert.False(final.boss.activeSelf);
		Scene.Run(0.3f);
		Assert.True(final.boss.activeSelf && final.healthBarBoss.activeSelf && Time.timeScale == 1);
	}

	[Fact]
	public void TheBossesFirstDeathStartsPhaseTwo()
	{
		Play();
		AbilityController.Instance.CreateAbility("Dash");
		MoveTo(9, 0);
		// 1.3 + 5.8 + 5.2 + 0.3 = 12.6 s, the time after which the previous test finds the boss
		// active.
		Scene.Run(12.6f);
		Final final = Scene.final;
		Boss boss = final.boss.GetComponent<Boss>();
		player.healthController.TakeDamage(50, Side.Enemy);
		boss.healthController.TakeDamage(100, Side.Player);
		Scene.Run(11.6f);
		// Destroyed objects compare equal to null.
		Assert.True(Scene.bossAttack == null && final.boss == null && final.boss2.activeSelf);
		Assert.Equal((100f, 100f), (boss.healthController.Health, player.healthController.Health));
		Assert.Contains("Revive", boss.animator.triggers);
		Assert.Same(final.secondTheme, final.audioSource.clip);
		Assert.Same(final.animatorController, player.animator.runtimeAnimatorController);
		Assert.True(player.secondPhase && !player.dash);
		Assert.Empty(AbilityContainer.abilityContainers);
		Assert.Equal("SkillsSpace", Canvas());
	}

	[Fact]
	public void Boss2sDeathWinsAndUnlocksInfinity()
	{
		Play();
		Scene.final.boss2.SetActive(true);
		Scene.final.boss2.GetComponent<HealthController>().TakeDamage(150, Side.Player);
		Assert.Equal(("Win", true), (Canvas(), UICanvasController.Instance.blockChange));
		Scene.Run(1.2f);
		// CanInf is stored between 1.2 s and 1.3 s after the win.
		Assert.Equal(0, PlayerPrefs.GetInt("CanInf"));
		Scene.Run(0.1f);
		Assert.Equal(1, PlayerPrefs.GetInt("CanInf"));
	}

	[Fact]
	public void TheInfinityToggleShowsOnceWon()
	{
		Play();
		Assert.False(Scene.toggle.gameObject.activeSelf);
		PlayerPrefs.SetInt("CanInf", 1);
		// A new play with CanInf already stored shows the toggle.
		Scene.Load();
		Scene.Step();
		Assert.True(Scene.toggle.gameObject.activeSelf);
		Scene.toggle.OnValueChange(true);
		Assert.Equal(1, PlayerPrefs.GetInt("Infinity"));
	}

	// The rules that the jobs rest on.

	[Fact]
	public void HealthIsCutByArmourClampedAndHealedByPower()
	{
		// A lone target outside any scene. Its object is active, so Awake runs on AddComponent.
		HealthController hp = new GameObject("Target").AddComponent<HealthController>();
		int damaged = 0, dead = 0;
		hp.onDamage.AddListener(() => damaged++);
		hp.onDead.AddListener(() => dead++);
		hp.damagerType = Side.Enemy;
		hp.armour = 3;
		hp.TakeDamage(10, Side.Player);
		hp.TakeDamage(2, Side.Player);
		hp.TakeDamage(50, Side.Enemy);
		// Player hits of 10 and 2 against armour 3 leave 93 and count two damage events. The Enemy
		// hit of 50 matches the target's own side and does nothing.
		Assert.Equal((93f, 2), (hp.Health, damaged));
		hp.healPower = 2;
		hp.Heal(-5);
		hp.Heal(2);
		// With healPower 2, a negative heal changes nothing and a heal of 2 adds 4: 93 to 97.
		Assert.Equal(97, hp.Health);
		hp.Heal(10);
		hp.TakeDamage(53, Side.Player);
		hp.SetMaxHealth(200);
		// A heal of 10 stops at 100 and 53 damage takes 50. After SetMaxHealth(200), health reads
		// 100 and onDead has not fired.
		Assert.Equal((100f, 0), (hp.Health, dead));
		hp.TakeDamage(500, Side.Player);
		Assert.Equal((0f, 1), (hp.Health, dead));
	}

	[Fact]
	public void CanvasChangesWaitWhileBlockedAndClosingResumesTime()
	{
		Play();
		UICanvasController ui = UICanvasController.Instance;
		ui.SetActiveCanvas("Win");
		ui.blockChange = true;
		ui.SetActiveCanvas("Dead");
		ui.DisableCanvases();
		Assert.Equal(("Win", 0f), (Canvas(), Time.timeScale));
		ui.SetActiveCanvas_IgnoreBlock("Dead");
		Assert.Equal("Dead", Canvas());
		ui.blockChange = false;
		ui.DisableCanvases();
		Assert.Equal((null, 1f), (Canvas(), Time.timeScale));
	}

	[Fact]
	public void OnlyTheNearestItemWithinTwoShowsItsTipAndAFrameOldListIsCheckedAgain()
	{
		Play();
		// DamageBack at (0, 4) is 1.4 away and RangedSlash at (3, 4) is 1.6 away, so only the
		// nearer shows its tip.
		MoveTo(1.4f, 4);
		Scene.Step();
		Assert.True(Shown("DamageBackTip") && !Shown("RangedSlashTip"));
		Assert.Equal("DamageBack", Item.GetNearestItem().abilityName);
		MoveTo(1.4f, 7);
		// Moved 3 from every item with no step between, and still no item is returned.
		Assert.Null(Item.GetNearestItem());
	}

	[Fact]
	public void AProjectilePassesItsOwnSideAndIsDestroyedByAHit()
	{
		Play();
		// The enemy shares the shot's Enemy side, so the shot passes it. The player then takes its
		// 10 and the shot is destroyed.
		Scene.enemy.transform.position = Scene.bossAttack.transform.position;
		Scene.Step();
		Assert.True(enemy.Health == 50 && Scene.bossAttack != null);
		player.transform.position = Scene.bossAttack.transform.position;
		Scene.Step();
		Assert.True(player.healthController.Health == 90 && Scene.bossAttack == null);
	}

	[Fact]
	public void OnlyAnObjectNamedPlayerStartsTheFinal()
	{
		Play();
		// The enemy lies inside the arena trigger, but it is not named Player, so the portal stays
		// and time runs on.
		Scene.enemy.transform.position = new Vector3(10, 0, 0);
		Scene.Step();
		Assert.True(Scene.final.portal.activeSelf && Time.timeScale == 1);
	}
}

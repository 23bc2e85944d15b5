/*
 * Runs the boss-fight sequences as coroutines that keep going in real time while gameplay is
 * frozen. Final_C and OnFirstDead_C set Time.timeScale to 0 and lock the UI canvas with
 * UICanvasController.blockChange, then step through timed stages using WaitForSecondsRealtime.
 * StartFinal fades the portal, clears items, heals and moves the player, swaps the maps, then
 * shows the boss and resumes time. OnFirstDead revives and then replaces the first boss, switches
 * the music and the player's animator, and activates boss2. Win shows the Win canvas and saves a
 * PlayerPrefs flag.
 */
using System.Collections;
using Cinemachine;
using TMPro;
using UnityEngine;
public class Final : MonoBehaviour
{
	public GameObject defaultMap;
	public GameObject abyssMap;
	public GameObject healthBarBoss;

	public GameObject portal;
	public GameObject powerCharge;

	public GameObject boss;
	public GameObject secondPhrase;
	public Transform playerPostion;
	public GameObject boss2;
	public RuntimeAnimatorController animatorController;
	public AudioClip secondTheme;

	public MusicController musicController;

	public CinemachineVirtualCamera virtualCamera;
	public AudioSource audioSource;

    public void StartFinal()
	{
		StartCoroutine(Final_C());
	}

    public IEnumerator Final_C()
    {
		// With timeScale at 0, scaled-time gameplay stops, and only the realtime waits below move
		// the sequence on; they add up to 1.25 + 5.75 + 5.4 = 12.4 real seconds.
		Time.timeScale = 0;
		UICanvasController.Instance.blockChange = true;
		
		audioSource.Play();
		musicController.stop = true;
		// Portal_C runs as its own coroutine, so the portal fade happens during the first wait
		// here.
		StartCoroutine(Portal_C());

		yield return new WaitForSecondsRealtime(1.25f);
		portal.SetActive(false);
		// Besides destroying the items, Item.DestroyAll adds each ability name to
		// AbilityController's destroyed list.
		Item.DestroyAll();
		PlayerController.Instance.healthController.Heal(PlayerController.Instance.healthController.maxHealth);
		PlayerController.Instance.transform.position = playerPostion.position;
		PlayerController.Instance.transform.rotation = playerPostion.rotation;
		yield return new WaitForSecondsRealtime(5.75f);
		virtualCamera.m_Lens.OrthographicSize = 7.5f;
		defaultMap.SetActive(false);
		abyssMap.SetActive(true);
		powerCharge.SetActive(true);
		yield return new WaitForSecondsRealtime(5.4f);
		healthBarBoss.SetActive(true);
		boss.SetActive(true);
		UICanvasController.Instance.blockChange = false;
		Time.timeScale = 1;
    }

    public IEnumerator Portal_C()
    {
        AudioSource source = portal.GetComponent<AudioSource>();
		while (source.volume > 0)
		{
			Debug.Log(source.volume);
			// The fade uses unscaled time, so it still runs at timeScale 0; volume falls by 1 per
			// real second, so from 1 it ends after about a second.
			source.volume -= Time.unscaledDeltaTime;
			yield return null;
		}
    }

    public void OnFirstDead()
	{
		StartCoroutine(OnFirstDead_C());
	}

	public IEnumerator OnFirstDead_C()
	{
		BossAttack.DestroyAll();
		virtualCamera.Follow = boss.transform;
		Time.timeScale = 0;
		UICanvasController.Instance.blockChange = true;
		yield return new WaitForSecondsRealtime(2f);
		// Revive is called on the first boss, which stays in the scene until Destroy(boss) below.
		boss.GetComponent<Boss>().Revive();
		audioSource.clip = secondTheme;
		audioSource.Play();
		yield return new WaitForSecondsRealtime(2f);
		PlayerController.Instance.healthController.Heal(PlayerController.Instance.healthController.maxHealth);
		secondPhrase.SetActive(true);
		PlayerController.Instance.secondPhase = true;
		yield return new WaitForSecondsRealtime(1.25f);
		Destroy(boss);
		PlayerController.Instance.animator.runtimeAnimatorController = animatorController;
		AbilityController.Instance.DestroyAllAbilites();
		yield return new WaitForSecondsRealtime(6.25f);
		boss2.SetActive(true);
		virtualCamera.Follow = PlayerController.Instance.transform;
		UICanvasController.Instance.blockChange = false;
		UICanvasController.Instance.SetActiveCanvas("SkillsSpace");
	}

	public void Win()
	{
		StartCoroutine(Win_C());
	}

	public IEnumerator Win_C()
	{
		// blockChange is set after switching canvases, so the Win canvas stays up; the flag is
		// only saved if the coroutine survives 1.25 real seconds.
		UICanvasController.Instance.SetActiveCanvas("Win");
		UICanvasController.Instance.blockChange = true;
		yield return new WaitForSecondsRealtime(1.25f);
		PlayerPrefs.SetInt("CanInf", 1);
	}

    public IEnumerator Music_C()
    {
        while(audioSource.volume > 0)
		{
			audioSource.volume -= Time.unscaledDeltaTime;
			yield return null;
		}
    }
}

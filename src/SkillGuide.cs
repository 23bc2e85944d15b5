/*
 * Walks the player through a click-through series of tips on the SkillsSpace canvas on the first
 * run, or on every run when AllwaysShowGuide is 1; otherwise it shows firstTip right away. While
 * the guide runs, time is frozen and canvas changes are blocked.
 */
using System.Collections;
using UnityEngine;

public class SkillGuide : MonoBehaviour
{
	public GameObject[] tips;
	public GameObject firstTip;
	public void Start()
	{
		if (PlayerPrefs.GetInt("SkillGuide") == 0 || PlayerPrefs.GetInt("AllwaysShowGuide") == 1)
			StartCoroutine(Tip_C());
		else
			firstTip.SetActive(true);
	}

	public IEnumerator Tip_C()
	{
		yield return null;
		yield return null;
		UICanvasController.Instance.SetActiveCanvas("SkillsSpace");
		UICanvasController.Instance.blockChange = true;
		Time.timeScale = 0;
		tips[0].SetActive(true);
		// The guide waits for a press and then a release, so each full click moves it on by
		// exactly one tip.
		yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
		yield return new WaitUntil(() => Input.GetMouseButtonUp(0));
		for (int i = 1; i < tips.Length; i++)
		{
			tips[i - 1].SetActive(false);
			tips[i].SetActive(true);
			yield return new WaitUntil(() => Input.GetMouseButtonDown(0));
			yield return new WaitUntil(() => Input.GetMouseButtonUp(0));
		}
		// This relies on tips holding at least one element, as does tips[0] above.
		tips[tips.Length - 1].SetActive(false);
		firstTip.SetActive(true);
		PlayerPrefs.SetInt("SkillGuide", 1);
		UICanvasController.Instance.blockChange = false;
		UICanvasController.Instance.DisableCanvases();
	}
}

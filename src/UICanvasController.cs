/*
 * A single instance, set on Awake, either shows one canvas by name and pauses time, or hides them
 * all and resumes. While blockChange is set, SetActiveCanvas and DisableCanvases do nothing, and
 * only SetActiveCanvas_IgnoreBlock still switches.
 */
using UnityEngine;

public class UICanvasController : MonoBehaviour
{
    public static UICanvasController Instance;
    public bool blockChange;
    /// <summary>
    /// Found by name: "SkillsSpace", "Dead", "Win".
    /// </summary>
    public GameObject[] canvases;

    void Awake()
    {
        Instance = this;
    }

    public void SetActiveCanvas(string canvasName)
    {
        if (!blockChange)
            SetActiveCanvas_IgnoreBlock(canvasName);
    }

    public void SetActiveCanvas_IgnoreBlock(string canvasName)
    {
        foreach (GameObject canvas in canvases)
            canvas.SetActive(canvas.name == canvasName);
        // An open canvas pauses the game.
        Time.timeScale = 0;
    }

    public void DisableCanvases()
    {
        if (blockChange)
            return;
        foreach (GameObject canvas in canvases)
            canvas.SetActive(false);
        Time.timeScale = 1;
    }
}

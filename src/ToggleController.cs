/*
 * Shows itself only while PlayerPrefs "CanInf" is 1, and stores the toggle's value in "Infinity"
 * as 0 or 1.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ToggleController : MonoBehaviour
{
    void Update()
    {
        gameObject.SetActive(PlayerPrefs.GetInt("CanInf") == 1);
    }
    public void OnValueChange(bool newValue)
    {
        PlayerPrefs.SetInt("Infinity", newValue ? 1 : 0);
    }
}

using UnityEngine;

public enum Cutscene
{
    Level1Start,
    Level3Start,
    CarOut,
    EnteringCar
}

/// <summary>
/// Plays the scene's cutscenes; each is a timeline object, one per Cutscene value in the enum's order.
/// </summary>
public class TimelineController : MonoBehaviour
{
    public GameObject[] timelines;
    [HideInInspector]
    public Cutscene Cutscene;

    /// <summary>
    /// Shows the chosen timeline and hides the others, so playing one again restarts it.
    /// </summary>
    public void Play()
    {
        foreach (GameObject timeline in timelines)
        {
            timeline.SetActive(false);
        }
        timelines[(int)Cutscene].SetActive(true);
    }
}

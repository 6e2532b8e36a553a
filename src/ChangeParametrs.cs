using UnityEngine;

/// <summary>
/// Draws three fixed IMGUI buttons at pixel positions x = 100, 550 and 1000.
/// </summary>
public class ChangeParametrs : MonoBehaviour
{
    public PlayerController playerController;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(100, 100, 350, 150), "Slow"))
        {
        }
        if (GUI.Button(new Rect(550, 100, 350, 150), "Medium"))
        {
        }
        if (GUI.Button(new Rect(1000, 100, 350, 150), "Fast"))
        {
        }
    }
}

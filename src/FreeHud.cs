/*
 * Shows the main path object's position in whole metres every frame, plus a best-distance text set
 * through setMaxDistance.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeHud : MonoBehaviour
{
    ObjectInPath objectInPath;
    public Text maxScore;
    public Text textDistance;
    // Use this for initialization
    void Start()
    {
        // Read once at Start, so the flow controller and its path object must exist by then.
        objectInPath = MainFlowController.currentFlowController.mainPathController.mainObject;
    }

    // Update is called once per frame
    void Update()
    {
        // The cast truncates, so 12.9 shows as 12m.
        textDistance.text = ((int)objectInPath.PositionInPath).ToString() + "m";

    }

    public void setMaxDistance(int _ds)
    {
        maxScore.text = _ds.ToString() + "m";
    }
}

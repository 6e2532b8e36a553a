/*
 * Moves the camera between PointOut and PointIn with tweens, triggered by markerIn and markerOut.
 * The scene opens at PointOut with markerOut and the upgrades panel hidden. actionIn hides the
 * entry marker and map panels, moves in, then reveals markerOut and the upgrades. actionOut
 * reverses this after calling DisableObjects on each upgrade button.
 */
using UnityEngine;

public class ChangePositionInMap : MonoBehaviour {
    public Transform PointIn;
    public Transform PointOut;

    public Marker markerIn;
    public Marker markerOut;

    public Transform UpgradesPanel;
    public Transform MapScrollPanels;
    public Transform camera;
    public float moveTimeBetwenPoints = 1;

    public GoEaseType easeTypeTomove;
	// Use this for initialization
    void Start()
    {
        markerIn.markerAction += actionIn;
        markerOut.markerAction += actionOut;
        // The short 0.1 s hides and the camera jump put the scene in the outside state from the
        // start.
        MyMath.HidePanel(markerOut.transform, 0.1f);
        MyMath.HidePanelOwnColor(UpgradesPanel.transform, 0.1f);
        camera.transform.position = PointOut.transform.position;
    }

    void actionIn()
    {
        markerIn.Refresh();
        MyMath.HidePanel(markerIn.transform, 0.6f);
        MyMath.HidePanel(MapScrollPanels.transform, 0.6f);
        Go.to(camera, moveTimeBetwenPoints, new GoTweenConfig().position(PointIn.transform.position).setEaseType(easeTypeTomove).onComplete((e) =>
            {
                // markerOut and the upgrades are set active and faded in only after the camera
                // reaches PointIn.
                markerOut.gameObject.SetActive(true);
                UpgradesPanel.gameObject.SetActive(true);
                MapScrollPanels.gameObject.SetActive(true);
                MyMath.ShowPanel(markerOut.transform, 0.6f);
                MyMath.ShowOwnColorPanel(UpgradesPanel.transform, 0.6f);
            }));
    }

    void actionOut()
    {
        // Each UpgradeButton under the panel gets DisableObjects before the panel fades out.
        foreach (var button in UpgradesPanel.GetComponentsInChildren<UpgradeButton>())
        {
            button.DisableObjects();
        }
        MyMath.HidePanel(markerOut.transform, 0.6f);
        MyMath.HidePanelOwnColor(UpgradesPanel.transform, 0.6f);
        MyMath.ShowPanel(MapScrollPanels.transform, 0.6f);
        markerOut.Refresh();
        
        Go.to(camera, moveTimeBetwenPoints, new GoTweenConfig().position(PointOut.transform.position).setEaseType(easeTypeTomove).onComplete((e) =>
        {
            // markerIn is shown again only once the camera has arrived back at PointOut.
            MyMath.ShowPanel(markerIn.transform, 0.6f);
        }));
    }


    void OnDestroy()
    {
        // Removes the handlers added in Start.
        markerIn.markerAction -= actionIn;
        markerOut.markerAction -= actionOut;
    }
}

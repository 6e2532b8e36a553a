/*
 * When the linked marker fires, fades every UI graphic under UIPanel to clear over 0.6 s and plays
 * the cutscene. It also parents camTransform to cutSceneCamera at its origin so it follows that
 * camera, and hides the arrow if one is set. The handler is removed on destroy.
 */
using UnityEngine;

public class StartCutSceneMarker : MonoBehaviour
{

    public Cutscene cutscene;
    public Transform camTransform;
    public Transform cutSceneCamera;
    public Transform UIPanel;
    public Arrow arrow;
    public Marker sMarker;
    // Use this for initialization
    void Start()
    {
        if (sMarker != null)
        {
            sMarker.markerAction += OpenLevel;
        }
    }

    void OpenLevel()
    {
        HideAllMenu();
        cutscene.Play();

        camTransform.parent = cutSceneCamera;
        camTransform.localPosition = new Vector3(0, 0, 0);

        if (arrow != null)
            arrow.gameObject.SetActive(false);

    }

    void OnDestroy()
    {
        if (sMarker != null)
        {
            sMarker.markerAction -= OpenLevel;
        }
    }

    void HideAllMenu()
    {
        GoTweenConfig tweenConfig = new GoTweenConfig()
            .colorProp("color", Color.clear);
        tweenConfig.easeType = GoEaseType.Linear;
        foreach (UnityEngine.UI.MaskableGraphic graphic in UIPanel.GetComponentsInChildren<UnityEngine.UI.MaskableGraphic>())
            Go.to(graphic, 0.6f, tweenConfig);


    }
}

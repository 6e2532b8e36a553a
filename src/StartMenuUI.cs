/*
 * Drives the start menu's markers. Start calls Init, which asks DataSave whether this is the first
 * play, builds the resume scene name, and subscribes a different set of handlers to the Start,
 * Resume and Confirm markers for each case. On a first play, Start fades the menu, plays the
 * cutscene with the camera attached to the cutscene camera, clears saved data and plays audio.
 * When progress exists, Start opens a confirm panel that leads to that same path, and Resume loads
 * the saved scene. OnDestroy removes every handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StartMenuUI : MonoBehaviour
{
    public Marker SMarkerStart;
    public Marker SMarkerResume;
    public Marker SMarkerConfirm;
    public Transform ResumeOff;

    /// <summary>
    /// getProgress sets this once and setViewForWindow reads it, so getProgress must run first.
    /// </summary>
    private stateFirstTime StateFirstTime;
    public enum stateFirstTime
    {
        first = 0,
        getProgress = 1
    }

    /// <summary>
    /// Built only when progress exists and stays null on a first play.
    /// </summary>
    private string nextLevelResume;

    //cutscene
    public Cutscene cutscene;
    public Transform camTransform;
    public Transform cutSceneCamera;

    public Transform UIPanel;

    public Fade fade;

    public AudioSource audio;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        getProgress();
        setViewForWindow();
        // Captured after the handlers are set up; ActionOutStartIfHaveProgress puts this box back
        // after ActionStartIfHaveProgress has swapped it.
        oldColliderCenter = SMarkerStart.GetComponent<BoxCollider>().center;
        oldColliderSize = SMarkerStart.GetComponent<BoxCollider>().size;
    }


    private void getProgress()
    {
        if (DataSave.isFirstPlay())
        {
            StateFirstTime = stateFirstTime.first;
        }
        else
        {
            StateFirstTime = stateFirstTime.getProgress;
            // For example, two finished levels give "Cutscene_03".
            nextLevelResume = "Cutscene_0" + (DataSave.GetLevelFinished() + 1); 
        }
    }

    /// <summary>
    /// Starts the fade, waits one second for it, then loads the resume scene.
    /// </summary>
    private IEnumerator waitSmallTimeToResume()
    {
        fade.OnFade();
        yield return new WaitForSeconds(1.0f);
        Application.LoadLevel(nextLevelResume);
        
    }

    private void setViewForWindow()
    {
        switch (StateFirstTime)
        {
            case stateFirstTime.first:
        SMarkerConfirm.gameObject.SetActive(false);
        ResumeOff.gameObject.SetActive(true);
        SMarkerResume.enabled = false;
        SMarkerStart.markerAction += ActionStartFirst;
                break;
            case stateFirstTime.getProgress:
        MyMath.HidePanel(SMarkerConfirm.transform, 0.1f);
        ResumeOff.gameObject.SetActive(false);
        SMarkerResume.GetComponent<Collider>().enabled = true;
        SMarkerResume.enabled = true;
        SMarkerStart.markerAction += ActionStartIfHaveProgress;
        SMarkerStart.markerOut += ActionOutStartIfHaveProgress;
                break;
        }
        // Both cases subscribe Resume and Confirm, but on a first play the Confirm object is
        // inactive and the Resume marker is disabled.
        SMarkerResume.markerAction += ResumeButton;
        SMarkerConfirm.markerAction += ConfirmButtonForStart;
    }

    private void ActionStartFirst()
    {
        HideAllMenu();
        cutscene.Play();
        // As a child placed at zero local position, the camera sits exactly on the cutscene camera
        // and moves with it.
        camTransform.parent = cutSceneCamera;
        camTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        DataSave.SaveDataNull();
        audio.Play();
    }

    private void HideAllMenu()
    {
        // One shared config fades every graphic under UIPanel to transparent over 0.6 seconds,
        // linearly.
        GoTweenConfig config = new GoTweenConfig().colorProp("color", Color.clear);
        config.easeType = GoEaseType.Linear;
        foreach (var panel in UIPanel.GetComponentsInChildren<MaskableGraphic>())
        {
            Go.to(panel, 0.6f, config);
        }
    }

    private Vector3 oldColliderCenter;
    private Vector3 oldColliderSize;
    public Vector3 newColliderCenter;
    public Vector3 newColliderSize;

    private void ActionStartIfHaveProgress()
    {
        MyMath.ShowPanel(SMarkerConfirm.transform, 0.3f);
        SMarkerStart.GetComponent<BoxCollider>().center = newColliderCenter;
        SMarkerStart.GetComponent<BoxCollider>().size = newColliderSize;
    }

    private void ActionOutStartIfHaveProgress()
    {
        MyMath.HidePanel(SMarkerConfirm.transform, 0.3f);
        SMarkerStart.Refresh();
        SMarkerConfirm.Refresh();
        SMarkerStart.GetComponent<BoxCollider>().center = oldColliderCenter;
        SMarkerStart.GetComponent<BoxCollider>().size = oldColliderSize;
    }

    /// <summary>
    /// Confirming a new game while progress exists takes the same path as a first start, including
    /// DataSave.SaveDataNull.
    /// </summary>
    private void ConfirmButtonForStart()
    {
        ActionStartFirst();
    }

    private void ResumeButton()
    {
        // Without a Fade the scene loads at once; with one, it loads after the one-second fade
        // wait.
        if (fade == null)
        {
            Application.LoadLevel(nextLevelResume);
        }
        else
        {
            StartCoroutine(waitSmallTimeToResume());
        }
    }

    /// <summary>
    /// Removing handlers that were never added, such as those of the other case, leaves the events
    /// unchanged.
    /// </summary>
    void OnDestroy()
    {
        SMarkerStart.markerAction -= ActionStartFirst;
        SMarkerStart.markerAction -= ActionStartIfHaveProgress;
        SMarkerStart.markerOut -= ActionOutStartIfHaveProgress;
        SMarkerResume.markerAction -= ResumeButton;
        SMarkerConfirm.markerAction -= ConfirmButtonForStart;
    }
}

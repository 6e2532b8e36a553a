/*
 * A next or previous button for a MapUI. Start subscribes one handler to sMarker's markerAction,
 * chosen by myButtonType, and OnDestroy removes that same handler. The handler steps the map and
 * refreshes the marker. On and Off swap the sprite, enable or disable the collider and keep Hide
 * in step.
 */
using UnityEngine;

public class ChangeMapUIPosition : MonoBehaviour {
    public enum ButtonType { next, previous }
    public ButtonType myButtonType;
    public Marker sMarker;
    public MapUI mapUi;

    public Sprite disableButton;
    public Sprite enableButton;

    public bool Hide;

	// Use this for initialization
	void Start () 
    {

        // Without a marker the button never steps the map, but On and Off still work.
        if (sMarker != null)
        {
            if (myButtonType==ButtonType.next)
            {
                sMarker.markerAction += ActionNext;
            }
            else
            {
                sMarker.markerAction += ActionPrevious;
            }
        }
	}

    void ActionNext()
    {
        mapUi.MoveNext();
        sMarker.Refresh();
    }
    void ActionPrevious()
    {
        mapUi.MovePrevious();
        sMarker.Refresh();
    }

    void OnDestroy()
    {
        if (sMarker == null)
        {
            return;
        }
        // The handler removed must match the one added in Start, so myButtonType should not change
        // in between.
        if (myButtonType == ButtonType.next)
        {
            sMarker.markerAction -= ActionNext;
        }
        else
        {
            sMarker.markerAction -= ActionPrevious;
        }
    }

    public void On()
    {
        this.GetComponent<UnityEngine.UI.Image>().sprite = enableButton;
        this.GetComponent<Collider>().enabled = true;
        // MapUI calls On only while Hide is true, so Hide must mirror the shown state.
        Hide = false;
    }

    public void Off()
    {
        this.GetComponent<UnityEngine.UI.Image>().sprite = disableButton;
        this.GetComponent<Collider>().enabled = false;
        Hide = true;
    }

}

/*
 * Maps a 0..1 path fraction onto an x between startXPosition and endXPosition. Setting Value moves
 * the ship marker to that x. createICO takes a pooled icon by the PathICO name and places it at
 * the x for the given fraction, under important for bosses and lessImportant otherwise.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PathHud : MonoBehaviour
{
    public enum PathICO
    {
        bossICO,
        smallTunnelICO
    }
    public float startXPosition;
    public float endXPosition;
    public float YValue;

	public Transform ship;
    public GameObject important;
    public GameObject lessImportant;

	public float Value
	{
		set
		{
            newValue = value;
			RemakeUI();
		}
	}

    RectTransform rectTransform;
	void Start () 
    {
        // Value must not be set before this runs, since RemakeUI needs the cached rectTransform.
        rectTransform = ship.GetComponent<RectTransform>();
	}
	
    public float newValue;
    void RemakeUI()
    {
        // A value of 0 gives startX and 1 gives endX; with start -100 and end 100, 0.25 gives 0.75
        // × (-200) + 100 = -50.
        float calcX = (1 - newValue) * (startXPosition - endXPosition) + endXPosition;
        rectTransform.localPosition = new Vector3(calcX, YValue, 0);
    }

    public void createICO(float position,PathICO ico)
    {
        print("CreateICO: " + this.gameObject.name + " " + position + " " + ico.ToString());
        GameObject instantiatedICO = Evtebex.Utils.ResourceManager.Instance.GetFromPool<PathICO>(ico.ToString());
        if (ico == PathICO.bossICO)
        {
            instantiatedICO.transform.parent = important.transform;
        }
        else
        {
            instantiatedICO.transform.SetParent(lessImportant.transform);
        }
        float calcX = (1 - position) * (startXPosition - endXPosition) + endXPosition;
        // Local scale, rotation and position are reset after reparenting so the icon fits its new
        // parent; y is 0 here, not YValue.
        instantiatedICO.transform.localScale = new Vector3(1, 1, 1);
        instantiatedICO.transform.localRotation = Quaternion.Euler(0, 0, 0);
        instantiatedICO.transform.localPosition = new Vector3(calcX, 0, 0);
        
    }
}

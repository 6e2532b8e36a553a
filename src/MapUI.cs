/*
 * Scrolls mapTransform between stored local positions with a 0.6 s tween; busy blocks new moves
 * until a tween ends. Start picks the index from the finished-level count through
 * positionsForLevels, then either moves there or hides the whole panel. MakeVisible later fades
 * the panel in and, after a further delay, releases imageToView and shows the arrow. The Previous
 * and Next buttons are switched off at the ends of the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MapUI : MonoBehaviour
{
    public List<Vector2> positions;
    public int currentIndex;
    public RectTransform mapTransform;
    public Transform UIPanel;
    public bool notVisible;
    public GameObject objectForOff;
    public ChangeMapUIPosition Previous;
    public ChangeMapUIPosition Next;
    public List<int> positionsForLevels;
    public Arrow arrow;
    // Use this for initialization
    void Start()
    {
        busy = false;
        int levels = DataSave.GetLevelFinished();
        // With 2 levels finished and positionsForLevels [0,1,3], currentIndex becomes 3; with 3 or
        // more finished, the inspector value stays.
        if (levels < positionsForLevels.Count)
        {
            currentIndex = positionsForLevels[levels];
        }
        if(!notVisible)
        {
        MoveToPoint();
        }
        if(notVisible)
        {
            makeAllUINotVisible();
        }

    }

	
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// MoveNext and MovePrevious clamp the index to the list bounds before moving, and keep it
    /// while a move still runs.
    /// </summary>
    public void MoveNext()
    {
        if (!busy && currentIndex < positions.Count - 1)
        {
            currentIndex++;
        }
        // MoveToPoint still runs when the index did not change; during a move it does nothing.
        MoveToPoint();

        
    }

    public void MovePrevious()
    {
        if (!busy && currentIndex > 0)
        {
            currentIndex--;
        }
        MoveToPoint();
    }
    public GoEaseType moveTtype;
    bool busy;
    public void MoveToPoint()
    {
        if (!busy)
        {
            busy = true;
            // busy is cleared only by the tween's completion callback.
            Go.to(mapTransform, 0.6f, new GoTweenConfig().localPosition(positions[currentIndex]).setEaseType(moveTtype).onComplete((e)=>{busy = false;}));
            if(Next!=null)
            {
                // At the last index Next is switched off; otherwise it is switched on only if
                // hidden, so On is not repeated each move.
                if (currentIndex == positions.Count - 1)
                {
                    Next.Off();
                }
                else
                {
                    if(Next.Hide)
                    {
                        Next.On();
                    }
                }
            }
            if (Previous != null)
            {
                if (currentIndex == 0)
                {
                    Previous.Off();
                }
                else
                {
                    if(Previous.Hide)
                    {
                        Previous.On();
                    }
                }
            }
        }
    }

    public void makeAllUINotVisible()
    {
        // Graphics tagged DontChangeColorUI keep their color; all others become clear, and every
        // collider under UIPanel is disabled.
        MaskableGraphic[] graphics = UIPanel.GetComponentsInChildren<MaskableGraphic>();
        List<MaskableGraphic> toClear = new List<MaskableGraphic>();
        foreach (var graphic in graphics)
        {
            if(graphic.gameObject.tag!="DontChangeColorUI")
            {
                toClear.Add(graphic);

            }
        }
        foreach (var graphic in toClear)
        {
            graphic.color = Color.clear;
        }
        foreach (var col in UIPanel.GetComponentsInChildren<Collider>())
        {
            col.enabled = false;
        }
    }

    float waitTime=6;
    float waitTimeToActiveImage = 10;
    IEnumerator makeVisibleAfterTime()
    {
        // The panel is shown 6 s after MakeVisible, and the image is released 10 s after that, 16
        // s in all.
        yield return new WaitForSeconds(waitTime);
        Visible();
        yield return new WaitForSeconds(waitTimeToActiveImage);
        makeImageWorkable();
    }

    public void MakeVisible()
    {
        this.gameObject.SetActive(true);
        // Tagging imageToView's children makes makeAllUINotVisible skip them; makeImageWorkable
        // later resets them to Untagged.
        makeImageNotColarable();
        StartCoroutine(makeVisibleAfterTime());
    }

    void Visible()
    {
        MyMath.ShowPanel(UIPanel.transform, 0.6f);
    }

    public Image imageToView;
    void makeImageNotColarable()
    {
        if (imageToView != null)
        {
            foreach (var child in imageToView.GetComponentsInChildren<Transform>())
            {
                child.tag = "DontChangeColorUI";
            }
        }
    }

    void makeImageWorkable()
    {
        if (imageToView != null)
        {
            foreach (var child in imageToView.GetComponentsInChildren<Transform>())
            {
                child.tag = "Untagged";
            }
            // The arrow is activated only when imageToView is assigned.
            arrow.gameObject.SetActive(true);
            MyMath.ShowPanel(imageToView.transform, 0.5f);
        }
    }
}

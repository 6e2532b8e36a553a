/*
 * Fades the image between clear and white in linear tweens of blinkTime seconds, each one starting
 * the next when it completes, while working is set. Off only clears the flag. The loop still
 * finishes any fade to white and then a fade to clear before it deactivates the image, so the
 * image ends clear.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkingImage : MonoBehaviour {
    public Image image;
    bool working;
    int blinkWay=1;
    float blinkTime = 0.6f;
	// Use this for initialization
	void Start () 
    {
        Off();
        image.color = Color.clear;
        image.gameObject.SetActive(false);
	}

    public void On()
    {
        if (!working)
        {
            working = true;
            image.gameObject.SetActive(true);
            // A cycle still fading out after Off is dropped, so only one cycle runs.
            Go.killAllTweensWithTarget(image);
            // blinkWay starts at 1, so the first tween goes to clear and the first white appears
            // after one blinkTime.
            ChankeBlinkWay();
        }
    }

    public void Off()
    {
        if (working)
        {
            working = false;
        }
    }

    void ChankeBlinkWay()
    {
        // A fade to clear (blinkWay 1) runs even after Off; the stop happens only after that fade
        // completes and flips blinkWay to -1.
        if (working || blinkWay == 1)
        {
            Color activeOrNot = Color.white;
            if (blinkWay == 1)
            {
                activeOrNot = Color.clear;
            }
            Go.to(image, blinkTime, new GoTweenConfig().colorProp("color", activeOrNot).setEaseType(GoEaseType.Linear).onComplete((e) =>
                    {
                        blinkWay*=-1;
                        ChankeBlinkWay();
                    }));
        }
        else
        {
            image.gameObject.SetActive(false);
        }
    }
}

/*
 * Draws a full-screen white 1×1 texture tinted with fadeColor at alpha fadeValue in OnGUI. OnFade
 * tweens fadeValue to 1 over one second. OffFade waits waitTime seconds, then tweens it to 0.
 * Start begins fully covered and then fades out.
 */
using UnityEngine;
using System.Collections;

public class Fade : MonoBehaviour {

	private Texture2D whiteTex;
	public Color fadeColor = new Color(0f, 0f, 0f, 1.0f);
    float waitTime=1;
    public float fadeValue { get; set; }

	// Use this for initialization
	void Start ()
	{
	    fadeValue = 1;
	    OffFade();
	}

	void OnGUI()
	{
		// Nothing is drawn once fully transparent.
		if (fadeValue <= 0)
		{
			return;
		}
			
		GUI.color = new Color(fadeColor.r, fadeColor.g, fadeColor.b, fadeValue);
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), GetWhiteTex());
		// GUI.color is restored so later OnGUI drawing is not tinted.
		GUI.color = new Color(1,1,1,1);
	}

	Texture2D GetWhiteTex()
	{
		// The texture is built once and reused; HideAndDontSave keeps it out of the hierarchy and
		// out of saved scenes.
		if (!whiteTex)
		{
			whiteTex = new Texture2D(1, 1);
			whiteTex.SetPixel(0, 0, new Color(1f, 1f, 1f, 1f));
			whiteTex.Apply();
			whiteTex.hideFlags = HideFlags.HideAndDontSave;			
		}

		return whiteTex;		
	}

	public void OnFade()
	{
        // The tween finds fadeValue by name, so renaming the property breaks it.
        Go.to(this, 1, new GoTweenConfig().floatProp("fadeValue", 1f).setEaseType(GoEaseType.Linear));
	}

    public void OffFade()
    {
        StartCoroutine(waitForFadeOff());
    }

    IEnumerator waitForFadeOff()
    {
        yield return new WaitForSeconds(waitTime);
        Go.to(this, 1, new GoTweenConfig().floatProp("fadeValue", 0).setEaseType(GoEaseType.Linear));
    }
}

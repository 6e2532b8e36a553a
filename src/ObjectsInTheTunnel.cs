/*
 * Gives the object a random sprite from the list, shown at native pixel size on both picture and
 * pictureBack. Unity calls OnEnable before Start on first activation, so a second pick replaces
 * the first. An empty or null list leaves the images unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectsInTheTunnel : MonoBehaviour {

	public List<Sprite> sprites;
	public UnityEngine.UI.Image picture;
	public UnityEngine.UI.Image pictureBack;


	// Use this for initialization
	void Start () {
		NewVisualPicture ();
	}


	void NewVisualPicture(){

		if (sprites != null)
				if (sprites.Count > 0) {
			int rand = Random.Range (0, sprites.Count);
			
			picture.rectTransform.sizeDelta= new Vector2 (sprites[rand].rect.width, sprites[rand].rect.height);
			
			
			picture.sprite = sprites [rand];

						pictureBack.rectTransform.sizeDelta = new Vector2 (sprites [rand].rect.width, sprites [rand].rect.height);


						pictureBack.sprite = sprites [rand];
				}

	}

	void OnEnable(){

		NewVisualPicture ();

	}

}

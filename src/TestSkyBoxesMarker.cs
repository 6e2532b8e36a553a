/*
 * Cycles RenderSettings.skybox through the list each time the marker fires and shows the
 * material's name in a Text.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TestSkyBoxesMarker : MonoBehaviour
{


	public List<Material> skyboxes;
	public int currentIndex;
	public Marker sMarker;
	public Text name;
	void Start ()
	{
		if (sMarker != null) {
			sMarker.markerAction += NextSky;
			name.text=skyboxes [0].name;
			RenderSettings.skybox = skyboxes [0];
		}
	}

	public void NextSky(){
		currentIndex++;
		// Wraps to 0 at the end; starting from index 0, the first action shows entry 1.
		if (currentIndex == skyboxes.Count) {
			currentIndex = 0;
		}
		RenderSettings.skybox = skyboxes [currentIndex];
		name.text=skyboxes [currentIndex].name;
	}

	void OnDestroy ()
	{
		if (sMarker != null)
			sMarker.markerAction -= NextSky;
	}

}

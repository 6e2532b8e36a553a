/*
 * Fades the scene fog and camera backgrounds from their current values to a target colour and
 * distance range over about one second, then destroys its own game object. Change records the
 * start values and arms the fade; Update does nothing until then.
 */
using UnityEngine;

public class ChangeFog : MonoBehaviour {

	Camera[] cameras;
	private float lastFogStartValue;
	private float newFogStartValue;
	private float lastFogEndValue;
	private float newFogEndtValue;
	// Use this for initialization
	void Start () {
	
	}
	private bool startSetFog = false;
	private Color newColor;
	private float changeTime;
	private Color startColor;
	/// <summary>
	/// изменить туман
	/// </summary>
	/// <param name="color">цвет</param>
	/// <param name="player">игрок</param>
	/// <param name="start">начало</param>
	/// <param name="end">конец</param>
	public void Change(Color color, PlayerController player, float start, float end){
		startSetFog = true;
		newColor = color;
		changeTime = 1f;
		startColor = RenderSettings.fogColor;
		cameras = player.CameraLook.GetComponentsInChildren<Camera>();

		lastFogStartValue = RenderSettings.fogStartDistance;
		newFogStartValue = start;

		lastFogEndValue = RenderSettings.fogEndDistance;
		newFogEndtValue = end;
	}
	// Update is called once per frame
	void Update () {
		// Each frame blends start toward target by (1 - changeTime): with fog start going from 10
		// to 50 and changeTime at 0.25, the distance is 40 * 0.75 + 10 = 40. Cameras tagged
		// DontChangeSolid keep their background.
		if(startSetFog){
			RenderSettings.fogColor = (newColor - startColor)*(1-changeTime)+startColor;
			RenderSettings.fogStartDistance = (newFogStartValue-lastFogStartValue)*(1-changeTime)+lastFogStartValue;
			RenderSettings.fogEndDistance = (newFogEndtValue-lastFogEndValue)*(1-changeTime)+lastFogEndValue;
			foreach(var cam in cameras){
				if(cam.tag != "DontChangeSolid"){
					cam.backgroundColor = (newColor - startColor)*(1-changeTime)+startColor;
				}
			}
			if(changeTime<0){
				Destroy(this.gameObject);
			}
			changeTime-=Time.deltaTime;
		}
	}
}

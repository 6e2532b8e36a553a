using UnityEngine;

/// <summary>
/// When sMarker (or else the marker on the same object) fires, makes LevelId the current level and loads levelname.
/// The end and death windows set both before they are shown.
/// </summary>
public class LevelOpen : MonoBehaviour {
	public string levelname;
	public int LevelId;
	public Marker sMarker;

	void Start(){
		if(sMarker == null)
			sMarker = GetComponent<Marker>();
		if(sMarker != null)
			sMarker.markerAction += OpenLevel;
	}

	void OpenLevel(){
		MainFlowController.LevelNumber = LevelId;
		Application.LoadLevel(levelname);
	}

	void OnDestroy(){
		if(sMarker != null)
			sMarker.markerAction -= OpenLevel;
	}
}

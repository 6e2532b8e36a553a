using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

//This script is used on the demo to switch the effects.
public class Demo : MonoBehaviour {
	//Put your own prefabs to use this extisting "mini-engine".
	public GameObject[] effects; 
	/// <summary>
	/// Index into effects and the current Toolbar selection.
	/// </summary>
	private int selected = 0;	
	private GameObject instance;  
	/// <summary>
	/// True when the current instance has no ParticleAutoDestruction, so this script must destroy
	/// it before switching.
	/// </summary>
	private bool loopedEffect;

	void Start () 
	{
		OnSwitch(); //Instantiate first effect
	}

	void OnGUI () 
	{
		// Rebuilt on every OnGUI call. A null entry in effects would throw here.
		var names = new List<string>(); //Fill readable names
		foreach(var name in effects) {
			names.Add(name.name);
		}

		int newSelected = GUILayout.Toolbar (selected, names.ToArray());//GUIs it self. You can check this out on the "OnSwitch();" method
		if(newSelected != selected)//Detects if you select another effect and instantiate the selected prefab
		{
			selected = newSelected;
			OnSwitch();
		}
	}

    void OnSwitch()
    {
        //Destroy effect if it was looped
        if (loopedEffect && instance != null)
        {
            // Self-destructing effects are left to finish on their own, so several may overlap for
            // a while.
            Object.Destroy(instance);
        }

        //Change the prefab
        instance = Instantiate(effects[selected], transform.position, Quaternion.identity);

        //Checks if effect is looped
        if (instance.GetComponent<ParticleAutoDestruction>() != null)
        {
            loopedEffect = false;
        }
        else
        {
            loopedEffect = true;
        }
	} 
}

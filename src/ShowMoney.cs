/*
 * Shows DataSave.GetMoney in the text at Start and again whenever SpendMoney fires; the handler is
 * removed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowMoney : MonoBehaviour {
    public Text text;
	// Use this for initialization
	void Start () 
    {
        Refresh();
        DataSave.SpendMoney += Refresh;
	}
	
	void Refresh () 
    {
        text.text = DataSave.GetMoney().ToString();
	}
    void OnDestroy()
    {
        DataSave.SpendMoney -= Refresh;

    }
}

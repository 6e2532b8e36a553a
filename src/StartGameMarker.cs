/*
 * When the linked marker fires, starts the level in stages: the notification and play marker at
 * once, listed panels hidden over 0.5 s, listed colliders removed after 0.5 s, and startPlayLevel
 * after 2 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StartGameMarker : MonoBehaviour
{


    public Marker sMarker;
    public List<Transform> VanishList;
    public List<Collider> DestroyColliderList;
    // Use this for initialization
    void Start()
    {
        if (sMarker != null)
        {
            sMarker.markerAction += StartLevel;
        }
    }

    void StartLevel()
    {
        StartCoroutine(StartGameAfterDelay());

        MainFlowController.currentFlowController.startCenterNotification(0.5f);
        MainFlowController.currentFlowController.startPlayMarker();

        foreach(Transform p in VanishList)
        {
            MyMath.HidePanel(p, 0.5f);
        }

        StartCoroutine(DestroyObjects());
        
    }

    IEnumerator StartGameAfterDelay()
    {
        yield return new WaitForSeconds(2f);
        MainFlowController.currentFlowController.startPlayLevel();
    }

    IEnumerator DestroyObjects()
    {
        yield return new WaitForSeconds(0.5f);
        foreach(Collider col in DestroyColliderList)
        {
            // Destroys only the Collider component and leaves its GameObject in place.
            Destroy(col);
        }
    }

    void OnDestroy()
    {
        if (sMarker != null)
        {
            sMarker.markerAction -= StartLevel;
        }
    }
}

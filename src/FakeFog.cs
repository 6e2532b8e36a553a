/*
 * Keeps this object's rotation matched to camObject, copying it every frame.
 */
using UnityEngine;

public class FakeFog : MonoBehaviour
{
    public Transform camObject;
    void Start()
    {
        transform.rotation = Quaternion.LookRotation(camObject.forward);
    }

    void Update ()
    {
        transform.rotation = camObject.rotation;
    }
}

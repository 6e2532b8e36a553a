/*
 * Moves the object at a constant velocity once MoveObject is called, scaling that velocity by
 * frame time in each Update.
 */
using UnityEngine;

public class MoveObjectInTheWay : MonoBehaviour
{
    public bool canMove;
    public Vector3 moveForce;

    public void MoveObject(Vector3 force)
    {
        canMove = true;
        moveForce = force;
    }

    private void Update()
    {
        if (canMove)
        {
            transform.position = transform.position + moveForce * Time.deltaTime;
        }
    }
}

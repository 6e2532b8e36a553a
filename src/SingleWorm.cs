/*
 * Each time the object is enabled, it turns by a random angle about its up axis and then, after a
 * random delay up to RandomTime, fires the animator trigger.
 */
using UnityEngine;
using System.Collections;

public class SingleWorm : MonoBehaviour
{
    public Animator animator;
    public string trigger;
    public float RandomTime;

    private void OnEnable()
    {
        StartCoroutine(waitSomeTime());
        transform.RotateAround(transform.up, Random.value * 360);
    }

    private IEnumerator waitSomeTime()
    {
        yield return new WaitForSeconds(Random.value * RandomTime);
        animator.SetTrigger(trigger);
    }
}

/*
 * Floating notification panel. StartPanel stops any running tweens, places the panel at a point
 * and turns it along the line from the player's camera. It then shows the panel, moves it five
 * units along its own up axis over two seconds, and starts fading it out after 0.01 seconds.
 * AfterInit is an empty hook that runs last, for subclasses.
 */
using UnityEngine;
using System.Collections;

public class UpFly : MonoBehaviour
{
    public void StartPanel(Vector3 point)
    {
        MyMath.killAllTweens(transform);
        Go.killAllTweensWithTarget(transform);
        transform.position = point;
        Transform CameraTransformPlayer = MainFlowController.currentFlowController.playerController.CameraParent.transform;
        Transform playerParentTransform = MainFlowController.currentFlowController.playerController.TieldObject.transform;
        // The forward axis points from the camera toward the panel, with the player object's up as
        // up.
        if (CameraTransformPlayer != null)
        transform.rotation = Quaternion.LookRotation(-CameraTransformPlayer.transform.position + transform.position, playerParentTransform.up);
        MyMath.ShowOwnColorPanel(transform, 0.01f);
        GoTweenConfig config = new GoTweenConfig().position(transform.position + transform.up * 5.0f);
        config.easeType = GoEaseType.Linear;
        Go.to(transform, 2.0f, config);
        StartCoroutine(waitSmallTime());
        AfterInit();
    }

    private IEnumerator waitSmallTime()
    {
        yield return new WaitForSeconds(0.01f);
        MyMath.HidePanelOwnColor(transform, 2.0f);
    }

    public virtual void AfterInit()
    {

    }
}

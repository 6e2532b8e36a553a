/*
 * Every half second this checks the player's rockets and fuel. When either is low, it takes a
 * bonus of that kind from the pool and places it ahead of the player with a random offset across
 * the tunnel. After spawning, that kind of bonus waits on its own cooldown: 4 s for rockets and 8
 * s for fuel. The placement axes come from the parent tunnel unless they were already set. Init
 * runs on both Start and OnEnable, and each call starts a check loop.
 */
using UnityEngine;
using System.Collections;



public class FuelAndRockeSpawner : MonoBehaviour
{
    private PlayerController player;
    public float distanceForwardToCreate;
    private Tunnel myTunnel;
    public Vector3 right;
    public Vector3 up;
    public Vector3 forward;

    private bool canCreateFuel = true;
    private bool canCreateRockets = true;

    private void Start()
    {
        Init();
    }

    private void OnEnable()
    {
        Init();
    }

    private void Init()
    {
        player = MainFlowController.currentFlowController.playerController;
        if (transform.parent != null)
        {
            myTunnel = transform.parent.GetComponent<Tunnel>();
        }
        // A zero vector counts as unset. Bosses assign these axes before enabling the spawner, so
        // their values are kept.
        if (right == Vector3.zero)
        {
            right = myTunnel.transform.right;
        }
        if (up == Vector3.zero)
        {
            up = myTunnel.transform.up;
        }
        if (forward == Vector3.zero)
        {
            forward = myTunnel.transform.forward;
        }
        StartCoroutine(checkCycle());
    }

    private IEnumerator checkCycle()
    {
        yield return new WaitForSeconds(0.5f);

        // Rockets spawn at zero or fewer, and fuel spawns at 10 or less.
        if(player.Rocket<=0 && canCreateRockets)
        {
            CreateBonus(MainPathController.ObstacleToCreate.Obstacles.BonusRocket);
            canCreateRockets = false;
            StartCoroutine(WaitTimeToCanCreateRockets());
        }

        if (player.Fuel <= 10 && canCreateFuel)
        {
            CreateBonus(MainPathController.ObstacleToCreate.Obstacles.BonusFuel);
            canCreateFuel = false;
            StartCoroutine(WaitTimeToCanCreateFuel());
        }

        // The loop continues by starting a fresh coroutine after each check.
        StartCoroutine(checkCycle());
    }

    private IEnumerator WaitTimeToCanCreateFuel()
    {
        yield return new WaitForSeconds(8f);
        canCreateFuel = true;
    }

    private IEnumerator WaitTimeToCanCreateRockets()
    {
        yield return new WaitForSeconds(4f);
        canCreateRockets = true;
    }
    
    private void CreateBonus(MainPathController.ObstacleToCreate.Obstacles type)
    {
        Bonus obstacle = Evtebex.Utils.Singletone<Evtebex.Utils.ResourceManager>.Instance.GetFromPool<MainPathController.ObstacleToCreate.Obstacles>(type.ToString()).GetComponent<Bonus>();
        obstacle.Init(MainFlowController.currentFlowController);
        // The bonus is placed beyond the front of the player's capsule. For a capsule height of 4
        // and distanceForwardToCreate of 50, it lands 2 + 50 = 52 units along forward.
        float yPlusWay = (player.CapsuleColliderObj.GetComponent<CapsuleCollider>().height / 2) + distanceForwardToCreate;
        // Each sideways offset has a size between 5 and 15 and a random sign. For example,
        // Random.value 0.2 gives 10 × 0.7 = 7, and a second value of 0.3 gives sign -1, so the
        // offset is -7 along that axis.
        obstacle.transform.position = player.CapsuleColliderObj.position + yPlusWay * forward + (10*(Random.value+0.5f)*Mathf.Sign(Random.value-0.5f)) * up + (10 * (Random.value + 0.5f) * Mathf.Sign(Random.value - 0.5f)) * right;
    }
}

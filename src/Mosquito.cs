/*
 * Pooled mosquito that flies at a slightly randomized speed toward a target point with a sideways
 * wobble. Once it touches anything other than the hand or another mosquito, it stops and, after
 * resetTime of unscaled time, reports its landing to MosquitoSpawner, which resets it and returns
 * it to the pool.
 */
using UnityEngine;

public class Mosquito : MonoBehaviour {

    /// <summary>
    /// Shared by all mosquitoes and looked up only by the first one to wake.
    /// </summary>
    private static int handLayer = -1;

    private float curSpeed;

    [SerializeField]
    private float speed = 0.5f;

    [SerializeField]
    private float speedVariation = 0.1f;

    [SerializeField]
    private float targetOffsetMagnitude = 1f;

    private Vector3 targetPosition;
    private Vector3 targetOffset;
    private int offsetDirection = 1;

    [SerializeField]
    private float targetOffsetDelay = 2;
    private float targetOffsetTimer = 0;

    [SerializeField]
    private float resetTime = 1;
    private float targetReachedResetTimer;

    private void Awake()
    {
        if (handLayer == -1)
        {
            handLayer = LayerMask.NameToLayer("Hand");
        }
    }


    public void Reset()
    {
        // Parks the mosquito at (1000,1000,1000) with its target on the same spot and zero speed,
        // so it stays idle until Spawn.
        transform.position = targetPosition = Vector3.one * 1000f;
        curSpeed = 0;
        targetOffsetTimer = 0;
        targetReachedResetTimer = 0;
    }

    public void Spawn(Vector3 startPos, Vector3 targetPos)
    {
        transform.position = startPos;
        targetPosition = targetPos;
        // For example, with speed 0.5 and variation 0.1, the speed falls between 0.45 and 0.55.
        curSpeed = speed + Random.Range(-speedVariation / 2f, speedVariation / 2f);
    }


    private void Update()
    {
        if (targetReachedResetTimer > 0)
        {
            // Unscaled time keeps the landing delay in real seconds while the spawner raises
            // Time.timeScale.
            targetReachedResetTimer -= Time.unscaledDeltaTime;
            if (targetReachedResetTimer <= 0)
            {
                MosquitoSpawner._instance.MosquitoReachedTarget(this);
            }
            return;
        }

        targetOffsetTimer += Time.deltaTime;
        if(targetOffsetTimer >= targetOffsetDelay) 
        {
            // The new offset uses the direction drawn last time. The direction for the next
            // offset, -1, 0 or 1 with about equal odds, is drawn afterwards.
            targetOffset = new Vector3(targetOffsetMagnitude * offsetDirection, 0, 0);
            float random = Random.value;
            offsetDirection = random > 0.66f ? 1 : (random > 0.33f ? 0 : -1);
            targetOffsetTimer -= targetOffsetDelay;
        }

        Vector3 curTarget = targetPosition + targetOffset;

        Vector3 dir = curTarget - transform.position;

        // Within 1 unit of the wobbling point, the mosquito heads straight for the true target so
        // it closes in.
        if(dir.sqrMagnitude < 1)
        {
            dir = targetPosition - transform.position;
        }
        transform.position += dir.normalized * Time.deltaTime * curSpeed;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The hand and other mosquitoes are not a landing.
        if (other.gameObject.layer != handLayer && other.gameObject.layer != gameObject.layer)
        {
            // Starts the landing countdown, and Update stops moving the mosquito while it runs. A
            // further contact during the countdown restarts it.
            targetReachedResetTimer = resetTime;
        }
    }
}

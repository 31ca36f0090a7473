/*
 * Each frame, moves the hand to where the mouse ray hits the masked surfaces, held at a fixed
 * distance from the shoulder. On a left click it hands every mosquito collider inside a sphere
 * just in front of the hand to MosquitoSpawner as swatted.
 */
using UnityEngine;

public class Hand : MonoBehaviour {

    [SerializeField]
    private Transform shoulder;
    [SerializeField]
    private float maxDistanceFromShoulder = 1f;
    private float maxDistanceFromShoulderSq;

    [SerializeField]
    private Camera cam;
    [SerializeField]
    private LayerMask mask;
    private int maskVal;

    [SerializeField]
    private LayerMask mosquitoMask;
    private int mosquitoMaskVal;

    [SerializeField]
    private float overlapRadius = 0.4f;
    [SerializeField]
    private Vector3 overlapOffset = new Vector3(0, 0.5f, 0.5f);

    private RaycastHit hitInfo;

    private void Awake()
    {
        maskVal = mask.value;
        maxDistanceFromShoulderSq = maxDistanceFromShoulder * maxDistanceFromShoulder;

        mosquitoMaskVal = mosquitoMask.value;
        // Buffer for OverlapSphereNonAlloc. At most 20 overlaps are reported per click, and any
        // extra mosquitoes are not swatted.
        mosquitoes = new Collider[20];
    }

    // Update is called once per frame
    void Update () {
        Ray r = cam.ScreenPointToRay(Input.mousePosition);
        
        if(Physics.Raycast(r, out hitInfo, 30f, maskVal))
        {
            Vector3 targetPos = hitInfo.point;
            // Lock the Z axis to be positive
            targetPos.z = Mathf.Max(targetPos.z, shoulder.position.z + 1);

            // Constrain the motion of the hand within the chair's bounds
            Vector3 dir = targetPos - shoulder.position;
            // This puts the hand at exactly maxDistanceFromShoulder along the direction to the
            // target, not merely within it. For example, with the shoulder at the origin, a target
            // at (0,0,3) and a maximum of 1, the hand goes to (0,0,1).
            targetPos = shoulder.position + dir.normalized * maxDistanceFromShoulder;

            transform.position = targetPos;
        }

        if(Input.GetMouseButtonDown(0))
        {
            // The sphere is centred at the hand position plus overlapOffset, which is in world
            // space, not rotated with the hand.
            int count = Physics.OverlapSphereNonAlloc(transform.position + overlapOffset, overlapRadius, mosquitoes, mosquitoMaskVal);
            for (int i = 0; i < count; i++)
            {
                // Assumes every collider on mosquitoMask carries a Mosquito component.
                MosquitoSpawner._instance.MosquitoSwatted(mosquitoes[i].GetComponent<Mosquito>());
            }
        }
    }

    Collider[] mosquitoes;


}

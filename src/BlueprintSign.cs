/*
 * Follows the mouse onto ground, placing a preview at the hit point and reporting whether a sign
 * fits there; SignPlacing enables it only in build mode and reads placePos and canPlace.
 */
using UnityEngine;

public class BlueprintSign : MonoBehaviour
{
    public bool round;
    public Vector3 offset;
    public LayerMask groundLayerMask;
    public LayerMask layerMask;
    public Vector3 placePos;
    public bool canPlace;

    [SerializeField] private float checkRadius;

    void Update()
    {
        Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hit, Mathf.Infinity, groundLayerMask);
        if (hit.collider != null && hit.collider.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {

            if (round)
            {
                // Snaps x and y to the nearest unit but floors z, so a hit at (2.6, 0.4, 3.9)
                // gives (3, 0, 3) before the offset is added.
                placePos = new(Mathf.Round(hit.point.x), Mathf.Round(hit.point.y), Mathf.Floor(hit.point.z));
                placePos += offset;
            }
            else
                placePos = hit.point;
            gameObject.transform.position = placePos;
            canPlace = !Physics.CheckSphere(placePos, checkRadius, layerMask);
            return;
        }
        // With no Ground-layer hit under the cursor, the preview is parked and placement is
        // refused.
        gameObject.transform.position = new(0f, -2f, 0f);
        canPlace = false;
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(placePos, checkRadius);
    }
}

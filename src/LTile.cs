/*
 * Turns the player at this tile only when they overlap it while facing inDirection. They are
 * snapped to the tile point and turned by outDirection. Overlap is then ignored for 0.2 seconds,
 * so one visit triggers only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LTile : MonoBehaviour
{
    [SerializeField] private Player.Facing inDirection;
    [SerializeField] private Player.DirectionRelative outDirection;

    public Vector3 offset;

    [SerializeField] private float checkRadius;
    public LayerMask layerMask;

    public Player player;

    public bool playerOnSign;

    bool checkActive = true;

    void Start()
    {
        player = FindObjectOfType<Player>();
    }

    void Update()
    {
        if (checkActive)
        {
            playerOnSign = Physics.CheckSphere(transform.position + offset, checkRadius, layerMask);
        }
        if (playerOnSign)
        {
            // Facing any other way leaves the player alone, and the overlap is tested again each
            // frame.
            if (player.CurrentFacing == inDirection)
            {
                checkActive = false;
                // Disabling the controller around the direct position write keeps it from undoing
                // the snap.
                player.characterController.enabled = false;
                player.transform.position = transform.position + offset;
                player.characterController.enabled = true;
                player.ChangeDirection(outDirection);
                StartCoroutine(ActivatePad());
                playerOnSign = false;
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position + offset, checkRadius);
    }
    IEnumerator ActivatePad()
    {
        yield return new WaitForSeconds(0.2f);
        checkActive = true;
    }
}

/*
 * Acts as a placed turn sign. When anything on layerMask overlaps it, the player is snapped to the
 * sign point and turned by direction, and overlap is ignored for the next 0.2 seconds. Unlike
 * LTile, it turns the player whichever way they face. Right-clicking it puts it back into
 * SignPlacing's stock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sign : MonoBehaviour
{
    public Player.DirectionRelative direction;

    public Vector3 offset;

    [SerializeField] private float checkRadius;
    public LayerMask layerMask;

    public Player player;
    public SignPlacing signPlacing;

    public bool canPickup;
    bool checkActive = true;
    [SerializeField] private GameObject pickupEffect;
    public bool playerOnSign;

    void Start()
    {
        player = FindObjectOfType<Player>();
        signPlacing = FindObjectOfType<SignPlacing>();
    }

    void Update()
    {
        if (checkActive)
        {
            playerOnSign = Physics.CheckSphere(transform.position + offset, checkRadius, layerMask);
        }
        if (playerOnSign)
        {
            checkActive = false;
            // The controller is off during the teleport so it cannot revert the position write.
            player.characterController.enabled = false;
            player.transform.position = transform.position + offset;
            player.characterController.enabled = true;
            player.ChangeDirection(direction);
            StartCoroutine(ActivatePad());
            playerOnSign = false;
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

    void OnMouseOver()
    {
        // Picking the sign up needs canPickup and player.going to be false. The count for this
        // sign's direction is refunded before the sign is destroyed.
        if (Input.GetButton("Fire2") && canPickup && !player.going)
        {
            Instantiate(pickupEffect,transform.position + new Vector3(0f, 0.2f, 0f), Quaternion.identity); 
            signPlacing.signCount[direction]++;
            Destroy(gameObject);
        }
    }
}

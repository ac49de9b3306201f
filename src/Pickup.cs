/*
 * Gives the player one sign of signType when anything on layerMask overlaps its sphere, then
 * spawns an effect just above it and destroys itself. The count it adds to lives in the
 * SignPlacing found at Start.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
    public SignPlacing signPlacing;
    [SerializeField] Player.DirectionRelative signType;
    [SerializeField] private GameObject pickupEffect;
    public float checkRadius;
    public Vector3 offset;
    public LayerMask layerMask;

    void Start()
    {
        signPlacing = FindObjectOfType<SignPlacing>();
    }

    void Update()
    {
        if (Physics.CheckSphere(transform.position + offset, checkRadius, layerMask))
        {
            Instantiate(pickupEffect, transform.position + new Vector3(0f, 0.2f, 0f), Quaternion.identity);
            signPlacing.signCount[signType]++;
            Destroy(gameObject);
        }
    }
}

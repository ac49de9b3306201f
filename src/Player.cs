using UnityEngine;

/// <summary>
/// Walks forward in its facing once Go is pressed; signs and tiles turn it.
/// </summary>
public class Player : MonoBehaviour
{
    // Clockwise, so a right turn is one step on, turning around two and a left turn three.
    public enum Facing { NORTH, EAST, SOUTH, WEST }
    public enum DirectionRelative { LEFT, RIGHT, OPPOSITE }

    static readonly Vector3[] forward = { new(0f, 0f, 1f), new(1f, 0f, 0f), new(0f, 0f, -1f), new(-1f, 0f, 0f) };
    static readonly int[] turnSteps = { 3, 1, 2 };

    public CharacterController characterController;
    public bool going;

    [SerializeField] private float speed;
    [SerializeField] private Facing facing;
    private Facing startFacing;
    private Vector3 startPosition;

    public Facing CurrentFacing => facing;

    void Start()
    {
        startPosition = transform.position;
        startFacing = facing;
    }

    void Update()
    {
        if (going)
            characterController.Move(forward[(int)facing] * speed * Time.deltaTime);
    }

    public void ChangeDirection(DirectionRelative direction)
    {
        facing = (Facing)(((int)facing + turnSteps[(int)direction]) % 4);
    }

    // Called by the Go button.
    public void Go()
    {
        going = true;
    }

    public void Restart()
    {
        going = false;
        // The controller is disabled around the move, otherwise it would override it.
        characterController.enabled = false;
        transform.position = startPosition;
        characterController.enabled = true;
        facing = startFacing;
    }
}

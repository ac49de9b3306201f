/*
 * Opens the door animation whenever buttonsPressed drops to zero or below, and closes it
 * otherwise.
 */
using UnityEngine;

public class DoorController : MonoBehaviour
{
    public Animator door;
    public int buttonsPressed = 1;

    void Update()
    {
        door.SetBool("Opened", buttonsPressed <= 0);
    }
}

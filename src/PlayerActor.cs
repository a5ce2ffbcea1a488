/*
 * The player's character. While CanControl, the "Horizontal" and "Vertical" axes move its Motor
 * relative to where it faces, "Mouse X" and "Mouse Y" turn it and its head, and "Jump" jumps when
 * it stands on the ground.
 */
using UnityEngine;

[RequireComponent(typeof(Motor))]
public class PlayerActor : MonoBehaviour
{
    public static PlayerActor Instance { get; private set; }

    public bool CanControl = true;
    public float jumpVelocity = 5f;

    public Motor Motor { get; private set; }

    private void Awake()
    {
        Instance = this;
        Motor = GetComponent<Motor>();
    }

    private void Update()
    {
        if (!CanControl)
        {
            return;
        }
        Motor.Move(transform.right * Input.GetAxis("Horizontal") + transform.forward * Input.GetAxis("Vertical"));
        Motor.Rotate(new Vector2(Input.GetAxis("Mouse X"), -Input.GetAxis("Mouse Y")));
        if (Input.GetButtonDown("Jump") && Motor.IsGrounded)
        {
            Motor.Jump(jumpVelocity);
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}

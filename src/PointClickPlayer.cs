/*
 * Walks the Motor to wherever the left mouse button clicks: the main camera's ray through the mouse
 * position finds the spot.
 */
using UnityEngine;

[RequireComponent(typeof(Motor))]
public class PointClickPlayer : MonoBehaviour
{
    private Motor motor;

    private void Awake()
    {
        motor = GetComponent<Motor>();
    }

    private void Update()
    {
        RaycastHit hit;
        if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
        {
            motor.MoveToWaypoint(hit.point);
        }
    }
}

/*
 * References that other player scripts read: the body, the stats and two animators.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public Rigidbody2D rb;
    public EntityCore runtimeStats;
    public Animator topPart;
    public Animator bottomPart;
}

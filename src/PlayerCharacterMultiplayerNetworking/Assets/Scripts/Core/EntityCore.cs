/*
 * Editor-created asset holding a character's base numbers: movement speed, stamina, maximum
 * health, and the interaction and collection distances.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EntityCoreStat", menuName = "Entity/Core Stat")]
public class EntityCore : ScriptableObject
{
    public float moveSpeed = 6f;

    public float stamina = 100f;

    public float maxHealth = 100f;

    public float interactionRange = 2f;

    public float collectRange = 3f;
}

using UnityEngine;

/// <summary>
/// Subclasses return true when the activation was accepted.
/// </summary>
public class Entity : MonoBehaviour
{
    /* ------------------
     *  Parent Class for Game Entities.
     * Entities are classified by what we CAN DO with them; an entity is Consumable, Activatable, Padlockable, etc.
     * -----------------*/
    public virtual bool Activate(bool use) {
        Debug.LogFormat($"Activate (base)");
        return false;
    }
}

using UnityEngine;

/// <summary>
/// Triggers other GameObjects when the "player" GameObject with the "Player" tag enters their collider.
/// </summary>
public class TriggerScript : MonoBehaviour
{
    public delegate void Trigger(TriggerScript me);

    /// <summary>
    /// Called when the player enters the collider or when trigger was called.
    /// </summary>
    public event Trigger OnTrigger;

    private void OnTriggerEnter2D(Collider2D other) {
        // Only colliders tagged "Player" or "DocMEntity" fire the event; the null check skips it
        // when nobody has subscribed.
        if (OnTrigger != null && (other.tag == "Player" || other.tag == "DocMEntity")) {
            OnTrigger(this);
        }
    }

    /// <summary>
    /// Calls the OnTrigger event immediately.
    /// </summary>
    public void DoTrigger() {
        // This fires whatever collider is present, with no tag check.
        if (OnTrigger != null) {
            OnTrigger(this);
        }
    }
}

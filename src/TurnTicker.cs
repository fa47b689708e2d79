using System.Collections.Generic;
using UnityEngine.Tilemaps;
using UnityEngine;

/// <summary>
/// This is an interface for objects that act on the ticks of a TurnTicker.
/// Every object inplementing this inteface and joining a TurnTicker.objects
/// will be ticked with a specific frequency and execute its behaviors.
/// </summary>
public interface ITickable
{
    /// <summary>
    /// Method to execute a game logic change.
    /// </summary>
    /// <param name="turnDuration">The amount of time a tick should take.</param>
    void Tick(float turnDuration);

    /// <summary>
    /// Method to execute a game logic change after <see cref="Tick"/>.
    /// </summary>
    /// <param name="turnDuration">The amount of time a late tick should take.</param>
    void LateTick(float turnDuration);
}

/// <summary>
/// The TurnTicker is the main driver of the game system.
/// It ticks all game objects that should to so every fixed turn duration.
/// </summary>
public class TurnTicker : MonoBehaviour
{
    private bool active = false;

    [SerializeField]
    public List<MonoBehaviour> objects = new List<MonoBehaviour>();

    /// <summary>
    /// Starts at -100 so the first active Update ticks at once instead of waiting a turn duration.
    /// </summary>
    private float lastTick = -100;

    public bool Active { get => active; set => active = value; }

    public void Stop() {
        active = false;
    }


    // Update is called once per frame
    void Update()
    {
        // Any key press starts the ticker, and it also restarts it after Stop.
        if (Input.anyKeyDown) {
            active = true;
        }

        if (!active)
            return;

        if (Time.time > lastTick + Constants.TURN_DURATION) {
            // In step-by-step mode a turn advances only while a key is held; otherwise it advances
            // every turn duration.
            if (!GameData.stepByStepMode || Input.anyKey)
                TickObjects();
        }
    }

    private void TickObjects() {
        lastTick = Time.time;

        //send tick call to all registered objects
        foreach (var o in objects) {
            // Entries that are not ITickable are skipped in both passes.
            var tickable = o as ITickable;
            if (tickable != null) {
                tickable.Tick(Constants.TURN_DURATION);
            }
        }

        //second, send another time to allow them to respond
        if (!active)
            return;
        // LateTick runs only after every object has ticked, and is skipped if a Tick call stopped
        // the ticker.
        foreach (var o in objects) {
            var tickable = o as ITickable;
            if (tickable != null) {
                tickable.LateTick(Constants.TURN_DURATION);
            }
        }
    }
}

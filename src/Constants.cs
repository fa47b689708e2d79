/*
 * Holds the shared turn duration of 0.5 in a static field that is not read-only, so other code can
 * change it.
 */
using UnityEngine;

public class Constants
{
  public static float TURN_DURATION = 0.5f;
}

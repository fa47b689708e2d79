using UnityEngine;

/// <summary>
/// Draws a list of Vector3 as a path in the editor.
/// </summary>
public class Vector3PathAttribute : PropertyAttribute
{
}

using UnityEngine;

/// <summary>
/// Shows an enum field as flags in the editor.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
}

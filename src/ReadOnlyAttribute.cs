using UnityEngine;

/// <summary>
/// Inspector only: shows the field without letting it be edited.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}

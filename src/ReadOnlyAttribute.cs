using UnityEngine;

/// <summary>
/// Marks an inspector field as shown for reading only. It holds nothing of its own.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}

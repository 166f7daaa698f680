using System;

/// <summary>
/// Inspector attribute: the field is shown but cannot be edited in the inspector.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ReadOnlyAttribute : Attribute
{
}

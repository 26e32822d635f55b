/// <summary>
/// The kind of an item.
/// </summary>
public enum ItemClass { none }

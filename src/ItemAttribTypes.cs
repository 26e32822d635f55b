/// <summary>
/// What an item attribute gives.
/// </summary>
public enum ItemAttribTypes { resist, damage, health, energy, magic, speed, melee }

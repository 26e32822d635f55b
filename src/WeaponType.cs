/// <summary>
/// The weapons a character can hold. The numbering crosses by int with the randomizers' own
/// weapon enums (punch, kick, sword, bow, spear, axe, mace, staff, random).
/// </summary>
public enum WeaponType { punch, kick, sword, bow, spear, axe, mace, staff, random }

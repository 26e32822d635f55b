/// <summary>
/// Where an equipped item is attached on a character.
/// </summary>
public enum CharacterMount { none }

using UnityEngine;

// The build settings' scene list: each scene is built by a method of this class.
public static partial class Scenes {

    public static void Register() {
        Host.RegisterScene("village", Village);
        RegisterArena();
        RegisterMenus();
        RegisterInterface();
        Host.Build(Resources);
    }

    // The other scenes, each part of the game in its own file.
    static partial void RegisterArena();
    static partial void RegisterMenus();
    static partial void RegisterInterface();

    // The arena's wave-mob kinds, added by the villagers' and mobs' part.
    static partial void ArenaMobs(GameObject arena);

    // Resources entries (prefabs, clips) that the game loads by name.
    static void Resources() {
        ResourcesBuildings();
        ResourcesPlayer();
    }

    static partial void ResourcesBuildings();
    static partial void ResourcesPlayer();
}

/*
 * Builds the main menu scene under the key "main-menu". It creates an achievement master holding a
 * fresh Achievements() array and a row prefab with title, description and icon, then gives that
 * prefab to the achievements window.
 */
using UnityEngine;

// The main menu: the achievements window.
public static partial class Scenes {

    static partial void RegisterMenus() {
        Host.RegisterScene("main-menu", MainMenu);
    }

    static void MainMenu() {
        Kit.Obj("AchievementMaster").AddComponent<AchievementMaster>().achievements = Achievements();

        GameObject item = Kit.Obj("AchievementItem");
        Kit.Obj("Title", item).AddComponent<UILabel>();
        Kit.Obj("Description", item).AddComponent<UILabel>();
        Kit.Obj("Icon", item).AddComponent<UISprite>();
        Host.MakePrefab(item);

        GameObject window = Kit.Obj("AchievementsWindow");
        Kit.Obj("Table", window).AddComponent<UITable>();
        // Kit.Set assigns the field by its name. The window gets the prefab row built above, not a
        // scene copy.
        Kit.Set(window.AddComponent<AchievementsWindow>(), "achievementItemPrefab", item);
    }
}

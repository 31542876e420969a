// The world map scene and its level button prefab.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static GameObject levelButton;

    /// <summary>
    /// Clicking the built button calls LevelMapButton.SendIndex through a persistent listener;
    /// WorldMapMenu receives the result as LevelClicked.
    /// </summary>
    static GameObject LevelButtonPrefab()
    {
        var item = Obj("LevelButton");
        var button = item.AddComponent<LevelMapButton>();
        button.m_levelNumber = Label("Number", item.transform, "");
        Add<Image>("Highlight", item.transform, false).sprite = Blank("highlight");
        button.m_lockedEffect = Add<Image>("Locked", item.transform).gameObject;
        button.m_lockedEffect.GetComponent<Image>().sprite = Blank("locked");
        item.AddComponent<Button>().onClick.AddPersistentListener(button, "SendIndex");
        return item;
    }

    static void BuildWorldMap()
    {
        var canvas = Obj("Canvas").transform;
        var menu = Add<WorldMapMenu>("WorldMapMenu", canvas);

        var worlds = Obj("Worlds", canvas);
        var worldButtons = Obj("Buttons", worlds.transform).transform;
        // One button per entry of assets.worldList, in that order, so each button's position
        // matches a world index.
        for (int w = 0; w < assets.worldList.Length; w++)
        {
            var item = Obj("World" + (w + 1), worldButtons);
            var button = item.AddComponent<WorldMapButton>();
            Set(button, "m_iconSlot", Obj("IconSlot", item.transform));
            Add<Image>("Highlight", item.transform, false).sprite = Blank("highlight");
            item.AddComponent<Button>().onClick.AddPersistentListener(button, "SendIndex");
        }
        // Added after the world buttons on purpose: WorldMapMenu.SetupListeners wires the last
        // Button in this container to the mode switch.
        var mode = MenuButton("Mode", worldButtons);
        Set(menu, "m_modeText", mode.GetComponentInChildren<Text>());

        // Created inactive; WorldMapMenu.WorldClicked shows it when an unlocked world is opened.
        var levels = Obj("Levels", canvas, false);
        var root = Menu("Worlds", worlds, worldButtons);
        root.cancelShowsPrevious = false;
        // levelButton must already be set here, since WorldMapMenu instantiates this menu's first
        // prefab once per level.
        var levelMenu = Menu("Levels", levels, Obj("Buttons", levels.transform).transform, levelButton);
        levelMenu.isDynamic = true;
        // WorldMapMenu reads index 0 as the worlds menu and index 1 as the levels menu.
        menu.menuList = new[] { root, levelMenu };
    }
}

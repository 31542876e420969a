/*
 * Credits page whose first three buttons each open an external web page. Base navigation runs only
 * while page 0 is the current one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using KoganeUnityLib;

public class CreditsMenu : BaseMenu
{
    public override void Start() {

        base.Start();
    }

    public override void SetupListeners() {

        Button[] buttons = menuList[0].buttonsContainer.GetComponentsInChildren<Button>();

        buttons[0].onClick.AddListener(() => Application.OpenURL("https://social.example/studio"));
        buttons[1].onClick.AddListener(() => Application.OpenURL("https://music.example/composer/"));
        buttons[2].onClick.AddListener(() => Application.OpenURL("https://support.example/studio"));


    }

    public override void Update() {

        if (currentMenu == menuList[0])
        {
            base.Update();

        }
    }
}

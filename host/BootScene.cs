using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Audio;
using WelbeVel.IAP;
using WelbeVel.IAP.UI;
using WelbeVel.LoadingScreen;
using WelbeVel.Quality;
using WelbeVel.UI;

/// <summary>
/// The host's part: builds the objects the game's first scene holds (the persistent singletons and
/// the loading overlay they point at), as Unity would load them from that scene.
/// </summary>
public static class BootScene
{
    public static void Build()
    {
        Add<Database>();
        Add<LevelManager>();
        Add<AudioManager>();
        Add<QualityManager>();
        Add<MenuManager>().Menus.Clear();
        Add<IAPManager>().gameObject.AddComponent<IAPMessage>();
        Add<HeyzapHandler>();
        Add<AdsHandler>();
        Add<Account>().ShopMenu = "Shop";
        Add<LoadInScenes>();

        // The loading screen is woken last, once its overlay is wired as the scene would have it.
        GameObject loading = new GameObject("LoadingScreen");
        loading.SetActive(false);
        loading.AddComponent<ShowMediatedAdOnLoad>().timeoutLength = 5f;
        LoadingScreen screen = loading.AddComponent<LoadingScreen>();
        screen.OverLay = Child(loading, "OverLay");
        screen.BlackOverLay = Child(loading, "BlackOverLay");
        screen.loadingIcon = Child(screen.OverLay, "LoadingIcon");
        screen.loadingBar = Child(screen.OverLay, "LoadingBar").AddComponent<Image>();
        screen.loadingText = Child(screen.OverLay, "LoadingText").AddComponent<Text>();
        screen.loadingTextClass = screen.loadingText.gameObject.AddComponent<LoadingText>();
        screen.loadingTextClass.textComponent = screen.loadingText;
        GameObject start = Child(screen.OverLay, "StartBattle");
        start.SetActive(false);
        screen.StartBattle = start.AddComponent<UIButton>();
        screen.StartBattleTransform = start.transform;
        screen.OverLay.SetActive(false);
        loading.SetActive(true);
    }

    static T Add<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}

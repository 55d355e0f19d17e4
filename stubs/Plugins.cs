// Stand-ins for the plug-ins the game uses: the ES2 save store, the UI kit, the Android plug-in
// (dialogs, sharing, sign-in, leaderboards, billing) and the ad SDK. Each prints one line a call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

// Save store: every key's value in one text file under Application.persistentDataPath.
public static class ES2
{
    static string FilePath => Path.Combine(Application.persistentDataPath, "ES2.txt");

    static Dictionary<string, string> Read() => File.Exists(FilePath)
        ? File.ReadAllLines(FilePath).Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1])
        : new Dictionary<string, string>();

    public static void Save<T>(T value, string key)
    {
        var saved = Read();
        saved[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(FilePath, saved.Select(pair => pair.Key + "=" + pair.Value));
        Console.WriteLine($"ES2.Save {key} = {value}");
    }

    public static T Load<T>(string key)
    {
        var value = (T) Convert.ChangeType(Read()[key], typeof(T), CultureInfo.InvariantCulture);
        Console.WriteLine($"ES2.Load {key} = {value}");
        return value;
    }

    public static bool Exists(string key)
    {
        bool exists = Read().ContainsKey(key);
        Console.WriteLine($"ES2.Exists {key}: {exists}");
        return exists;
    }
}

// UI kit: a text label (the host shows these), a two-state button and panels.
public class SpriteText : MonoBehaviour
{
    public string Text = "";
}

public class UIStateToggleBtn : MonoBehaviour
{
    public string state;

    public void SetToggleState(string stateName)
    {
        state = stateName;
        Console.WriteLine($"UIStateToggleBtn {name}: {stateName}");
    }
}

public class UIPanel : MonoBehaviour
{
}

public class UIPanelManager : MonoBehaviour
{
    public UIPanel CurrentPanel;

    public void BringIn(string panelName)
    {
        foreach (Transform child in transform)
            if (child.name == panelName) CurrentPanel = child.GetComponent<UIPanel>();
        Console.WriteLine($"UIPanelManager.BringIn {panelName}");
    }
}

// Android plug-in.
public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        Console.WriteLine($"AndroidMessage {title}: {message}");
        return new AndroidMessage();
    }
}

public enum AndroidDialogResult { YES, NO }

public class AndroidDialog
{
    // The dialog on screen, which the host answers.
    public static AndroidDialog open;
    public event Action<AndroidDialogResult> OnComplete;

    public static AndroidDialog Create(string title, string message, string yes, string no)
    {
        Console.WriteLine($"AndroidDialog {title}: {message} [{yes}/{no}]");
        return open = new AndroidDialog();
    }

    public void Answer(AndroidDialogResult result)
    {
        open = null;
        Console.WriteLine("AndroidDialog answered " + result);
        OnComplete?.Invoke(result);
    }
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern) =>
        Console.WriteLine($"AndroidSocialGate.StartShareIntent {caption} picture {texture.width}x{texture.height} package '{packageNamePattern}'");
}

// Sign-in service: always signs in. Listeners of destroyed objects are skipped.
public class GooglePlayConnection
{
    public static readonly GooglePlayConnection instance = new GooglePlayConnection();
    readonly List<(string name, Action action)> listeners = new List<(string, Action)>();

    public void addEventListener(string eventName, Action action) => listeners.Add((eventName, action));

    /// <summary>
    /// connect reports player_connected at once inside the call and cannot fail, unlike the real
    /// sign-in, which answers later through its callback. A listener whose target is a destroyed
    /// UnityEngine.Object is skipped.
    /// </summary>
    public void connect()
    {
        Console.WriteLine("GooglePlayConnection.connect: player_connected");
        foreach (var (eventName, action) in listeners.ToList())
            if (eventName == "player_connected" && !(action.Target is UnityEngine.Object owner && !owner)) action();
    }
}

public class GooglePlayManager
{
    public static readonly GooglePlayManager instance = new GooglePlayManager();
    public void SubmitScoreById(string leaderboardId, long score) => Console.WriteLine($"GooglePlayManager.SubmitScoreById {leaderboardId} {score}");
    public void UnlockAchievementById(string achievementId) => Console.WriteLine("GooglePlayManager.UnlockAchievementById " + achievementId);
    public void ShowLeaderBoardsUI() => Console.WriteLine("GooglePlayManager.ShowLeaderBoardsUI");
    public void ShowAchievementsUI() => Console.WriteLine("GooglePlayManager.ShowAchievementsUI");
}

// Billing: answers unpaid. Only a test's own call sets paysNext, which pays for one purchase.
public class AndroidInAppPurchaseManager
{
    public static readonly AndroidInAppPurchaseManager instance = new AndroidInAppPurchaseManager();
    public bool paysNext;
    public event Action<string, bool> ActionProductPurchased;

    /// <summary>
    /// The answer comes back synchronously through ActionProductPurchased before purchase returns,
    /// with no store screen, unlike real billing. It is unpaid unless paysNext was set, and
    /// paysNext is cleared after one use.
    /// </summary>
    public void purchase(string sku)
    {
        bool paid = paysNext;
        paysNext = false;
        Console.WriteLine($"AndroidInAppPurchaseManager.purchase {sku}: {(paid ? "paid" : "not paid")}");
        ActionProductPurchased?.Invoke(sku, paid);
    }
}

public class BaseIOSFeaturePreview : MonoBehaviour
{
}

public class PlayServiceExample : MonoBehaviour
{
    public void showAchievementsUI() => GooglePlayManager.instance.ShowAchievementsUI();
}

// Ad SDK.
public static class HeyzapAds
{
    public const int FLAG_NO_OPTIONS = 0;
    public static void start(string publisherId, int options) => Console.WriteLine("HeyzapAds.start " + publisherId);
}

public static class HZBannerAd
{
    public const string POSITION_TOP = "top";
    public static void show(string position) => Console.WriteLine("HZBannerAd.show " + position);
    public static void hide() => Console.WriteLine("HZBannerAd.hide");
}

public static class HZInterstitialAd
{
    public static void show(string tag) => Console.WriteLine("HZInterstitialAd.show " + tag);
}

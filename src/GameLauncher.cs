using System.Collections;
using UnityEngine;
using FennoDor.Core.AssetManagement;
using FennoDor.Core.GameUI;
using FennoDor.Core.Utils;
using FennoDor.ILScript;

/// <summary>
/// The start of the game: sets the framework going, updates the assets from the asset server,
/// loads the asset bundle manifest and the hot-fix scripts, and reports each step with its
/// localized text.
/// </summary>
public class GameLauncher : MonoBehaviour
{
    /// <summary>
    /// Base address of the asset server.
    /// </summary>
    public string AssetServerUrl;

    /// <summary>
    /// Version folder of the assets on the server.
    /// </summary>
    public string AssetVersion = "0000";

    /// <summary>
    /// Version of this client, which a first master definition has to match.
    /// </summary>
    public string ClientVersion = "3";

    private UpdateManager _updateManager;

    /// <summary>
    /// Localized text of the current step.
    /// </summary>
    public string StateText { get; private set; }

    /// <summary>
    /// True once the update is done and the game is entered.
    /// </summary>
    public bool IsFinished { get; private set; }

    /// <summary>
    /// True when the update stopped: a new client version is needed, or a download failed.
    /// </summary>
    public bool IsFailed { get; private set; }

    private void Start()
    {
        Language.Init();
        SetState("game_state_init");
        DownloadManager.Init();
        PlatformUtility.Init(AssetServerUrl, AssetVersion);
        UpdateManager.MustUpdateNewVersion += OnMustUpdateNewVersion;
        UpdateManager.ErrorNeedRestart += OnErrorNeedRestart;
        StartCoroutine(Launch());
    }

    private void Update()
    {
        DownloadManager.GetInstance().PumpDownloader();
    }

    private void OnDestroy()
    {
        UpdateManager.MustUpdateNewVersion -= OnMustUpdateNewVersion;
        UpdateManager.ErrorNeedRestart -= OnErrorNeedRestart;
        DownloadManager.Uninit();
    }

    /// <summary>
    /// Runs the update steps in order, then loads the manifest and the scripts.
    /// </summary>
    private IEnumerator Launch()
    {
        _updateManager = new UpdateManager(ClientVersion);
        SetState("asset_update_check_asset");
        yield return _updateManager.LoadSavedMasterDefinition();
        yield return _updateManager.DownloadManifest();
        yield return _updateManager.DownloadRemoteMasterDefinition();
        yield return _updateManager.LoadDownloadedMasterDefinition();
        if (_updateManager.CompareMasterDefinitionAndUpdate())
        {
            SetState("asset_update_download_asset");
            yield return _updateManager.UpdateSavedMasterDefinition();
        }

        if (IsFailed)
            yield break;
        SetState("asset_update_complete");

        AssetBundleManager.GetInstance().SetUpdateManager(_updateManager);
        var manifestLoad = AssetBundleManager.GetInstance().LoadManifest();
        while (!manifestLoad.IsDone())
            yield return null;

        ScriptManager.Init(RegisterAdaptors);
        SetState("game_state_enter");
        IsFinished = true;
    }

    /// <summary>
    /// Registers every cross-binding adaptor of the project with the script domain.
    /// </summary>
    private static void RegisterAdaptors(ILRuntime.Runtime.Enviorment.AppDomain appDomain)
    {
        appDomain.RegisterCrossBindingAdaptor(new CoroutineAdapter());
        appDomain.RegisterCrossBindingAdaptor(new GameEntityAdapter());
        appDomain.RegisterCrossBindingAdaptor(new UIComponentAdaptor());
        appDomain.RegisterCrossBindingAdaptor(new UIAnimationComponentAdaptor());
        appDomain.RegisterCrossBindingAdaptor(new UIControlBaseAdaptor());
        appDomain.RegisterCrossBindingAdaptor(new UIAnimationControlBaseAdapter());
        appDomain.RegisterCrossBindingAdaptor(new UIPanelBaseAdaptor());
        appDomain.RegisterCrossBindingAdaptor(new UIFaceBaseAdaptor());
        appDomain.RegisterCrossBindingAdaptor(new UIPopupBaseAdaptor());
        appDomain.RegisterCrossBindingAdaptor(new UITipsBaseAdaptor());
    }

    private void OnMustUpdateNewVersion()
    {
        IsFailed = true;
        SetState("app_event_quit");
    }

    private void OnErrorNeedRestart()
    {
        IsFailed = true;
        SetState("app_config_download_failed");
    }

    private void SetState(string key)
    {
        StateText = Language.GetContent(key);
        Debug.Log("[GameLauncher] " + StateText);
    }
}

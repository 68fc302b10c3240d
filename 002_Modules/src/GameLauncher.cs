/*
 * Runs the startup sequence. Start sets the frame rate and resolution, loads the app config, and
 * plays two splash videos from StreamingAssets one after the other. After the second video it
 * shows the loading screen and initializes a GameEngine. splashStep counts the videos started.
 * Update detects the end of a video, or an Escape press to skip it, and calls
 * VideoPlayerEndReached to pick the next step. The launcher destroys itself once the engine has
 * initialized.
 */
using System.Collections;
using System.IO;
using Core.Config;
using Modules;
using Modules.Base;
using UnityEngine;
using UnityEngine.UI;

public sealed class GameLauncher : MonoBehaviour
{
    [SerializeField] private GameObject devConsolePrefab;
    [SerializeField] private GameObject fpsCounterPrefab;
    [SerializeField] private GameObject gameVersionPrefab;
    [SerializeField] private GameObject loadingScreen;
    [SerializeField] private RawImage videoImage;

    private IConfig config;
    private GameObject loadingScreenInstance;
    private MovieTexture movieTexture;
    private AudioSource audioSource;
    /// <summary>
    /// 1 after the first video starts, 2 after the second, 3 once engine startup begins. Any later
    /// end event matches no branch.
    /// </summary>
    private int splashStep;
    private bool movieWasStarted;

    private const string STUDIO_VIDEO_PATH = @"Videos/Studio_Intro_ProRes_5sec.ogv";
    private const string ALBETIA_VIDEO_PATH = @"Videos/Logo_AlbeTia_ProRes_5sec.ogv";

    private void Start()
    {
        Application.targetFrameRate = 120;
        ResolutionUtil.SetSavedResolution();
        StartCoroutine(InstantiateEngine());
    }

    private IEnumerator InstantiateEngine()
    {
        audioSource = videoImage.gameObject.GetComponent<AudioSource>();
        loadingScreenInstance = Instantiate(loadingScreen);
        DontDestroyOnLoad(loadingScreenInstance);
        DontDestroyOnLoad(gameObject);
        // Throws if the appconfig resource is missing, which stops the coroutine before any video
        // plays.
        config = GetEffectiveConfig();
        loadingScreenInstance.SetActive(false);
        yield return PlayVideo(ALBETIA_VIDEO_PATH);
    }

    private void VideoPlayerEndReached()
    {
        movieWasStarted = false;
        if (movieTexture.isPlaying)
        {
            movieTexture.Stop();
        }
        audioSource.Stop();
        // Trace: the first video sets splashStep to 1, so its end starts the studio video. That
        // sets splashStep to 2, so its end shows the loading screen and starts the engine.
        if (splashStep == 1)
        {
            StartCoroutine(PlayVideo(STUDIO_VIDEO_PATH));
        }
        else if (splashStep == 2)
        {
            splashStep++;
            loadingScreenInstance.SetActive(true);
            videoImage.enabled = false;
            var loadingScreenHandle = loadingScreenInstance.GetComponent<ILoadingScreen>();
            // Once its hide completes, the loading screen destroys its own GameObject.
            loadingScreenHandle.OnHideCallbackDone = () => { Destroy(loadingScreenHandle.GameObject); };
            StartCoroutine(InitEngine(loadingScreenHandle));
        }
    }

    /// <summary>
    /// The natural-end check needs movieWasStarted. While the next video is loading, the old
    /// texture has stopped and the flag is false, so the end is not handled twice.
    /// </summary>
    public void Update()
    {
        if (movieTexture != null && movieTexture.isPlaying && Input.GetKeyDown(KeyCode.Escape))
        {
            VideoPlayerEndReached();
        }
        else if (movieTexture != null && !movieTexture.isPlaying && movieWasStarted)
        {
            VideoPlayerEndReached();
        }
    }

    private IEnumerator InitEngine(ILoadingScreen loadingScreenHandle)
    {
        var engine = new GameEngine();

        // This waits for the engine's initialization coroutine, which runs on the engine's own
        // GameObject.
        yield return engine.Initialize(config, loadingScreenHandle);

        yield return null;

        // The launcher is destroyed only after initialization and one extra frame. Then assets
        // that are no longer referenced are released.
        Destroy(gameObject);
        Resources.UnloadUnusedAssets();
    }

    private void InstantiateDebugUi()
    {
        config = GetEffectiveConfig();

        var devConsole = Instantiate(devConsolePrefab).GetComponent<DevConsole>();

        devConsole.Initialize(() => { StartCoroutine(InstantiateEngine()); });
    }

    /// <summary>
    /// appconfig must be a TextAsset under Resources. It is parsed into an AppConfig.
    /// </summary>
    private IConfig GetEffectiveConfig()
    {
        IConfig result;
        var textAsset = Resources.Load<TextAsset>("appconfig");
        if (textAsset)
        {
            result = new AppConfig(textAsset.text);
        }
        else
        {
            throw new System.Exception("Missing appconfig file");
        }
        return result;
    }

    private IEnumerator PlayVideo(string path)
    {
        string filePath = @"file:///" + Path.Combine(Application.streamingAssetsPath, path);
        WWW www = new WWW(filePath);
        yield return www;
        movieTexture = www.GetMovieTexture();

        audioSource.clip = movieTexture.audioClip;

        videoImage.texture = movieTexture;

        // Waits frame by frame until the movie is ready, then starts audio and video together.
        while (!movieTexture.isReadyToPlay)
        {
            yield return null;
        }
        audioSource.Play();
        movieTexture.Play();
        movieWasStarted = true;
        // Incremented only once playback has begun, so VideoPlayerEndReached reads the number of
        // the video that just ended.
        splashStep++;
    }
}

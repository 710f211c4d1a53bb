/*
 * Downloads a course's assets as Unity asset bundles from the Android package's streaming-assets
 * path, following a JSON manifest, and builds the scene from them. Start parses the manifest to
 * set the progress total and launches loaders for audio, textures, other resources and other
 * animator controllers, plus four coroutines that split the animator controller list. Once those
 * four finish, the lightmap/static-object loader and the active-object loader start, because both
 * assign controllers taken from PublicResPool. Each loader works through its own wwwArray slot,
 * bumps dwonCompleteCount per entry and, when done, sets its isLoadFinish flag and calls
 * CalcIfAllLoadComplete, which sends OnLoadComplete once every required flag is set. Load and
 * LoadKownWordConfig run a separate chain (config bundle, then linked bundles, then
 * DownloadCourseRes to fill the cache with progress messages), and any failed request goes through
 * ShowError, which unloads open bundles and stops every coroutine.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The component must sit in a hierarchy whose root contains every parentName and targetObjPath
/// named in the manifest, because objects and animators are found through transform.root.FindChild.
/// </summary>
public class LoadRes : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so it refers to the live component only between
    /// those two calls.
    /// </summary>
    public static LoadRes Instance;
    public TextAsset TestLoadJson;
    /// <summary>
    /// Manifest parsed by ParseLoadJson; the second phase started from CheckControllerLoadComplete
    /// reads this field again, so it must still hold the same manifest when the controller loaders
    /// finish.
    /// </summary>
    private JsonData json;
    public Dictionary<string, GameObject> prefabDic;
    /// <summary>
    /// Manifest text that Start uses when TestLoadJson is null; it must be assigned before Start
    /// runs, or nothing loads.
    /// </summary>
    public string courseMainLogicRes = string.Empty;
    private LoadRes()
    {
    }

    /// <summary>
    /// Prepended to every relative URL taken from configs and manifests.
    /// </summary>
    public static string urlPrefix = string.Empty;
    private void Awake()
    {
        // Deletes the bundles cached by LoadFromCacheOrDownload, so a matching version number only
        // saves a fetch within the current run.
        Caching.CleanCache();
        Instance = this;
        // The jar:file form with "!/assets/" addresses files packed into the Android package, so
        // manifest URLs are relative to StreamingAssets.
        urlPrefix = "jar:file://" + Application.dataPath + "!/assets/";
    }

    public static LoadRes GetInstance()
    {
        if (Instance == null)
        {
            Instance = new LoadRes();
        }
        return Instance;
    }

    /// <summary>
    /// Set true when a config chain starts; reset by ShowError on failure and by OnLoadComplete.
    /// </summary>
    public static bool isLoadRes = false;

    /// <summary>
    /// When false, Start loads nothing, and ParseLoadJson would compute totals without starting any
    /// loader.
    /// </summary>
    public bool enableLoad = true;

    /// <summary>
    /// Gates the ShowLoadBar message in ShowError; set only by DownloadCourseRes as the inverse of
    /// isDown and cleared on error or completion.
    /// </summary>
    private bool isLoadMode;

    /// <summary>
    /// Loading from the test JSON or the course logic JSON also starts the animator controller
    /// loaders. When they finish, they start the scene object loaders.
    /// </summary>
    private void Start()
    {
        // TestLoadJson wins over courseMainLogicRes; each chosen text is parsed twice, once by
        // ParseLoadJson and once by LoadAniController.
        if (enableLoad)
        {
            if (TestLoadJson != null)
            {
                ParseLoadJson(TestLoadJson.text);
                LoadAniController(TestLoadJson.text);
            }
            else if (courseMainLogicRes != string.Empty)
            {
                ParseLoadJson(courseMainLogicRes);
                LoadAniController(courseMainLogicRes);
            }
        }
    }
    /// <summary>
    /// Progress total; starts at 1 and is overwritten by ParseLoadJson or DownloadCourseRes before
    /// loaders run.
    /// </summary>
    public int dwonTotalCount = 1;
    public int dwonCompleteCount;
    /// <summary>
    /// Counts finished LoadAniControllerIE coroutines; the second phase starts when it equals
    /// exactly 4, and nothing here resets it.
    /// </summary>
    private int controllerCompleteCount;
    private void OnDestroy()
    {
        Instance = null;
    }
    private string load = "开始下载";
    /// <summary>
    /// url为StreamingAssetsPath文件夹下的相对地址
    /// </summary>
    /// <param name="url"></param>
    public void Load(string url,int version)
    {
        // The version is handed to LoadFromCacheOrDownload, which reuses a cached bundle with the
        // same URL and version instead of fetching again.
        StartCoroutine(LoadCourseConfigData(url, version));
    }

    public void LoadKownWordConfig(string url, int version)
    {
        StartCoroutine(LoadKownWordConfigData(url, version));
    }

    /// <summary>
    /// Stops coroutines first so no loader opens a new bundle, then unloads whatever is still open;
    /// Unload(false) keeps assets already taken out of the bundles, so spawned objects and pooled
    /// clips stay valid.
    /// </summary>
    public void StopLoad()
    {
        StopAllCoroutines();
        for (int i = 0; i < wwwArray.Length; i++)
        {
            if (wwwArray[i] != null && wwwArray[i].assetBundle != null)
            {
                wwwArray[i].assetBundle.Unload(false);
            }
        }
    }

    /// <summary>
    /// One slot per loader, so StopLoad and ShowError can reach every open bundle: 0 config chains,
    /// 1 animator controllers (shared by four concurrent coroutines, so it holds whichever request
    /// was made last), 2 active objects, 3 audio, 4 textures, 5 other resources, 6 other
    /// controllers, 9 lightmaps and static objects. Slots 7 and 8 are not assigned here.
    /// </summary>
    private WWW[] wwwArray = new WWW[10];

    private IEnumerator LoadKownWordConfigData(string url, int version)
    {
        
        print("url: " + url);
        isLoadRes = true;
        url = urlPrefix + url;

        wwwArray[0] = WWW.LoadFromCacheOrDownload(url, version);
        yield return wwwArray[0];
        string resConfigUrl = string.Empty;
        int resConfigVersion = 0;
        // ShowError returns true on success; on failure it has already stopped every coroutine, so
        // this one ends at its next yield.
        if (ShowError(wwwArray[0], url))
        {
            TextAsset courseConfig = wwwArray[0].assetBundle.mainAsset as TextAsset;
            print("KownWordCourseConfig: " + courseConfig.text);
            JsonData courseConfigJson = JsonMapper.ToObject(courseConfig.text);
            // Expects {"course":{"resConfigUrl":string,"resConfigVersion":int}}; the LitJson
            // indexer throws on a missing key and the explicit casts throw when the value has
            // another type.
            resConfigUrl = (string)courseConfigJson["course"]["resConfigUrl"];
            resConfigVersion = (int)courseConfigJson["course"]["resConfigVersion"];
            print("resConfigUrl: " + resConfigUrl);
            print("resConfigVersion: " + resConfigVersion);
            // Unload(false) releases the bundle once its text has been read; the TextAsset itself
            // stays usable.
            wwwArray[0].assetBundle.Unload(false);
        }


        resConfigUrl = urlPrefix + resConfigUrl;
        wwwArray[0] = WWW.LoadFromCacheOrDownload(resConfigUrl, resConfigVersion);
        yield return wwwArray[0];
        if (ShowError(wwwArray[0], resConfigUrl))
        {
            TextAsset resConfig = wwwArray[0].assetBundle.mainAsset as TextAsset;
        }
        // A failed request has no bundle, hence the check before unloading.
        if (wwwArray[0].assetBundle) wwwArray[0].assetBundle.Unload(false);
    }

    /// <summary>
    /// Three requests run one after another through slot 0: the course config, which names the
    /// other two at its top level, then the logic bundle, then the resource config that feeds
    /// DownloadCourseRes.
    /// </summary>
    private IEnumerator LoadCourseConfigData(string url,int version)
    {
        isLoadRes = true;
        url = urlPrefix + url;

        wwwArray[0] = WWW.LoadFromCacheOrDownload(url, version);
        yield return wwwArray[0];
        string logicUrl = string.Empty;
        int logicVersion = 0;
        string logicConfigUrl = string.Empty;
        int logicConfigVersion = 0;
        if (ShowError(wwwArray[0], url))
        {
            TextAsset courseConfig = wwwArray[0].assetBundle.mainAsset as TextAsset;
            JsonData courseConfigJson = JsonMapper.ToObject(courseConfig.text);
            logicUrl = (string)courseConfigJson["logicUrl"];
            logicVersion = (int)courseConfigJson["logicVersion"];
            logicConfigUrl = (string)courseConfigJson["resConfigUrl"];
            logicConfigVersion = (int)courseConfigJson["resConfigVersion"];

            wwwArray[0].assetBundle.Unload(false);
        }


        logicUrl = urlPrefix + logicUrl;
        wwwArray[0] = WWW.LoadFromCacheOrDownload(logicUrl, logicVersion);
        yield return wwwArray[0];
        // Nothing is read from the logic bundle here; the request only brings it through the cache
        // under logicVersion.
        if (ShowError(wwwArray[0], logicUrl))
        {
        }
        if (wwwArray[0].assetBundle) wwwArray[0].assetBundle.Unload(false);

        logicConfigUrl = urlPrefix + logicConfigUrl;
        wwwArray[0] = WWW.LoadFromCacheOrDownload(logicConfigUrl, logicConfigVersion);
        yield return wwwArray[0];
        if (ShowError(wwwArray[0], logicConfigUrl))
        {
            TextAsset courseResConfig = wwwArray[0].assetBundle.mainAsset as TextAsset;
            // Passing false makes DownloadCourseRes request every listed bundle without keeping
            // the assets and turns on progress messages.
            DownloadCourseRes(JsonMapper.ToObject(courseResConfig.text), false);
        }
        if (wwwArray[0].assetBundle) wwwArray[0].assetBundle.Unload(false);
    }




    private IEnumerator LoadCourseConfig(string url, int version)
    {
        url = "http://192.168.1.250:90/ANDROID/" + url;
        WWW www = WWW.LoadFromCacheOrDownload(url, version);
        yield return www;
        TextAsset temp = www.assetBundle.mainAsset as TextAsset;
        print("CourseConfig: " + temp.text);

        ParseCourseConfig(temp.text);

        www.assetBundle.Unload(false);
        www = null;
    }

    private void ParseCourseConfig(string data)
    {
        json = JsonMapper.ToObject(data);
        JsonData temp = json["courae"];
        string logicUrl = (string)temp["logicUrl"];
        int logicVersion = (int)temp["logicVersion"];
        string logicConfigUrl = (string)temp["logicConfigUrl"];
        int logicConfigVersion = (int)temp["logicVersion"];
        StartCoroutine(LoadMainLogic(logicUrl, logicVersion));
        StartCoroutine(LoadLogicConfig(logicConfigUrl, logicConfigVersion));
    }

    private IEnumerator LoadLogicConfig(string url, int version)
    {
        url = "http://192.168.1.250:90/ANDROID/" + url;
        WWW www = WWW.LoadFromCacheOrDownload(url, version);
        yield return www;
        TextAsset courseResConfig = www.assetBundle.mainAsset as TextAsset;
        print("logicConfigUrl: " + courseResConfig.text);
        DownloadCourseRes(JsonMapper.ToObject(courseResConfig.text), false);
        www.assetBundle.Unload(false);

        www = null;
        CheckCourse();
    }

    private IEnumerator LoadMainLogic(string url, int version)
    {
        url = "http://192.168.1.250:90/ANDROID/" + url;
        WWW www = WWW.LoadFromCacheOrDownload(url, version);
        yield return www;
        GameObject temp = www.assetBundle.mainAsset as GameObject;
        print("LoadMainLogic: " + temp.name);

        www.assetBundle.Unload(false);
        www = null;

        CheckCourse();
    }

    private bool[] isLoadFinish = new bool[8];


    private void CheckCourse()
    {
    }

    private List<string> deleteControllerList = new List<string>();

    /// <summary>
    /// Each of the four coroutines takes one quarter of AnimatorControllerList, so up to four
    /// controller requests are in flight at once.
    /// </summary>
    private void LoadAniController(string jsonData)
    {
        JsonData data = JsonMapper.ToObject(jsonData);
        StartCoroutine(LoadAniControllerIE(0, data, true));
        StartCoroutine(LoadAniControllerIE(1, data, true));
        StartCoroutine(LoadAniControllerIE(2, data, true));
        StartCoroutine(LoadAniControllerIE(3, data, true));
    }

    private IEnumerator LoadAniControllerIE(int pathIndex, JsonData data, bool isDownload = false)
    {
        WWW www = wwwArray[1];
        JsonData aniControllerLists = data["AnimatorControllerList"];
        bool isSGM = (bool)data["isSGM"];
        int activeControllerCount = aniControllerLists.Count;
        // Slice bounds truncate toward zero: with 10 controllers the slices are 0–2, 2–5, 5–7 and
        // 7–10, covering every index once; with 2 controllers slices 0 and 2 are empty and 1 and 3
        // take one each.
        int startIx = (int)((float)activeControllerCount / 4f * pathIndex);
        int endIx = (int)((float)activeControllerCount / 4f * (pathIndex + 1));
        for (int i = startIx; i < endIx; i++)
        {
            JsonData aniControllerList = aniControllerLists[i];
            string controllerName = (string)aniControllerList["controllerName"];
            string URL = (string)aniControllerList["URL"];
            URL = urlPrefix + URL;
            int version = (int)aniControllerList["version"];
            www = wwwArray[1] = WWW.LoadFromCacheOrDownload(URL, version);
            yield return www;
            // Pooled under the manifest's controllerName; when a name is already present the first
            // controller is kept.
            if (ShowError(www, URL) && isDownload)
            {
                RuntimeAnimatorController aniController = www.assetBundle.mainAsset as RuntimeAnimatorController;
                if (!PublicResPool.totalAniControllersDic.ContainsKey(controllerName))
                {
                    PublicResPool.totalAniControllersDic.Add(controllerName, aniController);
                }
            }
            if (www.assetBundle) www.assetBundle.Unload(false);
            // Counted whether or not the controller was pooled, so progress advances even when
            // isDownload is false.
            dwonCompleteCount++;
            aniControllerList = null;

        }
        aniControllerLists = null;
        // Reported once per coroutine after its whole slice, even an empty one, so
        // CheckControllerLoadComplete always sees four reports from one LoadAniController call.
        CheckControllerLoadComplete();
        yield return null;
    }

    /// <summary>
    /// The object loaders wait for this point because they look up controllers in PublicResPool by
    /// name and the lookup throws if a name is absent.
    /// </summary>
    private void CheckControllerLoadComplete()
    {
        controllerCompleteCount++;
        if (controllerCompleteCount == 4)
        {
            StartCoroutine(LoadMainCacheGameObject(json, true));
            StartCoroutine(LoadActiveObjAndAnimator(json, true));
        }
    }

    /// <summary>
    /// Stores the manifest in json, which the second phase reuses, and resets the counter before
    /// any loader runs.
    /// </summary>
    private void ParseLoadJson(string data)
    {
        dwonCompleteCount = 0;
        json = JsonMapper.ToObject(data);

        // Totals sum the list sizes; an SGM manifest also counts ToolBarPrefab and ToolBarIcon
        // entries.
        bool isSGM = (bool)json["isSGM"];
        if (isSGM)
        {
            dwonTotalCount = json["CourseLightmaps"].Count +
                    json["ActiveGameObject"].Count +
                    json["StaticGameObject"].Count + json["OtherRes"].Count + json["OtherAniRes"].Count +
                    json["TexturesList"].Count + json["AudioList"].Count + json["AnimatorControllerList"].Count +
                    json["ToolBarPrefab"].Count + json["ToolBarIcon"].Count;
        }
        else
        {
            dwonTotalCount = json["CourseLightmaps"].Count +
                    json["ActiveGameObject"].Count +
                    json["StaticGameObject"].Count + json["OtherRes"].Count + json["OtherAniRes"].Count +
                    json["TexturesList"].Count + json["AudioList"].Count + json["AnimatorControllerList"].Count;
        }


        // Only these four loaders start here; controllers are launched by Start through
        // LoadAniController, and scene objects follow them.
        if (enableLoad)
        {
            StartCoroutine(LoadAudios(json, true));
            StartCoroutine(LoadTextures(json, true));
            StartCoroutine(LoadOtherRes(json, true));
            StartCoroutine(LoadOtherAniRes(json, true));
        }
    }

    /// <summary>
    /// Colors and numbers are stored as JSON strings and read with float.Parse, which follows the
    /// current culture's decimal separator; colors use r, g, b and a members.
    /// </summary>
    private void RenderSetting(JsonData renderData)
    {
        RenderSettings.fog = (bool)renderData["enableFog"];
        RenderSettings.fogColor = new Color(
                float.Parse((string)renderData["fogColor"]["r"]),
                float.Parse((string)renderData["fogColor"]["g"]),
                float.Parse((string)renderData["fogColor"]["b"]),
                float.Parse((string)renderData["fogColor"]["a"]));
        RenderSettings.ambientLight = new Color(
                float.Parse((string)renderData["ambientLight"]["r"]),
                float.Parse((string)renderData["ambientLight"]["g"]),
                float.Parse((string)renderData["ambientLight"]["b"]),
                float.Parse((string)renderData["ambientLight"]["a"]));
        RenderSettings.fogDensity = float.Parse((string)renderData["fogDensity"]);
        RenderSettings.fogStartDistance = float.Parse((string)renderData["fogStart"]);
        RenderSettings.fogEndDistance = float.Parse((string)renderData["fogEnd"]);
        RenderSettings.flareStrength = float.Parse((string)renderData["flareStrength"]);
        RenderSettings.haloStrength = float.Parse((string)renderData["haloStrength"]);
        RenderSettings.flareFadeSpeed = float.Parse((string)renderData["flareFadeSpeed"]);
    }

    /// <summary>
    /// With isDown false every bundle is still requested, so it lands in the cache, but assets are
    /// not pooled and progress messages are sent. When the cache is not ready it returns before
    /// touching any counter.
    /// </summary>
    public void DownloadCourseRes(JsonData data, bool isDown)
    {
        if (!Caching.ready)
        {
            Debug.LogError("缓存未就绪");
            return;
        }
        dwonCompleteCount = 0;
        // The total covers only the three lists started here.
        dwonTotalCount = data["AudioList"].Count + data["TexturesList"].Count + data["OtherRes"].Count;
        isLoadMode = !isDown;

        StartCoroutine(LoadAudios(data, isDown));
        StartCoroutine(LoadTextures(data, isDown));
        StartCoroutine(LoadOtherRes(data, isDown));
    }

    private void OnGUI()
    {
        // Shows the progress counter at three quarters of the screen width and half its height.
        if (GUI.Button(new Rect(Screen.width * 0.75f, Screen.height * 0.5f, 120, 50), "Load: " + dwonCompleteCount + " / " + dwonTotalCount))
        {

        }
    }

    /// <summary>
    /// Spawns each ActiveGameObject entry under its named parent, then wires animators listed in
    /// AcitveAniControllerList to pooled controllers.
    /// </summary>
    private IEnumerator LoadActiveObjAndAnimator(JsonData data, bool isDownload = false)
    {
        WWW www = wwwArray[2];
        JsonData activeGameObjects = data["ActiveGameObject"];
        int activeGameObjectCount = activeGameObjects.Count;
        for (int i = 0; i < activeGameObjectCount; i++)
        {
            JsonData activeGameObject = activeGameObjects[i];
            string activeGameObjectName = (string)activeGameObject["objName"];
            string URL = (string)activeGameObject["URL"];
            URL = urlPrefix + URL;
            bool active = (bool)activeGameObject["active"];
            int objVersion = (int)activeGameObject["version"];
            string parentName = (string)activeGameObject["parentName"];
            Vector3 pos = new Vector3(float.Parse((string)activeGameObject["pos"]["x"]), float.Parse((string)activeGameObject["pos"]["y"]), float.Parse((string)activeGameObject["pos"]["z"]));
            Vector3 rot = new Vector3(float.Parse((string)activeGameObject["rot"]["x"]), float.Parse((string)activeGameObject["rot"]["y"]), float.Parse((string)activeGameObject["rot"]["z"]));
            Vector3 scale = new Vector3(float.Parse((string)activeGameObject["scale"]["x"]), float.Parse((string)activeGameObject["scale"]["y"]), float.Parse((string)activeGameObject["scale"]["z"]));

            // A missing or non-boolean isBake makes the indexer or cast throw; the empty catch
            // leaves it false, so the object is treated as not baked.
            bool isBake = false;
            try
            {
                isBake = (bool)activeGameObject["isBake"];
            }
            catch
            {
            }

            www = wwwArray[2] = WWW.LoadFromCacheOrDownload(URL, objVersion);
            yield return www;
            if (ShowError(www, URL) && isDownload)
            {
                GameObject temp = www.assetBundle.mainAsset as GameObject;
                GameObject tempObj = Instantiate(temp) as GameObject;
                tempObj.name = activeGameObjectName;
                tempObj.SetActive(active);
                // FindChild searches by path from the root and returns null when nothing matches,
                // which then throws here; local values are set after parenting so they are
                // relative to that parent.
                tempObj.transform.parent = gameObject.transform.root.FindChild(parentName).transform;
                tempObj.transform.localPosition = pos;
                tempObj.transform.localEulerAngles = rot;
                tempObj.transform.localScale = scale;
                // Baked objects must also carry LMIndex, an index into LightmapSettings.lightmaps,
                // and LMTilingOffset, whose x, y, z and w become the renderer's lightmap scale and
                // offset.
                if (isBake)
                {
                    int lmIndex = (int)activeGameObject["LMIndex"];
                    Vector4 lmTilingOffset = new Vector4(float.Parse((string)activeGameObject["LMTilingOffset"]["x"]), float.Parse((string)activeGameObject["LMTilingOffset"]["y"]), float.Parse((string)activeGameObject["LMTilingOffset"]["z"]), float.Parse((string)activeGameObject["LMTilingOffset"]["w"]));
                    tempObj.GetComponent<Renderer>().lightmapIndex = lmIndex;
                    tempObj.GetComponent<Renderer>().lightmapScaleOffset = lmTilingOffset;
                }
                dwonCompleteCount++;
                www.assetBundle.Unload(false);
            }
            else
            {
                // Failed or skipped entries still advance the counter so the total can be reached.
                dwonCompleteCount++;
                if (www.assetBundle)
                {
                    www.assetBundle.Unload(false);
                }
            }
            activeGameObject = null;
        }
        activeGameObjects = null;

        JsonData activeAniControllers = data["AcitveAniControllerList"];

        int activeControllerCount = activeAniControllers.Count;
        for (int i = 0; i < activeControllerCount; i++)
        {
            JsonData roleAnimator = activeAniControllers[i];
            string aniControllerName = (string)roleAnimator["controllerName"];
            string tarPath = (string)roleAnimator["targetObjPath"];
            // The indexer throws when the controller is not pooled; phase one has finished before
            // this coroutine starts, so controllers from AnimatorControllerList are present unless
            // a name was already taken.
            gameObject.transform.root.FindChild(tarPath).GetComponent<Animator>().runtimeAnimatorController =
                PublicResPool.totalAniControllersDic[aniControllerName] as RuntimeAnimatorController;

            // The same name may be queued more than once; removal in CalcIfAllLoadComplete checks
            // for presence first.
            deleteControllerList.Add(aniControllerName);
        }


        isLoadFinish[0] = true;
        CalcIfAllLoadComplete();
    }

    /// <summary>
    /// Only non-SGM manifests pool clips, keyed by objName; in SGM mode the clip is loaded but not
    /// stored.
    /// </summary>
    private IEnumerator LoadAudios(JsonData data, bool isDownload = false)
    {
        WWW www = wwwArray[3];
        JsonData audioLists = data["AudioList"];
        bool isSGM = (bool)data["isSGM"];
        int audioListCount = audioLists.Count;
        for (int i = 0; i < audioListCount; i++)
        {
            JsonData audioList = audioLists[i];
            string objName = (string)audioList["objName"];
            string URL = (string)audioList["URL"];
            URL = urlPrefix + URL;
            int version = (int)audioList["version"];
            www = wwwArray[3] = WWW.LoadFromCacheOrDownload(URL, version);
            yield return www;

            if (ShowError(www, URL) && isDownload)
            {
                AudioClip audioClip = www.assetBundle.mainAsset as AudioClip;
                if (isSGM)
                {
                }
                else
                {
                    if (!PublicResPool.totalSoundsDic.ContainsKey(objName))
                    {
                        PublicResPool.totalSoundsDic.Add(objName, audioClip);
                    }
                }
            }
            dwonCompleteCount++;
            if (www.assetBundle) www.assetBundle.Unload(false);
            audioList = null;
        }
        www = null;
        audioLists = null;

        // Flag slots: 0 active objects, 1 audio, 2 textures, 3 other resources, 4 other
        // controllers, 7 lightmaps and static objects.
        isLoadFinish[1] = true;
        CalcIfAllLoadComplete();
    }

    private IEnumerator LoadTextures(JsonData data, bool isDownload = false)
    {
        WWW www = wwwArray[4];
        JsonData texturesLists = data["TexturesList"];
        bool isSGM = (bool)data["isSGM"];
        int texturesListCount = texturesLists.Count;
        for (int i = 0; i < texturesListCount; i++)
        {
            JsonData texturesList = texturesLists[i];
            string objName = (string)texturesList["objName"];
            string URL = (string)texturesList["URL"];
            URL = urlPrefix + URL;
            int version = (int)texturesList["version"];
            www = wwwArray[4] = WWW.LoadFromCacheOrDownload(URL, version);
            yield return www;

            // Textures follow the audio rule: pooled by objName only for non-SGM manifests, first
            // entry kept on duplicates.
            if (ShowError(www, URL) && isDownload)
            {
                Texture2D texture2D = www.assetBundle.mainAsset as Texture2D;
                if (isSGM)
                {
                }
                else
                {
                    if (!PublicResPool.totalTexture2DsDic.ContainsKey(objName))
                    {
                        PublicResPool.totalTexture2DsDic.Add(objName, texture2D);
                    }
                }

            }
            if (www.assetBundle) www.assetBundle.Unload(false);
            dwonCompleteCount++;
            texturesList = null;
        }
        www = null;
        texturesLists = null;

        isLoadFinish[2] = true;
        CalcIfAllLoadComplete();
    }


    /// <summary>
    /// Each asset of any type is handed with its whole manifest entry to ParseOtherRes, which
    /// leaves its handling to receivers.
    /// </summary>
    private IEnumerator LoadOtherRes(JsonData data, bool isDownload = false)
    {
        WWW www = wwwArray[5];
        JsonData otherRess = data["OtherRes"];
        int otherResCount = otherRess.Count;
        for (int i = 0; i < otherResCount; i++)
        {
            JsonData otherRes = otherRess[i];
            string objName = (string)otherRes["objName"];
            string URL = (string)otherRes["URL"];
            URL = urlPrefix + URL;
            int version = (int)otherRes["version"];
            www = wwwArray[5] = WWW.LoadFromCacheOrDownload(URL, version);
            yield return www;

            if (ShowError(www, URL) && isDownload)
            {
                UnityEngine.Object temp = www.assetBundle.mainAsset;
                ParseOtherRes(temp, otherRes);
            }

            dwonCompleteCount++;
            if (www.assetBundle) www.assetBundle.Unload(false);
            otherRes = null;
        }
        otherRess = null;

        isLoadFinish[3] = true;
        CalcIfAllLoadComplete();
    }

    /// <summary>
    /// objName is read from controllerName, but pooling in ParseOtherAniControllerRes uses the
    /// controller asset's own name.
    /// </summary>
    private IEnumerator LoadOtherAniRes(JsonData data, bool isDownload = false)
    {
        WWW www = wwwArray[6];
        JsonData otherRess = data["OtherAniRes"];
        int otherResCount = otherRess.Count;
        for (int i = 0; i < otherResCount; i++)
        {
            JsonData otherRes = otherRess[i];
            string objName = (string)otherRes["controllerName"];
            string URL = (string)otherRes["URL"];
            URL = urlPrefix + URL;
            int version = (int)otherRes["version"];
            www = wwwArray[6] = WWW.LoadFromCacheOrDownload(URL, version);
            yield return www;

            if (ShowError(www, URL) && isDownload)
            {
                RuntimeAnimatorController temp = www.assetBundle.mainAsset as RuntimeAnimatorController;
                ParseOtherAniControllerRes(temp);
                print("obj :" + temp.name);
            }

            dwonCompleteCount++;
            if (www.assetBundle) www.assetBundle.Unload(false);
            otherRes = null;
        }
        otherRess = null;

        isLoadFinish[4] = true;
        CalcIfAllLoadComplete();
    }

    /// <summary>
    /// Steps run in order: render settings, lightmaps, static objects, static animator wiring, then
    /// OtherData, and only then flag 7 is set.
    /// </summary>
    private IEnumerator LoadMainCacheGameObject(JsonData data, bool isDownload = false)
    {
        WWW www = wwwArray[9];
        bool isSGM = (bool)data["isSGM"];
        bool enabledRenderSetting = (bool)data["RenderSettings"]["enabled"];
        if (enabledRenderSetting)
        {
            RenderSetting(data["RenderSettings"]);
        }
        JsonData lightmaps = data["CourseLightmaps"];
        int lightmapCount = lightmaps.Count;
        // Filled by the index parsed from each near lightmap's name, not by loop order, so the
        // manifest may list lightmaps in any order.
        LightmapData[] DatasTemp = new LightmapData[lightmapCount];

        for (int i = 0; i < lightmapCount; i++)
        {
            JsonData lightmap = lightmaps[i];
            LightmapData temp = new LightmapData();
            string lightmapNameFar = (string)lightmap["LightmapNameFar"];
            string URLFar = (string)lightmap["URL_Far"];
            URLFar = urlPrefix + URLFar;
            // Far and near maps share the entry's single "version" value.
            int lightmapVersionFar = (int)lightmap["version"];
            string lightmapNameNear = (string)lightmap["LightmapNameNear"];
            string URLNear = (string)lightmap["URL_Near"];
            URLNear = urlPrefix + URLNear;
            int lightmapVersionNear = (int)lightmap["version"];

            // When not downloading and the bundle is already cached, one extra frame passes before
            // the same request is made.
            if (Caching.IsVersionCached(URLFar, lightmapVersionFar) && !isDownload)
            {
                yield return null;
            }

            www = wwwArray[9] = WWW.LoadFromCacheOrDownload(URLFar, lightmapVersionFar);
            yield return www;

            if (ShowError(www, URLFar) && isDownload)
            {
                Debug.Log("加载光照贴图1");
                temp.lightmapFar = www.assetBundle.mainAsset as Texture2D;
            }
            if (www.assetBundle) www.assetBundle.Unload(false);
            if (Caching.IsVersionCached(URLNear, lightmapVersionNear) && !isDownload)
            {
                yield return null;
            }

            www = wwwArray[9] = WWW.LoadFromCacheOrDownload(URLNear, lightmapVersionNear);
            yield return www;

            if (ShowError(www, URLNear) && isDownload)
            {
                Debug.Log("加载光照贴图2");
                temp.lightmapNear = www.assetBundle.mainAsset as Texture2D;
            }

            // The index is the text between the first '-' and the following '_': a name
            // "Map-2_near" gives 2. It must lie in 0..lightmapCount-1 or the assignment below
            // throws.
            int lmIndex = int.Parse(lightmapNameNear.Split('-')[1].Split('_')[0]);
            DatasTemp[lmIndex] = temp;//跳转关卡时，光照顺序不会丢掉。

            temp = null;
            if (www.assetBundle) www.assetBundle.Unload(false);
            dwonCompleteCount++;
        }
        // Installed only when downloading, because otherwise the entries hold no textures.
        if (isDownload)
        {
            LightmapSettings.lightmaps = DatasTemp;
        }
        DatasTemp = null;
        lightmaps = null;

        JsonData staticGameObjects = data["StaticGameObject"];
        int staticGameObjectCount = staticGameObjects.Count;
        for (int i = 0; i < staticGameObjectCount; i++)
        {
            JsonData staticGameObject = staticGameObjects[i];
            string staticGameObjectName = (string)staticGameObject["objName"];
            string URL = (string)staticGameObject["URL"];
            URL = urlPrefix + URL;
            int objVersion = (int)staticGameObject["version"];
            string parentName = (string)staticGameObject["parentName"];
            Vector3 pos = new Vector3(float.Parse((string)staticGameObject["pos"]["x"]), float.Parse((string)staticGameObject["pos"]["y"]), float.Parse((string)staticGameObject["pos"]["z"]));
            Vector3 rot = new Vector3(float.Parse((string)staticGameObject["rot"]["x"]), float.Parse((string)staticGameObject["rot"]["y"]), float.Parse((string)staticGameObject["rot"]["z"]));
            Vector3 scale = new Vector3(float.Parse((string)staticGameObject["scale"]["x"]), float.Parse((string)staticGameObject["scale"]["y"]), float.Parse((string)staticGameObject["scale"]["z"]));

            bool isBake = false;
            try
            {
                isBake = (bool)staticGameObject["isBake"];
            }
            catch
            {
                Debug.Log("****");
            }

            www = wwwArray[9] = WWW.LoadFromCacheOrDownload(URL, objVersion);
            yield return www;
            if (ShowError(www, URL) && isDownload)
            {
                GameObject temp = www.assetBundle.mainAsset as GameObject;
                GameObject tempObj = Instantiate(temp) as GameObject;
                tempObj.name = staticGameObjectName;

                Debug.Log(parentName);
                tempObj.transform.parent = gameObject.transform.root.FindChild(parentName).transform;
                tempObj.transform.localPosition = pos;
                tempObj.transform.localEulerAngles = rot;
                tempObj.transform.localScale = scale;
                if (isBake)
                {
                    int lmIndex = (int)staticGameObject["LMIndex"];
                    Vector4 lmTilingOffset = new Vector4(float.Parse((string)staticGameObject["LMTilingOffset"]["x"]), float.Parse((string)staticGameObject["LMTilingOffset"]["y"]), float.Parse((string)staticGameObject["LMTilingOffset"]["z"]), float.Parse((string)staticGameObject["LMTilingOffset"]["w"]));
                    tempObj.GetComponent<Renderer>().lightmapIndex = lmIndex;
                    tempObj.GetComponent<Renderer>().lightmapScaleOffset = lmTilingOffset;
                }

                www.assetBundle.Unload(false);
            }
            else
            {
                if (www.assetBundle)
                {
                    www.assetBundle.Unload(false);
                }
            }
            // Counted on both branches, like the active-object loader.
            dwonCompleteCount++;
            staticGameObject = null;
        }
        staticGameObjects = null;

        JsonData staticAniControllers = data["StaticAniControllerList"];

        int activeControllerCount = staticAniControllers.Count;
        for (int i = 0; i < activeControllerCount; i++)
        {
            JsonData roleAnimator = staticAniControllers[i];
            string aniControllerName = (string)roleAnimator["controllerName"];
            string tarPath = (string)roleAnimator["targetObjPath"];
            Debug.Log(tarPath);
            gameObject.transform.root.FindChild(tarPath).GetComponent<Animator>().runtimeAnimatorController =
                PublicResPool.totalAniControllersDic[aniControllerName] as RuntimeAnimatorController;

            // As with active objects, the name is recorded so that the controller is removed only
            // after the whole load completes; several objects may share it.
            deleteControllerList.Add(aniControllerName);
        }

        JsonData OtherData = data["OtherData"];
        // OtherData is forwarded only after the scene objects exist, so receivers can reach them.
        ParseOtherData(OtherData);
        OtherData = null;

        isLoadFinish[7] = true;
        CalcIfAllLoadComplete();
    }

    /// <summary>
    /// 计算是否所有数据、对象全部加载完成
    /// </summary>
    private void CalcIfAllLoadComplete()
    {
        Debug.Log("CheckLoading");
        //                                              5、6已经加载结束标识，数据实际为空
        for (int i = 0; i < isLoadFinish.Length; i++)
        {
            if (i != 5 && i != 6)
            {
                if (isLoadFinish[i] == false)
                {
                    return;
                }
            }
        }
        // Controllers assigned to active and static objects stay in the pool until everything has
        // loaded, then are removed here.
        for (int i = 0, count = deleteControllerList.Count; i < count; i++)
        {
            string controllerName = deleteControllerList[i];
            if (PublicResPool.totalAniControllersDic.ContainsKey(controllerName))
            {
                PublicResPool.totalAniControllersDic.Remove(controllerName);
            }
        }
        Debug.Log("LoadComplete!!!!!");

        // SendMessage on this GameObject also reaches this component's OnLoadComplete, which
        // resets isLoadRes and isLoadMode.
        gameObject.SendMessage("OnLoadComplete", string.Empty, SendMessageOptions.DontRequireReceiver);


    }

    /// <summary>
    /// Returns true when the request succeeded, false after handling a failure.
    /// </summary>
    private bool ShowError(WWW curWww, string url)
    {
        if (curWww.error != null)
        {
            // Unloads bundles in every slot, including those of other loaders still running.
            for (int i = 0; i < wwwArray.Length; i++)
            {
                if (wwwArray[i] != null && wwwArray[i].assetBundle != null)
                {
                    wwwArray[i].assetBundle.Unload(false);
                }
            }
            Debug.LogError("下载失败 :" + url + ":- " + curWww.error);
            isLoadRes = false;
            isLoadMode = false;
            // Stops every loader on this component, the calling one at its next yield, so no
            // further flag is set and OnLoadComplete is not sent.
            StopAllCoroutines();
            SendMessage("LoadResError", curWww.error, SendMessageOptions.DontRequireReceiver);
            return false;
        }

        print("下载成功：" + url);
        // Progress is reported only in the cache-only mode started by DownloadCourseRes with
        // isDown false.
        if (isLoadMode)
        {
            // Sends the loaded fraction, from 0 to 1. For example, 3 of 8 sends 0.375.
            SendMessage("ShowLoadBar", (float)dwonCompleteCount / dwonTotalCount, SendMessageOptions.DontRequireReceiver);
        }
        return true;
    }

    /// <summary>
    /// Reached through the SendMessage in CalcIfAllLoadComplete.
    /// </summary>
    private void OnLoadComplete()
    {
        isLoadRes = false;
        isLoadMode = false;
    }

    /// <summary>
    /// Default forwards the manifest's OtherData to OtherResData receivers on this GameObject;
    /// subclasses can override it.
    /// </summary>
    protected virtual void ParseOtherData(JsonData otherData)
    {
        SendMessage("OtherResData", otherData, SendMessageOptions.DontRequireReceiver);
    }

    protected virtual void ParseOtherRes(UnityEngine.Object otherRes, JsonData _data)
    {
        // SendMessage carries one argument, so the asset goes in [0] and its manifest entry in
        // [1].
        object[] param = new object[2];
        param[0] = otherRes;
        param[1] = _data;
        SendMessage("OtherResValue", param, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Keyed by the controller asset's name; on duplicates the first stays, so the print always
    /// finds an entry.
    /// </summary>
    protected virtual void ParseOtherAniControllerRes(RuntimeAnimatorController aniController)
    {
        if (!PublicResPool.totalAniControllersDic.ContainsKey(aniController.name))
        {
            PublicResPool.totalAniControllersDic.Add(aniController.name, aniController);
        }
        print("AniControllerName:" + PublicResPool.totalAniControllersDic[aniController.name].name);
    }
}

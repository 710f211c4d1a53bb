/*
 * Steps through a beginner guide by showing one child panel at a time, the one whose index equals
 * guideProgress. NextGuideProcess and ChoseCard advance the step. HunterEndGuide hides every
 * panel, resets the progress and loads the scene with build index 2.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 新手引导：子物体依次为每一步的提示面板，第 guideProgress 个显示
/// </summary>
public class NewGuide : MonoBehaviour
{
    public static NewGuide Instance;
    public bool isGuide;
    public int guideProgress;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // isGuide must be set before Start; otherwise no panel is switched on here.
        if (isGuide)
        {
            ShowGuidePanel();
        }
    }

    /// <summary>
    /// 下一步引导
    /// </summary>
    public void NextGuideProcess()
    {
        guideProgress++;
        Debuger.Log("引导步骤  " + guideProgress);
        ShowGuidePanel();
    }

    /// <summary>
    /// 选择卡片后获得对应身份
    /// </summary>
    public void ChoseCard(int _role)
    {
        KillGameRoomUIManager.Instance.SetMySelfIdentity(_role);
        WolfKillMain.Instance.SetRoleBtn(_role);
        NextGuideProcess();
    }

    /// <summary>
    /// 猎人带人后引导结束，回到大厅
    /// </summary>
    public void HunterEndGuide()
    {
        isGuide = false;
        guideProgress = 0;
        foreach (Transform _panel in transform)
        {
            _panel.gameObject.SetActive(false);
        }
        Debuger.Log("新手引导结束");
        SceneManager.LoadScene(2);
    }

    void ShowGuidePanel()
    {
        int _index = 0;
        foreach (Transform _panel in transform)
        {
            // With guideProgress 2, only the third child is on. A progress past the last child
            // hides them all.
            _panel.gameObject.SetActive(_index == guideProgress);
            _index++;
        }
    }
}

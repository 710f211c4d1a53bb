/*
 * Drives the login scene's two panels, the login form and the registration form, both found under
 * Canvas. Enabling the component shows login and hides registration, and disabling it hides login.
 * The buttons wired in Start either swap the two panels or read the input fields and hand them to
 * PostToSevers for login, a verification code or registration. Awake must find both panels before
 * OnEnable uses them, and Unity's call order provides that.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 登录场景界面：登录(Canvas/Login)和注册(Canvas/RegistuiBG)，Token 无效时启用
/// </summary>
public class MainScencesUI : MonoBehaviour
{
    Transform mLogin;
    Transform mRegist;

    void Awake()
    {
        Transform _canvas = GameObject.Find("Canvas").transform;
        mLogin = _canvas.FindChild("Login");
        mRegist = _canvas.FindChild("RegistuiBG");
    }

    void OnEnable()
    {
        mLogin.gameObject.SetActive(true);
        mRegist.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        mLogin.gameObject.SetActive(false);
    }

    void Start()
    {
        //登录
        mLogin.FindChild("LoginBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The fields are read when the button is clicked, so whatever is typed at that moment
            // is sent.
            string _userName = mLogin.FindChild("UserName").GetComponent<InputField>().text;
            string _password = mLogin.FindChild("PassWord").GetComponent<InputField>().text;
            PostToSevers.Instance.LoginGame(_userName, _password);
        });
        //打开注册
        mLogin.FindChild("RegistBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            mLogin.gameObject.SetActive(false);
            mRegist.gameObject.SetActive(true);
        });
        //返回登录
        mRegist.FindChild("ReturnBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            mRegist.gameObject.SetActive(false);
            mLogin.gameObject.SetActive(true);
        });
        //验证码
        mRegist.FindChild("GetCheckNumBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            string _phone = mRegist.FindChild("Phone").GetComponent<InputField>().text;
            PostToSevers.Instance.GetCheckNum(_phone, (string _t) =>
            {
                // 非0的结果 Post 已显示
                string _error = new JSONObject(_t)["error"].ToString();
                // The code itself is passed because MessageCoding turns "0" into its success text.
                if (_error == "0")
                {
                    MessageCoding.Instance.SetErrorTex(_error);
                }
            });
        });
        //注册
        mRegist.FindChild("RegistBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Registration reads the same phone field that the verification code was requested
            // for.
            string _userName = mRegist.FindChild("UserName").GetComponent<InputField>().text;
            string _password = mRegist.FindChild("PassWord").GetComponent<InputField>().text;
            string _phone = mRegist.FindChild("Phone").GetComponent<InputField>().text;
            string _checkNum = mRegist.FindChild("CheckNum").GetComponent<InputField>().text;
            PostToSevers.Instance.Register(_userName, _password, _phone, _checkNum);
        });
    }
}

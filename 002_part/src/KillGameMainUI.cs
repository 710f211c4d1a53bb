/*
 * Drives the lobby screen of a multiplayer social deduction game: it fills the bag, shop, ranking,
 * room list, friend list, friend chat, sign-in and announcement panels from JSON returned by
 * PostToSevers callbacks or SocketIO events. Most panels are built the same way: the old children
 * are destroyed, one prefab is created per entry, each is placed by index on a grid or column, and
 * its container is resized to fit. Item and avatar pictures are read from the shared
 * PublicResPool.totalTexture2DsDic, which LoadGamePicRes fills in the background from Start, so
 * these panels need their keys to be in the pool by the time they are built. Joining a room points
 * the SocketIO component at a logic server URL and enables WolfKillSocket. The static Instance set
 * in Awake gives other code access to this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using System.Runtime.InteropServices;
using SocketIO;
using LitJson;
using System.Collections;
using Completion;

public class KillGameMainUI : MonoBehaviour
{
	//单例
	public static KillGameMainUI Instance;
	static Callback<string> of;

	public RectTransform uiParent;

	public RectTransform mainHeaderTrans;

	// 玩家信息
	public string currentRoom;
	/// <summary>
	/// Filled elsewhere; SetEnterGameInfor reads it, and it stores the loaded avatar in
	/// user.headerTexture, which the chat code then uses for the player's own bubbles.
	/// </summary>
	public UserInforResult userInfor;

	/// <summary>
	/// currentRankingType points to one of these four objects, and SetRankingInfor compares against
	/// them by reference to pick the score label; the hidden attribute keeps them out of the
	/// Inspector.
	/// </summary>
	[HideInInspector]
	public RankingInforResult
		scoreRanking,
		moneyRanking,
		charmingRanking,
		winnerRanking,
		currentRankingType;

	//排行数据
	public Transform scorePar, moneyPar, charmingPar, winnerPar;

	/// <summary>
	/// Container that SetShoresUI builds into; Start sets it to shorePropPar, and other code can
	/// switch it between the shop tabs.
	/// </summary>
	[HideInInspector]
	public Transform
		currentShorePar;

	public Transform
		shorePropPar,
		shoreImagePar,
		shoreCashPar;

	[HideInInspector]
	public Transform currRankingTrans;

	public Transform
		nineRoom,
		tenRoom,
		TwelveRoom,
		FifteenRoom;

	/// <summary>
	/// Room list container that SetRoomInfor clears and refills; Start sets it to TwelveRoom.
	/// </summary>
	[HideInInspector]
	public Transform currRoomLisTrans;

	public GameObject FriendViewContent;

	public Transform FriendsInForPanel;

	public Button[] FriendsBtn;

	/// <summary>
	/// Replaced on each reply handled by GetFirendsList; click handlers capture single entries from
	/// it, not indices.
	/// </summary>
	[HideInInspector]
	public FriendsInforResult
		FriendsInforResult;

	

	public Text annoucementText;

	public Text reportInputLimit;

	public InputField reportInput;

	/// <summary>
	/// Last bag reply. The indices that MorePropsInfor receives for bag items point into its result
	/// list.
	/// </summary>
	public PropConfig BagProps;
	/// <summary>
	/// Last shop reply, replaced by both SetShoresUI and SetCashShore; shop item clicks index into
	/// its goods list.
	/// </summary>
	public PropConfig ShoreProps;

	private string mUpLoadAvaterToken;

  



	/// <summary>
	/// Sets the singleton before any Start runs, so other components can use Instance from their
	/// own Start.
	/// </summary>
	private void Awake() {
		Instance = this;
	}
	/// <summary>
	/// Sets the default shop tab, ranking and room list containers first, because the panel
	/// builders read these fields, then starts preloading pictures.
	/// </summary>
	private void Start()
	{
		currentShorePar = shorePropPar;
		currentRankingType = scoreRanking;

		currRankingTrans = scorePar;
		currRoomLisTrans = TwelveRoom;

		LoadGamePicRes();
		//预加载大厅图片资源

       
		reportInput.onValueChanged.AddListener((a)=>{
			ReportInputLimit();
		});
	}


	//从盒子预加载大厅购买商品列表图片资源
	void LoadGamePicRes(){
		// The three callbacks are identical. Each parses the goods array and starts one download
		// per entry, keyed by the entry's id, so bag and shop items can later find their picture
		// by id.
		Callback<string> loadOther=(var)=>{
			JSONObject jj=new JSONObject(var);
			for(int i=0;i<jj["goods"].list.Count;i++){
				string url=jj["goods"].list[i]["image"].str;
				string name=jj["goods"].list[i]["id"].ToString();
				StartCoroutine(LoadPic(url,name));
			}
		};
		// Requests the goods lists for categories 0, 1 and 2. The replies arrive independently, in
		// any order.
		PostToSevers.Instance.Goodslist(loadOther,0);

		Callback<string> loadItem=(var)=>{
			JSONObject jj=new JSONObject(var);
			for(int i=0;i<jj["goods"].list.Count;i++){
				string url=jj["goods"].list[i]["image"].str;
				string name=jj["goods"].list[i]["id"].ToString();
				StartCoroutine(LoadPic(url,name));
			}
		};
		PostToSevers.Instance.Goodslist(loadItem,1);

		Callback<string> loadCash=(var)=>{
			JSONObject jj=new JSONObject(var);
			for(int i=0;i<jj["goods"].list.Count;i++){
				string url=jj["goods"].list[i]["image"].str;
				string name=jj["goods"].list[i]["id"].ToString();
				StartCoroutine(LoadPic(url,name));
			}
		};
		PostToSevers.Instance.Goodslist(loadCash,2);
	}

	/// <summary>
	/// Downloads one picture and stores it in the shared texture pool under _name; on a failed
	/// download it only logs the error, so later lookups of that key throw KeyNotFoundException.
	/// </summary>
	IEnumerator LoadPic(string _pic,string _name){
		WWW _www = new WWW(_pic);
		yield return _www;
		if(_www.error == null){
			// The first texture stored under a key wins; a later download with the same id is
			// dropped.
			if(!PublicResPool.totalTexture2DsDic.ContainsKey(_name))
			{
				PublicResPool.totalTexture2DsDic.Add(_name,_www.texture);
			}
		}
		else
		{
			Debuger.Log(_www.error);
		}
	}

	/// <summary>
	/// Rebuilds the bag panel from the server reply. Items are split into two tab containers, each
	/// laid out on a two-column grid, and every item opens MorePropsInfor with the panel type and
	/// use action that its id selects.
	/// </summary>
	void ReferBagInfor(string t)
	{
		Debuger.Log(t);
		BagProps = JsonUtility.FromJson<PropConfig>(t);

		RectTransform BagParmtTransform = uiParent.FindChild("HallUI/Content/Player/Content/BagContent/Scroll View/Viewport/Content") as RectTransform;
		Transform propParTransform = BagParmtTransform.FindChild("PropParent");
		Transform imageParTransform = BagParmtTransform.FindChild("ImageParent");

		// Empties both tabs before the rebuild so repeated refreshes do not pile up duplicates.
		foreach(Transform _prop in propParTransform)
		{
            Destroy (_prop.gameObject);
        }
		foreach (Transform _image in imageParTransform) {
			Destroy (_image.gameObject);
		}

		List<PropInfor> propInfors = BagProps.result;
		List<PropInfor> _prop1 = new List<PropInfor> ();
		List<PropInfor> _image1 = new List<PropInfor> ();
		List<PropInfor> _cash = new List<PropInfor> ();

		foreach (PropInfor prop in propInfors) {
			// An id of 1000 or more goes to the decoration (image) tab, any lower id to the item
			// tab; int.Parse throws on a non-numeric id.
			if (int.Parse (prop.id) >= 1000) {
					_image1.Add (prop);
			}
			
			else {
					_prop1.Add (prop);
			}


		}
		for (int i = 0; i < _prop1.Count; i++) {

			GameObject _prefabs = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.BagPrefabs);
			_prefabs.transform.SetParent (propParTransform);
			_prefabs.transform.localScale = Vector3.one;

			// Two columns at x = -225 and 225; rows are 240 apart, with the grid centred on the
			// item count. For 5 items ceil(5/2)=3, so 3*240/2-180 = 180, and rows sit at y = 180,
			// -60 and -300.
			int _colum = i % 2;
			int _row = i / 2;
            _prefabs.transform.localPosition = new Vector3 (-225 + 450 * _colum, Mathf.CeilToInt (_prop1.Count / 2f) * 240 / 2 - 180 - _row * 240);

			_prefabs.transform.FindChild ("Name").GetComponent<Text> ().text = _prop1 [i].name;
			_prefabs.transform.FindChild ("NumTex").GetComponent<Text> ().text = "x" + _prop1 [i].amount;
			RawImage _img = _prefabs.transform.FindChild ("Pic").GetComponent<RawImage> ();
			_img.texture = PublicResPool.totalTexture2DsDic [_prop1 [i].id];

			// Finds the item's position in the full result list, because MorePropsInfor indexes
			// BagProps.result, not the filtered list.
			int k = BagProps.result.FindIndex ((uid => {
				return _prop1 [i].id == uid.id;
			}));
			string _gameType="1";
			Callback<string> _call=null;
			// Ids below 200 other than "1" open the "Common" panel (type "0"), and only ids "3"
			// (rename) and "2" (world speak) get a Use action. All other ids, such as "1" or
			// "150"→no action, or "500", open the "GameUse" panel (type "1"). For example "150"
			// gets Common with no action, and "1" gets GameUse.
			if(int.Parse(_prop1[i].id)<200 & _prop1[i].id!="1")
			{
				_gameType="0";
				if(_prop1[i].id=="3")
				{
					_call=UseReNameCard;
				}
				else if(_prop1[i].id=="2")
				{
					_call=UseWorldSpeak;
				}
				
			}
			// k, _gameType and _call are declared inside the loop body, so each button keeps its
			// own values.
			_prefabs.GetComponent<Button> ().onClick.AddListener (() => {
				MorePropsInfor (BagProps, k,_gameType, _call);
			});
		}

		for (int i = 0; i < _image1.Count; i++) {

			GameObject _prefabs = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.BagPrefabs);
			_prefabs.transform.SetParent (imageParTransform);
			_prefabs.transform.localScale = Vector3.one;
			int _colum = i % 2;
			int _row = i / 2;
            _prefabs.transform.localPosition = new Vector3 (-225 + 450 * _colum, Mathf.CeilToInt (_image1.Count / 2f) * 240 / 2 - 180 - _row * 240);

			_prefabs.transform.FindChild ("Name").GetComponent<Text> ().text = _image1 [i].name;
			_prefabs.transform.FindChild ("NumTex").GetComponent<Text> ().text = "x" + _image1 [i].amount;
			RawImage _img = _prefabs.transform.FindChild ("Pic").GetComponent<RawImage> ();
			_img.texture = PublicResPool.totalTexture2DsDic [_image1 [i].id];

			int k = BagProps.result.FindIndex ((uid => {
				return _image1 [i].id == uid.id;
			}));

			Callback<string> _call = null;
			// Every decoration gets the Common panel with a Use action that equips it through
			// UseDecorate.
			_call=UseDecorate;

			_prefabs.GetComponent<Button> ().onClick.AddListener (() => {
				MorePropsInfor (BagProps, k,"0",_call);
			});
		}

        // Sizes the scroll content only for the item tab: ceil(children/2) rows of 240 plus 180.
        // With 6 children that is 3*240+180 = 900.
        Completion.UIControl.SetRectTransformSize (BagParmtTransform, new Vector2 (BagParmtTransform.rect.width, Mathf.CeilToInt (propParTransform.childCount / 2f) * 240 + 180));
        Completion.UIControl.SetAnchoredPos (propParTransform as RectTransform, new Vector2 (0, 0));


        // The bag always opens on the item tab.
        imageParTransform.gameObject.SetActive (false);
		propParTransform.gameObject.SetActive (true);

	}


	/// <summary>
	/// Mores the props infor.
	/// </summary>
	/// <param name="_props">Properties.</param>
	/// <param name="_index">Index.</param>
	/// <param name="_type">Type.</param>
	private void MorePropsInfor(PropConfig _props, int _index, string _type,Callback<string> _buttonEvent=null)//道具详细信息界面
	{
		// Shows the detail popup for the entry at _index. Type "2" reads ShoreProps-style goods
		// and shows the buy controls; any other type reads result entries and shows the Common
		// ("0") or GameUse button group. The buttons are then rewired for this entry, and the
		// popup object is reused on each call.
		Transform _obj = uiParent.FindChild ("MorePropInfor");
		Transform _inforPar = uiParent.FindChild ("MorePropInfor/PropInfor");
		RawImage _pic = _inforPar.FindChild ("PropImageBG/PropImage").GetComponent<RawImage> ();
		//道具类型
		Transform _button = _inforPar.FindChild ("ButtonType");
		//道具名字
		Text _name = _inforPar.FindChild ("PropName").GetComponent<Text> ();
		//道具描述
		Text _decription = _inforPar.FindChild ("Decription").GetComponent<Text> ();

		// Hides every button group first, so that only the one chosen below is visible.
		foreach (Transform _t in _button) {
			_t.gameObject.SetActive (false);
		}

		if (_type == "2") {
			_name.text = _props.goods [_index].name;
			Transform _buyNum = _button.FindChild ("Shores/BuyNum");
			Button _sub = _buyNum.FindChild ("subtract").GetComponent<Button> ();
			Button _add = _buyNum.FindChild ("add").GetComponent<Button> ();
			Text _num = _buyNum.FindChild ("Text").GetComponent<Text> ();
			// The popup is shared, so the old listeners must be removed, or a click would also
			// change the count of a stale entry.
			_sub.onClick.RemoveAllListeners ();
			_add.onClick.RemoveAllListeners ();
			// Keeps the buy count between 0 and 99; int.Parse throws if the field holds text that
			// is not a number.
			_sub.onClick.AddListener (() => {
				int _n = int.Parse (_buyNum.GetComponent<InputField> ().text);
				if (_n <= 0)
					return;
				_buyNum.GetComponent<InputField> ().text = (_n - 1).ToString ();
			});
			_add.onClick.AddListener (() => {
				int _n = int.Parse (_buyNum.GetComponent<InputField> ().text);
				if (_n >= 99)
					return;
				_buyNum.GetComponent<InputField> ().text = (_n + 1).ToString ();
			});
			_decription.text = _props.goods [_index].description;
			_button.FindChild ("Shores").gameObject.SetActive (true);
			_pic.texture =  PublicResPool.totalTexture2DsDic [_props.goods [_index].id.ToString ()];
		} else {
			_name.text = _props.result [_index].name;
			_decription.text = _props.result [_index].description;
			_pic.texture = PublicResPool.totalTexture2DsDic [_props.result [_index].id.ToString ()];
			if (_type == "0") {
				_button.FindChild ("Common").gameObject.SetActive (true);
			} else {
				_button.FindChild ("GameUse").gameObject.SetActive (true);
			}
		}

		_obj.gameObject.SetActive (true);

		Transform _buttonType = _obj.FindChild ("PropInfor/ButtonType");
		// Clears the previous entry's handlers from all five buttons before adding this entry's
		// handlers.
		_buttonType.FindChild ("Common/Use").GetComponent<Button> ().onClick.RemoveAllListeners ();
		_buttonType.FindChild ("Common/Yes").GetComponent<Button> ().onClick.RemoveAllListeners ();
		_buttonType.FindChild ("GameUse/Yes").GetComponent<Button> ().onClick.RemoveAllListeners ();
		_buttonType.FindChild ("Shores/Yes").GetComponent<Button> ().onClick.RemoveAllListeners ();
		_buttonType.FindChild ("Shores/Buys").GetComponent<Button> ().onClick.RemoveAllListeners ();

		//商店购买道具
		_buttonType.FindChild ("Shores/Buys").GetComponent<Button> ().onClick.AddListener (() => {

			string _buyNum = _buttonType.FindChild ("Shores/BuyNum").GetComponent<InputField> ().text;

			// An empty count field sends no request.
			if (!string.IsNullOrEmpty (_buyNum)) {
				Callback<string> _call = (_t) => {
					Debuger.Log (_t);
                    JSONObject jsonObject = new JSONObject(_t);
                    // The reply's numeric error field is formatted as text. Only "0" counts as
                    // success; that code is passed on to the message display and the bag is
                    // reloaded from the server.
                    string _error = jsonObject["error"].n.ToString();
                    if (_error == "0")
                    {
						MessageCoding.Instance.SetErrorTex ((_error));

						// true skips GetBagInfor's cached view and forces a new request, so the
						// new amounts are shown.
						GetBagInfor (true);
					} 
				};


				if(int.Parse(_props.goods [_index].id)>2000)//购买钻石
				{
				
					// Goods ids above 2000 replace the default handler. The reply's transid is
					// handed to the payment SDK, and any exception from that call is logged and
					// swallowed, so the bag is not refreshed on this path.
					_call=(_t)=>{
						JSONObject _jd=new JSONObject(_t);
						try {
							PayInWolfKill.Instance.SendPayInforToSDK(_jd["transid"].str,1);
						}
						catch(Exception e)
						{
							Debuger.Log(e);
						}
					};
				}
                Debuger.Log(_props.goods[_index].id);
				// Sends the goods id, a fixed "1" and the typed count as strings.
				PostToSevers.Instance.GoodsBuy (_call, _props.goods [_index].id, "1", _buyNum);
			}
		});
		// Use is wired only when an action was passed; it gets the result entry's id, so it
		// applies to bag entries, not shop goods.
		if (_buttonEvent != null) {
			_buttonType.FindChild ("Common/Use").GetComponent<Button> ().onClick.AddListener (() => {
				_buttonEvent(_props.result[_index].id);
			});
		}
		_buttonType.FindChild ("Common/Yes").GetComponent<Button> ().onClick.AddListener (() => {
			_obj.gameObject.SetActive (false);
		});
		_buttonType.FindChild ("GameUse/Yes").GetComponent<Button> ().onClick.AddListener (() => {
			_obj.gameObject.SetActive (false);
		});
		_buttonType.FindChild ("Shores/Yes").GetComponent<Button> ().onClick.AddListener (() => {
			_obj.gameObject.SetActive (false);
		});
	}
	//使用改名卡事件

	public void UseReNameCard(string _id)
	{
		// Finds the rename dialog by name under uiParent. It is created once and its buttons are
		// wired only then; later calls just show it again. _id is not used.
		Transform _trans = uiParent.FindChild ("ChangeNamePrefabs");

		if (_trans == null) {

			_trans = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.ChangleNameObj).transform;
			_trans.name = "ChangeNamePrefabs";
			_trans.SetParent (uiParent);
			_trans.localPosition = Vector3.zero;
			_trans.localScale = Vector3.one;
			_trans.gameObject.SetActive (true);

			Button _no = _trans.FindChild ("ButtonPar/No").GetComponent<Button> ();
			Button _yes = _trans.FindChild ("ButtonPar/Yes").GetComponent<Button> ();
			_no.onClick.AddListener (() => {
				_trans.gameObject.SetActive (false);
			});
			// Sends whatever name was typed, without checking it, and closes the dialog.
			_yes.onClick.AddListener (() => {
				string _name = _trans.FindChild ("InputField").GetComponent<InputField> ().text;
				PostToSevers.Instance.Rename(_name);
				_trans.gameObject.SetActive (false);
			});
		} else {
			_trans.gameObject.SetActive (true);
		}
	}
	//装扮
	public void UseDecorate(string _id)
	{
		// Asks the server to equip the item. On reply, user info is requested again so the shown
		// outfit updates, and error code "0" is passed to the message display.
		Callback<string> callback=(t)=>{
			string _token = PlayerPrefs.GetString ("token");
			// Uses the part of the stored token before its first underscore as the user key; a
			// token without '_' is used whole.
			PostToSevers.Instance.GetUserInfor (_token.Split('_')[0]);
			
            JSONObject jsonObject = new JSONObject(t);
            string _error = jsonObject["error"].n.ToString();
            if (_error == "0")
            {
                MessageCoding.Instance.SetErrorTex((_error));
            }
		};
		PostToSevers.Instance.UseDecorate (_id, callback);
	}

	//世界喇叭
	public void UseWorldSpeak(string _id)
	{
		// Same one-time creation and reuse as UseReNameCard, but Yes sends the typed text through
		// WorldSpeak.
		Transform _trans = uiParent.FindChild ("UseWorldSpeakPrefabs");

		if (_trans == null) {

			_trans = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.WorldSpeakObj).transform;
			_trans.name = "UseWorldSpeakPrefabs";
			_trans.SetParent (uiParent);
			_trans.localPosition = Vector3.zero;
			_trans.localScale = Vector3.one;
			_trans.gameObject.SetActive (true);

			Button _no = _trans.FindChild ("ButtonPar/No").GetComponent<Button> ();
			Button _yes = _trans.FindChild ("ButtonPar/Yes").GetComponent<Button> ();
			_no.onClick.AddListener (() => {
				_trans.gameObject.SetActive (false);
			});
			_yes.onClick.AddListener (() => {
				string _name = _trans.FindChild ("InputField").GetComponent<InputField> ().text;
				PostToSevers.Instance.WorldSpeak(_name);
				_trans.gameObject.SetActive (false);
			});
		} else {
			_trans.gameObject.SetActive (true);
		}


	}

	/// <summary>
	/// Sets the shores ui.
	/// </summary>
	/// <param name="str">String.</param>
	public void  SetShoresUI(string str)
	{
		// Builds the current shop tab from JSON. The container is also resized, content is
		// anchored at x = -300, and each entry opens MorePropsInfor with type "2".
		Transform _shorePar=null;


		// ShoreProps is replaced even when the tab is not rebuilt, so entry clicks index into the
		// latest reply.
		ShoreProps = JsonUtility.FromJson<PropConfig> (str);
		//正常商店
		_shorePar = currentShorePar;
		//屏幕纠正
		RectTransform _bgTrans = _shorePar.parent as RectTransform;

		// A filled tab is only resized and re-anchored; the items are built once and kept.
		if (_shorePar.childCount != 0) {

			Completion.UIControl.SetRectTransformSize (_bgTrans, new Vector2 (998, Mathf.CeilToInt ((_shorePar.childCount / 2f)) * 255 + 310));
			Completion.UIControl.SetAnchoredPos (_shorePar as RectTransform, new Vector2 (-300, 0));
			return;
		}

		List<GoodsPropInfor> _goodsPropInfors = ShoreProps.goods;

		// Height is ceil(n/2) rows of 255 plus 310 at a fixed width of 998; 4 goods give 2*255+310
		// = 820.
		Completion.UIControl.SetRectTransformSize (_bgTrans, new Vector2 (998, Mathf.CeilToInt (_goodsPropInfors.Count / 2f) * 255 + 310));
		Completion.UIControl.SetAnchoredPos (_shorePar as RectTransform, new Vector2 (-300, 0));

        
		for (int i = 0; i < _goodsPropInfors.Count; i++) {
			GameObject _shore = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.ShorePropPrefabs);
			_shore.transform.FindChild ("Name").GetComponent<Text>().text = _goodsPropInfors [i].name;
			RawImage _pic = _shore.transform.FindChild ("Pic").GetComponent<RawImage>();
			Texture2D _img = _goodsPropInfors [i].Image;
			_shore.transform.FindChild ("NumTex").GetComponent<Text>().text = _goodsPropInfors [i].point;

			_shore.transform.SetParent (_shorePar);
			_shore.transform.localScale = Vector3.one;

			int _colum=i % 2;
			int _row=i / 2;

			// Columns at x = 80 and 515; rows start at height/2-310. With a height of 820, row 0
			// is at y = 100 and row 1 at -155.
			_shore.transform.localPosition =new Vector3( 80f +435 *  _colum, _bgTrans.rect.height / 2f - 310f - _row * 255);
			_pic.texture =  PublicResPool.totalTexture2DsDic [_goodsPropInfors [i].id.ToString ()];

			// Copies i so each click handler keeps its own index, not the final loop value.
			int _index = i;
			_shore.GetComponent<Button>().onClick.AddListener(() => {
				MorePropsInfor(ShoreProps,_index,"2");
			});
		}

	}
	/// <summary>
	/// Sets the cash shore.
	/// </summary>
	/// <param name="str">String.</param>
	public void  SetCashShore(string str)
	{
		// Same build-once logic and grid as SetShoresUI, but always targets the fixed cash shop
		// container instead of currentShorePar.
		Transform _shorePar=null;

		ShoreProps = JsonUtility.FromJson<PropConfig> (str);
		//现金商店
		_shorePar = uiParent.FindChild("HallUI/Content/CashShore/Content/Scroll View/Viewport/Content/Cash");
		//屏幕纠正
		RectTransform _bgTrans = _shorePar.parent as RectTransform;

		if (_shorePar.childCount != 0) {

			Completion.UIControl.SetRectTransformSize (_bgTrans, new Vector2 (998, Mathf.CeilToInt ((_shorePar.childCount / 2f)) * 255 + 310));
			Completion.UIControl.SetAnchoredPos (_shorePar as RectTransform, new Vector2 (-300, 0));
			return;
		}

		List<GoodsPropInfor> _goodsPropInfors = ShoreProps.goods;

		Completion.UIControl.SetRectTransformSize (_bgTrans, new Vector2 (998, Mathf.CeilToInt (_goodsPropInfors.Count / 2f) * 255 + 310));
		Completion.UIControl.SetAnchoredPos (_shorePar as RectTransform, new Vector2 (-300, 0));


		for (int i = 0; i < _goodsPropInfors.Count; i++) {

			GameObject _shore = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.ShorePropPrefabs);
			_shore.transform.FindChild ("Name").GetComponent<Text>().text = _goodsPropInfors [i].name;
			RawImage _pic = _shore.transform.FindChild ("Pic").GetComponent<RawImage>();
			Texture2D _img = _goodsPropInfors [i].Image;
			_shore.transform.FindChild ("NumTex").GetComponent<Text>().text = _goodsPropInfors [i].point;

			_shore.transform.SetParent (_shorePar);
			_shore.transform.localScale = Vector3.one;

			int _colum=i % 2;
			int _row=i / 2;

			_shore.transform.localPosition =new Vector3( 80f +435 *  _colum, _bgTrans.rect.height / 2f - 310f - _row * 255);
			_pic.texture =  PublicResPool.totalTexture2DsDic [_goodsPropInfors [i].id.ToString ()];

			int _index = i;
			_shore.GetComponent<Button>().onClick.AddListener(() => {
				MorePropsInfor(ShoreProps,_index,"2");
			});
		}
	}

	public void SetInviteJoin(SocketIOEvent e)
	{
		// Shows the invite popup with the inviter's name. Only Accept reads the room details, and
		// it reads them at click time from the captured event.
		Transform _trans=uiParent.FindChild ("InivtedPanel/Inivited");
		_trans.parent.gameObject.SetActive (true);

		_trans.FindChild ("Inviter").GetComponent<Text> ().text = e.data ["inviter"] ["username"].str;

		// The popup is reused, so earlier invites' handlers are cleared first.
		_trans.FindChild ("Accetp").GetComponent<Button> ().onClick.RemoveAllListeners ();
		_trans.FindChild ("Refuse").GetComponent<Button> ().onClick.RemoveAllListeners ();
		_trans.FindChild ("Accetp").GetComponent<Button> ().onClick.AddListener (() => {
			
			// Numeric room fields arrive as JSON numbers and are formatted to strings for
			// JoinRoomUI.
			string _logicUrl = e.data ["room"] ["logic_server_url"].str;
			string _server_Id = e.data ["room"] ["server_id"].n.ToString();
			string _id = e.data ["room"] ["room_id"].n.ToString();
			string _name= e.data ["room"] ["name"].str;

			_trans.parent.gameObject.SetActive (false);
			JoinRoomUI (_name, _logicUrl, _id, _server_Id);
		});
		_trans.FindChild("Refuse").GetComponent<Button>().onClick.AddListener(()=>{

			_trans.parent.gameObject.SetActive(false);
		});
	}

	public void GetBagInfor(bool _refer=false)
	{
		// Shows the bag. Unless _refer is true, a bag that is already built is redisplayed on the
		// item tab without a server request; otherwise the bag is fetched and ReferBagInfor
		// rebuilds it.
		Callback<string> call = new Callback<string> (ReferBagInfor);


		//background to child
		RectTransform BagParmtTransform = uiParent.FindChild("HallUI/Content/Player/Content/BagContent/Scroll View/Viewport/Content") as RectTransform;
		Transform propParTransform = BagParmtTransform.FindChild("PropParent");
		Transform imageParTransform = BagParmtTransform.FindChild("ImageParent");
		// Reuse switches the header highlight to Item, hides the decoration tab and resizes for
		// the item count, as ReferBagInfor does.
		if (!_refer) {
			if (imageParTransform.childCount > 0 || propParTransform.childCount > 0) {
				Completion.UIControl.SetRectTransformSize (BagParmtTransform, new Vector2 (BagParmtTransform.rect.width, Mathf.CeilToInt ((propParTransform.childCount) / 2f) * 240 + 180));
				Completion.UIControl.SetAnchoredPos (propParTransform as RectTransform, new Vector2 (0, 0));
				uiParent.FindChild ("HallUI/Content/Player/Content/BagContent/Header/Decroate").GetComponent<Image> ().enabled = false;
				imageParTransform.gameObject.SetActive (false);
				uiParent.FindChild ("HallUI/Content/Player/Content/BagContent/Header/Item").GetComponent<Image> ().enabled = true;
				propParTransform.gameObject.SetActive (true);
				return;
			}
		}
		PostToSevers.Instance.GetBagInfor (call);
	}

	//世界广播
	public void SetWorldSpeak(SocketIOEvent e)
	{
		// Shows a world broadcast in the header. The previous banner is removed so only one is
		// visible at a time.
		string _speaker = e.data ["sender"] ["username"].str;
		string _wordSpeak = e.data ["content"].str;

		Transform _chatSpeakParTrans=uiParent.FindChild ("HallUI/Content/StartGame/Header/HeaderBG/SystemInfor/SystemInforBG");

		Transform _preSpeak = _chatSpeakParTrans.FindChild ("WorldSpeakPrefabs");
		if (_preSpeak != null)
			Destroy (_preSpeak.gameObject);
		
		GameObject _go=PrefabsManager.Instance.InstanceObj(PrefabsManager.Instance.WorldSpeak);
		_go.name = "WorldSpeakPrefabs";
		_go.transform.SetParent (_chatSpeakParTrans);

		Text _content = _go.transform.FindChild ("Mask/Content/Text").GetComponent<Text> ();
		_content.text = _wordSpeak;
		Text _speakName = _go.transform.FindChild ("Name/Text").GetComponent<Text> ();
		_speakName.text = _speaker;

		Completion.UIControl.SetAnchoredPos (_go.transform as RectTransform, new Vector2 (-280, 0));
		_go.transform.localScale = Vector3.one;

		// Text wider than 450 scrolls left by the excess over 5 seconds: a width of 600 moves it
		// 150 to the left. The returned object is not used.
		float _wordLength = _content.preferredWidth;
		if (_wordLength > 450) {
			Debuger.Log("滑动");
			GameObject _move=CommonManagerAPI.MoveTo(_content.gameObject,_content.transform.localPosition-new Vector3(_wordLength-450,0,0),5,true).arg;
		}
		else
		{
			Debuger.Log("不用滑动");
		}
		// Removes the banner after 5 seconds. A newer broadcast may already have destroyed it, and
		// Unity's null check then skips the Destroy.
		CommonManagerAPI.Invoke (() => {
			
			if(_go!=null)
				Destroy(_go);
		}, 5);
	}
	
	public void SetMilitaryUI(string _str)
	{
		// Fills the role record table. Each role gets "wins胜losses负", with losses = games - wins,
		// and a win rate with one decimal; 0 games shows "0%" instead of dividing by zero.
		Debuger.Log (_str);
		MilitaryConfig _militaryConfig= JsonUtility.FromJson<MilitaryConfig> (_str);

		Transform _roleMilitaryParmt = uiParent.FindChild ("HallUI/Content/Player/Content/PlayerInforContent/Scroll View/Viewport/Content/IndInfor/AnotherInfor/RoleMilitaryPar");

		string _militaryValue = "MilitaryValue";
		string _militaryNum = "MilitaryNum";
		string _militryName = "MilitaryName";

		// For 3 wins in 4 games this gives "3胜1负"; the rate below becomes 75.0%.
		string _wolf = _militaryConfig.rank.wolf_win_game_amount + "胜" + (_militaryConfig.rank.wolf_game_amount - _militaryConfig.rank.wolf_win_game_amount)+"负";
		string _wolfValue = "0%";
		if(_militaryConfig.rank.wolf_game_amount!=0)
			_wolfValue=(((float)_militaryConfig.rank.wolf_win_game_amount/(float)_militaryConfig.rank.wolf_game_amount)*100).ToString("0.0") +"%";

		string _hunterValue="0%";
		if(_militaryConfig.rank.hunter_game_amount!=0)
			_hunterValue=(((float)_militaryConfig.rank.hunter_win_game_amount/(float)_militaryConfig.rank.hunter_game_amount)*100).ToString("0.0")+"%";

		string _idiotValue="0%";
		if(_militaryConfig.rank.idiot_game_amount	!=0)
			_idiotValue=(((float)_militaryConfig.rank.idiot_win_game_amount/(float)_militaryConfig.rank.idiot_game_amount)*100).ToString("0.0")+"%";

		string _prophetValue="0%";
		if(_militaryConfig.rank.prophet_game_amount!=0)
			_prophetValue=(((float)_militaryConfig.rank.prophet_win_game_amount/(float)_militaryConfig.rank.prophet_game_amount)*100).ToString("0.0")+"%";


		string _witchValue="0%";
		if(_militaryConfig.rank.witch_game_amount!=0)
			_witchValue=(((float)_militaryConfig.rank.witch_win_game_amount/(float)_militaryConfig.rank.witch_game_amount)*100).ToString("0.0")+"%";

		string _villagerValue="0%";
		if(_militaryConfig.rank.villager_game_amount!=0)
			_villagerValue=(((float)_militaryConfig.rank.villager_win_game_amount/(float)_militaryConfig.rank.villager_game_amount)*100).ToString("0.0")+"%";




		string _hunter = _militaryConfig.rank.hunter_win_game_amount+"胜"+(_militaryConfig.rank.hunter_game_amount-_militaryConfig.rank.hunter_win_game_amount)+"负";
		string _idiot = _militaryConfig.rank.idiot_win_game_amount+"胜"+(_militaryConfig.rank.idiot_game_amount-_militaryConfig.rank.idiot_win_game_amount)+"负";
		string _prophet = _militaryConfig.rank.prophet_win_game_amount+"胜"+(_militaryConfig.rank.prophet_game_amount-_militaryConfig.rank.prophet_win_game_amount)+"负";
		string _witch = _militaryConfig.rank.witch_win_game_amount+"胜"+(_militaryConfig.rank.witch_game_amount-_militaryConfig.rank.witch_win_game_amount)+"负";
		string _villager = _militaryConfig.rank.villager_win_game_amount+"胜"+(_militaryConfig.rank.villager_game_amount-_militaryConfig.rank.villager_win_game_amount)+"负";

		string _allGameNum= _militaryConfig.rank.all_win_game_amount+"胜"+(_militaryConfig.rank.all_game_amount-_militaryConfig.rank.all_win_game_amount)+"负";

		// The row order is fixed: RoleMilitary wolf, _1 witch, _2 prophet, _3 villager, _4 hunter,
		// _5 idiot, each with its Chinese role name.
		_roleMilitaryParmt.FindChild ("RoleMilitary/" + _militaryNum).GetComponent<Text> ().text = _wolf;
		_roleMilitaryParmt.FindChild ("RoleMilitary/" + _militaryValue).GetComponent<Text> ().text = _wolfValue;
		_roleMilitaryParmt.FindChild ("RoleMilitary/" + _militryName).GetComponent<Text> ().text = "狼人";

		_roleMilitaryParmt.FindChild ("RoleMilitary_1/" + _militaryNum).GetComponent<Text> ().text = _witch;
		_roleMilitaryParmt.FindChild ("RoleMilitary_1/" + _militaryValue).GetComponent<Text> ().text = _witchValue;
		_roleMilitaryParmt.FindChild ("RoleMilitary_1/" + _militryName).GetComponent<Text> ().text = "女巫";

		_roleMilitaryParmt.FindChild ("RoleMilitary_2/" + _militaryNum).GetComponent<Text> ().text = _prophet;
		_roleMilitaryParmt.FindChild ("RoleMilitary_2/" + _militaryValue).GetComponent<Text> ().text = _prophetValue;
		_roleMilitaryParmt.FindChild ("RoleMilitary_2/" + _militryName).GetComponent<Text> ().text = "预言家";

		_roleMilitaryParmt.FindChild ("RoleMilitary_3/" + _militaryNum).GetComponent<Text> ().text = _villager;
		_roleMilitaryParmt.FindChild ("RoleMilitary_3/" + _militaryValue).GetComponent<Text> ().text = _villagerValue;
		_roleMilitaryParmt.FindChild ("RoleMilitary_3/" + _militryName).GetComponent<Text> ().text = "村民";

		_roleMilitaryParmt.FindChild ("RoleMilitary_4/" + _militaryNum).GetComponent<Text> ().text = _hunter;
		_roleMilitaryParmt.FindChild ("RoleMilitary_4/" + _militaryValue).GetComponent<Text> ().text = _hunterValue;
		_roleMilitaryParmt.FindChild ("RoleMilitary_4/" + _militryName).GetComponent<Text> ().text = "猎人";

		_roleMilitaryParmt.FindChild ("RoleMilitary_5/" + _militaryNum).GetComponent<Text> ().text = _idiot;
		_roleMilitaryParmt.FindChild ("RoleMilitary_5/" + _militaryValue).GetComponent<Text> ().text = _idiotValue;
		_roleMilitaryParmt.FindChild ("RoleMilitary_5/" + _militryName).GetComponent<Text> ().text = "白痴";

		// The overall record goes to the sibling "Military" block and uses the same formulas on
		// all_* counts.
		Transform _militaryTrans = _roleMilitaryParmt.parent.FindChild ("Military");

		_militaryTrans.FindChild ("MilitaryNum").GetComponent<Text> ().text = _allGameNum;
		string _allGameValue="0%";
		if(_militaryConfig.rank.all_game_amount!=0)
			_allGameValue=(((float)_militaryConfig.rank.all_win_game_amount/(float)_militaryConfig.rank.all_game_amount)*100).ToString("0.0")+"%";
		
		_militaryTrans.FindChild ("MilitaryValue").GetComponent<Text> ().text =_allGameValue;

	}

	void OnClickFriends(FriendsInfor _friends)
	{
		
		UserInforResult _userInfor = new UserInforResult ();

		// Reuses the profile popup if a child with this name exists under uiParent, else creates
		// it once. Its Mask button closes it and it is moved in front of the other children.
		Transform _go = uiParent.FindChild ("IndInfor(Clone)");
		if (_go == null) {
			_go = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.UserInfor).transform;
			Button _mask = _go.transform.FindChild ("Mask").GetComponent<Button> ();
			_mask.onClick.AddListener (() => {
				_go.gameObject.SetActive (false);
			});
			_go.transform.SetParent (uiParent);
			_go.transform.localScale = Vector3.one;
			_go.transform.localPosition = Vector3.zero;
			_go.gameObject.SetActive (true);

			_go.transform.SetAsLastSibling();
		} else {
			_go.gameObject.SetActive (true);
		}

		// Requests the friend's details by id, passing the popup object to the request.
		PostToSevers.Instance.GetFriendInfor (_friends.id.ToString (),_go.gameObject);
	}

	/// <summary>
	/// 进入大厅看到的主播及自己的信息（头像，姓名，ID，积分，等级，魅力，充值）
	/// </summary>
	public void SetEnterGameInfor()
	{
		// Writes the player's name, id, score, coins and points to the header and profile, then
		// loads the decoration picture and avatar.
		mainHeaderTrans.FindChild ("HeaderBG/NameBG/Text").GetComponent<Text> ().text = userInfor.user.username;
		mainHeaderTrans.FindChild ("HeaderBG/ID/Text").GetComponent<Text> ().text = userInfor.user.id + string.Empty;
		mainHeaderTrans.FindChild ("HeaderBG/Score/Text").GetComponent<Text> ().text = userInfor.user.scores;
		mainHeaderTrans.FindChild ("HeaderBG/Money/Text").GetComponent<Text> ().text = userInfor.user.coins+string.Empty;
		mainHeaderTrans.FindChild ("HeaderBG/Cash/Text").GetComponent<Text> ().text = userInfor.user.point + string.Empty;

		RectTransform _playerInforContent = uiParent.FindChild ("HallUI/Content/Player/Content/PlayerInforContent") as RectTransform;
		_playerInforContent.FindChild ("Common/InforBG/ID/Value").GetComponent<Text> ().text = userInfor.user.id + string.Empty;

		_playerInforContent.FindChild ("Common/InforBG/Name/Text").GetComponent<Text> ().text = userInfor.user.username + string.Empty;

		Transform _army = _playerInforContent.FindChild ("Scroll View/Viewport/Content/IndInfor/AnotherInfor/Military");

		RawImage _raw = _playerInforContent.FindChild ("Scroll View/Viewport/Content/PlayerDecorate/Pic").GetComponent<RawImage> ();

		// The decoration key is the last URL segment without its extension: ".../decor/1001.png"
		// gives "1001".
		string[] _tempPicID = userInfor.user.image.Split ('/');
		string _picID = _tempPicID [_tempPicID.Length - 1];
		_picID = _picID.Split ('.')[0];
		// Looks the texture up after 2 seconds, leaving time for the preload downloads; if the key
		// is still missing, the dictionary indexer throws KeyNotFoundException.
		CommonManagerAPI.Invoke (() => {
			_raw.texture = PublicResPool.totalTexture2DsDic [_picID.ToString ()];
		}, 2);

		string headerUrl = userInfor.user.header;
		// Stores the downloaded avatar on userInfor so the player's own chat bubbles can reuse it,
		// and shows it in the header and profile.
		Callback<Texture2D> textureCall = (_2d) => {
			
			userInfor.user.headerTexture = _2d;
			mainHeaderTrans.FindChild ("HeaderLogo").GetComponent<RawImage> ().texture = _2d;
			_playerInforContent.FindChild ("Common/InforBG/HeaderBG").GetComponent<RawImage> ().texture = _2d;
		};
		StartCoroutine (LoadHeader (headerUrl, textureCall));
	}

	/// <summary>
	/// Sets the friends infor.
	/// </summary>
	/// <param name="_user">User.</param>
	/// <param name="_prefabs">Prefabs.</param>
	public void  SetFriendsInfor(UserInforResult _user, GameObject _prefabs)
	{
		// Fills a friend's profile popup and wires its buttons, including open chat, close chat,
		// send, and show record. Buttons are cleared first because the popup is reused for each
		// friend.
		Transform _inforBg=_prefabs.transform.FindChild ("IndInforPar/Common/InforBG");

		Transform _IndInforPar=_prefabs.transform.FindChild ("IndInforPar");
		Transform _SendMessagePar=_prefabs.transform.FindChild ("SendMessagePar");


		_inforBg.FindChild ("Score/BG/Value").GetComponent<Text> ().text = _user.user.scores;
		_inforBg.FindChild ("Sex/BG/Value").GetComponent<Text> ().text = _user.user.sex+string.Empty;
		_inforBg.FindChild ("Name/Text").GetComponent<Text> ().text = _user.user.username;
		_inforBg.FindChild ("ID/BG/Value").GetComponent<Text> ().text = _user.user.id + string.Empty;
		_inforBg.FindChild ("Bio/BG/Value").GetComponent<Text> ().text = _user.user.bio+string.Empty;

		Button _s_n_b = _inforBg.FindChild ("SendMessage").GetComponent<Button> ();

		Button _s=_SendMessagePar.FindChild("Send").GetComponent<Button>();
		Button _B = _SendMessagePar.FindChild ("QuitBtn").GetComponent<Button> ();

		Button friendsRecordBtn = _inforBg.FindChild ("Military/MoreMilitaryBtn").GetComponent<Button> ();//好友战绩查看Button

		// Same key rule as SetEnterGameInfor, but the lookup is immediate and throws if the
		// picture is not yet in the pool.
		string[] _tempPicID = _user.user.image.Split ('/');
		string _picID = _tempPicID [_tempPicID.Length - 1];
		_picID = _picID.Split ('.')[0];
		_prefabs.transform.FindChild ("IndInforPar/PlayerDecorate/BG/Pic").GetComponent<RawImage> ().texture = PublicResPool.totalTexture2DsDic [_picID];


		string headerUrl = _user.user.header;
		Text militaryText = _inforBg.FindChild ("Military/BG/Value").GetComponent<Text> ();
		// For 10 games and 4 wins: "总局数:10    4胜6负  胜率:40.0%". The rate is appended only when wins
		// > 0.
		militaryText.text = string.Concat ("总局数:", _user.user.all_game_amount, "    ", _user.user.all_win_game_amount, "胜", _user.user.all_game_amount - _user.user.all_win_game_amount, "负");
		if(_user.user.all_win_game_amount>0)
			militaryText.text  = militaryText.text + "  胜率:" + ((float)_user.user.all_win_game_amount / (float)_user.user.all_game_amount * 100).ToString ("0.0") + "%";
		
		Callback<Texture2D> textureCall = (_2d) => {
			_user.user.headerTexture = _2d;
			_prefabs.transform.FindChild ("IndInforPar/Common/HeaderBG/Header").GetComponent<RawImage> ().texture= _2d;
		};

		_s_n_b.onClick.RemoveAllListeners ();
		_s_n_b.onClick.AddListener (() => {
			_IndInforPar.gameObject.SetActive(false);
			_SendMessagePar.gameObject.SetActive(true);
			// Loads the chat history. Each message becomes a bubble: the player's own on the
			// right, the friend's on the left, stacked downward, and the scroll content is resized
			// to the total height.
			Callback<string> _callback=(_t)=>{
				JSONObject jj = new JSONObject (_t);
				JsonData _jd = JsonMapper.ToObject (_t);
				List<JSONObject> _messagesList = jj ["messages"].list;
				Transform _messageContentTrans = _SendMessagePar.FindChild ("Scroll View/Viewport/Content/ChatContentParent");
				// Walks the array from the last element to the first, so the last element becomes
				// child 0 and is named "Prefabs_0".
				for (int i = _messagesList.Count - 1; i >= 0; i--) {

					Transform _chatContent = null;
					Texture2D _header = null;
					float _headerXvalue=0;
					float _messageContentBG = 0;
					float _messageIndex = 0;
					// A message whose receiver is the friend was sent by the player: right side
					// (bubble +214, header x 50, own avatar). Otherwise it is the friend's: left
					// side with the friend's avatar.
					if (_messagesList [i] ["receiver_id"].n == _user.user.id) {
						_headerXvalue = 50;
						_messageContentBG = 214f;
						_messageIndex=1;
						_chatContent = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.SenderInMy).transform;
						_header=userInfor.user.headerTexture;
					} else  {
						_messageContentBG = -214f;
						_headerXvalue = -50;
						_messageIndex=-1;
						_chatContent = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.SenderInFriends).transform;
						_header = _user.user.headerTexture;
					}
					_chatContent.name = "Prefabs_" + (_messagesList.Count - 1 - i);
					RectTransform _messageBG =  _chatContent.FindChild ("ContentBG") as RectTransform;
					RawImage _headerImg = _chatContent.FindChild ("Header").GetComponent<RawImage> ();
					_headerImg.texture =_header;

					Text messageText=_messageBG.FindChild ("Text").GetComponent<Text> ();
					messageText.text= _jd["messages"][i]["content"].ToString();
					_chatContent.SetParent (_messageContentTrans);

					// The bubble wraps its text with 30 horizontal and 50 vertical padding.
					Completion.UIControl.SetRectTransformSize (_messageBG, new Vector2 (messageText.preferredWidth + 30f, messageText.preferredHeight + 50f));

					// The bubble's inner edge meets ±214. With width 200, the player's bubble
					// centre is 214-100 = 114 and the friend's is -214+100 = -114; its top aligns
					// with the avatar.
					Completion.UIControl.SetAnchoredPos (_messageBG, new Vector2 ((_messageContentBG) - _messageIndex * (_messageBG.rect.width / 2f), _headerImg.rectTransform.localPosition.y - _messageBG.rect.height / 2f));

					Completion.UIControl.SetAnchoredPos (messageText.transform as RectTransform, new Vector2 (-_messageBG.localPosition.x + _messageIndex * 30, messageText.transform.localPosition.y));

					Vector2 _pos = new Vector2 (_headerXvalue, 0);
					// The first bubble sits at y 0; each later one sits below the previous child
					// by that child's bubble height plus 50.
					if (_messageContentTrans.childCount != 1) {
						RectTransform _lastFourTransform = _messageContentTrans.GetChild (_messageContentTrans.childCount - 2) as RectTransform;
						RectTransform _lastFourMessage = _lastFourTransform.FindChild ("ContentBG") as RectTransform;
						_pos = new Vector2 (_headerXvalue, _lastFourTransform.localPosition.y - _lastFourMessage.rect.height - 50f);
					}

					_chatContent.localPosition = _pos;
					_chatContent.localScale = Vector2.one;
				}
				// Nothing to size when the history is empty.
				if (_messageContentTrans.childCount == 0)
					return;
				RectTransform _m = _messageContentTrans.parent as RectTransform;

				float _presize = 0;
				foreach (Transform _tc in _messageContentTrans) {
					RectTransform _t1m = _tc.FindChild ("ContentBG") as RectTransform;

					// Content height sums each bubble's height plus 60.
					_presize += _t1m.rect.height+60;
				}
				RectTransform _c = _messageContentTrans.GetChild (0).FindChild ("ContentBG") as RectTransform;

				Completion.UIControl.SetRectTransformSize(_m,new Vector2(_m.rect.width,_presize));

				// Sizes and positions the scroll content; the message container is offset from its
				// top by half of the first bubble's height plus 35.
				Completion.UIControl.SetAnchoredPos (_messageContentTrans as RectTransform, new Vector2 (0, _m.rect.height / 2f - (_c.rect.height / 2f+35)));
				Completion.UIControl.SetAnchoredPos(_m,new Vector2(-395,_presize-290.5f));
			};
			PostToSevers.Instance.GetFriendsMessageLis (_user.user.id+string.Empty,_callback);
		});

		// Returns to the profile and destroys all bubbles, so the next open reloads the history
		// from the server.
		_B.onClick.RemoveAllListeners ();
		_B.onClick.AddListener (() => {
			_IndInforPar.gameObject.SetActive(true);
			_SendMessagePar.gameObject.SetActive(false);
			Transform _messageTrans=_SendMessagePar.FindChild("Scroll View/Viewport/Content/ChatContentParent");
			foreach(Transform _t in _messageTrans)
			{
				Destroy(_t.gameObject);
			}
		});

		_s.onClick.RemoveAllListeners ();
		// Sends the typed text. The field is cleared at once, before the reply, and the reply's
		// content is appended as a right-side bubble.
		_s.onClick.AddListener (() => {
			InputField _showContent=_SendMessagePar.FindChild("Content").GetComponent<InputField>();
			Callback<string> _call=(_t)=>{
				JSONObject _json=new JSONObject(_t);
				JsonData _jd=JsonMapper.ToObject(_t);
				Transform _messageContentTrans = _SendMessagePar.FindChild ("Scroll View/Viewport/Content/ChatContentParent");
				
				Transform _chatContent = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.SenderInMy).transform;
				RectTransform _messageBG =  _chatContent.FindChild ("ContentBG") as RectTransform;
				RawImage _headerImg = _chatContent.FindChild ("Header").GetComponent<RawImage> ();
				_headerImg.texture =userInfor.user.headerTexture;
				Text messageText=_messageBG.FindChild ("Text").GetComponent<Text> ();

				messageText.text = _jd["content"].ToString();
				_chatContent.SetParent (_messageContentTrans);
				_chatContent.localScale = Vector2.one;

				Completion.UIControl.SetRectTransformSize (_messageBG, new Vector2 (messageText.preferredWidth + 30f, messageText.preferredHeight + 50f));
				Completion.UIControl.SetAnchoredPos (_messageBG, new Vector2 ((214f) - _messageBG.rect.width / 2f, _headerImg.rectTransform.localPosition.y - _messageBG.rect.height / 2f));
				Completion.UIControl.SetAnchoredPos (messageText.transform as RectTransform, new Vector2 (-_messageBG.localPosition.x + 30, messageText.transform.localPosition.y));

				Vector2 _pos = new Vector2 (50, 0);
				float _height = 0;
				// Positions the new bubble below the previous one and records that bubble's height
				// plus 50 as growth; the first bubble adds no growth.
				if (_messageContentTrans.childCount != 1) {
					RectTransform _lastFourTransform = _messageContentTrans.GetChild (_messageContentTrans.childCount - 2) as RectTransform;
					RectTransform _lastFourMessage = _lastFourTransform.FindChild ("ContentBG") as RectTransform;
					_pos = new Vector2 (50, _lastFourTransform.localPosition.y - _lastFourMessage.rect.height - 50f);
					_height = _lastFourMessage.rect.height+50;
				}
				Completion.UIControl.SetAnchoredPos(_chatContent as RectTransform,_pos);

				RectTransform _m = _messageContentTrans.parent as RectTransform;

				// Grows the content by that amount and re-anchors it, as in the history loader.
				Completion.UIControl.SetRectTransformSize(_m,new Vector2(_m.rect.width,_m.rect.height+_height));
				Completion.UIControl.SetAnchoredPos(_m,new Vector2(-395,_m.rect.height-290.5f));

				RectTransform _c = _messageContentTrans.GetChild (0).FindChild ("ContentBG") as RectTransform;

				Completion.UIControl.SetAnchoredPos (_messageContentTrans as RectTransform, new Vector2 (0, _m.rect.height / 2f - (_c.rect.height / 2f+35)));
			};

			PostToSevers.Instance.SendFriendsMessage (_user.user.id+string.Empty,_showContent.text,_call);
			_showContent.text = string.Empty;
		});



		friendsRecordBtn.onClick.RemoveAllListeners ();
		friendsRecordBtn.onClick.AddListener (() => {
			Transform _firendsMulitary = _prefabs.transform.FindChild ("FriendsMulitary");
			_firendsMulitary.gameObject.SetActive (true);
			_firendsMulitary.FindChild ("AllGameNum/Value").GetComponent<Text> ().text = _user.user.all_game_amount.ToString ();
			_firendsMulitary.FindChild ("WinNum/Value").GetComponent<Text> ().text = _user.user.all_win_game_amount.ToString ();
			_firendsMulitary.FindChild ("Score/Value").GetComponent<Text> ().text = _user.user.scores.ToString ();

			RawImage _luckyRole = _firendsMulitary.FindChild ("GoodPlayer/Image").GetComponent<RawImage> ();
			string goodRole = null;
			// Maps the good_character code to a role texture key: 1 Village, 2 Wolf, 3 Witch, 4
			// Hunter, 5 Prophet, 6 Idiot.
			switch (_user.user.good_character) {
			case 1:
				goodRole = "Village";
				break;
			case 2:
				goodRole = "Wolf";
				break;
			case 4:
				goodRole = "Hunter";
				break;
			case 5:
				goodRole = "Prophet";
				break;
			case 6:
				goodRole = "Idiot";
				break;
			case 3:
				goodRole = "Witch";
				break;
			}
			// Unmapped codes clear the image; a mapped key missing from the pool throws
			// KeyNotFoundException.
			_luckyRole.texture = goodRole == null ? null : PublicResPool.totalTexture2DsDic [goodRole];
			Button _yes = _firendsMulitary.FindChild ("Yes").GetComponent<Button> ();
			_yes.onClick.RemoveAllListeners ();
			_yes.onClick.AddListener (() => {
				_firendsMulitary.gameObject.SetActive (false);
			});
		});

		StartCoroutine(LoadHeader(headerUrl,textureCall));
	}

	/// <summary>
	/// Accepts the firends infor.
	/// </summary>
	/// <param name="e">E.</param>
	public void AcceptFriendsInfor(SocketIOEvent e)
	{
		// Handles an incoming friend message pushed over the socket. It is drawn only if the
		// profile popup exists, is active, its chat is open, and the id shown there equals the
		// sender; otherwise it is ignored.
		Transform _thisTrans = uiParent.FindChild ("IndInfor(Clone)");

		if (_thisTrans == null)
			return;

		if (!_thisTrans.gameObject.activeSelf)
			return;

		Transform _SendMessagePar = _thisTrans.FindChild ("SendMessagePar");

		if (!_SendMessagePar.gameObject.activeSelf)
			return;

		string _id= _thisTrans.FindChild("IndInforPar/Common/InforBG/ID/BG/Value").GetComponent<Text>().text;

		// Compares the displayed id text with the formatted sender_id number, so both must format
		// the same way.
		if (_id != e.data ["sender_id"].n.ToString ())
			return;
		Transform _messageContentTrans = _SendMessagePar.FindChild ("Scroll View/Viewport/Content/ChatContentParent");
		Transform _chatContent = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.SenderInFriends).transform;
		RectTransform _messageBG =  _chatContent.FindChild ("ContentBG") as RectTransform;
		Texture _myHaeder = _thisTrans.FindChild ("IndInforPar/Common/HeaderBG/Header").GetComponent<RawImage> ().texture;
		RawImage _headerImg = _chatContent.FindChild ("Header").GetComponent<RawImage> ();
		_headerImg.texture =_myHaeder;
		Text messageText=_messageBG.FindChild ("Text").GetComponent<Text> ();
		messageText.text = e.data ["content"].str;
		_chatContent.SetParent (_messageContentTrans);
		_chatContent.localScale = Vector2.one;

		Completion.UIControl.SetRectTransformSize (_messageBG, new Vector2 (messageText.preferredWidth + 30f, messageText.preferredHeight + 50f));
		// Left-side bubble using the friend's avatar taken from the popup; stacking and content
		// growth follow the send handler.
		Completion.UIControl.SetAnchoredPos (_messageBG, new Vector2 ((-214) - _messageBG.rect.width / 2f, _headerImg.rectTransform.localPosition.y - _messageBG.rect.height / 2f));
		Completion.UIControl.SetAnchoredPos (messageText.transform as RectTransform, new Vector2 (-_messageBG.localPosition.x - 30, messageText.transform.localPosition.y));

		Vector2 _pos = new Vector2 (-50, 0);
		float _height = 0;

		if (_messageContentTrans.childCount != 1) {
			RectTransform _lastFourTransform = _messageContentTrans.GetChild (_messageContentTrans.childCount - 2) as RectTransform;
			RectTransform _lastFourMessage = _lastFourTransform.FindChild ("ContentBG") as RectTransform;
			_pos = new Vector2 (-50, _lastFourTransform.localPosition.y - _lastFourMessage.rect.height - 50f);
			_height = _lastFourMessage.rect.height +50;
		}
		Completion.UIControl.SetAnchoredPos(_chatContent as RectTransform,_pos);

		RectTransform _m = _messageContentTrans.parent as RectTransform;

		Completion.UIControl.SetRectTransformSize(_m,new Vector2(_m.rect.width,_m.rect.height+_height));
		Completion.UIControl.SetAnchoredPos(_m,new Vector2(-395,_m.rect.height - 290.5f));

		RectTransform _c = _messageContentTrans.GetChild (0).FindChild ("ContentBG") as RectTransform;

		Completion.UIControl.SetAnchoredPos (_messageContentTrans as RectTransform, new Vector2 (0, _m.rect.height / 2f - (_c.rect.height / 2f+35)));
	}
	/// <summary>
	/// 获取房间列表
	/// </summary>
	/// <param name="_str">String.</param>
	public void SetRoomInfor(string _str)
	{
		// Rebuilds the room list in currRoomLisTrans. Each room shows its id, name, owner, and a
		// "players/capacity" count, and its Join button enters the room directly or opens the
		// password dialog.
		Debuger.Log(_str);
		RoomConfig _roomConfig = JsonUtility.FromJson<RoomConfig>(_str);
        // Removes children from the end; Destroy takes effect at frame end, so indices stay valid.
        for (int i = currRoomLisTrans.childCount - 1; i >= 0; i--)
        {
            Destroy(currRoomLisTrans.GetChild(i).gameObject);
        }

        RectTransform roomParmt = uiParent.FindChild ("HallUI/Content/StartGame/Content/RoomLisPar/Scroll View/Viewport/Content") as RectTransform;

		// Height is 300 per room plus 400; 3 rooms give 1300. The loop then puts rooms at y =
		// 650-400-i*300, which is 250, -50 and -350.
		Completion.UIControl.SetRectTransformSize (roomParmt,new Vector2(roomParmt.rect.width,_roomConfig.rooms.Count*300f + 400f));

		for (int i = 0; i < _roomConfig.rooms.Count; i++) {

			GameObject roomPrefabs = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.RoomPrefabs);

			roomPrefabs.transform.SetParent (currRoomLisTrans);
			roomPrefabs.transform.localPosition = Vector3.zero;
			roomPrefabs.transform.localScale = Vector2.one;

			roomPrefabs.transform.FindChild ("RoomID").GetComponent<Text> ().text = "ID:" + _roomConfig.rooms [i].id;
			roomPrefabs.transform.FindChild ("RoomID/RoomName").GetComponent<Text> ().text = _roomConfig.rooms [i].name;
			Rooms _roomInfors=_roomConfig.rooms[i];


			owner _roomOwer = _roomConfig.rooms [i].owner;
			if (_roomOwer != null) {
				roomPrefabs.transform.FindChild ("RoomMasterHeader/RoomMasterID").GetComponent<Text> ().text = _roomOwer.username;
				RawImage _img = roomPrefabs.transform.FindChild ("RoomMasterHeader").GetComponent<RawImage> ();
				// The room item may be destroyed by a refresh before the avatar download finishes;
				// Unity's null check skips the write then.
				Callback<Texture2D> _rawM = (_text) => {
					if (_img != null)
						_img.texture = _text;
				};
				StartCoroutine (LoadHeader (_roomOwer.header,_rawM));
			}

			Completion.UIControl.SetAnchoredPos (roomPrefabs.transform as RectTransform , (new Vector2 (75,roomParmt.rect.height / 2f - 400 - i * 300f)));
            string _roomNum = "0";
            string _roomTotalNum = "0";
			// Players are a '|'-separated list: "a|b|c" counts 3. Split always returns at least
			// one element, so the Length check never fails; an empty string shows 0.
			if (!string.IsNullOrEmpty (_roomInfors.players)) {
				string[] _num = _roomInfors.players.Split ('|');
				_roomNum="1";
				if(_num.Length!=0)
					_roomNum=_num.Length+string.Empty;
			}
			// Capacity by game_type: "2" is 9, "1" is 12, "3" is 10; any other type shows 0.
			if(_roomInfors.game_type=="2")
			{
				_roomTotalNum="9";
			}
			else if(_roomInfors.game_type=="1")
			{
				_roomTotalNum="12";
			}
			else if(_roomInfors.game_type=="3")
			{
				_roomTotalNum="10";
			}
			roomPrefabs.transform.FindChild ("Num").GetComponent<Text> ().text = _roomNum+"/"+_roomTotalNum;

			Callback _call = null;

			// locked "0" joins at once; any other value first asks for a password.
			if (_roomInfors.locked == "0") {
				_call = () => {
					WolfKillSocket.Instance.isMatch = false;
					JoinRoomUI (_roomInfors.name, _roomInfors.logic_server_url, _roomInfors.id, _roomInfors.server_id);
				};
			} else {
				_call = () => {
					WolfKillSocket.Instance.isMatch = false;
					
					InputField _input = uiParent.FindChild ("HallUI/Content/StartGame/Content/Password/InputPassword").GetComponent<InputField> ();
					_input.text = string.Empty;
					_input.transform.parent.gameObject.SetActive (true);
					Button _close = _input.transform.FindChild ("Close").GetComponent<Button> ();
					Button _join = _input.transform.FindChild ("Join").GetComponent<Button> ();
					_join.onClick.RemoveAllListeners ();
					_close.onClick.RemoveAllListeners ();
					_join.onClick.AddListener (() => {
						string _password=_input.text;
						if(_input.text.Length!=6)
						{
							for(int k=_input.text.Length;k<=6;k++)
							{
								_password+="6";
							}
						}
						WolfKillSocket.Instance.isMatch = false;
						
						// Joins only if the server reply's result flag is true; otherwise it shows
						// message code "103" and keeps the dialog open.
						Callback<string> _checkCall=(_t)=>{
							
							JSONObject jj=new JSONObject(_t);
							if(jj["result"].b)
							{
								JoinRoomUI (_roomInfors.name, _roomInfors.logic_server_url, _roomInfors.id, _roomInfors.server_id,_password);
								_input.transform.parent.gameObject.SetActive (false);
							}
							else
							{
								MessageCoding.Instance.SetErrorTex("103");
							}
						}; 
						
						PostToSevers.Instance.CheckRoomPassword(_roomInfors.id,_roomInfors.server_id,_password,_checkCall);

						});
					_close.onClick.AddListener (() => {
						_input.transform.parent.gameObject.SetActive (false);

					});
				
				};
			}

			// _call was built before this point, so the click runs the variant chosen for this
			// room.
			roomPrefabs.transform.FindChild ("Join").GetComponent<Button> ().onClick.AddListener (() => {
				_call();
			});
		}
	}

	/// <summary>
	/// 连接服务器
	/// </summary>
	/// <param name="_name">_name.</param>
	/// <param name="_logicServerUrl">_logic server URL.</param>
	/// <param name="_id">_id.</param>
	/// <param name="_server_id">_server identifier.</param>
	/// <param name="_pass">_pass.</param>
	public void JoinRoomUI(string _name, string _logicServerUrl, string _id,string _server_id,string _pass="")
	{
		// Points the single SocketIO component at the room's logic server and connects. The room
		// label, WolfKillSocket and the chat manager's room key are also set.
		WolfKillSocket.Instance.isSocketDisConnect = false;
		SocketIO.SocketIOComponent  _socketIO = GameObject.Find ("SocketIO").GetComponent<SocketIOComponent> ();
		Text _roomID = uiParent.FindChild ("AllRoomInfor/RoomInfor/Text").GetComponent<Text> ();
        _roomID.text =_id + "："+_name;
        Debuger.Log(_roomID.text+"llllllllllll");

		// An existing connection is closed first, so only one room socket is open.
		if (_socketIO.IsConnected) {//当前已有连接
			_socketIO.Close ();
		}

		string _token = PlayerPrefs.GetString ("token");
		// The game parameter is "server_id:room_id", with the stored token as auth_code and the
		// password as pass; the URL must be set before Connect.
		_socketIO.url = "wss://" + _logicServerUrl + "/socket.io/?EIO=4&transport=websocket&game=" + _server_id + ":" + _id + "&auth_code=" + _token+"&pass="+_pass;
		_socketIO.AddLisent ();
		_socketIO.Connect ();

		// WolfKillSocket on this object is enabled only after the connection starts.
		WolfKillSocket _wolfScoket=transform.GetComponent<WolfKillSocket>();
		_wolfScoket.enabled=true;

		// The chat manager gets the same "server:room" key as the socket URL.
		AMDChatManager.Instance.typeAndroomID = _server_id + ":" + _id;
	}

	//恢复房间

	public void Resume(string _name,string _logicServerUrl,string _roomID,string _serversID,string _locked="0")
	{
		// Reconnects to a room like JoinRoomUI. It does not close an open connection first, and it
		// sends _locked as the pass value. The label joins id and name with no separator, and
		// isResume marks the connection as a resume.
		Text _roomIDTrans = uiParent.FindChild ("AllRoomInfor/RoomInfor/Text").GetComponent<Text> ();
		_roomIDTrans.text =_roomID +string.Empty+ _name;

		SocketIO.SocketIOComponent  _socketIO = GameObject.Find ("SocketIO").GetComponent<SocketIOComponent> ();

		string _token = PlayerPrefs.GetString ("token");
		_socketIO.url = "wss://" + _logicServerUrl + "/socket.io/?EIO=4&transport=websocket&game=" + _serversID + ":" + _roomID + "&auth_code=" + _token+"&pass="+_locked;

		_socketIO.AddLisent ();
		_socketIO.Connect ();

		WolfKillSocket _wolfScoket=transform.GetComponent<WolfKillSocket>();
		_wolfScoket.enabled=true;

		AMDChatManager.Instance.typeAndroomID = _serversID + ":" + _roomID;
		WolfKillSocket.Instance.isResume = true;
	}

	public void SetRankingInfor(string _t)
	{
		// Fills the visible ranking list once. Later calls return as soon as the container has
		// children, without reading the reply.
		Debuger.Log (_t);

		if (currRankingTrans.childCount != 0)
			return;

		// With no list yet, the parsed object replaces currentRankingType; otherwise its entries
		// are copied into the existing object, which keeps its identity for the reference checks
		// below.
		if (currentRankingType.list == null) {
			currentRankingType = JsonUtility.FromJson<RankingInforResult> (_t);
		} else {
			RankingInforResult _t2 = JsonUtility.FromJson<RankingInforResult> (_t);
			currentRankingType.list.Clear ();
			for (int i = 0; i < _t2.list.Count; i++) {
				currentRankingType.list.Add (_t2.list [i]);
			}
		}

		//background to child
		RectTransform _parmt = currRankingTrans.parent as RectTransform;
		// Height is 150 per entry plus 250; 10 entries give 1750. The entries then sit at y =
		// 875-650-i*150, so the first is at 225.
		Completion.UIControl.SetRectTransformSize (_parmt, new Vector2 (_parmt.rect.width, currentRankingType.list.Count * 150 + 250));
		for (int i = 0; i < currentRankingType.list.Count; i++) {

			GameObject _temp = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.RankingPrefabs);

			Transform _tempRank = _temp.transform.FindChild ("Background");

			// The background is shown only on even rows, giving alternate row shading.
			if (i % 2 != 0) {
				_tempRank.gameObject.SetActive(false);
			} else {
				_tempRank.gameObject.SetActive(true);
			}

			Completion.UIControl.SetAnchoredPos(currRankingTrans as RectTransform, Vector2.zero);

			_temp.transform.SetParent (currRankingTrans);
			_temp.transform.localScale = Vector3.one;
			_temp.transform.localPosition = Vector3.zero;
			_temp.transform.localPosition = new Vector3 (-140,_parmt.rect.height / 2f - 650 - i * 150f, 0f);
			_temp.transform.FindChild ("RankingIndex").GetComponent<Text> ().text = "No." + (currentRankingType.list [i].rank);

			_temp.transform.FindChild ("Name").GetComponent<Text> ().text = currentRankingType.list [i].username;
			// The first three rows show the "Rank_1".."Rank_3" icons instead of the "No.x" text.
			if (i <= 2) {
				Transform _rankingIcon = _temp.transform.FindChild ("RankIcon");
				_rankingIcon.GetComponent<RawImage> ().texture = PublicResPool.totalTexture2DsDic ["Rank_" + (i + 1)];
				_rankingIcon.gameObject.SetActive (true);
				_temp.transform.FindChild ("RankingIndex").gameObject.SetActive (false);
			}

			Transform _scoreTex=_temp.transform.FindChild("ScoreTex");

			// The label depends on which ranking object is current; winnerRanking, or an object
			// that is not one of these, keeps the prefab's text.
			if(currentRankingType==moneyRanking)
			{
				_scoreTex.GetComponent<Text>().text="充值";
			}
			if(currentRankingType==scoreRanking)
			{
				_scoreTex.GetComponent<Text>().text="积分";
			}
			if(currentRankingType==charmingRanking)
			{
				_scoreTex.GetComponent<Text>().text="魅力";
			}

			_scoreTex.FindChild ("Value").GetComponent<Text> ().text = currentRankingType.list [i].point.ToString ();
		}
	}

	/// <summary>
	/// 设置排行自己的排名
	/// </summary>
	/// <param name="_t">T.</param>
	/// <param name="_currName">_curr name.</param>
	public void SetMySelfRank (string _t, string _currName) {

		// Fills the player's own ranking row for the tab named _currName and shows only that row
		// among its siblings.
		Debuger.Log (_t);
		LitJson.JsonData _jd = LitJson.JsonMapper.ToObject (_t);
		// Found under the "Canvas" object by name, not through uiParent.
		Transform _temp = GameObject.Find ("Canvas").transform.FindChild ("HallUI/Content/Rank/Content/MyselfRanking/" + _currName);

		string _myRank = "未上榜";
		// A null rank shows "未上榜"; point is always written.
		if (_jd ["result"] ["rank"] != null)
			_myRank = _jd ["result"] ["rank"].ToString ();
		_temp.FindChild ("RankingIndex").GetComponent<Text> ().text = "我的排名      :" + _myRank;
		_temp.FindChild ("ScoreTex/Value").GetComponent<Text> ().text = _jd ["result"] ["point"].ToString ();

		foreach (Transform _t1 in _temp.parent) {
			_t1.gameObject.SetActive (false);
		}
		_temp.gameObject.SetActive (true);
	}

	/// <summary>
	/// 获取好友列表
	/// </summary>
	public void GetFirendsList()
	{
		// Loads the friend list, rebuilds one button per friend in a single column, and loads each
		// avatar in the background.
		Callback<string> _call = (_t) => {
			Debuger.Log(_t);
			FriendsInforResult = JsonUtility.FromJson<FriendsInforResult>(_t);
			foreach (Transform _item in FriendViewContent.transform)
				Destroy(_item.gameObject);

			for (int i = 0; i < FriendsInforResult.list.Count; i++) {
				GameObject _go = PrefabsManager.Instance.InstanceObj(PrefabsManager.Instance.FriendsPrefabs);
				_go.transform.FindChild("Text").GetComponent<Text>().text = FriendsInforResult.list[i].username;
				_go.transform.SetParent(FriendViewContent.transform);
				_go.transform.localScale = Vector3.one;
				// Rows are spaced 150 apart starting at y = -25: -25, -175, -325.
				Completion.UIControl.SetAnchoredPos(_go.transform as RectTransform, new Vector2(-300, -25 - i * 150f));
				// Each button keeps its own friend entry for OnClickFriends.
				FriendsInfor _friend = FriendsInforResult.list[i];
				_go.GetComponent<Button>().onClick.AddListener(() => {
					OnClickFriends(_friend);
				});
				Callback<Texture2D> call = (_texture) => {
					_go.GetComponent<RawImage>().texture = _texture;
				};
				StartCoroutine(LoadHeader(FriendsInforResult.list[i].header, call));
			}
		};

		PostToSevers.Instance.GetFriendList (_call);
	}

	/// <summary>
	/// 设置请求添加好友的信息
	/// </summary>
	/// <param name="t">T.</param>
	public void SetAddFirendsInfor(string t)
	{
		Debuger.Log (t);
		// Rebuilds the friend request list. Accept and decline each post to the server, and each
		// row is destroyed only after its reply arrives; the remaining rows are not moved.
		FriendsAddInforResult _friendsAddInforResult = JsonUtility.FromJson<FriendsAddInforResult> (t);


		Transform _parm = uiParent.FindChild ("InforList/InforPar");
		foreach (Transform _item in _parm)
			Destroy (_item.gameObject);

		for (int i = 0; i < _friendsAddInforResult.list.Count; i++) {

			FriendsAddList _currFriendsInfor = _friendsAddInforResult.list [i];
			GameObject _go = PrefabsManager.Instance.InstanceObj (PrefabsManager.Instance.FriendsAddInforPrefabs);

			_go.transform.FindChild ("Username").GetComponent<Text> ().text = _currFriendsInfor.username + "请求添加你为好友";
			
			_go.transform.FindChild ("Yes").GetComponent<Button> ().onClick.AddListener (() => {
				PostToSevers.Instance.AcceptFriendRequest (_currFriendsInfor.id, (str) => {
					Debuger.Log("Yes_ "+str);
					Destroy (_go);
				});
			});

			_go.transform.FindChild ("No").GetComponent<Button> ().onClick.AddListener (() => {
				PostToSevers.Instance.DeclineFriendRequest (_currFriendsInfor.id, (_str) => {
					Debuger.Log("NO_  "+_str);
					Destroy (_go);
				});
			});
			_go.transform.SetParent (_parm);
			_go.transform.localScale = Vector3.one;

			_go.gameObject.SetActive (true);
			// Rows start at y = 300 and are 150 apart.
			_go.transform.localPosition = new Vector3 (-270, 300 - i * 150, 0);

			Callback<Texture2D> _callback = (_tex) => {
				_go.transform.FindChild ("Header").GetComponent<RawImage> ().texture = _tex;
			};

			StartCoroutine (LoadHeader (_currFriendsInfor.header, _callback));
		}
	}

	public IEnumerator LoadHeader(string _url,Callback<Texture2D> _call)
	{
		// An empty URL ends at once, and the callback is never run.
		if (string.IsNullOrEmpty (_url))
			yield break;
		WWW _www = new WWW (_url);
		yield return _www;

		// The callback runs only on success; on failure the URL is logged and the caller's image
		// keeps its texture.
		if (_www.error == null) {
			_call(_www.texture);
		}
		else
		{
			Debuger.Log(_url);
		}
	}


	/// <summary>
	/// Stamps to date time.
	/// </summary>
	/// <returns>The to date time.</returns>
	/// <param name="timeStamp">Time stamp.</param>
	public DateTime StampToDateTime(string timeStamp)
	{
		// Converts a Unix timestamp in seconds to local time by adding it to the epoch converted
		// to local time.
		DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); // 当地时区
		Debuger.Log(timeStamp);
		timeStamp = timeStamp.Split('.')[0];
		// Any fraction is dropped, and seven zeros turn seconds into 100-nanosecond ticks: "1.5"
		// becomes 1 → 10,000,000 ticks, which is one second. long.Parse throws on text that is not
		// numeric.
		long lTime = long.Parse(timeStamp + "0000000");
		TimeSpan toNow=new TimeSpan(lTime);
		return dateTimeStart.Add(toNow);
	}
   


	public void LoadAvater(string _token)
	{
	}

	public void ImageLoaded()
	{
	}


	IEnumerator UpLoadHeader(Texture2D _text)
	{
		// Posts the texture as PNG with the upload token in a form to a fixed upload host and logs
		// the reply text, whatever the result.
		WWWForm _wwwform = new WWWForm ();
		_wwwform.AddField ("file", "file");
		_wwwform.AddField ("token", mUpLoadAvaterToken);
		_wwwform.AddBinaryData ("file", _text.EncodeToPNG (), "picture", "image/png");

		WWW _www = new WWW ("http://up-z2.qiniu.com", _wwwform);

		yield return _www;

		Debuger.Log ("success            " + _www.text);
	}


	#region
	///<summary>
	///创建异步场景
	/// </summary>
	public void SetRecoverUI(Transform _contentParent)
	{
	}
	#endregion

	void OnGUI()
	{
	}


	public void GetAnnoucement(string _str){
		// Builds the announcement text by walking the messages array from the last element to the
		// first. Each entry is shown as title, content, time and id, one per line, with a blank
		// line after it.
		StringBuilder sb=new StringBuilder();
		JSONObject jjLog=new JSONObject(_str);
		JSONObject temp=jjLog["messages"];
		for(int i=temp.Count-1;i>=0;i--){
			string content=temp[i]["content"].str;
			string time=temp[i]["created_at"].str;
			string id=temp[i]["id"].ToString();
			string title=temp[i]["title"].str;
			sb.Append(title+"\n"+content+"\n"+time+"\n"+id+"\n\n");
		}
		annoucementText.text=sb.ToString();
	}
	/// <summary>
	/// One slot per sign-in day; GetSignInfo indexes it by day number, so it needs at least as many
	/// slots as days.
	/// </summary>
	public Transform[] signEvery;
	public Sprite signCone1;
	public Sprite signCone2;
	/// <summary>
	/// 签到
	/// </summary>
	/// <param name="_str">String.</param>
	public void GetSignInfo(string _str,string _day){
		// Each part is skipped when its string is empty. _str gives the award picture for each
		// day, and _day marks the days already signed.
		Debug.Log(_str.Length+"   "+_day.Length);
		if(_str.Length!=0){
			//获取签到的物品信息(图片名称)
			JsonData _jsonData=JsonMapper.ToObject(_str);
			JsonData _daysPresentsDict=_jsonData["day_presents_dict"];
			for(int i=0;i<_daysPresentsDict.Count;i++){
				JsonData _award=_daysPresentsDict[i];
				// Shows only the first award of each day, found in the texture pool by its
				// good_id.
				string _goodsID=_award[0]["good_id"].ToString();//goodsID
				Texture2D _tex=PublicResPool.totalTexture2DsDic[_goodsID];
				GameObject _obj=signEvery[i].FindChild("AwardIcon").gameObject;
				_obj.SetActive(true);
				// Builds a sprite from the whole texture with its pivot at the bottom-left corner.
				Sprite _s=Sprite.Create(_tex,new Rect(0,0,_tex.width,_tex.height),Vector2.zero);
				_obj.GetComponent<Image>().sprite=_s;
			}
		}

		if(_day.Length!=0){
			//获取签到的信息
			JsonData _dayJson=JsonMapper.ToObject(_day);
			int _dayTime=int.Parse(_dayJson["days"].ToString());
			bool _isSigned=bool.Parse(_dayJson["sign_today"].ToString());
			// Marks slots 0 to days-1 as signed; days is parsed from text, and a value above
			// signEvery.Length throws.
			for(int i=0;i<_dayTime;i++){
				signEvery[i].FindChild("IsSign").gameObject.SetActive(true);
				signEvery[i].FindChild("SignIcon").GetComponent<Image>().sprite=signCone1;
			}

		}
	}



	/// <summary>
	/// 举报input限制
	/// </summary>
	public void ReportInputLimit(){
		// Shows "n/50" for up to 50 characters and the "50字以内" hint when the field is empty.
		int _num=reportInput.text.Length;
		if(_num<=50){
			reportInputLimit.text=_num+"/"+50;
		}
		if(_num==0){
			reportInputLimit.text="50字以内";
		}
	}
}

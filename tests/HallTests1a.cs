/*
 * Drives the hall scene end to end: each test logs a fresh player in on Server, seeds that
 * player's server record under the state lock, builds and starts the hall, then clicks through its
 * UI and reads texts and textures back. The abstract base holds the shared path prefixes, the
 * logged-in user and scene, and helpers for clicking, reading row texts, and posting as another
 * player over HTTP. HallTests1a uses these to check the record, bag, item use, shop and ranking
 * screens against the values it seeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using GameServer;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Hall jobs H4-H8 (record, bag, items, shop, ranking) through the hall's own components and the server stand-in.
public abstract class HallTests1 : ServerFrame
{
    /// <summary>
    /// Path prefixes that the tests join with relative child paths; Btn and Msg start at the canvas
    /// root rather than under HallUI.
    /// </summary>
    protected const string Hd = "HallUI/Content/StartGame/Header/HeaderBG/", Bag = "HallUI/Content/Player/Content/BagContent/",
        Btn = "MorePropInfor/PropInfor/ButtonType/", Msg = "MessageCoding/Message/Text", Rank = "HallUI/Content/Rank/";
    /// <summary>
    /// Set by Hall(): the player whose client the scene runs as, and whose server record the tests
    /// seed and later check.
    /// </summary>
    protected User Me;
    protected HallScene H;

    /// <summary>
    /// Logs in a new player, applies the optional seed, then builds and starts the scene. The seed
    /// runs before Build, so the hall's first requests already see the seeded values.
    /// </summary>
    protected HallScene Hall(Action<User> _setUp = null)
    {
        // A random four-hex-digit suffix gives each test its own phone login, so players created
        // by other tests never share it.
        Me = LogIn("1380000" + Guid.NewGuid().ToString("N").Substring(0, 4), "pw", "alice");
        Db(s => _setUp?.Invoke(Me));
        H = HallScene.Build();
        // Start reports success as a bool; on failure the collected scene errors, one per line,
        // become the assert message.
        Assert.True(H.Start(Server), string.Join("\n", H.Errors));
        return H;
    }

    /// <summary>
    /// Runs an edit while holding the server state's lock, so it cannot interleave with other code
    /// that locks the same object.
    /// </summary>
    protected void Db(Action<ServerState> _do) { lock (Server.State) _do(Server.State); }
    /// <summary>
    /// Registers a player whose login is "139" plus the name, so "bob" logs in as "139bob", with
    /// the same password as the main player.
    /// </summary>
    protected User Add(string _name) { lock (Server.State) return Server.State.AddUser("139" + _name, "pw", _name); }
    protected void Click(string _path) { Layout.Click(H.Get<Button>(_path)); }
    protected static void Click(Transform _t, string _path = null) { Layout.Click((_path == null ? _t : _t.FindChild(_path)).GetComponent<Button>()); }
    protected static string Tx(Transform _t, string _path) { return _t.FindChild(_path).GetComponent<Text>().text; }
    /// <summary>
    /// Returns one string per child row: the texts at each given path, joined by single spaces. For
    /// example, the paths Name and NumTex give "世界喇叭 x2".
    /// </summary>
    protected static string[] Rows(Transform _list, params string[] _paths)
    {
        return _list.Cast<Transform>().Select(r => string.Join(" ", _paths.Select(p => Tx(r, p)))).ToArray();
    }

    // Another player's own request, as that player's client makes it.
    protected void Http(User _as, string _path, string _key, object _value)
    {
        string _token;
        // A fresh login for that player yields the token, which is sent unchanged as the
        // Authorization header.
        lock (Server.State) _token = Server.State.Login(_as);
        using HttpClient _c = new HttpClient();
        _c.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", _token);
        FormUrlEncodedContent _form = new FormUrlEncodedContent(new Dictionary<string, string> { [_key] = _value.ToString() });
        // Blocks on Result and passes only if the JSON answer contains an error value of 0.
        Assert.Contains("\"error\":0", _c.PostAsync("http://" + Server.Host + _path, _form).Result.Content.ReadAsStringAsync().Result);
    }
}

public class HallTests1a : HallTests1
{
    [Fact]
    public void H4_MilitaryRecordPerRoleAndInAll()
    {
        // Seeds 4 wolf games with 3 wins, and 6 games overall with 4 wins. No witch games are
        // seeded, to show the zero-games row.
        Hall(u => { u.Record["wolf_game_amount"] = 4; u.Record["wolf_win_game_amount"] = 3; u.Record["all_game_amount"] = 6; u.Record["all_win_game_amount"] = 4; });
        Transform _r = H.Canvas.FindChild("HallUI/Content/Player/Content/PlayerInforContent/Scroll View/Viewport/Content/IndInfor/AnotherInfor");
        // Losses are games minus wins, and the rate is wins over games: 3 and 4 give 3胜1负 75.0%. A
        // role with no games shows a bare 0% instead of a one-decimal figure.
        Assert.Equal(new[] { "狼人 3胜1负 75.0%", "女巫 0胜0负 0%" }, Rows(_r.FindChild("RoleMilitaryPar"), "MilitaryName", "MilitaryNum", "MilitaryValue").Take(2));
        // Overall, 4 wins in 6 games gives 2 losses and 66.7%.
        Assert.Equal("4胜2负 66.7%", Tx(_r, "Military/MilitaryNum") + " " + Tx(_r, "Military/MilitaryValue"));
        // The Military button reloads the record from the server.
        Db(s => Me.Record["hunter_game_amount"] = 2);
        Click("HallUI/MainBtn/Player");
        Click("HallUI/Content/Player/Btns/Military");
        // The hunter count is set after the first load, so RoleMilitary_4 shows 0胜2负 only if the
        // clicks fetch the record again.
        Assert.True(Wait(() => Tx(_r, "RoleMilitaryPar/RoleMilitary_4/MilitaryNum") == "0胜2负"));
        Assert.Empty(H.Errors);
    }

    [Fact]
    public void H5_BagListsPropsAndDecorationsWithDetails()
    {
        // Items 2 and 3 are props and 1002 is a decoration; each bag tab lists only its own kind.
        Hall(u => { u.Bag[2] = 2; u.Bag[3] = 1; u.Bag[1002] = 1; });
        Click("HallUI/MainBtn/Player");
        Click("HallUI/Content/Player/Btns/Bag");
        Transform _props = H.Canvas.FindChild(Bag + "Scroll View/Viewport/Content/PropParent"), _images = _props.parent.FindChild("ImageParent");
        // Rows are built when the server answers, so the count is waited for rather than read at
        // once.
        Assert.True(Wait(() => _props.childCount == 2));
        Assert.Equal(new[] { "世界喇叭 x2", "改名卡 x1" }, Rows(_props, "Name", "NumTex"));
        Assert.False(_images.gameObject.activeSelf);
        Click(Bag + "Header/Decroate");
        Assert.True(_images.gameObject.activeSelf && !_props.gameObject.activeSelf);
        Assert.Equal(new[] { "经典装扮 x1", "星空装扮 x1" }, Rows(_images, "Name", "NumTex"));
        // Row 1 of the decoration list is expected to be item 1002. Its detail panel must show the
        // Common buttons, its name and text, and the texture keyed "1002".
        Click(_images.GetChild(1));
        Assert.True(H.Canvas.FindChild("MorePropInfor").gameObject.activeSelf && H.Canvas.FindChild(Btn + "Common").gameObject.activeSelf);
        Assert.Equal("星空装扮: 夜空主题装扮", H.Text("MorePropInfor/PropInfor/PropName") + ": " + H.Text("MorePropInfor/PropInfor/Decription"));
        Assert.Equal(PublicResPool.totalTexture2DsDic["1002"], H.Get<RawImage>("MorePropInfor/PropInfor/PropImageBG/PropImage").texture);
        Assert.Empty(H.Errors);
    }

    [Fact]
    public void H6_RenameCardAndDecorationFromTheBag()
    {
        Hall(u => { u.Bag[3] = 1; u.Bag[1002] = 1; });
        Click("HallUI/MainBtn/Player");
        Click("HallUI/Content/Player/Btns/Bag");
        Transform _props = H.Canvas.FindChild(Bag + "Scroll View/Viewport/Content/PropParent"), _images = _props.parent.FindChild("ImageParent");
        // Only item 3 is a prop here; 1002 sits in the decoration list.
        Assert.True(Wait(() => _props.childCount == 1));
        Click(_props.GetChild(0));
        Click(Btn + "Common/Use");
        H.Get<InputField>("ChangeNamePrefabs/InputField").text = "alice2";
        Click("ChangeNamePrefabs/ButtonPar/Yes");
        Assert.True(Wait(() => H.Text(Hd + "NameBG/Text") == "alice2"));
        // Using the rename card spends it, so the server count goes from 1 to 0 by the time the
        // header shows the new name.
        Assert.Equal(0, Me.Bag[3]);
        Click(Bag + "Header/Decroate");
        Click(_images.GetChild(1));
        Click(Btn + "Common/Use");
        RawImage _pic = H.Get<RawImage>("HallUI/Content/Player/Content/PlayerInforContent/Scroll View/Viewport/Content/PlayerDecorate/Pic");
        // Using a decoration sets the profile picture to that item's texture; the success message
        // follows.
        Assert.True(Wait(() => _pic.texture == PublicResPool.totalTexture2DsDic["1002"]));
        Assert.Equal("操作成功", H.Text(Msg));
        Assert.Empty(H.Errors);
    }

    [Fact]
    public void H6_WorldSpeakerReachesEveryoneAsABanner()
    {
        Hall(u => u.Bag[2] = 1);
        // The world-speaker dialog opens from the header's system bar.
        Click(Hd + "SystemInfor/SystemInforBG");
        H.Get<InputField>("UseWorldSpeakPrefabs/InputField").text = "今晚八点开黑";
        Click("UseWorldSpeakPrefabs/ButtonPar/Yes");
        Transform _bar = H.Canvas.FindChild(Hd + "SystemInfor/SystemInforBG");
        // The banner is built under the header bar once the server relays the message back.
        Assert.True(Wait(() => _bar.FindChild("WorldSpeakPrefabs") != null));
        Assert.Equal("alice: 今晚八点开黑", Tx(_bar, "WorldSpeakPrefabs/Name/Text") + ": " + Tx(_bar, "WorldSpeakPrefabs/Mask/Content/Text"));
        // Sending spends the single world-speaker item.
        Assert.Equal(0, Me.Bag[2]);
        // Advancing engine time by 5.1 seconds must remove the banner, so it lives no longer than
        // that.
        EngineHost.Run(5.1f);
        Assert.Null(_bar.FindChild("WorldSpeakPrefabs"));
        Assert.Empty(H.Errors);
    }

    [Fact]
    public void H7_ShopListsPropsAndImagesAndBuyRefreshesTheBag()
    {
        Hall();
        Click("HallUI/MainBtn/Shore");
        Transform _props = H.MainUI.shorePropPar, _images = H.MainUI.shoreImagePar;
        Assert.True(Wait(() => _props.childCount == 3));
        // Prop rows read name and price.
        Assert.Equal(new[] { "复盘卡 50", "世界喇叭 100", "改名卡 200" }, Rows(_props, "Name", "NumTex"));
        Click("HallUI/Content/Shore/Tabs/Images");
        // Switching to images hides the prop list.
        Assert.True(Wait(() => _images.childCount == 3) && !_props.gameObject.activeSelf);
        Assert.Equal("星空装扮 300", Rows(_images, "Name", "NumTex")[1]);
        Click("HallUI/Content/Shore/Tabs/Props");
        // Waits until the prop tab holds its goods again, first id "1", before a row is picked.
        Assert.True(Wait(() => H.MainUI.ShoreProps.goods[0].id == "1"));
        // Row 1 is the 100-coin item. The add button raises the typed 1 to 2, so the bag expects
        // x2 and the coin total 800 after paying 2 × 100.
        Click(_props.GetChild(1));
        H.Get<InputField>(Btn + "Shores/BuyNum").text = "1";
        Click(Btn + "Shores/BuyNum/add");
        Click(Btn + "Shores/Buys");
        Transform _bag = H.Canvas.FindChild(Bag + "Scroll View/Viewport/Content/PropParent");
        // The bag's prop list must hold the bought item once the purchase refreshes it.
        Assert.True(Wait(() => _bag.childCount == 1));
        Assert.Equal(new[] { "世界喇叭 x2" }, Rows(_bag, "Name", "NumTex"));
        Assert.Equal("操作成功", H.Text(Msg));
        Assert.Equal(800, Me.Coins);
        Assert.Empty(H.Errors);
    }

    [Fact]
    public void H7_CashShopPaysThroughBillingAndPush1001ReloadsTheProfile()
    {
        Hall();
        Click(Hd + "Cash");
        Transform _cash = H.MainUI.shoreCashPar;
        Assert.True(Wait(() => _cash.childCount == 2));
        Assert.Equal(new[] { "60钻石 6", "300钻石 30" }, Rows(_cash, "Name", "NumTex"));
        // Row 0 is the 60-diamond offer.
        Click(_cash.GetChild(0));
        H.Get<InputField>(Btn + "Shores/BuyNum").text = "1";
        Click(Btn + "Shores/Buys");
        // The billing side answers unpaid to GtoPay.orderBack, which logs it as an error.
        Assert.True(Wait(() => H.Errors.Any(e => e.Contains("unpaid"))));
        // The logged line is "Error: " followed by the billing JSON. Stripping the prefix leaves
        // the order, whose transid is passed to Server.Paid.
        JsonData _answer = JsonMapper.ToObject(H.Errors.First(e => e.Contains("unpaid")).Substring("Error: ".Length));
        // Until the order is paid, the cash count stays 0.
        Assert.Equal("0", H.Text(Hd + "Cash/Text"));
        Assert.True(Server.Paid((string)_answer["transid"]));
        // Marking the order paid leads to the profile reload, after which the header shows 60.
        Assert.True(Wait(() => H.Text(Hd + "Cash/Text") == "60"));
        Assert.Equal("操作成功", H.Text(Msg));
    }

    [Fact]
    public void H8_RankingBoardsAndMyRank()
    {
        Hall(u => u.Scores = 30);
        // Alice has 30, bob 50, carl 40 and dave 10. Erin has no score but paid 6, so she tops the
        // money board and ends last on the score board with 0.
        Db(s => { Add("bob").Scores = 50; Add("carl").Scores = 40; Add("dave").Scores = 10; Add("erin").TotalPayment = 6; });
        Click("HallUI/MainBtn/Rank");
        Transform _score = H.MainUI.scorePar, _mine = H.Canvas.FindChild(Rank + "Content/MyselfRanking/Score");
        Assert.True(Wait(() => _score.childCount == 5 && Tx(_mine, "ScoreTex/Value") == "30"));
        Assert.Equal(new[] { "bob 积分 50", "carl 积分 40", "alice 积分 30", "dave 积分 10", "erin 积分 0" }, Rows(_score, "Name", "ScoreTex", "ScoreTex/Value"));
        // Only the first three rows show a rank icon; from the fourth row the position is plain
        // text, "No.4".
        Assert.Equal(new[] { true, true, true, false, false }, _score.Cast<Transform>().Select(r => r.FindChild("RankIcon").gameObject.activeSelf));
        Assert.Equal("No.4", Tx(_score.GetChild(3), "RankingIndex"));
        // Alice's 30 is third of five, so her own line ends in 3.
        Assert.Equal("我的排名      :3", Tx(_mine, "RankingIndex"));
        Click(Rank + "Btns/Money");
        // The Money tab hides the score list and fills its own list with the same five players.
        Assert.True(Wait(() => H.MainUI.moneyPar.childCount == 5) && !_score.gameObject.activeSelf);
        Assert.Equal("erin 充值 6", Rows(H.MainUI.moneyPar, "Name", "ScoreTex", "ScoreTex/Value")[0]);
        // The "my rank" panel switches from the score entry to the money entry.
        Assert.True(Wait(() => H.Canvas.FindChild(Rank + "Content/MyselfRanking/Money").gameObject.activeSelf && !_mine.gameObject.activeSelf));
        Assert.Empty(H.Errors);
    }
}

// One test for each thing the game lets a player do, from the start scene as a player goes.
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test begins with Play.Menu. Its first call starts the game, and later calls reset the
/// shared singletons and reload the menu. Tests run one at a time because of the assembly attribute
/// in Play.
/// </summary>
public class PlayerTests
{
	[Fact]
	public void Start_keeps_the_persistent_objects_and_plays_the_menu_sounds()
	{
		Play.Menu();
		Play.Run("press start", "wait 1");
		// Resending Start to PreLoad repeats its start from the map. The menu returning, with
		// Preload's objects still found, is what the asserts check.
		GameObject.Find("PreLoad").SendMessage("Start");
		Play.Run("wait 0.5");
		Assert.Equal("menu", Host.SceneName);
		foreach (string name in new[] { "locker", "masker", "Android", "AudioManager", "ItselfKeyMonitor", "PreLoad" })
			Assert.NotNull(GameObject.Find(name));
		Assert.True(Play.Source("bg").isPlaying);
		Assert.True(Play.Source("common1").isPlaying);
		// The stub AndroidControl prints the screen it is told about.
		Assert.True(Play.Printed("UTAshowTableScreen HOME"));
	}

	[Fact]
	public void Sound_buttons_switch_music_and_effects_and_a_restart_keeps_them()
	{
		Play.Menu();
		// One press of each button mutes both channels and switches both sprites to their "_mute"
		// names.
		Play.Run("press bgSound", "press effectSound");
		Assert.False(Play.Source("bg").isPlaying);
		Assert.False(Play.Source("common1").isPlaying);
		Assert.Equal("ck_button_music_mute", Play.Find("bgSound").GetComponent<tk2dSprite>().CurrentSprite.name);
		Assert.Equal("ck_button_effect_mute", Play.Find("effectSound").GetComponent<tk2dSprite>().CurrentSprite.name);

		// a restart: the settings are read back from the file by the start
		Application.persistentDataPath = Application.persistentDataPath;
		// Both settings are set back to 1 in memory, so reading 0 after Start proves they were
		// loaded from storage.
		Exchange.bgSound = Exchange.effectSound = 1;
		GameObject.Find("PreLoad").SendMessage("Start");
		Play.Run("wait 0.5");
		Assert.Equal(0, Exchange.bgSound);
		Assert.Equal(0, Exchange.effectSound);
		Assert.False(Play.Source("bg").isPlaying);

		Play.Run("press bgSound", "press effectSound");
		// Unmuting writes 1 under "bgSound" to PlayerPrefs.
		Assert.Equal(1, PlayerPrefs.GetInt("bgSound", 0));
		Assert.True(Play.Source("bg").isPlaying);
	}

	[Fact]
	public void Start_button_loads_the_map_after_its_tween()
	{
		Play.Menu();
		Play.Run("press start", "wait 0.5");
		Assert.Equal("home", Host.SceneName);
	}

	[Fact]
	public void Quit_panel_closes_or_ends_the_game()
	{
		Play.Menu();
		// Escape opens the exit panel. buttonClose only closes it, while quit followed by
		// buttonQuit sets Host.QuitRequested, which Play.Menu clears for the next test.
		Play.Run("key Escape");
		Assert.NotNull(Play.Find("PanelExit(Clone)"));
		Play.Run("press buttonClose", "wait 0.2");
		Assert.Null(Play.Find("PanelExit(Clone)"));
		Assert.False(Host.QuitRequested);

		Play.Run("press quit", "press buttonQuit");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void Online_list_shows_an_entry_on_the_menu_and_the_map()
	{
		string url = Play.Url;
		using HttpListener server = Play.Serve("{\"xcx\":[{\"id\":\"wxA\",\"pic1\":\"" + url + "a.png\",\"pic2\":\"" + url + "a.png\",\"path\":\"pages/a\",\"isForceOpen\":false},"
			+ "{\"id\":\"wxB\",\"pic1\":\"" + url + "b.png\",\"pic2\":\"" + url + "b.png\",\"path\":\"pages/b\",\"isForceOpen\":false}]}");

		Play.Menu();
		MainJson.getInstance().OnlineJson = url + "list";
		// MainJson is a process-wide singleton, so the url is set and init is called again here.
		// The answer arrives on another thread, hence WaitFor.
		MainJson.getInstance().init();
		Tile tile = Play.Find("buttonWX").GetComponent<Tile>();
		Assert.True(Play.WaitFor(() => tile.id != null));
		Assert.Equal(2, ADControl.getInstance().wxList.Count);
		Assert.NotNull(tile.GetComponent<SpriteRenderer>().sprite);

		string shown = tile.id;
		// Pressing the shown entry records its id as clicked (1) and prints the stub's OpenS call.
		Play.Run("press buttonWX");
		Assert.Equal(1, PlayerPrefs.GetInt(shown, 0));
		Assert.True(Play.Printed("OpenS " + shown));

		Play.Run("press start", "wait 1");
		GameObject panelWX = Play.Find("panelWX");
		Assert.NotNull(panelWX);
		// The map's panel shows an entry other than the one clicked on the menu.
		Assert.NotEqual(shown, panelWX.GetComponent<Tile>().id);
		Play.Run("press pushClose", "press buttonClose", "wait 0.2");
		Assert.Null(Play.Find("panelWX"));

		// The url is cleared so the following tests, sharing MainJson, fetch nothing.
		MainJson.getInstance().OnlineJson = string.Empty;
	}

	[Fact]
	public void Map_saves_the_choice_and_opens_the_picture_after_the_loading_panel()
	{
		Play.Menu();
		Play.Run("press start", "wait 1", "press Canvas3");
		// Pressing a picture on the map stores its name and writes the "ck_scroll" key before the
		// loading panel opens. The scene changes 3.5 seconds later.
		Assert.Equal("Canvas3", Exchange.CanvasName);
		Assert.True(PlayerPrefs.HasKey("ck_scroll"));
		Assert.NotNull(Play.Find("PanelLoading(Clone)"));
		Play.Run("wait 3.5");
		Assert.Equal("colorGame3", Host.SceneName);

		Play.Menu();
		// Two Escapes on the map lead back to the menu.
		Play.Run("press start", "wait 1", "key Escape", "key Escape", "wait 0.2");
		Assert.Equal("menu", Host.SceneName);
	}

	[Fact]
	public void Push_panel_opens_its_pictures_and_gives_the_key_back_on_close()
	{
		Play.Menu();
		Play.Run("press start", "wait 1");
		// On reaching the map the push panel is open, and its picture button "21" is found.
		Assert.NotNull(Play.Find("21"));
		Play.Run("press pushClose", "wait 0.2");
		Assert.Null(Play.Find("PanelMenuPush(Clone)"));
		// Closing the push panel hands the key receiver back to PanelHome.
		Assert.Equal(Play.Find("PanelHome"), keyMonitor.getInstance().CurrentReceiver);

		Play.Menu();
		Play.Run("press start", "wait 1", "press 22", "wait 3.5");
		Assert.Equal("colorGame22", Host.SceneName);
	}

	[Fact]
	public void Colouring_a_part_stamps_a_score_and_saves_the_drawing()
	{
		Play.OpenPicture(1);
		Transform line = Play.ColourPart(1);
		Assert.True(Play.Painted(Play.Draw(line)) > 0);

		Play.Run("press back", "wait 0.5");
		// The stamp text is read while PanelChuo is shown, then compared with the score saved once
		// it has gone.
		string stamp = Play.Find("PanelChuo(Clone)").transform.Find("text").GetComponent<tk2dTextMesh>().text;
		Play.Run("wait 4");
		Assert.Null(Play.Find("PanelChuo(Clone)"));
		int score = PlayerPrefs.GetInt("ck_Canvas1_item1", 0);
		// The saved score for this part lies between 61 and 100.
		Assert.InRange(score, 61, 100);
		Assert.Equal(stamp, score.ToString());
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "map1", "Canvas1", "item1", "1.png")));
	}

	[Fact]
	public void Tools_erase_show_the_outline_and_change_the_crayon()
	{
		Play.OpenPicture(2);
		Transform line = Play.ColourPart(1);
		PanelDraw draw = Play.Find("panel_draw").GetComponent<PanelDraw>();
		// buttonNormalAll toggles the outline. The first press shows "normal" and hides "draw",
		// and the second press shows "draw" again.
		Play.Run("press buttonNormalAll");
		Assert.True(line.Find("normal").GetComponent<MeshRenderer>().enabled);
		Assert.False(line.Find("draw").GetComponent<SpriteRenderer>().enabled);
		Play.Run("press buttonNormalAll");
		Assert.True(line.Find("draw").GetComponent<SpriteRenderer>().enabled);

		int painted = Play.Painted(Play.Draw(line));
		var r = Play.FirstRegion(line);
		int mid = (r.from + r.to) / 2;
		Assert.NotEqual(Color.white, Play.Draw(line).GetPixel(mid, r.y));
		Play.Run("press buttonEraser");
		// The eraser drag spans the whole region, from its first pixel to its last. Its middle
		// pixel turns white, and Painted, which counts opaque non-white pixels, drops.
		Play.Run("drag " + Play.Xy(Play.Pixel(line, r.from, r.y)) + " " + Play.Xy(Play.Pixel(line, r.to, r.y)));
		Assert.Equal(Color.white, Play.Draw(line).GetPixel(mid, r.y));
		Assert.True(Play.Painted(Play.Draw(line)) < painted);
		Play.Run("press buttonEraser");

		// the background, outside the part, while zoomed
		Transform bgPaint = Play.Find("bgPaint").transform;
		Texture2D bg = bgPaint.GetComponent<SpriteRenderer>().sprite.texture;
		// This converts screen point (425, 720), the middle of the drag below, into a pixel of the
		// background texture: the world offset from child p3, times 100, over the x scale. For
		// example, 1.5 units at scale 0.5 gives pixel 300.
		Vector3 p = (Camera.main.ScreenToWorldPoint(new Vector3(425, 720, 0)) - bgPaint.Find("p3").position) * 100f / bgPaint.localScale.x;
		Play.Run("drag 400 720 450 720");
		Assert.Equal(draw.currentColor, bg.GetPixel((int)p.x, (int)p.y));
	}

	[Fact]
	public void Palette_buttons_choose_the_colour_and_stickers_come_off_and_go_back()
	{
		Play.OpenPicture(2);
		Play.ColourPart(1);
		PanelDraw draw = Play.Find("panel_draw").GetComponent<PanelDraw>();
		GameObject other = Host.AllObjects()
			.First(b => b.tag == "colorButton" && !b.GetComponent<tk2dSprite>().color.Equals(draw.currentColor));
		Play.Tap(other);
		Assert.Equal(other.GetComponent<tk2dSprite>().color, draw.currentColor);

		Vector3 done = Camera.main.WorldToScreenPoint(Play.Find("buttonDone").transform.position);
		// Dragging 200 screen units down from buttonDone pulls off a sticker, "tiny(Clone)".
		// Dropping it back on buttonDone removes it.
		Play.Run("drag " + Play.Xy(done) + " " + Play.Xy(done - new Vector3(0, 200, 0)));
		GameObject tiny = Play.Find("tiny(Clone)");
		Assert.NotNull(tiny);
		Play.Run("drag " + Play.Xy(Camera.main.WorldToScreenPoint(tiny.transform.position)) + " " + Play.Xy(done), "wait 0.1");
		Assert.Null(Play.Find("tiny(Clone)"));
	}

	[Fact]
	public void Reopened_picture_loads_the_saved_drawing_and_lets_the_parts_move_once_all_are_coloured()
	{
		Play.OpenPicture(1);
		Transform item = Play.Find("item3").transform;
		Vector3 from = item.position;
		string at = Play.Xy(Camera.main.WorldToScreenPoint(Play.Line(3, 1).GetComponent<Collider>().bounds.center));
		// up is a drag from the part's centre to a point 20 screen units higher.
		string up = at + " " + at.Split(' ')[0] + " " + (float.Parse(at.Split(' ')[1], System.Globalization.CultureInfo.InvariantCulture) + 20);
		Play.Run("drag " + up);
		Assert.Equal(from, item.position);   // nothing coloured yet: the parts stay put

		Play.ColourAllParts();
		// Once every part is coloured, canvasEffect holds "winCanvas1". Quitting then prints
		// finish_scene and sets "map1Canvas2" to 1.
		Assert.Equal("winCanvas1", Play.Source("canvasEffect").clip.name);
		Play.Run("press back", "press buttonQuit", "wait 0.5");
		Assert.True(Play.Printed("finish_scene scene1"));
		Assert.Equal(1, PlayerPrefs.GetInt("map1Canvas2", 0));

		Play.Run("press Canvas1", "wait 3.5");
		Assert.True(Play.Painted(Play.Draw(Play.Line(2, 1))) > 0);
		item = Play.Find("item3").transform;
		from = item.position;
		Play.Run("drag " + up);
		// Once the picture is done, the part moves up but stays between move.height.y and
		// move.height.x.
		Assert.True(item.position.y > from.y);
		ItemMove move = item.GetComponent<ItemMove>();
		Assert.InRange(item.position.y, move.height.y, move.height.x);
	}

	[Fact]
	public void Picture_two_done_pauses_and_resumes_its_first_two_animations_on_a_tap()
	{
		Play.OpenPicture(2);
		tk2dSpriteAnimator an1 = Play.Find("an1").GetComponent<tk2dSpriteAnimator>(), an2 = Play.Find("an2").GetComponent<tk2dSpriteAnimator>();
		Play.Run("press an1");
		Assert.False(an1.Paused);   // not done yet
		Play.ColourAllParts();
		// Before the picture is done a press does not pause an1. After it is done, a press pauses
		// each animation and a second press resumes it.
		Play.Run("press an1", "press an2");
		Assert.True(an1.Paused && an2.Paused);
		Play.Run("press an1");
		Assert.False(an1.Paused);
	}

	[Fact]
	public void Every_picture_opens_colours_closes_and_loads_its_drawing_back()
	{
		for (int n = 1; n <= Exchange.maxCanvasMap; n++)
		{
			// OpenPicture calls Play.Menu, which empties the printed log, so the Printed checks in
			// each round see only that picture's lines.
			Play.OpenPicture(n);
			Play.ColourPart(1);
			Play.Run("press back", "wait 4");
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "map1", "Canvas" + n, "item1", "1.png")), "picture " + n);
			Play.Run("press back");
			Assert.NotNull(Play.Find("PanelExit(Clone)"));
			Play.Run("press buttonQuit", "wait 0.5");
			Assert.Equal("home", Host.SceneName);
			Assert.True(Play.Printed("StatisticsTime score_scene Canvas" + n + " "), "picture " + n);
			// With one part coloured, quitting prints the score line but no finish_scene.
			Assert.False(Play.Printed("finish_scene"), "picture " + n + " counts as done with one part coloured");
			Assert.True(Play.Source("bg").isPlaying);

			Play.Run("press Canvas" + n, "wait 3.5");
			Assert.True(Play.Painted(Play.Draw(Play.Line(1, 1))) > 0, "picture " + n + " did not load its drawing");
		}
	}

	[Fact]
	public void Pay_panel_quiz_sends_the_pay_and_the_check_answers_unpaid()
	{
		Play.Menu();
		// After the sdk pay command, buttonPay opens the pay panel. Pressing the buttons named by
		// texts t1 to t4 of "up2", in that order, answers the quiz.
		Play.Run("sdk pay homeButton", "press buttonPay");
		GameObject up2 = Play.Find("up2");
		foreach (Transform t in new[] { "t1", "t2", "t3", "t4" }.Select(n => up2.transform.Find(n)))
			Play.Run("press " + t.GetComponent<TextMesh>().text);
		Play.Run("wait 0.2");
		// The stub answers sendPay with its unpaid reply on the next frame, and the game shows
		// that as a toast.
		Assert.True(Play.Printed("SafeCall sendPay"));
		Assert.True(Play.Printed("Toast 未开通支付"));
		Assert.NotNull(Play.Find("buttonDone"));

		// buttonDone sends checkPay, which the stub answers with "none". IsPay stays false.
		Play.Run("press buttonDone", "wait 2.5");
		Assert.True(Play.Printed("Toast 无支付记录"));
		Assert.False(ADControl.getInstance().IsPay);

		Play.Run("press buttonClose", "wait 0.2");
		Assert.Null(Play.Find("PanelPay(Clone)"));
		// Closing the pay panel hands the key receiver back to PanelMenu.
		Assert.Equal(Play.Find("PanelMenu"), keyMonitor.getInstance().CurrentReceiver);
	}

	[Fact]
	public void Sdk_home_buttons_show_the_menu_buttons_and_switch_the_music()
	{
		Play.Menu();
		// Each "sdk home" line reaches ADControl.onHomeButton. After "leftTop 1", buttonParent
		// prints the stub's ShowParentsCenter, and after "rightTop2 1", buttonPay opens the pay
		// panel.
		Play.Run("sdk home leftTop 1", "press buttonParent");
		Assert.True(Play.Printed("ShowParentsCenter"));
		Play.Run("sdk home rightTop2 1", "press buttonPay");
		Assert.NotNull(Play.Find("PanelPay(Clone)"));
		Play.Run("press buttonClose", "sdk home bg 0");
		Assert.False(Play.Source("bg").isPlaying);
		// A successful mini-game answer clears the key receiver and stops common1.
		Play.Run("sdk minigame success");
		Assert.Null(keyMonitor.getInstance().CurrentReceiver);
		Assert.False(Play.Source("common1").isPlaying);
	}

	[Fact]
	public void Rest_reminder_opens_on_the_sdk_call_and_restores_the_banner_when_dismissed()
	{
		Play.Menu();
		// The rest reminder reuses PanelExit without buttonQuit, and holds IsCanShowRest at false
		// while it is open.
		Play.Run("sdk xiuxi");
		Assert.NotNull(Play.Find("PanelExit(Clone)"));
		Assert.Null(Play.Find("buttonQuit"));
		Assert.False(ADControl.getInstance().IsCanShowRest);
		// The log is emptied so the showBanner check sees only what follows the dismissal.
		Host.TakePrinted();
		Play.Run("press buttonClose", "wait 0.2");
		Assert.Null(Play.Find("PanelExit(Clone)"));
		Assert.True(ADControl.getInstance().IsCanShowRest);
		Assert.True(Play.Printed("showBanner"));
	}

	[Fact]
	public void Loading_panel_holds_the_key_asks_for_native_ads_and_closes_after_three_seconds()
	{
		Play.Menu();
		Play.Run("press start", "wait 1", "press Canvas13");
		GameObject loading = Play.Find("PanelLoading(Clone)");
		// While loading, the panel holds the key receiver, so Escape does not leave it. The scene
		// is still "home" at 2 seconds and becomes the picture by 3.5 seconds.
		Assert.Equal(loading, keyMonitor.getInstance().CurrentReceiver);
		Assert.True(Play.Printed("showNative"));
		Play.Run("key Escape", "wait 2");
		Assert.Equal("home", Host.SceneName);
		Play.Run("wait 1.5");
		Assert.Equal("colorGame13", Host.SceneName);
	}

	[Fact]
	public void Package_check_blackens_the_screen_on_android_only_for_a_strange_package()
	{
		Play.Menu();
		Transform camera = Camera.main.transform;
		string data = Application.persistentDataPath;
		try
		{
			// On Android, a data path under the expected package leaves the camera at (0, 0, -10).
			// Another package moves it to (0, 10, -10) on a black background.
			Application.platform = RuntimePlatform.Android;
			Application.persistentDataPath = "/data/data/com.example.coloring/files";
			Scenes.SelectHard(camera.gameObject);
			Play.Run("wait 0.1");
			Assert.Equal(new Vector3(0, 0, -10), camera.position);

			Application.persistentDataPath = "/data/data/com.other.app/files";
			Scenes.SelectHard(camera.gameObject);
			Play.Run("wait 0.1");
			Assert.Equal(new Vector3(0, 10, -10), camera.position);
			Assert.Equal(Color.black, camera.GetComponent<Camera>().backgroundColor);
		}
		finally
		{
			// The platform, data path and camera are restored, and the menu is reloaded even when
			// an assert fails, because every later test shares them.
			Application.platform = RuntimePlatform.WindowsEditor;
			Application.persistentDataPath = data;
			camera.position = new Vector3(0, 0, -10);
			Play.Menu();
		}
	}
}

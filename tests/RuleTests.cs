// The rules the game rests on: where paint lands, the score, the sound bundle, the pay quiz, the lock, the online list.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
	/// <summary>
	/// Strokes from the first pixel of the region that Play.FirstRegion reports, which spans r.from
	/// to r.to on row r.y, to 20 pixels past r.to, across the border, then checks where the paint
	/// landed.
	/// </summary>
	[Fact]
	public void Paint_and_eraser_stay_inside_the_touched_region_of_the_mask()
	{
		Play.OpenPicture(5);
		Transform line = Play.Line(1, 1);
		Play.Tap(line.gameObject);
		Play.Run("wait 1.5");
		Texture2D check = Play.Check(line), draw = Play.Draw(line);
		var r = Play.FirstRegion(line);
		// a stroke from the region's first pixel across the border into the next region
		Play.Run("drag " + Play.Xy(Play.Pixel(line, r.from, r.y)) + " " + Play.Xy(Play.Pixel(line, r.to + 20, r.y)));
		Color region = check.GetPixel(r.from, r.y);
		int inside = 0;
		for (int y = 0; y < check.height; y++)
			for (int x = 0; x < check.width; x++)
			{
				// Any pixel of the draw texture that is not pure white counts as painted, and each
				// one must carry the mask colour of the touched region.
				bool painted = !draw.GetPixel(x, y).Equals(Color.white);
				if (painted) Assert.Equal(region, check.GetPixel(x, y));
				if (painted) inside++;
			}
		Assert.True(inside > 0);
		// The pixel 10 past r.to lies on the stroke but beyond the border, so it must stay white.
		Assert.Equal(Color.white, draw.GetPixel(r.to + 10, r.y));

		// The eraser stroke lies wholly beyond r.to, where no paint landed, so the painted count
		// must stay equal to inside.
		Play.Run("press buttonEraser");
		Play.Run("drag " + Play.Xy(Play.Pixel(line, r.to + 20, r.y)) + " " + Play.Xy(Play.Pixel(line, r.to + 30, r.y)));
		Assert.Equal(inside, Play.Painted(draw));
	}

	[Fact]
	public void Score_is_sixty_plus_forty_times_the_coloured_share_of_the_part()
	{
		Play.OpenPicture(6);
		Transform line = Play.ColourPart(1);
		Texture2D check = Play.Check(line), draw = Play.Draw(line);
		// The share is painted pixels over non-transparent mask pixels; 300 painted of 600 gives
		// 0.5, and 0.5 * 40 + 60 = 80.
		double share = (double)Play.Painted(draw) / check.GetPixels().Count(c => c.a != 0f);
		// Leaving with back is what stores the score that is read below; since expected is at
		// least 60, a missing key read as 0 fails.
		Play.Run("press back", "wait 4");
		// Math.Min caps the score at 100 even if the share rounds above 1.
		int expected = Math.Min(100, (int)Mathf.Round((float)share * 40 + 60));
		Assert.Equal(expected, PlayerPrefs.GetInt("ck_Canvas6_item1", 0));
	}

	[Fact]
	public void Sound_bundle_is_decrypted_and_the_parts_clip_plays_on_zoom()
	{
		Play.OpenPicture(3);
		Play.Tap(Play.Line(4, 1).gameObject);
		Play.Run("wait 0.2");
		AudioSource voice = Play.Source("canvasEffect");
		// The clip is named after the tapped part, item4 for part 4, so the right sound was
		// picked.
		Assert.Equal("item4", voice.clip.name);
		Assert.True(voice.isPlaying);
	}

	[Fact]
	public void Picture_eleven_on_a_wide_screen_leaves_its_sixth_part_in_its_own_place()
	{
		Play.OpenPicture(11);
		// The last argument compares to 3 decimal places.
		Assert.Equal(-1.4f, Play.Find("item6").transform.localPosition.x, 3);   // the host's grid: part 6 in the second column
	}

	[Fact]
	public void Pay_quiz_wrong_answer_fails_and_only_a_test_can_make_the_service_answer_paid()
	{
		Play.Menu();
		Play.Run("sdk pay homeButton", "press buttonPay");
		Transform up2 = Play.Find("up2").transform;
		string[] asked = Enumerable.Range(1, 4).Select(i => up2.Find("t" + i).GetComponent<TextMesh>().text).ToArray();
		// Pressing four numbers from 1 to 10 that are not among the shown words makes the answer
		// surely wrong.
		foreach (string word in Enumerable.Range(1, 10).Select(i => i.ToString()).Where(w => !asked.Contains(w)).Take(4))
			Play.Run("press " + word);
		Assert.True(Play.Printed("Toast 验证失败"));
		Assert.False(Play.Printed("SafeCall sendPay"));

		AndroidControl.SetPaid(true);
		Play.Run("press buttonPay");
		// The words are read again for the quiz shown after the second press.
		asked = Enumerable.Range(1, 4).Select(i => up2.Find("t" + i).GetComponent<TextMesh>().text).ToArray();
		foreach (string word in asked) Play.Run("press " + word);
		Play.Run("wait 0.2");
		Assert.True(ADControl.getInstance().IsPay);
		Assert.True(Play.Printed("Toast 支付成功"));
	}

	[Fact]
	public void Escape_is_ignored_while_the_screen_is_locked()
	{
		Play.Menu();
		// While locked, Escape must open no exit panel; after unlockAll the same key opens it.
		LockScreen.getInstance().lockAll();
		Play.Run("key Escape");
		Assert.Null(Play.Find("PanelExit(Clone)"));
		LockScreen.getInstance().unlockAll();
		Play.Run("key Escape");
		Assert.NotNull(Play.Find("PanelExit(Clone)"));
	}

	[Theory]
	[InlineData("http://127.0.0.1:9/none", null)]
	[InlineData("not a url", null)]
	[InlineData("list", "{\"xcx\": [")]
	public void Online_list_stays_empty_when_the_list_cannot_be_had_and_is_asked_again_on_the_map(string url, string badJson)
	{
		using System.Net.HttpListener server = badJson == null ? null : Play.Serve(badJson);
		Play.Menu();
		MainJson.getInstance().OnlineJson = badJson == null ? url : Play.Url + url;
		MainJson.getInstance().init();
		// The predicate is never true, so this just waits the full 1.5 seconds.
		Play.WaitFor(() => false, 1.5f);
		Assert.Empty(ADControl.getInstance().wxList);
		Assert.Null(Play.Find("buttonWX").GetComponent<Tile>().id);
		Assert.DoesNotContain(Host.Printed, l => l.Contains("Exception"));

		// the map asks again, and a good list is taken then
		server?.Close();
		using (Play.Serve("{\"xcx\":[{\"id\":\"wxR\",\"pic1\":\"" + Play.Url + "r.png\",\"pic2\":\"" + Play.Url + "r.png\",\"path\":\"pages/r\",\"isForceOpen\":false}]}"))
		{
			MainJson.getInstance().OnlineJson = Play.Url + "list";
			Play.Run("press start", "wait 1");
			Assert.Equal("home", Host.SceneName);
			Assert.True(Play.WaitFor(() => ADControl.getInstance().wxList.Count == 1));
		}
		// Clears the URL so that later tests do not reach the closed local server.
		MainJson.getInstance().OnlineJson = string.Empty;
	}
}

/*
 * Holds static settings shared across scenes: map and canvas names, sound settings, display
 * toggles, and the key string PanelHome uses to XOR-decode sound bundles.
 */
using UnityEngine;

public class Exchange{
	public static string MapName = "map1";

	public static string CanvasName = "Canvas0";

    public static string CanvasDone = "Canvas0";

    public static GameObject visibleGO = null;

    public static int bgSound = 1;

    public static int effectSound = 1;

    public static bool isShowProductIcon = false;

    public static bool isPlayMovie = true;

    public static string all2ToB = "Exchange";

    public static int maxCanvasMap = 22;

    public static bool isShowAll = false;

}

/*
 * Static paths, read by name, of the sound effects for buttons, item selection, bench bars,
 * popups, shine and footsteps; the move-in and move-out entries share one clip each. Being static
 * fields rather than constants, they can be reassigned at run time.
 */
using UnityEngine;

public class GameResPath : MonoBehaviour
{	
	#region SFX
	public static string SFX_BUTTON_MOVE_IN = "CommonAudio/button_move";
	public static string SFX_BUTTON_MOVE_OUT = "CommonAudio/button_move";
	public static string SFX_BUTTON_CLICK = "CommonAudio/button_click";
	public static string SFX_ITEM_SELECT = "CommonAudio/item_select";
	public static string SFX_BENCHBAR_MOVE_IN = "CommonAudio/benchbar_move";
	public static string SFX_BENCHBAR_MOVE_OUT = "CommonAudio/benchbar_move";
	public static string SFX_POPUP_OPEN = "CommonAudio/popup_open";
	public static string SFX_POPUP_CLOSE = "CommonAudio/popup_close";
	public static string SFX_SHINY = "CommonAudio/shiny";
	public static string SFX_FOOTSTEP = "GameAudio/footstep";
	#endregion
}

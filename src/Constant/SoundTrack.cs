/*
 * Resource path strings for the game's sound clips, held as static readonly fields so callers
 * refer to them by name.
 */
namespace Constant
{
	public struct SoundTrack
	{
		public static readonly string MainMenuBG = "SFX/Background/Manimenu_Game Play Music";
		public static readonly string BackpackEnquip = "SFX/MainGame/equip_item";
		public static readonly string WheelLoop = "SFX/Wheel/wheel_of_fortune_loop";
		public static readonly string WheelWin = "SFX/Wheel/wheel_of_fortune_win";
		public static readonly string ResultWinStar = "SFX/MainGame/Result_popup_star";
	}
}

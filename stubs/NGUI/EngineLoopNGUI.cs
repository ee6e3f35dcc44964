// Replacement for NGUI's session state: the engine stand-in's NewSession hook resetting the NGUI replacement's static state (language, sound volume, pressed objects).
namespace UnityEngine
{
	public static partial class EngineLoop
	{
		static partial void ResetNGUI()
		{
			global::Localization.ResetSession();
			global::NGUITools.ResetSession();
			global::UICamera.ResetSession();
		}
	}
}

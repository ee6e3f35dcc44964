/*
 * Draws one wide button per test scene name and loads that scene by name when the button is
 * pressed.
 */
using UnityEngine;

public class TestMenuController : MonoBehaviour
{
	protected string[] TestSceneNames_ = 
	{
		"test_jishin",
		"test_kusari",
		"test_mogura",
		"test_debu",
		"test_tsukushi",
		"test_kazan",
		"test_kame"
	};

	private void Awake()
	{
	}

	private void Update()
	{
	}

	private void OnGUI()
	{
		float buttonHeightRatio = 0.125f;

		GUI.skin.label.alignment = TextAnchor.MiddleCenter;

		// The area starts 10% from the top, and seven buttons at 12.5% of screen height fill
		// 87.5%, so more names would run past the bottom.
		GUILayout.BeginArea(new Rect(0.1f * Screen.width, 0.1f * Screen.height, Screen.width, Screen.height));
		GUILayout.BeginVertical();

		for(int i = 0; i < TestSceneNames_.Length; i++)
		{
			if(GUILayout.Button(TestSceneNames_[i], GUILayout.Width(0.8f * Screen.width), GUILayout.Height(buttonHeightRatio * Screen.height)))
			{
				Debug.Log("Pressed " + TestSceneNames_[i]);
				Application.LoadLevel(TestSceneNames_[i]);
			}
		}

		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}

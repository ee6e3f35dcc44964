// Replacement for NGUI UICamera (the input source): a static driver for the host and tests. Press/Release/Tap send a touched object the messages NGUI sends it: OnPress(true), OnPress(false), then OnClick when released on the pressed object.
using System.Collections.Generic;
using UnityEngine;

public static class UICamera
{
	// Objects pressed and not yet released (several touches may be down at once).
	static readonly List<GameObject> mPressed = new List<GameObject>();

	// A touch begins on go. Returns false when go cannot be touched (missing, inactive, or a
	// disabled UIButton, whose collider NGUI turns off) or is already pressed.
	public static bool Press( GameObject go )
	{
		if( !Touchable( go ) || mPressed.Contains( go ) ) return false;
		mPressed.Add( go );
		go.SendMessage( "OnPress", true, SendMessageOptions.DontRequireReceiver );
		return true;
	}

	// The touch on go ends: OnPress(false) to it, then OnClick if it can still be touched.
	// Returns false when go was not pressed.
	public static bool Release( GameObject go )
	{
		if( (object)go == null || !mPressed.Remove( go ) ) return false;
		if( go == null ) return true;
		go.SendMessage( "OnPress", false, SendMessageOptions.DontRequireReceiver );
		if( Touchable( go ) ) go.SendMessage( "OnClick", null, SendMessageOptions.DontRequireReceiver );
		return true;
	}

	// Press and release on go at once. Returns false when go cannot be touched.
	public static bool Tap( GameObject go )
	{
		return Press( go ) && Release( go );
	}

	static bool Touchable( GameObject go )
	{
		if( go == null || !go.activeInHierarchy ) return false;
		UIButton button = go.GetComponent<UIButton>();
		return button == null || button.isEnabled;
	}

	internal static void ResetSession()
	{
		mPressed.Clear();
	}
}

// Replacement for NGUI UIButton: on the OnClick message (see UICamera) it executes its onClick delegates, only while enabled. A disabled button also gets no input from UICamera (in NGUI disabling turns its collider off).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool mIsEnabled = true;

	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set { mIsEnabled = value; }
	}

	void OnClick()
	{
		if( !isEnabled ) return;
		EventDelegate.Execute( onClick );
	}
}

// Replacement for NGUI UIInput: a text field whose label shows its text. Setting value (the player typing) sets the label's text and executes onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public string value
	{
		get { return label.text; }
		set
		{
			if( label.text == value ) return;
			label.text = value;
			EventDelegate.Execute( onChange );
		}
	}
}

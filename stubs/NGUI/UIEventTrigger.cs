// Replacement for NGUI UIEventTrigger: turns the input messages on its object into its delegate lists (OnPress(true) -> onPress, OnPress(false) -> onRelease, OnDragOver, OnDragOut, OnSelect(false) -> onDeselect).
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onDragOver = new List<EventDelegate>();
	public List<EventDelegate> onDragOut = new List<EventDelegate>();
	public List<EventDelegate> onDeselect = new List<EventDelegate>();

	void OnPress( bool pressed )
	{
		EventDelegate.Execute( pressed ? onPress : onRelease );
	}

	void OnDragOver( GameObject draggedObject )
	{
		EventDelegate.Execute( onDragOver );
	}

	void OnDragOut( GameObject draggedObject )
	{
		EventDelegate.Execute( onDragOut );
	}

	void OnSelect( bool selected )
	{
		if( !selected ) EventDelegate.Execute( onDeselect );
	}
}

// Replacement for NGUI EventDelegate: a call to a method by name on a target behaviour (public or not, found by reflection), or to a C# delegate; lists of them are executed by UIButton, UIEventTrigger and UITweener.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCallback;
	MethodInfo mMethod;

	public EventDelegate( MonoBehaviour target, string methodName )
	{
		mTarget = target;
		mMethodName = methodName;
	}

	public EventDelegate( Callback call )
	{
		mCallback = call;
	}

	public static void Execute( List<EventDelegate> list )
	{
		if( list == null ) return;
		// By index: a call may add to the list.
		for( int i = 0; i < list.Count; ++i )
		{
			if( list[i] != null ) list[i].Execute();
		}
	}

	// Adds a delegate calling callback unless the list already has one for it.
	public static EventDelegate Add( List<EventDelegate> list, Callback callback )
	{
		foreach( EventDelegate del in list )
		{
			if( del != null && del.mCallback != null && del.mCallback.Equals( callback ) ) return del;
		}
		EventDelegate added = new EventDelegate( callback );
		list.Add( added );
		return added;
	}

	internal void Execute()
	{
		if( mCallback != null )
		{
			mCallback();
			return;
		}
		if( mTarget == null || string.IsNullOrEmpty( mMethodName ) ) return;
		if( mMethod == null )
		{
			mMethod = FindMethod( mTarget.GetType(), mMethodName );
			if( mMethod == null )
			{
				Debug.LogError( "EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()" );
				return;
			}
		}
		try
		{
			mMethod.Invoke( mTarget, null );
		}
		catch( TargetInvocationException e )
		{
			ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
		}
	}

	static MethodInfo FindMethod( Type type, string name )
	{
		for( Type t = type; t != null; t = t.BaseType )
		{
			MethodInfo m = t.GetMethod( name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null );
			if( m != null ) return m;
		}
		return null;
	}
}

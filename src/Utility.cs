/*
 * Static helpers for rigidbodies, material colors, instancing prefabs under a parent, per-axis
 * transform edits, list copying and random picks.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Utility
{
	private const float RGB255f_ = 255f;
	
	public static void SetRigidbodyIsKinematicWithReset(Rigidbody rigidbody, bool isKinematic)
	{
		// Resets only on a switch from kinematic to non-kinematic, so the body starts moving with
		// no leftover velocity.
		if(rigidbody.isKinematic && !isKinematic)
		{
			ResetRigidbody(rigidbody);
		}
		
		rigidbody.isKinematic = isKinematic;
	}
	
	/// <summary>
	/// Leaves the body non-kinematic whatever its previous state, with zero linear and angular
	/// velocity.
	/// </summary>
	public static void ResetRigidbody(Rigidbody rigidbody)
	{
		rigidbody.inertiaTensorRotation = Quaternion.identity;
		rigidbody.isKinematic = true;
		rigidbody.isKinematic = false;

		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}
	
	public static Color? GetMaterialColor(Material mat)
	{
		Color? color = null;
		
		// _TintColor takes precedence over _Color, and null means the material has neither
		// property.
		if(mat.HasProperty("_TintColor"))
		{
			color = mat.GetColor("_TintColor");
		}
		else if(mat.HasProperty("_Color"))
		{
			color = mat.GetColor("_Color");
		}
		
		return color;
	}
	
	public static void SetMaterialColor(Material mat, Color newColor)
	{
		// Uses the same precedence as GetMaterialColor, so a get followed by a set touches the
		// same property; with neither property it does nothing.
		if(mat.HasProperty("_TintColor"))
		{
			mat.SetColor("_TintColor", newColor);
		}
		else if(mat.HasProperty("_Color"))
		{
			mat.SetColor("_Color", newColor);
		}
	}
	
	public static void SetMaterialAlpha(Material mat, float newAlpha)
	{
		Color? col = Utility.GetMaterialColor(mat);
		if(col.HasValue)
		{
			Color color = col.Value;
			color.a = newAlpha;
			Utility.SetMaterialColor(mat, color);
		}		
	}
		
	public static GameObject InstantiateAsChildOf(string resourcePath, Transform parent, bool overwriteTransformDefaults = true)
	{
		Object obj = Resources.Load(resourcePath);
		GameObject returnGameObj = null;

		// Returns null when nothing loads at resourcePath.
		if(null != obj)
		{
			returnGameObj = InstantiateAsChildOf(obj, parent, overwriteTransformDefaults);
		}
				
		
		return returnGameObj;
}
	
	public static GameObject InstantiateAsChildOf(Object obj, Transform parent, bool overwriteTransformDefaults = true)
	{
		// obj must be a GameObject; assigning the parent keeps the world pose unless
		// overwriteTransformDefaults resets local position, scale and rotation.
		GameObject instance = Object.Instantiate(obj) as GameObject;
		instance.transform.parent = parent;
	
		if(overwriteTransformDefaults)
		{
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localScale = Vector3.one;
			instance.transform.localEulerAngles = Vector3.zero;
		}
		
		return instance;
	}	
	
	public static void ConfigurableJointLimit(ConfigurableJoint configurableJoint, float value)
	{
		// SoftJointLimit is a struct, so it is copied, changed and assigned back for the joint to
		// see the change.
		SoftJointLimit limit = configurableJoint.linearLimit;
		limit.limit = value;
		configurableJoint.linearLimit = limit;
	}
	
	public static void SetTransformUniformScale(Transform trans, float scale)
	{
		trans.localScale = scale * Vector3.one;
	}
	
	
	public static float HorizontalDistance(Vector3 vectorA, Vector3 vectorB)
	{
		// Ignores height: both points are flattened to y = 0.
		return Vector3.Distance(new Vector3(vectorA.x, 0, vectorA.z), new Vector3(vectorB.x, 0, vectorB.z));
	}
		
	public static void SetTransPosX(Transform trans, float x)
	{
		// Position is a struct copy, so each of these setters edits one axis and writes the whole
		// vector back.
		Vector3 pos = trans.position;
		pos.x = x;
		trans.position = pos;
	}
	
	public static void SetTransPosY(Transform trans, float y)
	{
		Vector3 pos = trans.position;
		pos.y = y;
		trans.position = pos;
	}
	
	public static void SetTransPosZ(Transform trans, float z)
	{
		Vector3 pos = trans.position;
		pos.z = z;
		trans.position = pos;
	}
	
	public static void SetLocalTransPosX(Transform trans, float x)
	{
		Vector3 pos = trans.localPosition;
		pos.x = x;
		trans.localPosition = pos;
	}
	
	public static void SetLocalTransPosY(Transform trans, float y)
	{
		Vector3 pos = trans.localPosition;
		pos.y = y;
		trans.localPosition = pos;
	}
	
	public static void SetLocalTransPosZ(Transform trans, float z)
	{
		Vector3 pos = trans.localPosition;
		pos.z = z;
		trans.localPosition = pos;
	}
	
	public static void SetScaleX(Transform trans, float x)
	{
		Vector3 scale = trans.localScale;
		scale.x = x;
		trans.localScale = scale;
	}

	public static void SetScaleY(Transform trans, float y)
	{
		Vector3 scale = trans.localScale;
		scale.y = y;
		trans.localScale = scale;
	}
	
	public static void SetScaleZ(Transform trans, float z)
	{
		Vector3 scale = trans.localScale;
		scale.z = z;
		trans.localScale = scale;
	}

	public static void FollowTargetAbs(Transform trans, Vector3 target, float deltaMove)
	{
		// deltaMove is the fraction of the remaining gap covered per call, clamped by Lerp to 0-1;
		// for example, 0.1 moves a point that is 10 units away by 1 unit.
		trans.position = Vector3.Lerp(trans.position, target, deltaMove);
	}
	
	public static void FollowTargetLocal(Transform trans, Vector3 target, float deltaMove)
	{
		trans.localPosition = Vector3.Lerp(trans.localPosition, target, deltaMove);
	}

	public static float RandomPercentage()
	{
		return Random.Range(0.0f, 100.0f);
	}

	public static void ShallowCopy<T>(List<T> source, List<T> dest)
	{
		// source and dest must be different lists, since dest is cleared before source is read.
		dest.Clear();
		foreach(T t in source)
		{
			dest.Add(t);
		}
	}
	public static Color ColorFromRGB255(int r, int g, int b)
	{
		// Maps 0-255 to 0-1 with alpha 1; for example, (255, 128, 0) gives (1, about 0.502, 0).
		return new Color(r / RGB255f_, g / RGB255f_, b / RGB255f_);
	}
	
	public static T FindRandomElementInList<T>(List<T> list)
	{
		// The integer Range excludes Count, so every valid index can be picked; an empty list
		// throws on access.
		int randomIndex = Random.Range(0, list.Count);
		return list[randomIndex];
	}
}

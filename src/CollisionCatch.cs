/*
 * Relays trigger and collision callbacks to root_ by SendMessage, so root_ must be assigned before
 * any physics event arrives.
 */
using UnityEngine;

public class CollisionCatch : MonoBehaviour
{

	public GameObject root_;
	
	public Collision hitCollision_ = null;
	public Collision hitCollisionStay_ = null;
	
	
	void Awake ()
	{
	}
	
	public void OnTriggerEnter (Collider other)
	{
		root_.SendMessage("TriggerEnter", other);
		
	}
	
	public void OnTriggerStay (Collider other)
	{
		root_.SendMessage("TriggerStay", other);
		
	}
	
	public void OnCollisionEnter (Collision collision)
	{
		hitCollision_ = collision;
		// Sends this component rather than the Collision, so the receiver reads hitCollision_ or
		// hitCollisionStay_ from it.
		root_.SendMessage("CollisionEnter", this);
	}
	
	public void OnCollisionStay (Collision collisionStay)
	{
		hitCollisionStay_ = collisionStay;
		root_.SendMessage("CollisionStay", this);
	}
}

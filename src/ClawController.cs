using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's claw on System/Claw. The D-pad moves it over the stage while it is up; the grab
/// button lowers it, it closes on the enemies under it, and raises them. Pressed again while
/// holding, it opens and drops them, which starts their window for landing in the cauldron. The
/// object's own position is the lock point that grabbed enemies are pulled onto. Stuns and shakes
/// knock it about, make it drop what it holds, and damage the arm once per attack.
/// </summary>
public class ClawController : MonoBehaviour
{
	public enum ClawMovementState
	{
		Idle,
		Moving,
		Lowering,
		/// <summary>
		/// At the bottom; grabbed enemies are being pulled into the lock.
		/// </summary>
		Closing,
		Raising,
		Releasing,
		Stunned,
		ClawMovementStates,
		Undefined,
	}

	// Heights of the lock point. The top is above the heights at which a carried Mimic starts its
	// detonation and a carried Mole snaps back.
	protected const float TopHeight_ = 3.5f;
	protected const float BottomHeight_ = 0.5f;
	protected const float MoveSpeed_ = 4.0f;
	protected const float LowerSpeed_ = 4.0f;
	protected const float RaiseSpeed_ = 3.0f;
	protected const float WallMargin_ = 0.5f;
	/// <summary>
	/// Horizontal reach from the lock point to an enemy's LockJudgementPos_.
	/// </summary>
	protected const float GrabRadius_ = 1.0f;
	/// <summary>
	/// Longer than FieldEnemyBase's 0.5s pull-in, so everything grabbed is locked before raising.
	/// </summary>
	protected const float ClosingDuration_ = 0.6f;
	protected const float ReleasingDuration_ = 0.4f;

	protected const float StunDuration_ = 1.5f;
	protected const float StunKnockbackDistance_ = 1.0f;
	protected const float MildStunDuration_ = 0.75f;
	protected const float MildStunKnockbackDistance_ = 0.5f;
	protected const float BossAttackShakeDuration_ = 1.0f;
	protected const float ShakeForceToOffset_ = 0.0005f;
	protected const float MaxShakeOffset_ = 0.5f;
	protected const int UngroupedAttackId_ = -1;

	protected const string DamageEffectName_ = "DamageEffect";
	protected const string HealingEffectName_ = "HealingEffect";

	protected ClawMovementState clawMovementState_ = ClawMovementState.Idle;
	protected float stateTimer_;
	protected Vector3 homePos_ = Vector3.zero;
	protected Vector3 clawPos_ = Vector3.zero;
	protected int armHP_ = ClawGameManager.MaxArmHP_;

	// D-pad.
	protected bool upPressed_;
	protected bool downPressed_;
	protected bool leftPressed_;
	protected bool rightPressed_;

	// Held enemies.
	protected List<FieldEnemyBase> heldEnemies_ = new List<FieldEnemyBase>();
	protected bool releasingHeldEnemies_;

	// Stun.
	protected float stunTimer_;
	protected float stunDuration_;
	protected Vector3 stunKnockback_ = Vector3.zero;
	protected float stunShakeMagnitude_;
	protected Vector3 stunOffset_ = Vector3.zero;
	protected List<int> damagedAttackIds_ = new List<int>();

	// Optional effects.
	protected ParticleSystem damageEffect_;
	protected ParticleSystem healingEffect_;

	#region Properties.
	public ClawMovementState ClawMovementState_ { get { return clawMovementState_; } }
	public Vector3 ClawGamePos_ { get { return transform.position; } }
	public Transform ZoomTarget_ { get { return transform; } }

	protected bool ArmBroken_ { get { return armHP_ <= 0; } }

	/// <summary>
	/// Input is taken only while the stage is being played and the arm is whole.
	/// </summary>
	protected bool CanOperate_
	{
		get
		{
			return ( null != ClawGameMain.Instance_ && ClawGameMain.Instance_.GamePlayable_ && !ArmBroken_ );
		}
	}

	protected bool AtTop_
	{
		get
		{
			return ( ClawMovementState.Idle == clawMovementState_ || ClawMovementState.Moving == clawMovementState_ );
		}
	}
	#endregion Properties.

	#region Setup.
	public void Setup()
	{
		homePos_ = transform.position;
		homePos_.y = TopHeight_;
		clawPos_ = homePos_;

		damageEffect_ = FindEffect( DamageEffectName_ );
		healingEffect_ = FindEffect( HealingEffectName_ );

		clawMovementState_ = ClawMovementState.Idle;
		ApplyPosition();
	}

	protected ParticleSystem FindEffect( string childName )
	{
		Transform child = transform.Find( childName );
		if( null != child )
		{
			return child.GetComponent<ParticleSystem>();
		}
		return null;
	}

	/// <summary>
	/// Before the next stage loads: back home and up, empty, and the saved arm HP applied. The
	/// enemy pools have already taken back whatever it held.
	/// </summary>
	public void Reinit( int armHP )
	{
		heldEnemies_.Clear();
		releasingHeldEnemies_ = false;
		ClearInput();
		damagedAttackIds_.Clear();

		stunOffset_ = Vector3.zero;
		clawPos_ = homePos_;
		clawMovementState_ = ClawMovementState.Idle;
		stateTimer_ = 0f;

		SetHP( armHP, false );
		ApplyPosition();
	}
	#endregion Setup.

	#region Update.
	void Update()
	{
		// Frozen with the enemies while paused.
		if( null == ClawGameManager.Instance_ || ClawGameManager.Instance_.Paused_ )
		{
			return;
		}

		float deltaTime = Time.deltaTime;
		UpdateHeldEnemies();

		switch( clawMovementState_ )
		{
			case ClawMovementState.Idle:
			case ClawMovementState.Moving:
				UpdateMoving( deltaTime );
				break;

			case ClawMovementState.Lowering:
				clawPos_.y -= LowerSpeed_ * deltaTime;
				if( clawPos_.y <= BottomHeight_ )
				{
					clawPos_.y = BottomHeight_;
					BeginClosing();
				}
				break;

			case ClawMovementState.Closing:
				stateTimer_ += deltaTime;
				if( stateTimer_ >= ClosingDuration_ )
				{
					BeginRaising();
				}
				break;

			case ClawMovementState.Raising:
				clawPos_.y += RaiseSpeed_ * deltaTime;
				if( clawPos_.y >= TopHeight_ )
				{
					clawPos_.y = TopHeight_;
					clawMovementState_ = ClawMovementState.Idle;
				}
				break;

			case ClawMovementState.Releasing:
				stateTimer_ += deltaTime;
				if( stateTimer_ >= ReleasingDuration_ )
				{
					clawMovementState_ = ClawMovementState.Idle;
				}
				break;

			case ClawMovementState.Stunned:
				UpdateStunned( deltaTime );
				break;
		}

		ApplyPosition();
	}

	protected void ApplyPosition()
	{
		transform.position = clawPos_ + stunOffset_;
	}

	protected void UpdateMoving( float deltaTime )
	{
		Vector3 dir = Vector3.zero;
		if( CanOperate_ )
		{
			dir.x = ( rightPressed_ ? 1f : 0f ) - ( leftPressed_ ? 1f : 0f );
			dir.z = ( upPressed_ ? 1f : 0f ) - ( downPressed_ ? 1f : 0f );
		}

		if( 0f == dir.x && 0f == dir.z )
		{
			clawMovementState_ = ClawMovementState.Idle;
			return;
		}

		clawMovementState_ = ClawMovementState.Moving;
		clawPos_ += MoveSpeed_ * deltaTime * dir.normalized;

		// Kept inside the stage walls.
		ClawGameMain gameMain = ClawGameMain.Instance_;
		float minX = gameMain.FindStageWallLimit( Defines.StageWall.Left ) + WallMargin_;
		float maxX = gameMain.FindStageWallLimit( Defines.StageWall.Right ) - WallMargin_;
		float minZ = gameMain.FindStageWallLimit( Defines.StageWall.Bottom ) + WallMargin_;
		float maxZ = gameMain.FindStageWallLimit( Defines.StageWall.Top ) - WallMargin_;
		clawPos_.x = Mathf.Clamp( clawPos_.x, minX, maxX );
		clawPos_.z = Mathf.Clamp( clawPos_.z, minZ, maxZ );
	}
	#endregion Update.

	#region Grabbing.
	protected void BeginLowering()
	{
		clawMovementState_ = ClawMovementState.Lowering;
		SoundManager.Instance.PlaySE( SoundManager.SEType.MoveCrane, transform.position, false );
	}

	/// <summary>
	/// Closes on every grabbable field enemy whose lock judgement point lies within GrabRadius_ of
	/// the lock point horizontally.
	/// </summary>
	protected void BeginClosing()
	{
		clawMovementState_ = ClawMovementState.Closing;
		stateTimer_ = 0f;

		if( ArmBroken_ || null == ClawGameMain.Instance_ )
		{
			return;
		}

		// A copy, in case an enemy's grab reaction changes the field list.
		List<FieldEnemyBase> fieldEnemies = new List<FieldEnemyBase>( ClawGameMain.Instance_.FieldEnemies_ );
		foreach( FieldEnemyBase feb in fieldEnemies )
		{
			if( CanGrab( feb ) && Utility.HorizontalDistance( feb.LockJudgementPos_, transform.position ) <= GrabRadius_ )
			{
				feb.EnterGrabLockStatus( transform );
				heldEnemies_.Add( feb );
			}
		}

		if( heldEnemies_.Count > 0 )
		{
			releasingHeldEnemies_ = false;
			SoundManager.Instance.PlaySE( SoundManager.SEType.GrabEnemy, transform.position, false );
		}
	}

	protected bool CanGrab( FieldEnemyBase feb )
	{
		return ( null != feb
			&& feb.gameObject.activeInHierarchy
			&& feb.CanBeGrabLocked_
			&& !feb.IsGrabLocked_
			&& !feb.Dying_
			&& !feb.Respawning_
			&& !heldEnemies_.Contains( feb ) );
	}

	protected void BeginRaising()
	{
		clawMovementState_ = ClawMovementState.Raising;
		stateTimer_ = 0f;

		foreach( FieldEnemyBase feb in heldEnemies_ )
		{
			feb.SetGrabLockAllowedToRotate();
		}

		SoundManager.Instance.PlaySE( SoundManager.SEType.MoveCrane, transform.position, false );
	}

	protected void BeginReleasing()
	{
		clawMovementState_ = ClawMovementState.Releasing;
		stateTimer_ = 0f;
		ReleaseHeldEnemies();
	}

	/// <summary>
	/// Lets go of every held enemy. One still being pulled in is let go as soon as it locks, since
	/// an enemy can only leave a finished lock.
	/// </summary>
	protected void ReleaseHeldEnemies()
	{
		if( heldEnemies_.Count > 0 )
		{
			releasingHeldEnemies_ = true;
			UpdateHeldEnemies();
		}
	}

	/// <summary>
	/// Forgets enemies that are gone (cooked, pooled, respawning, or out of the lock on their own)
	/// and lets go of the ones being released.
	/// </summary>
	protected void UpdateHeldEnemies()
	{
		for( int i = heldEnemies_.Count - 1; i >= 0; i-- )
		{
			FieldEnemyBase feb = heldEnemies_[ i ];
			if( null == feb || !feb.gameObject.activeInHierarchy || feb.Dying_ || feb.Respawning_ )
			{
				heldEnemies_.RemoveAt( i );
			}
			else if( feb.IsGrabLocked_ )
			{
				if( releasingHeldEnemies_ )
				{
					feb.ExitGrabLockStatus();
					heldEnemies_.RemoveAt( i );
				}
			}
			else if( !releasingHeldEnemies_ && ClawMovementState.Closing != clawMovementState_ )
			{
				heldEnemies_.RemoveAt( i );
			}
		}

		if( 0 == heldEnemies_.Count )
		{
			releasingHeldEnemies_ = false;
		}
	}
	#endregion Grabbing.

	#region Input.

	// Bound by name to the HUD's D-pad and grab button (GameUIController.CreateEventTriggers).
	public void ReceiveUpPressRequest() { ReceiveDirectionPress( ref upPressed_ ); }
	public void ReceiveUpReleaseRequest() { upPressed_ = false; }
	public void ReceiveDownPressRequest() { ReceiveDirectionPress( ref downPressed_ ); }
	public void ReceiveDownReleaseRequest() { downPressed_ = false; }
	public void ReceiveLeftPressRequest() { ReceiveDirectionPress( ref leftPressed_ ); }
	public void ReceiveLeftReleaseRequest() { leftPressed_ = false; }
	public void ReceiveRightPressRequest() { ReceiveDirectionPress( ref rightPressed_ ); }
	public void ReceiveRightReleaseRequest() { rightPressed_ = false; }

	/// <summary>
	/// Lowers the claw when it is up and empty; drops what it holds when it is up and holding.
	/// </summary>
	public void ReceiveLowerRequest()
	{
		if( !CanOperate_ || !AtTop_ )
		{
			return;
		}

		if( heldEnemies_.Count > 0 )
		{
			BeginReleasing();
		}
		else
		{
			BeginLowering();
		}
	}

	protected void ReceiveDirectionPress( ref bool pressed )
	{
		// Drag-over repeats the press, so the sound plays only when the button goes down.
		if( !pressed && CanOperate_ && AtTop_ )
		{
			SoundManager.Instance.PlaySE( SoundManager.SEType.MoveCrane, transform.position, false );
		}
		pressed = true;
	}

	protected void ClearInput()
	{
		upPressed_ = false;
		downPressed_ = false;
		leftPressed_ = false;
		rightPressed_ = false;
	}

	/// <summary>
	/// On pause: the disabled buttons send no release, so held directions are dropped, and the
	/// crane's sounds stop.
	/// </summary>
	public void SilenceClaw()
	{
		ClearInput();
		SoundManager.Instance.StopSE();
	}

	/// <summary>
	/// A claw paused on its way down or up sounds again as it carries on.
	/// </summary>
	public void OnUnpause()
	{
		if( ClawMovementState.Lowering == clawMovementState_ || ClawMovementState.Raising == clawMovementState_ )
		{
			SoundManager.Instance.PlaySE( SoundManager.SEType.MoveCrane, transform.position, false );
		}
	}
	#endregion Input.

	#region Arm State.
	public void SetHP( int hp, bool playDamageEffect )
	{
		armHP_ = hp;

		if( playDamageEffect && null != damageEffect_ )
		{
			damageEffect_.Play();
		}

		// A broken arm cannot hold on.
		if( ArmBroken_ )
		{
			ClearInput();
			ReleaseHeldEnemies();
		}
	}

	public void ShowHealingEffect()
	{
		if( null != healingEffect_ )
		{
			healingEffect_.Play();
		}
	}
	#endregion Arm State.

	#region Harm.

	/// <summary>
	/// Earthquake: the claw is shaken about, drops what it holds and is damaged.
	/// </summary>
	public void ReceiveBossAttackShake( float shakeForce, int damage, int attackId )
	{
		float shakeMagnitude = Mathf.Clamp( shakeForce * ShakeForceToOffset_, 0f, MaxShakeOffset_ );
		BeginStun( Vector3.zero, shakeMagnitude, BossAttackShakeDuration_ );
		DamageOncePerAttack( damage, attackId );
	}

	/// <summary>
	/// Explosion: knocked back hard, drops what it holds and is damaged.
	/// </summary>
	public void ReceiveStun( Vector3 knockbackDirection, int damage, int attackId )
	{
		BeginStun( StunKnockbackDistance_ * knockbackDirection.normalized, 0f, StunDuration_ );
		DamageOncePerAttack( damage, attackId );
	}

	/// <summary>
	/// Stalagmite or falling rock: knocked back lightly, drops what it holds and is damaged.
	/// </summary>
	public void ReceiveMildStun( Vector3 knockbackDirection, int damage, int attackId )
	{
		BeginStun( MildStunKnockbackDistance_ * knockbackDirection.normalized, 0f, MildStunDuration_ );
		DamageOncePerAttack( damage, attackId );
	}

	/// <summary>
	/// Every hit of one attack (a stalagmite stack, a rock volley) shares its id and damages the
	/// arm once; -1 damages every time.
	/// </summary>
	protected void DamageOncePerAttack( int damage, int attackId )
	{
		if( UngroupedAttackId_ != attackId )
		{
			if( damagedAttackIds_.Contains( attackId ) )
			{
				return;
			}
			damagedAttackIds_.Add( attackId );
		}

		if( null != ClawGameMain.Instance_ )
		{
			ClawGameMain.Instance_.DamageClaw( damage );
		}
	}

	protected void BeginStun( Vector3 knockback, float shakeMagnitude, float duration )
	{
		ReleaseHeldEnemies();

		stunKnockback_ = knockback;
		stunShakeMagnitude_ = shakeMagnitude;
		stunDuration_ = duration;
		stunTimer_ = 0f;
		clawMovementState_ = ClawMovementState.Stunned;
	}

	/// <summary>
	/// The knockback and shake settle back to nothing; then the claw goes back up if it was hit
	/// on its way down.
	/// </summary>
	protected void UpdateStunned( float deltaTime )
	{
		stunTimer_ += deltaTime;
		float t = Mathf.Clamp01( stunTimer_ / stunDuration_ );
		float settle = 1f - t.SmoothStep();

		stunOffset_ = settle * stunKnockback_;
		if( stunShakeMagnitude_ > 0f )
		{
			stunOffset_ += settle * stunShakeMagnitude_ * new Vector3( Random.Range( -1f, 1f ), 0f, Random.Range( -1f, 1f ) );
		}

		if( t >= 1f )
		{
			stunOffset_ = Vector3.zero;
			if( clawPos_.y < TopHeight_ )
			{
				BeginRaising();
			}
			else
			{
				clawMovementState_ = ClawMovementState.Idle;
			}
		}
	}
	#endregion Harm.
}

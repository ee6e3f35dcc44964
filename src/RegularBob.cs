/*
 * Loops a bob on a widget: a rest phase, a rise, an optional hold at full effect, then a fall,
 * applied as a position offset, a color, a rotation or the enabling of another component. Each
 * frame UpdateBobLoop advances bobTimer_, either from its own clock or, on Channel1, from the
 * shared RegularBobCentralUpdater timer. Refresh then maps that timer to a 0-1 effect value. Base
 * position, color and rotation are captured once in Awake; CleanReinit restores them, and the
 * effects start from them.
 */
using UnityEngine;

public class RegularBob : MonoBehaviour
{
	protected const float DefaultPeriodBetweenBobsDuration_ = 2.0f;
	protected const float DefaultBobDuration_ = 0.5f;
	protected const bool DefaultMove_ = true;
	protected const float DefaultBobOffsetX_ = 0;
	protected const float DefaultBobOffsetY_ = 10;
	protected const float DefaultBobOffsetZ_ = 0;
	protected const bool DefaultRecolor_ = false;
	protected const float DefaultRecolorColorR_ = 0;
	protected const float DefaultRecolorColorG_ = 0;
	protected const float DefaultRecolorColorB_ = 0;
	protected const float DefaultRecolorColorA_ = 1.0f;
	protected const bool DefaultRotate_ = false;
	protected const float DefaultRotationOffsetX_ = 0;
	protected const float DefaultRotationOffsetY_ = 0;
	protected const float DefaultRotationOffsetZ_ = 10;
	protected const bool DefaultDisableComponent_ = false;
	protected const float DefaultPeriodInMiddleOfBobsDuration_ = 0f;
	protected const float DefaultTOffset_ = 0.0f;

	/// <summary>
	/// Independent bobs run their own timer, while Channel1 bobs follow RegularBobCentralUpdater so
	/// they stay in step; UpdateChannels and Undefined fall into the Independent branch.
	/// </summary>
	public enum UpdateChannel
	{
		Independent,
		Channel1,
		
		UpdateChannels
		,
		
		Undefined
	};

	public UpdateChannel updateChannel_ = UpdateChannel.Independent;
	public float PeriodBetweenBobsDuration_ = DefaultPeriodBetweenBobsDuration_;
	public float BobDuration_ = DefaultBobDuration_;
	public bool Move_ = DefaultMove_;
	public bool Recolor_ = DefaultRecolor_;
	public bool Rotate_ = DefaultRotate_;
	public bool DisableComponent_ = DefaultDisableComponent_;
	public MonoBehaviour DisableComponentComponent_;
	public Vector3 BobOffset_ = new Vector3(DefaultBobOffsetX_, DefaultBobOffsetY_, DefaultBobOffsetZ_);
	public Color RecolorColor_ = new Color(DefaultRecolorColorR_, DefaultRecolorColorG_, DefaultRecolorColorB_, DefaultRecolorColorA_);
	public Vector3 RotationOffset_ = new Vector3(DefaultRotationOffsetX_, DefaultRotationOffsetY_, DefaultRotationOffsetZ_);
	public float TOffset_ = DefaultTOffset_;
	public float PeriodInMiddleOfBobsDuration_ = DefaultPeriodInMiddleOfBobsDuration_;
	public bool IgnorePause_ = false;

	/// <summary>
	/// Captured in Awake; CleanReinit restores them, and Refresh offsets or lerps from them.
	/// </summary>
	protected Vector3 basePos_ = Vector3.zero;
	protected Color baseColor_ = Color.black;
	protected Quaternion baseRot_ = Quaternion.identity;

	protected float periodBetweenBobsTimer_;
	protected float periodInMiddleOfBobsTimer_;
	/// <summary>
	/// Position in the current cycle, in seconds, from 0 to totalDuration_.
	/// </summary>
	public float bobTimer_ = 0.0f;
	
	protected UIWidget widget_;
	/// <summary>
	/// Length of one cycle; on Channel1 it omits PeriodInMiddleOfBobsDuration_.
	/// </summary>
	protected float totalDuration_;
	protected bool centralInit_ = false;
	protected int timesBobbed_;

	/// <summary>
	/// Last value computed by Refresh, after every enabled effect has transformed it.
	/// </summary>
	public float effectiveT;

	public Color BaseColor_
	{
		// Changes the color that recoloring lerps from and that CleanReinit restores.
		set{ baseColor_ = value; }
	}
	
	public int TimesBobbed_
	{
		get{ return timesBobbed_; }
	}
	
	public float BobTimer_
	{
		get{ return bobTimer_; }
	}
	
	private void Awake()
	{		
		basePos_ = transform.localPosition;
		widget_ = GetComponent<UIWidget>();
		if(null != widget_)
		{
			baseColor_ = widget_.color;
		}
		baseRot_ = transform.localRotation;
		
		// Runs after the base values are captured, so the first restore writes back the object's
		// own starting state.
		CleanReinit();
	}
	
	private void Update()
	{
		UpdateBobLoop();
	}
		
	public void CleanReinit()
	{
		transform.localPosition = basePos_;
		if(null != widget_)
		{
			widget_.color = baseColor_;
		}
		transform.localRotation = baseRot_;
		totalDuration_ = PeriodBetweenBobsDuration_ + BobDuration_ + PeriodInMiddleOfBobsDuration_;

		periodBetweenBobsTimer_ = PeriodBetweenBobsDuration_;
		periodInMiddleOfBobsTimer_ = PeriodInMiddleOfBobsDuration_;
		
		// Starting at the end of the rest phase plus TOffset_ makes the first bob begin at once
		// instead of after PeriodBetweenBobsDuration_.
		bobTimer_ = PeriodBetweenBobsDuration_ + TOffset_;
	}
	
	/// <summary>
	/// Omitted arguments take the Default constants, not the current field values, and CleanReinit
	/// then restores the transform to its Awake state.
	/// </summary>
	public void Reinitialise(
		float newTOffset = DefaultTOffset_,
		float newPeriodBetweenBobsDuration = DefaultPeriodBetweenBobsDuration_,
		float newBobDuration = DefaultBobDuration_,
		bool newMove = DefaultMove_,
		float newBobOffsetX = DefaultBobOffsetX_,
		float newBobOffsetY = DefaultBobOffsetY_,
		float newBobOffsetZ = DefaultBobOffsetZ_,
		bool newRecolor = DefaultRecolor_,
		float newRecolorColorR = DefaultRecolorColorR_,
		float newRecolorColorG = DefaultRecolorColorG_,
		float newRecolorColorB = DefaultRecolorColorB_,
		float newRecolorColorA = DefaultRecolorColorA_,
		bool newRotate = DefaultRotate_,
		float newRotationOffsetX = DefaultRotationOffsetX_,
		float newRotationOffsetY = DefaultRotationOffsetY_,
		float newRotationOffsetZ = DefaultRotationOffsetZ_,
		float newPeriodInMiddleOfBobsDuration = DefaultPeriodInMiddleOfBobsDuration_,
		bool newDisableComponent = DefaultDisableComponent_
		)
	{
		PeriodBetweenBobsDuration_ = newPeriodBetweenBobsDuration;
		BobDuration_ = newBobDuration;

		Move_ = newMove;
		BobOffset_ = new Vector3(newBobOffsetX, newBobOffsetY, newBobOffsetZ);
		
		Recolor_ = newRecolor;
		RecolorColor_ = new Color(newRecolorColorR, newRecolorColorG, newRecolorColorB, newRecolorColorA);
		
		Rotate_ = newRotate;
		RotationOffset_ = new Vector3(newRotationOffsetX, newRotationOffsetY, newRotationOffsetZ);
		
		TOffset_ = newTOffset;
		PeriodInMiddleOfBobsDuration_ = newPeriodInMiddleOfBobsDuration;

		DisableComponent_ = newDisableComponent;
		
		CleanReinit();
	}
	
	public void InitiateBobLoop()
	{
		// Unlike CleanReinit, this starts at TOffset_, so a full rest phase passes before the
		// first bob.
		bobTimer_ = TOffset_;
		timesBobbed_ = 0;
	}

	public void Reset(float resetT = 0f)
	{
		if(updateChannel_ == UpdateChannel.Channel1)
		{
			// Resets the timer shared by every Channel1 bob; Instance_ must already be set.
			RegularBobCentralUpdater.Instance_.Reset(resetT);
			Refresh();
		}
		else
		{
			bobTimer_ = resetT;
			periodBetweenBobsTimer_ = PeriodBetweenBobsDuration_;
			periodInMiddleOfBobsTimer_ = PeriodInMiddleOfBobsDuration_;
			Refresh();
		}
		timesBobbed_ = 0;
	}
		
	protected void UpdateBobLoop()
	{
		if(updateChannel_ == UpdateChannel.Channel1)
		{
			// Copies the shared durations once, on the first frame an instance exists; until then
			// a Channel1 bob does not move.
			if(!centralInit_ && RegularBobCentralUpdater.Instance_ != null)
			{
				this.BobDuration_ = RegularBobCentralUpdater.Instance_.Channel1BobDuration_;
				this.PeriodBetweenBobsDuration_ = RegularBobCentralUpdater.Instance_.Channel1PeriodBetweenBobsDuration_;
				this.totalDuration_ = BobDuration_ + PeriodBetweenBobsDuration_;
				centralInit_ = true;
			}
			
			if(centralInit_)
			{
				bobTimer_ = RegularBobCentralUpdater.Instance_.Channel1Timer_;
				Refresh();
			}
		}
		else
		{
			if(IgnorePause_)
			{
				bobTimer_ += RealTime.deltaTime;
			}
			else
			{
				bobTimer_ += Time.deltaTime;
			}
			
			// At most one cycle is removed per frame, and each wrap counts as one completed bob.
			if(bobTimer_ > totalDuration_)
			{
				bobTimer_ -= totalDuration_;
				timesBobbed_++;
			}
			
			Refresh();
		}
	}
	
	public void Refresh()
	{
		effectiveT = 0;

		// Period in between without bobbing
		if(bobTimer_ > PeriodBetweenBobsDuration_)
		{
			// Normalises the time past the rest phase over bob plus hold; during the rest phase
			// the value stays 0.
			effectiveT = (bobTimer_ - PeriodBetweenBobsDuration_) / (BobDuration_ + PeriodInMiddleOfBobsDuration_);
		}
		
		float effectiveTimer = bobTimer_ - PeriodBetweenBobsDuration_;
		float halfBobDuration = BobDuration_ / 2;
		float bobHalfBobRatio = halfBobDuration / (BobDuration_ + PeriodInMiddleOfBobsDuration_);
		float periodMidBobRatio = PeriodInMiddleOfBobsDuration_ / (BobDuration_ + PeriodInMiddleOfBobsDuration_);
		
		// With the defaults (rest 2, bob 0.5, hold 0), a timer of 2.125 gives 0.25 against a ratio
		// of 0.5, so 0.5 while rising; 2.25 gives 1, and 2.5 falls back to 0.
		if(effectiveT < bobHalfBobRatio )
		{
			effectiveT = effectiveT / bobHalfBobRatio;
		}
		else if(effectiveT < bobHalfBobRatio + periodMidBobRatio )
		{
			effectiveT = 1;
		}
		else
		{
			effectiveT = 1 - (effectiveT-(bobHalfBobRatio + periodMidBobRatio)) / bobHalfBobRatio;
		}
		
		if(Move_)
		{
			// Each enabled effect feeds the previous result through TweenExt.SmoothStep again, so
			// enabling an earlier effect changes the curve that later ones see.
			effectiveT = TweenExt.SmoothStep(effectiveT);
			
			Vector3 updatedPos = basePos_;
			updatedPos.x += Mathf.Lerp(0, BobOffset_.x, effectiveT);
			updatedPos.y += Mathf.Lerp(0, BobOffset_.y, effectiveT);
			updatedPos.z += Mathf.Lerp(0, BobOffset_.z, effectiveT);
			
			transform.localPosition = updatedPos;
		}
		
		if(Recolor_)
		{
			effectiveT = TweenExt.SmoothStep(effectiveT);
			
			Color updatedColor = baseColor_;
			updatedColor.r = Mathf.Lerp(baseColor_.r, RecolorColor_.r, effectiveT);
			updatedColor.g = Mathf.Lerp(baseColor_.g, RecolorColor_.g, effectiveT);
			updatedColor.b = Mathf.Lerp(baseColor_.b, RecolorColor_.b, effectiveT);
			updatedColor.a = Mathf.Lerp(baseColor_.a, RecolorColor_.a, effectiveT);

			if(null != widget_)
			{			
				widget_.color = updatedColor;
			}
		}
		
		if(Rotate_)
		{
			effectiveT = TweenExt.SmoothStep(effectiveT);
			
			// The target is RotationOffset_ taken as absolute Euler angles, not added to baseRot_.
			Quaternion updatedRotation = Quaternion.Euler(RotationOffset_);
			
			Quaternion lerpRotation = Quaternion.Slerp(baseRot_, updatedRotation, effectiveT);
			
			
			transform.localRotation = lerpRotation;
			
		}
		
		if(DisableComponent_)
		{
			effectiveT = TweenExt.SmoothStep(effectiveT);
			
			if(null != DisableComponentComponent_)
			{
				// The component is enabled only while the transformed value is above zero.
				DisableComponentComponent_.enabled = (effectiveT > 0);
			}
		}
	}
}

/*
 * Holds the single timer shared by Channel1 bobs; Init publishes an instance as Instance_, and its
 * owner must call Update each frame with a delta for the timer to advance.
 */
using UnityEngine;

public class RegularBobCentralUpdater {

	protected static RegularBobCentralUpdater instance_ = null;
	
	protected const float channel1PeriodBetweenBobsDuration_ = 0.0f;
	protected const float channel1BobDuration_ = 2.000f;
	protected const float channel1totalDuration_ = channel1PeriodBetweenBobsDuration_ + channel1BobDuration_;
	protected float channel1Timer_ = 0.0f;
	
	public RegularBobCentralUpdater()
	{
	}
	
	public static RegularBobCentralUpdater Instance_
	{
		get{ return instance_; }
	}
	
	public float Channel1Timer_
	{
		get{ return channel1Timer_; }
	}
	public float Channel1BobDuration_
	{
		get{ return channel1BobDuration_; }
	}
	public float Channel1PeriodBetweenBobsDuration_
	{
		get{ return channel1PeriodBetweenBobsDuration_; }
	}
	
	public void Init()
	{
		instance_ = this;
	}
	
	public void Update(float deltaTime)
	{
		channel1Timer_ += deltaTime;
		
		// With zero rest, a cycle is 2 seconds of bobbing, and one cycle is removed per call.
		if(channel1Timer_ > channel1totalDuration_)
		{
			channel1Timer_ -= channel1totalDuration_;
		}
	}
	
	public void Reset(float resetT = 0f)
	{
		channel1Timer_ = resetT;
	}
}

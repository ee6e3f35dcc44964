/*
 * Collects easing and interpolation helpers that shape animation progress. OverrunLerp blends
 * values without clamping, TToSubspace turns overall progress into progress within a sub-range,
 * and the mapping and Ease functions reshape a progress value. The Ease functions that take t, b,
 * c and d treat t as elapsed time, b as the start value, c as the change and d as the duration,
 * returning b at t = 0 and b + c at t = d.
 */
using UnityEngine;

public static class TweenExt
{
	public const float _MinT = 0f;
	public const float _MaxT = 1f;

	/// <summary>
	/// 指定した範囲で値を補正する。
	/// </summary>
	public static float OverrunLerp(float fromVal, float toVal, float t)
	{
		// t is not clamped, so values outside 0 to 1 extrapolate: from 0 to 10 with t = 1.5 gives
		// 15.
		return (1-t)*fromVal + t*toVal;
	}

	/// <summary>
	/// 指定した範囲で値を補正する。
	/// </summary>
	public static Vector3 OverrunLerp(Vector3 fromVal, Vector3 toVal, float t)
	{
		return new Vector3
		(
			OverrunLerp(fromVal.x, toVal.x, t),
			OverrunLerp(fromVal.y, toVal.y, t),
			OverrunLerp(fromVal.z, toVal.z, t)
		);
	}

	/// <summary>
	/// 指定した範囲で値を補正する。
	/// </summary>
	public static Color OverrunLerp( Color fromVal, Color toVal, float t)
	{
		return new Color
		(
			OverrunLerp(fromVal.r, toVal.r, t),
			OverrunLerp(fromVal.g, toVal.g, t),
			OverrunLerp(fromVal.b, toVal.b, t),
			OverrunLerp(fromVal.a, toVal.a, t)
		);
	}

	/// <summary>
	/// サブ空間座標変換
	/// </summary>
	/// <returns>The to subspace.</returns>
	/// <param name="subspaceStart">Subspace start.</param>
	/// <param name="subspaceEnd">Subspace end.</param>
	/// <param name="t">T.</param>
	public static float TToSubspace(float subspaceStart, float subspaceEnd, float t)
	{
		// 範囲外の場合
		if (t < subspaceStart)
			t = _MinT;
		else if (t > subspaceEnd)
			t = _MaxT;
		else
			t = (t - subspaceStart) / (subspaceEnd - subspaceStart);
		// Outside the sub-range the result is clamped to 0 or 1; inside it is rescaled, so start
		// 0.2, end 0.6 and t = 0.4 give 0.5. Equal start and end with t on them divides zero by
		// zero and gives NaN.
		return t;
	}

	/// <summary>
	/// BounceのtをBounceっぽく変換する。
	/// 0.0～1.0→0.0～1.0
	/// </summary>
	/// <returns>The mapping.</returns>
	/// <param name="val">Value.</param>
	public static float BounceMapping( float val) 
	{
		// Four parabolas share the 7.5625 curvature: the first rises from 0 to 1 at about 0.3636,
		// then each later arc dips to 0.75, 0.9375 and 0.984375 and returns to 1, so val = 1 maps
		// to 1.
		if (val < 0.363636f) 
			val = 7.5625f * val * val;
		else if (val < 0.727272f)  
		{
			float v2 = val - 0.545454f;
	        val = 7.5625f * v2 * v2 + 0.75f;
	    }
		else if (val < 0.90909f) 
		{
			float v2 = val - 0.818181f;
			val = 7.5625f * v2 * v2 + 0.9375f;
	    } 
		else 
		{
			float v2 = val - 0.9545454f;
			val = 7.5625f * v2 * v2 + 0.984375f;
	    }
	    return val;
	}




	public static float InverseBounceMapping( float val )
	{
        // Mirroring BounceMapping in both axes puts the bounces near 0 and makes the curve arrive
        // at 1 with zero slope.
        return (1f - BounceMapping(1f - val));
    }

    /// <summary>
    /// EaseInOut: slow start and end (cosine interpolation)
    /// o t     o---o       ^     o        o     
    /// |           |       |   o                
    /// |           |       | o                  
    /// |           |       o                    
    /// |           |       |                    
    /// |           |    -- x --                 
    /// |           |       |                    
    /// |         o |       |                    
    /// |       o   |       |     o              
    /// |     o     |       |        o           
    /// |   o       |       V          o         
    /// o---o-------o    x-------------------------------o
    /// </summary>
    /// <param name="val">Value t e [0,1]</param>
    /// <param name="steeperCurves">Boolean (true = accelerating in met and decelerating in second half)</param>
    public static float EaseInOut(this float val, bool steeperCurves = false)
    {
        // Subtracting the sine term keeps 0, 0.5 and 1 fixed and gives zero slope at both ends,
        // since the slope is 1 − cos(2πt).
        val -= Mathf.Sin(val * 2 * Mathf.PI) / (2 * Mathf.PI);
        if (steeperCurves)
        {
            // The optional pass keeps 0, 0.5 and 1 but reshapes each half with a quadratic so the
            // curve is steepest at the midpoint; Mathf.Sign returns 1 for 0, so the midpoint still
            // maps to 0.5.
            val = val * 2 - 1; // map t[0,1] to x[-1,1]
            float sign = Mathf.Sign(val); // store sign of x
            val = 1 - Mathf.Abs(val); // get y for |x| and invert
            val = 1 - val * val; // quadratic ease out
            val = sign * val * 0.5f + 0.5f; // shift y to [0,1] and multiply with sign again            
        }
        return val;
    }
    /// <summary>
    /// Smoothstep.
    /// </summary>
    /// <param name="val">Value.</param>
    public static float SmoothStep( this float val ){
		// Gives 3t² − 2t³, keeping 0, 0.5 and 1 with zero slope at the ends; the input is not
		// clamped.
		return val * val * (3.0f - 2.0f * val);
	}
    
    public static float EaseInBack( float t, float b=0f, float c=1f, float d=1f ){
        float s = 1.70158f;
        float a = c;
        // With s = 1.70158 the value first dips below b before rising to b + c; t/=d normalises
        // time in place.
        return a*(t/=d)*t*((s+1)*t - s) + b;
	}
	
	public static float EaseOutBack( float t, float b=0f, float c=1f, float d=1f, float s=1.70158f ){
        float a = c;
        return a*((t=t/d-1)*t*((s+1)*t + s) + 1) + b;
	}
	public static float EaseInOutBack( float t, float b=0f, float c=1f, float d=1f ){
        float s = 1.70158f;
        float a = c;
        // Halving d splits the run at its midpoint; s grows by 1.525 in whichever branch runs,
        // strengthening the overshoot at each end.
        if ((t/=d/2) < 1) return a/2*(t*t*(((s*=(1.525f))+1)*t - s)) + b;
	    return a/2*((t-=2)*t*(((s*=(1.525f))+1)*t + s) + 2) + b;
	}
	
	public static float EaseInBounce( float t, float b=0f, float c=1f, float d=1f ){
        return c - EaseOutBounce (d-t, 0, c, d) + b;
	}
	
	public static float EaseOutBounce( float t, float b=0f, float c=1f, float d=1f ){
		if ((t/=d) < (0.36363637f)) {
			return c*(7.5625f*t*t) + b;
		} else if (t < (0.72727275f)) {
			return c*(7.5625f*(t-=(0.54545456f))*t + 0.75f) + b;
		} else if (t < (0.909090909090909090909090909091)) {
			return c*(7.5625f*(t-=(0.8181818f))*t + 0.9375f) + b;
		} else {
			return c*(7.5625f*(t-=(0.95454544f))*t + 0.984375f) + b;
		}
	}
	public static float EaseInOutBounce( float t, float b=0f, float c=1f, float d=1f ){
        // Each half runs its bounce at double speed and half height; at t = d/2 both branches give
        // b + c/2.
        if (t < d/2) return EaseInBounce (t*2, 0, c, d) * 0.5f + b;
		return EaseOutBounce (t*2-d, 0, c, d) * 0.5f + c*0.5f + b;
	}
	
	public static float EaseInElastic( float t, float b=0f, float c=1f, float d=1f ){
        // Both ends return exactly; between them a sine of period 0.3·d is scaled by 2^(10(t−1)),
        // so the swings grow toward the end.
        if (t==0) return b;  if ((t/=d)==1) return b+c;
        float p = d*0.3f;
        float a = c; 
        float s = p/4f;
        float postFix = a*Mathf.Pow(2,10*(t-=1)); 
        return -(postFix * Mathf.Sin((t*d-s)*(2*Mathf.PI)/p )) + b;
	}
	
	public static float EaseOutElastic( float t, float b=0f, float c=1f, float d=1f ){
        if (t==0) return b;  if ((t/=d)==1) return b+c;
		float p = d*0.3f;
        float a = c; 
		float s = p/4f;
		return (a*Mathf.Pow(2,-10*t) * Mathf.Sin( (t*d-s)*(2*Mathf.PI)/p ) + c + b);
	}
	public static float EaseInOutElastic( float t, float b=0f, float c=1f, float d=1f ){
        // Uses a longer period of 0.45·d, with growing swings before the midpoint and shrinking
        // ones after it.
        if (t==0) return b;  if ((t/=d/2)==2) return b+c;
        float p = d*(0.3f*1.5f);
        float a = c; 
        float s = p/4f;
        float postFix = 0;
		if (t < 1) {
            postFix = a*Mathf.Pow(2,10*(t-=1));
            return -0.5f*(postFix * Mathf.Sin( (t*d-s)*(2*Mathf.PI)/p )) + b;
        }
		postFix = a*Mathf.Pow(2,-10*(t-=1));
		return postFix * Mathf.Sin( (t*d-s)*(2*Mathf.PI)/p )*0.5f + c + b;
	}
	
	public static float EaseInCubic (this float t, float b=0f, float c=1f, float d=1f) {
        float a = c;
        return a*(t/=d)*t*t + b;
	}
	
	public static float EaseOutCubic (float t, float b=0f, float c=1f, float d=1f) {
        float a = c;
        return a*((t=t/d-1)*t*t + 1) + b;
	}
	
	public static float EaseInOutCubic (float t, float b=0f, float c=1f, float d=1f) {
        float a = c;
        if ((t/=d/2) < 1) return a/2*t*t*t + b;
	    return a/2*((t-=2)*t*t + 2) + b;
	}
	
	public static float EaseInExpo (float t, float b=0f, float c=1f, float d=1f) {
		// The t == 0 check gives exactly b; the formula alone would add c/1024.
		return (t==0) ? b : c * Mathf.Pow(2, 10 * (t/d - 1)) + b;
	}
	
	public static float EaseOutExpo (float t, float b=0f, float c=1f, float d=1f) {
        // Likewise t == d returns exactly b + c instead of b + c·(1 − 1/1024).
        return (t==d) ? b+c : c * (-Mathf.Pow(2, -10 * t/d) + 1) + b;
	}
	
	public static float EaseInOutExpo (float t, float b=0f, float c=1f, float d=1f) {
        if (t==0) return b;  if (t==d) return b+c;
		if ((t/=d/2) < 1) return c/2 * Mathf.Pow(2, 10 * (t - 1)) + b;
		return c/2 * (-Mathf.Pow(2, -10 * --t) + 2) + b;
	}
	
	public static float EaseInSine (float t, float b=0f, float c=1f, float d=1f) {
		return -c * Mathf.Cos(t/d * Mathf.PI/2) + c + b;
	}
	
	public static float EaseOutSine (float t, float b=0f, float c=1f, float d=1f) {
		return c * Mathf.Sin(t/d * Mathf.PI/2) + b;
	}
	
	public static float EaseInOutSine (float t, float b=0f, float c=1f, float d=1f) {
		return -c/2 * (Mathf.Cos(Mathf.PI*t/d) - 1) + b;
	}
}

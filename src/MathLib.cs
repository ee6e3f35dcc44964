/*
 * Static angle, clamping and stepwise interpolation helpers; the interpolate methods move a value
 * by a fixed step per call and return true once it has reached the target.
 */
using UnityEngine;

public class MathLib 
{
	
	//角度を－１８０～１８０度に丸め込む
	public static float AngleClump(float angle)
	{
		// Wraps by whole turns until the value lies in [-180, 180]; for example, 370 becomes 10,
		// -540 becomes -180, and 180 is left as it is.
		float ans = angle;
		while(ans < -180)
		{
			ans += 360;
		}
		while(ans > 180)
		{
			ans -= 360;
		}
		
		return ans;
	}
	
	/// <summary>
	/// Same wrapping as AngleClump, but in radians, into [-π, π].
	/// </summary>
	public static float AngleClumpS(float angle)
	{
		float ans = angle;
		while(ans < -Mathf.PI)
		{
			ans += Mathf.PI * 2.0f;
		}
		while(ans > Mathf.PI)
		{
			ans -= Mathf.PI * 2.0f;
		}
		
		return ans;
	}
	
	
	// ２点間の角度
	public static float PosToAngle( Vector3 pos_a, Vector3 pos_b)
	{
		// The result is in radians, measured in the x-z plane from pos_a to pos_b; y is ignored.
		return Mathf.Atan2(pos_b.z - pos_a.z, pos_b.x - pos_a.x);
	}
	
	// 角度差
	public static float AngleDifference( float a_angle, float b_angle  )
	{
		return MathLib.AngleClump(MathLib.AngleClump(a_angle) - MathLib.AngleClump(b_angle));
	}
	
	// 角度差絶対値
	public static float AngleDifferenceAbs( float a_angle, float b_angle  )
	{
		return Mathf.Abs(MathLib.AngleClump(MathLib.AngleClump(a_angle) - MathLib.AngleClump(b_angle)));
	}
	
	// 角度補間
	public static float AngleInterpolate(float src_angle, float tgt_angle, float speed)
	{
		// Compares clamped angles so the step follows the shorter arc: with src 170 and tgt -170,
		// diff is -20, so speed 5 returns 175, which is not rewrapped.
		float diff = MathLib.AngleClump(MathLib.AngleClump(src_angle) - MathLib.AngleClump(tgt_angle));
		if(Mathf.Abs(diff) < speed){
			return MathLib.AngleClump(tgt_angle);
		}
		if(diff > 0){
			return src_angle - speed;			
		}
		return src_angle + speed;
	}

	public static float Distance2D( float x, float y )
	{
		return Mathf.Sqrt(x*x + y*y);
	}
	
	public static float Distance3D( float x, float y, float z)
	{
		return Mathf.Sqrt(x*x + y*y + z*z);
	}
	
	/// <summary>
	/// Wraps rather than clamps: a value below min jumps to max, and a value above max jumps to
	/// min.
	/// </summary>
	public static void IntLimitL( ref int now, int min, int max )
	{
		if( min > now ){ now = max; }
		if( max < now ){ now = min; }
	}
	
	public static void IntLimit( ref int now, int min, int max )
	{
		if( min > now ){ now = min; }
		if( max < now ){ now = max; }
	}
	
	public static void FloatLimit( ref float now_f, float min, float max )
	{
		if( min > now_f ){ now_f = min; }
		if( max < now_f ){ now_f = max; }
	}
	
	//　返り値：補間完了時１
	public static bool IntInterpolate(ref int now_i, int tgt_i, int speed)
	{
		// With now 3, target 10 and speed 4, the first call gives 7 and false, and the second
		// gives 10 and true.
		float diff = Mathf.Abs(tgt_i - now_i);
		if(diff > speed){
			if(tgt_i > now_i){
				now_i += speed;
			}
			else{
				now_i -= speed;
			}
			return false;
		}
		now_i = tgt_i;
		return true;
	}
	
	// 返り値：補間完了時１
	public static bool FloatInterpolate(ref float now_f, float tgt_f, float speed)
	{
		float diff = Mathf.Abs(tgt_f - now_f);
		if(diff > speed){
			if(tgt_f > now_f){
				now_f += speed;
			}
			else{
				now_f -= speed;
			}
			return false;
		}
		now_f = tgt_f;
		return true;
	}

	public static bool ColorInterpolate(ref int col, int tgt_col, int speed)
	{
		int end_num = 0;
		
		// col packs one byte per channel, with red in the top byte and alpha in the lowest; the
		// shift-and-mask reads still work when the top bit makes col negative.
		int r = (col >> 24) & 0x000000ff;
		int g = (col >> 16) & 0x000000ff;
		int b = (col >>  8) & 0x000000ff;
		int a = (col      ) & 0x000000ff;

		int tgt_r = (tgt_col >> 24) & 0x000000ff;
		int tgt_g = (tgt_col >> 16) & 0x000000ff;
		int tgt_b = (tgt_col >>  8) & 0x000000ff;
		int tgt_a = (tgt_col      ) & 0x000000ff;

		if(IntInterpolate(ref r, tgt_r, speed)) {end_num++;}
		if(IntInterpolate(ref g, tgt_g, speed)) {end_num++;}
		if(IntInterpolate(ref b, tgt_b, speed)) {end_num++;}
		if(IntInterpolate(ref a, tgt_a, speed)) {end_num++;}
		
		col = r << 24 | g << 16 | b << 8 | a;

		// Returns true only when all four channels reached their targets in this call.
		if(end_num == 4) return true;
		return false;
	}

	public static bool TransInterpolate(ref Vector3 in_pos, Vector3 tgt_pos, float speed)
	{
		Vector3 tmp = tgt_pos - in_pos;
		float dist = Distance3D(tmp.x, tmp.y, tmp.z);
		
		if(dist > speed){
			tmp.Normalize();
			tmp *= speed;
			in_pos = tmp + in_pos;
			return false;
		}
		in_pos = tgt_pos;
		return true;
	}
	
}

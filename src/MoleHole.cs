/*
 * Ground hole belonging to a master mole, pinned to a fixed Y and grown or shrunk by uniform
 * scale. Setup must run first to store the mole and rename the object. The caller then drives the
 * Lerp methods with a progress value, usually from 0 to 1. Each method eases that value with
 * EaseInOutBack and passes it to OverrunLerp between two scales: closed 0, half open 1 and fully
 * open 5.
 */
using UnityEngine;

public class MoleHole : MonoBehaviour
{
    protected const float YPos_ = -0.4424863f;
    protected const float HoleOpeningDuration_ = 1f;
    protected const float ClosedScale_ = 0f;
    protected const float HalfOpenScale_ = 1f;
    protected const float FullyOpenScale_ = 5f;
    protected const string HoleOpenedMasterMethodName_ = "HoleOpenedCallback";
    protected const string HoleClosedMasterMethodName_ = "HoleClosedCallback";

    ////////////

    protected FieldEnemyMole masterMole_;
    protected float holeOpeningTimer_ = 0f;

    public void Setup(FieldEnemyMole masterMole)
    {
        masterMole_ = masterMole;

        gameObject.name = "MoleHole";
    }

    public void SetPosition(Vector3 newPos)
    {
        // Any Y passed in is discarded, so the hole always sits at ground height.
        newPos.y = YPos_;
        transform.position = newPos;
    }

    public void LerpClosedToHalfOpen(float t)
    {
        t = TweenExt.EaseInOutBack(t, 0f, 1f);
        float scale = TweenExt.OverrunLerp(ClosedScale_, HalfOpenScale_, t);
        SetScale(scale);
    }

    public void LerpHalfOpenToFullyOpen(float t)
    {
        t = TweenExt.EaseInOutBack(t, 0f, 1f);
        float scale = TweenExt.OverrunLerp(HalfOpenScale_, FullyOpenScale_, t);
        SetScale(scale);
    }

    public void LerpClosedToFullyOpen(float t)
    {
        t = TweenExt.EaseInOutBack(t, 0f, 1f);
        float scale = TweenExt.OverrunLerp(ClosedScale_, FullyOpenScale_, t);
        SetScale(scale);
    }

    /// <summary>
    /// Grows from closed to a scale the caller chooses, for holes that stop short of the fixed
    /// sizes.
    /// </summary>
    public void LerpFullyClosedToFree(float t, float freeScale)
    {
        t = TweenExt.EaseInOutBack(t, 0f, 1f);
        float scale = TweenExt.OverrunLerp(ClosedScale_, freeScale, t);
        SetScale(scale);
    }

    /// <summary>
    /// Grows from whatever scale the caller reports as current up to fully open, so a partly open
    /// hole can finish opening without jumping in size.
    /// </summary>
    public void LerpFreeToFullyOpen(float t, float initScale)
    {
        t = TweenExt.EaseInOutBack(t, 0f, 1f);
        float scale = TweenExt.OverrunLerp(initScale, FullyOpenScale_, t);
        SetScale(scale);
    }

    protected void SetScale(float scale)
    {
        transform.localScale = new Vector3(scale, scale, scale);
    }
}

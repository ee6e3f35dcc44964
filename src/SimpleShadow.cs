/*
 * Blob shadow drawn under a target each LateUpdate, after the target has moved. It sits at a fixed
 * Y with zero rotation below the target's x and z, grows with the target's height above ground,
 * and fades as the target rises. It hides when the shadow is outside the ring, when the target
 * drops below Y -2, or when hideShadow_ is set. With no target assigned, it does nothing.
 */
using UnityEngine;

public class SimpleShadow : MonoBehaviour
{
    protected const float YPos_ = -0.3600533f;
    protected const float GroundLevel_ = -0.435392f;
    protected const float MaxShadowOpacityUntilDist_ = 1.6f;
    protected const float MinShadowOpacityFromDist_ = 3f;
    protected const float MinDisplayTargetY_ = -2f;

    ////////////

    public Transform ShadowTarget_;
    public bool hideShadow_ = false;
    protected MeshRenderer meshRenderer_;
    public float ScaleAtGroundLevel_ = 1f;

    public float alphaLevel_ = 1f;
    public float shadowScaleMultiplier_ = 1f;
    public float minShadowSize_ = 1.362579f;

    private void Awake()
    {
        name = "SimpleShadow";
        meshRenderer_ = GetComponent<MeshRenderer>();
    }

    private void LateUpdate()
    {
        // Position
        if(null == ShadowTarget_)
        {
            return;
        }
        transform.eulerAngles = Vector3.zero;
        transform.position = new Vector3(ShadowTarget_.position.x, YPos_, ShadowTarget_.position.z);

        // Scale
        float relY = ShadowTarget_.position.y - GroundLevel_;

        // Size grows linearly with height but never drops below minShadowSize_. For example, with
        // a multiplier of 1 and a height of 0.5, the result 0.5 is raised to the minimum of about
        // 1.36.
        float s = shadowScaleMultiplier_ * relY;
        if(s < minShadowSize_)
        {
            s = minShadowSize_;
        }
        transform.localScale = new Vector3(s, 1f, s);


        // Alpha
        float alpha = (relY - MaxShadowOpacityUntilDist_) / (MinShadowOpacityFromDist_ - MaxShadowOpacityUntilDist_);
        alpha = Mathf.Clamp(alpha, 0f, 1f);

        // Invert
        alpha = 1f - alpha;

        alphaLevel_ = Mathf.Lerp(0f, 1f, alpha);

        Color shadowColor = renderer.material.color;
        shadowColor.a = alphaLevel_;
        renderer.material.color = shadowColor;

        bool displayTargetIsOutsideTransform = ClawGameMain.Instance_.TransformRingOut(transform);
        bool displayTargetPassedBorder = ShadowTarget_.position.y < MinDisplayTargetY_;

        meshRenderer_.enabled = !(displayTargetIsOutsideTransform || displayTargetPassedBorder || hideShadow_);
    }

    public void SetShadowTarget(Transform shadowTarget, float scaleAtGroundLevel)
    {
        ShadowTarget_ = shadowTarget;
        ScaleAtGroundLevel_ = scaleAtGroundLevel;
    }
}

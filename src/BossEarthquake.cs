/*
 * Earthquake boss. During setup it spawns an earthquake effect under itself, wraps that effect's
 * particle systems, and fixes the attack interval by intensity. On attack it orders a claw-game
 * shake dealing 10 damage and shows the effect.
 */
using UnityEngine;

public class BossEarthquake : BossBase
{
	protected const int EnemyDropDamage_ = 10;
	/// <summary>
	/// Seconds between attacks, indexed by BossIntensity: Low 40, Moderate 30, High 20.
	/// </summary>
	protected static readonly int[] AttackFrequency_ = new int[] { 0, 40, 30, 20 };
	protected AutoHideParticle[] earthquakeParticleChild_;
	protected AutoHideParticleParent earthquakeParticleParent_;

	protected override void OverrideAwake()
	{
		GameObject earthquakeFX = Utility.InstantiateAsChildOf("Effects/FX_Earthquake", transform, false);
		earthquakeParticleParent_ = earthquakeFX.AddComponent<AutoHideParticleParent>();
		ParticleSystem[] particles = earthquakeFX.GetComponentsInChildren<ParticleSystem>();
		earthquakeParticleChild_ = new AutoHideParticle[particles.Length];

		for (int poolIndex = 0; poolIndex < particles.Length; ++poolIndex)
		{
			earthquakeParticleChild_[poolIndex] = particles[poolIndex].gameObject.AddComponent<AutoHideParticle>();
		}

		earthquakeParticleParent_.AttachChildren(particles);
		
		earthquakeParticleParent_.Active_ = false;

		// Min and Max are equal, so the random wait drawn by the base Reset is fixed, for example
		// 30 s at Moderate.
		MinWaitUntilNextAttack_ = AttackFrequency_[(int)BossIntensity_];
		MaxWaitUntilNextAttack_ = AttackFrequency_[(int)BossIntensity_];

		SetAnimation(AnimationType.Idle);
	}

	protected override void OverrideUpdate()
	{
	}

	protected override void OverrideFixedUpdate()
	{
	}

	protected override void OverrideWarning()
	{
		SetAnimation(AnimationType.Warning);
	}

	protected override void OverrideAttack()
	{
		ClawGameMain.Instance_.OrderShakeAttack(EnemyDropDamage_);
		SetAnimation(AnimationType.Attacking);
		earthquakeParticleParent_.Active_ = true;
	}

	protected override void OverrideReturnToIdle()
	{
		SetAnimation(AnimationType.Idle);
	}

	protected override void OverrideReset()
	{
	}

	protected void SetAnimation(AnimationType animationType)
	{
		animator_.SetInteger("anim", (int)animationType);
	}
}

/*
 * Tests enemy and boss behaviour inside a running stage. Stage boots on a save, enters a stage
 * from the select page and steps frames until play is allowed; the tests then run frames, hold
 * on-screen pad buttons, or fire collisions and triggers through EngineLoop. Results are read from
 * the body animator's "anim" integer, the grab-lock flags, the forces a rigidbody has recorded in
 * addedForces, arm HP and the claw's movement state. Watch folds a stretch of frames into a string
 * of changes so a whole sequence is checked by one equality. Boss tests on stage 4 of a world wait
 * fixed seconds for points in the boss's timeline.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Save = ClawSaveManager.SaveableType;
using Type = FieldEnemyBase.EnemyType;

public class EnemyTests
{
	/// <summary>
	/// Prefix of the on-screen pad and grab controls under the UI camera.
	/// </summary>
	const string Pad = "GameUI/Camera/";

	// Boots on a save with every stage open and the tutorials seen, and plays stage W-S from the
	// stage select page until the countdown is over.
	static ClawGameMain Stage( int world, int stage )
	{
		Play.BootOnSave( () =>
		{
			ClawSaveManager.SetSaveableType( Save.UnlockedStage, true, 0, true );
			ClawSaveManager.SetSaveableType( Save.ExperiencedForcedTutorial, true );
			ClawSaveManager.SetSaveableType( Save.ExperiencedFirstBossTutorial, true );
			LoginBonus.AddTodaysLoginBonusToRecord();
		} );
		// No wait is given here; the loop below does the waiting.
		Play.ToStage( "World" + world + "/Stage" + stage, 0f );
		// The null check comes first because ClawGameMain.Instance_ is only there once the stage
		// has loaded; 300 frames bound the wait, and the assertion after it fails the test if play
		// never became possible.
		for( int i = 0; i < 300 && !( null != ClawGameMain.Instance_ && ClawGameMain.Instance_.GamePlayable_ ); i++ )
		{
			EngineLoop.Step();
		}
		Assert.True( ClawGameMain.Instance_.GamePlayable_ );
		return ClawGameMain.Instance_;
	}

	static FieldEnemyBase Enemy( Type type )
	{
		// First gives the earliest enemy of that type in FieldEnemies_ and throws
		// InvalidOperationException if the stage has none.
		return ClawGameMain.Instance_.FieldEnemies_.First( f => f.EnemyType_ == type );
	}

	static int Anim( FieldEnemyBase feb ) { return feb.BodyAnimator_.GetInteger( "anim" ); }

	// What the enemy shows over that time, one entry a change: its animation, and "-" while the
	// claw cannot grab it.
	static string Watch( FieldEnemyBase feb, float seconds )
	{
		// last starts as null so the first sample is always written, and with no leading space;
		// e.g. a sample of 0 for a while, then 6, then 6 while ungrabbable gives "0 6 6-".
		string seen = "", last = null;
		// Each pass samples before stepping, so the state before the first frame is included; the
		// count of passes is about seconds divided by FrameTime, with float rounding deciding the
		// last one.
		for( float t = 0f; t < seconds; t += EngineLoop.FrameTime )
		{
			string now = Anim( feb ) + ( feb.CanBeGrabLocked_ ? "" : "-" );
			if( now != last )
			{
				seen += ( null == last ? "" : " " ) + now;
				last = now;
			}
			EngineLoop.Step();
		}
		return seen;
	}

	static int HP { get { return ClawGameMain.Instance_.ArmHP_; } }

	static BossBase Boss { get { return Play.Find( "SceneData/Boss" ).GetComponent<BossBase>(); } }

	static Transform Camera { get { return Play.Find( "MainCamera/Actual Camera" ).transform; } }

	static ClawController Claw { get { return ClawGameMain.Instance_.ClawController_; } }

	// Holds the D-pad buttons long enough for the claw (4 units a second) to get over target.
	static void SteerTo( Vector3 target )
	{
		// The claw moves on x first, then on z, each for distance over speed, and y is ignored;
		// e.g. a target 2 units right and 3 units forward holds RightSprite for 0.5 s, then
		// UpSprite for 0.75 s.
		Vector3 d = target - Claw.transform.position;
		Hold( d.x > 0f ? "RightSprite" : "LeftSprite", Mathf.Abs( d.x ) / 4f );
		Hold( d.z > 0f ? "UpSprite" : "DownSprite", Mathf.Abs( d.z ) / 4f );
	}

	static void Hold( string button, float seconds )
	{
		GameObject b = Play.Find( Pad + button + "/Offset/Button" );
		// The press lasts exactly the engine time run while it is held, then is released.
		UICamera.Press( b );
		EngineLoop.Run( seconds );
		UICamera.Release( b );
	}

	// Steers over the enemy, lowers, closes on it and raises it to the top.
	static void Grab( FieldEnemyBase feb )
	{
		// LockJudgementPos_ is the point the claw must be over for the grab to lock onto this
		// enemy.
		SteerTo( feb.LockJudgementPos_ );
		// 2.2 seconds covers lowering, closing and raising; the assertion then fails at once if
		// the claw missed.
		Play.Tap( Pad + "GrabSprite/Button", 2.2f );
		Assert.True( feb.IsGrabLocked_ );
	}

	[Theory]
	[InlineData( Type.Ogre )]
	[InlineData( Type.Ogre2 )]
	[InlineData( Type.Ogre3 )]
	public void OgreKnockedOverByTheClawPanicsRollsAndStandsUpAgain( Type type )
	{
		// Stage 1-2 holds every enemy type used in the tests that load it.
		Stage( 1, 2 );
		FieldEnemyBase ogre = Enemy( type );
		// The collision with the claw's lower leg knocks it over; the rotation of 90 degrees about
		// x then lays it flat, turning its up vector onto world z, so up·world-up is 0.
		EngineLoop.Collide( ogre.gameObject, Play.Find( "Claw/LowerLeg" ) );
		ogre.transform.rotation = Quaternion.Euler( 90f, 0f, 0f );
		EngineLoop.Run( 3f );
		Assert.Equal( 1, Anim( ogre ) );
		Assert.True( Vector3.Dot( ogre.transform.up, Vector3.up ) < 0.5f );

		// After 13 seconds in all it must be upright again: a dot above 0.99 means within about 8
		// degrees of vertical.
		EngineLoop.Run( 10f );
		Assert.Equal( 0, Anim( ogre ) );
		Assert.True( Vector3.Dot( ogre.transform.up, Vector3.up ) > 0.99f );
		Assert.True( ogre.CanBeGrabLocked_ );
	}

	[Fact]
	public void OgreRunHeadsForEachWaypointOfItsRunPathInTurn()
	{
		Stage( 1, 2 );
		FieldEnemyBase runner = Enemy( Type.OgreRun );
		Transform path = Play.Find( "SceneData/RunPath0" ).transform;
		// i % 3 visits Way1, Way2 and then Way0, so the runner must turn back toward its start
		// after the last waypoint.
		for( int i = 1; i <= 3; i++ )
		{
			Vector3 next = path.Find( "Way" + ( i % 3 ) ).position;
			EngineLoop.Run( 1f );
			Vector3 toNext = next - runner.transform.position;
			// Height is dropped so only the heading on the ground plane is compared; a dot above
			// 0.95 means within about 18 degrees.
			toNext.y = 0f;
			Assert.True( Vector3.Dot( runner.transform.forward, toNext.normalized ) > 0.95f, "not facing Way" + ( i % 3 ) );
			Assert.Equal( 3, Anim( runner ) );
			// One more frame must add at least one force, showing the run keeps pushing it.
			int forces = runner.BodyRigidbody_.addedForces.Count;
			EngineLoop.Step();
			Assert.True( runner.BodyRigidbody_.addedForces.Count > forces );
			// The run force would carry it there.
			runner.transform.position = new Vector3( next.x, runner.transform.position.y, next.z );
		}
	}

	[Theory]
	[InlineData( Type.OgreRun )]
	[InlineData( Type.MimicRun )]
	public void RunnerOverTheStageEdgeIsHelpedToFallOff( Type type )
	{
		Stage( 1, 2 );
		FieldEnemyBase runner = Enemy( type );
		// x = -5.5 puts it past the edge; forces are cleared so only those of the next frame are
		// seen, and one of them must push purely along -x, harder than 7.
		runner.transform.position = new Vector3( -5.5f, runner.transform.position.y, 0f );
		runner.BodyRigidbody_.addedForces.Clear();
		EngineLoop.Step();
		Assert.Contains( runner.BodyRigidbody_.addedForces, f => f.x < -7f && f.y == 0f && f.z == 0f );
	}

	[Fact]
	public void DecapRunsAndStopsInTurnAndItsBodyAndChainShrinkAwayWhenCooked()
	{
		Stage( 1, 2 );
		FieldEnemyBase decap = Enemy( Type.Decap );
		string anims = "";
		// One anim digit per frame for 90 frames.
		for( int i = 0; i < 90; i++ )
		{
			EngineLoop.Step();
			anims += Anim( decap );
		}
		// A run, then a stop of 25 to 35 frames, then running again.
		Assert.Matches( "^3+0{25,35}3+$", anims );

		Transform body = decap.BodyRigidbody_.transform;
		// The chain is the body its ConfigurableJoint is connected to, so both parts can be
		// checked for shrinking.
		Transform chain = decap.GetComponent<ConfigurableJoint>().connectedBody.transform;
		Grab( decap );
		SteerTo( Play.Find( "SceneData/Cauldron" ).transform.position );
		// The second grab tap opens the claw over the cauldron; the trigger then stands in for the
		// fall into the soup.
		Play.Tap( Pad + "GrabSprite/Button" );
		EngineLoop.Trigger( decap.gameObject, Play.Find( "SceneData/Cauldron/Soup" ) );
		EngineLoop.Run( 1.6f );
		Assert.Equal( Vector3.zero, body.localScale );
		Assert.Equal( Vector3.zero, chain.localScale );
		// A score label not starting with "0 /" shows the cooked enemy counted.
		Assert.DoesNotMatch( "^0 /", Play.Text( Pad + "2Label(Score)" ) );
	}

	[Fact]
	public void ChubbyPlaysPeekABooAndCannotBeGrabbedWithItsHeadIn()
	{
		Stage( 1, 2 );
		// StartsWith lets the sequence start again inside the 12 seconds without failing the test.
		Assert.StartsWith( "0 6 6- 7- 7 0", Watch( Enemy( Type.Chubby ), 12f ) );
	}

	[Fact]
	public void ChubbyRollTelegraphsRollsHeadInAlongItsPathAndIsStaggeredByABlast()
	{
		Stage( 1, 2 );
		FieldEnemyChubbyRoll roller = (FieldEnemyChubbyRoll) Enemy( Type.ChubbyRoll );
		// At 100 the roll is chosen rather than left to chance.
		roller.RollingPercentage_ = 100f;
		Assert.Equal( "0 5 6 6-", Watch( roller, 6f ) );
		int forces = roller.BodyRigidbody_.addedForces.Count;
		EngineLoop.Run( 0.5f );
		// Forces added during the next half second show the roll is driven along.
		Assert.True( roller.BodyRigidbody_.addedForces.Count > forces );

		// The blast is centred one unit to its right.
		roller.ReceiveExplosionDamage( roller.transform.position + Vector3.right, 5f );
		Assert.Equal( "7- 9 0", Watch( roller, 6f ) );
	}

	[Fact]
	public void MoleDigsDownTravelsUnderToAnotherWaypointAndDigsUpThere()
	{
		Stage( 1, 2 );
		FieldEnemyBase mole = Enemy( Type.Mole );
		Vector3 start = mole.transform.position;
		Assert.Equal( "10 10- 0- 7- 10", Watch( mole, 8f ) );
		Vector3 now = mole.transform.position;
		// Position is compared on the ground plane only, as the mole changes height while digging.
		Assert.NotEqual( new Vector2( start.x, start.z ), new Vector2( now.x, now.z ) );
		// GetComponentsInChildren includes RunPath3 itself, so the root counts as a waypoint too;
		// the mole must end within 0.01 of one.
		Assert.Contains( Play.Find( "SceneData/RunPath3" ).GetComponentsInChildren<Transform>(), w => Vector2.Distance( new Vector2( w.position.x, w.position.z ), new Vector2( now.x, now.z ) ) < 0.01f );
	}

	[Theory]
	[InlineData( Type.Spring, "0 13 0 13" )]
	[InlineData( Type.SpringWiggle, "0 5 0 5" )]
	public void SpringIdlesThenShakesAndSpringWiggleWiggles( Type type, string shown )
	{
		Stage( 1, 2 );
		Assert.Equal( shown, Watch( Enemy( type ), 10f ) );
	}

	[Fact]
	public void MoleGrabbedAndRaisedAboveTwoLetsGoOfItsHoleWhichCloses()
	{
		Stage( 1, 2 );
		FieldEnemyBase mole = Enemy( Type.Mole );
		Transform hole = Play.Find( "MoleHole" ).transform;
		FixedJoint latch = Play.Find( "MoleLatch" ).GetComponent<FixedJoint>();
		// Before the grab the latch joint is attached and the hole is open.
		Assert.NotNull( latch.connectedBody );
		Assert.True( hole.localScale.x > 0.5f );
		SteerTo( mole.LockJudgementPos_ );
		Play.Tap( Pad + "GrabSprite/Button" );
		// The grab tap is given no wait, so frames are stepped until the claw reports Raising,
		// bounded by 60 frames; one more step lets the joints update for the rise.
		for( int i = 0; i < 60 && ClawController.ClawMovementState.Raising != Claw.ClawMovementState_; i++ )
		{
			EngineLoop.Step();
		}
		EngineLoop.Step();
		// Below the snapback height the spine may stretch as far as the latch plus the leeway.
		Assert.All( mole.GetComponentsInChildren<ConfigurableJoint>(), j => Assert.True( j.linearLimit.limit > 10.5f ) );
		// After the raise the latch has been let go, the hole has closed to scale zero and the
		// mole is still held.
		EngineLoop.Run( 2.2f );
		Assert.True( mole.IsGrabLocked_ );
		Assert.Null( latch.connectedBody );
		Assert.Equal( Vector3.zero, hole.localScale );
		Assert.True( mole.IsGrabLocked_ );
	}

	[Theory]
	[InlineData( Type.Mimic )]
	[InlineData( Type.MimicRun )]
	public void MimicGrabbedAndRaisedSplitsCountsDownAndExplodesStunningTheClaw( Type type )
	{
		ClawGameMain gameMain = Stage( 1, 2 );
		FieldEnemyBase mimic = Enemy( type );
		// A second enemy within 2.5 units, kept to check that the explosion pushes others.
		FieldEnemyBase near = gameMain.FieldEnemies_.First( f => f != mimic && Vector3.Distance( f.transform.position, mimic.transform.position ) < 2.5f );
		Grab( mimic );
		// The bomb body child is gone once the mimic splits.
		Assert.Null( mimic.transform.Find( "chara_BomBody" ) );
		EngineLoop.Run( 5f );
		// After 5 seconds the countdown has not yet gone off, so HP is untouched.
		Assert.Equal( 100, HP );
		// The neighbour is put one unit to the right and its forces cleared, so a push along +x
		// above 10 can only come from this blast.
		near.transform.position = mimic.transform.position + Vector3.right;
		near.BodyRigidbody_.addedForces.Clear();
		EngineLoop.Run( 3f );
		// The blast costs 10 HP, written to the save as well, stuns the claw and frees the mimic;
		// 2 seconds later the mimic is inactive and out of FieldEnemies_.
		Assert.Equal( 90, HP );
		Assert.Equal( 90, (int) ClawSaveManager.GetSaveableType( Save.ArmHP ) );
		Assert.Equal( ClawController.ClawMovementState.Stunned, Claw.ClawMovementState_ );
		Assert.False( mimic.IsGrabLocked_ );
		Assert.Contains( near.BodyRigidbody_.addedForces, f => f.x > 10f );
		EngineLoop.Run( 2f );
		Assert.False( mimic.gameObject.activeInHierarchy );
		Assert.DoesNotContain( mimic, gameMain.FieldEnemies_ );
	}

	[Fact]
	public void SplitMimicDroppedInTheSoupIsCookedAndExplodesHarmlesslyThere()
	{
		ClawGameMain gameMain = Stage( 1, 2 );
		FieldEnemyBase mimic = Enemy( Type.Mimic );
		Grab( mimic );
		SteerTo( Play.Find( "SceneData/Cauldron" ).transform.position );
		Play.Tap( Pad + "GrabSprite/Button" );
		EngineLoop.Trigger( mimic.gameObject, Play.Find( "SceneData/Cauldron/Soup" ) );
		// Dying_ is set by the trigger itself, before any frame runs.
		Assert.True( mimic.Dying_ );
		FieldEnemyBase near = Enemy( Type.Ogre );
		near.transform.position = mimic.transform.position + Vector3.right;
		near.BodyRigidbody_.addedForces.Clear();
		// Over 10 seconds the nearby ogre gets no force, the arm loses nothing and the claw is
		// never stunned, so the cooked mimic's explosion does no harm.
		EngineLoop.Run( 10f );
		Assert.Empty( near.BodyRigidbody_.addedForces );
		Assert.Equal( 100, HP );
		Assert.NotEqual( ClawController.ClawMovementState.Stunned, Claw.ClawMovementState_ );
		Assert.False( mimic.gameObject.activeInHierarchy );
		Assert.DoesNotContain( mimic, gameMain.FieldEnemies_ );
	}

	[Fact]
	public void EarthquakeShakesCameraClawAndGroundedEnemiesAndDamagesTheArm()
	{
		Stage( 1, 4 );
		FieldEnemyBase ogre = Enemy( Type.Ogre );
		// The boss reaches Warning by 24.5 s, while HP is still 100; forces and camera are
		// recorded here so the shake and push of the attack can be told apart.
		EngineLoop.Run( 24.5f );
		Assert.Equal( BossBase.BossState.Warning, Boss.bossState_ );
		Assert.Equal( 100, HP );
		ogre.BodyRigidbody_.addedForces.Clear();
		Vector3 cameraAt = Camera.localPosition;

		EngineLoop.Run( 0.6f );
		Assert.Equal( BossBase.BossState.Attacking, Boss.bossState_ );
		// 0.6 s on the attack hits once for 10 HP, stuns the claw, moves the camera and pushes the
		// grounded ogre upward; 2 s later the camera is back and HP has not dropped again.
		Assert.Equal( 90, HP );
		Assert.Equal( ClawController.ClawMovementState.Stunned, Claw.ClawMovementState_ );
		Assert.NotEqual( cameraAt, Camera.localPosition );
		Assert.Contains( ogre.BodyRigidbody_.addedForces, f => f.y > 0f );
		EngineLoop.Run( 2f );
		Assert.Equal( cameraAt, Camera.localPosition );
		Assert.Equal( 90, HP );
	}

	[Fact]
	public void BossWarningTintsTheBackgroundRedAndBackToWhite()
	{
		Stage( 1, 4 );
		Material background = Play.Find( "SceneData/Boss/Background" ).GetComponent<MeshRenderer>().material;
		// Timeline in total seconds: white at 19.9, charge particles and a half-red green channel
		// at 22.4, pure red at 25.0, Unwarning with green back in mid range at 26.5, white again
		// at 27.1.
		EngineLoop.Run( 19.9f );
		Assert.Equal( Color.white, background.color );
		EngineLoop.Run( 2.5f );
		Assert.True( Play.Find( "SceneData/Boss/ChargeFX" ).GetComponent<ParticleSystem>().isPlaying );
		Assert.Equal( 1f, background.color.r );
		Assert.InRange( background.color.g, 0.4f, 0.6f );
		EngineLoop.Run( 2.6f );
		Assert.Equal( new Color( 1f, 0f, 0f ), background.color );
		EngineLoop.Run( 1.5f );
		Assert.Equal( BossBase.BossState.Unwarning, Boss.bossState_ );
		Assert.InRange( background.color.g, 0.4f, 0.6f );
		EngineLoop.Run( 0.6f );
		Assert.Equal( Color.white, background.color );
		// Run into the boss cycle, no logged line may start with "Exception".
		Assert.DoesNotContain( Play.Log, l => l.StartsWith( "Exception" ) );
	}

	[Fact]
	public void StalagmitesRiseInADiamondAroundTheClawAndStunItOncePerStack()
	{
		Stage( 2, 4 );
		EngineLoop.Run( 25.6f );
		Stalagmite[] stack = Boss.GetComponentsInChildren<Stalagmite>();
		// At 25.6 s a stack of 25 is in place, all with |x| + |z| at most 2.3, a diamond centred
		// on the world origin.
		Assert.Equal( 25, stack.Length );
		Assert.All( stack, s => Assert.InRange( Mathf.Abs( s.transform.position.x ) + Mathf.Abs( s.transform.position.z ), 0f, 2.3f ) );
		EngineLoop.Run( 2.6f );
		// 2.6 s later at least two stand taller than scale 5.
		Stalagmite[] raised = stack.Where( s => s.transform.localScale.y > 5f ).ToArray();
		Assert.True( raised.Length >= 2 );
		GameObject leg = Play.Find( "Claw/LowerLeg" );
		// Two spikes of the same stack touch the leg in one frame, yet HP drops by 10 only and one
		// stun follows.
		EngineLoop.Trigger( raised[ 0 ].transform.Find( "Collider" ).gameObject, leg );
		EngineLoop.Trigger( raised[ 1 ].transform.Find( "Collider" ).gameObject, leg );
		EngineLoop.Step();
		Assert.Equal( 90, HP );
		Assert.Equal( ClawController.ClawMovementState.Stunned, Claw.ClawMovementState_ );
		EngineLoop.Run( 3f );
		// 3 seconds later the stack is gone from the boss's children.
		Assert.Empty( Boss.GetComponentsInChildren<Stalagmite>() );
	}

	[Fact]
	public void VolcanoRocksFallOnLinesThroughTheClawShakeTheCameraOnImpactAndStunTheClawOncePerVolley()
	{
		Stage( 3, 4 );
		EngineLoop.Run( 25.6f );
		VolcanoRock[] line = Boss.GetComponentsInChildren<VolcanoRock>();
		// A line has 5 or 8 rocks, all above y 11 and on the x = 0 or z = 0 axis.
		Assert.Contains( line.Length, new[] { 5, 8 } );
		Assert.All( line, r => Assert.True( r.transform.position.y > 11f ) );
		Assert.All( line, r => Assert.True( 0f == r.transform.position.x || 0f == r.transform.position.z ) );
		GameObject leg = Play.Find( "Claw/LowerLeg" );
		EngineLoop.Trigger( line[ 0 ].transform.Find( "Collider" ).gameObject, leg );
		// Two rocks of the same volley hit the leg in one frame; HP falls from 100 to 70 and the
		// claw is stunned.
		EngineLoop.Trigger( line[ 1 ].transform.Find( "Collider" ).gameObject, leg );
		EngineLoop.Step();
		Assert.Equal( 70, HP );
		Assert.Equal( ClawController.ClawMovementState.Stunned, Claw.ClawMovementState_ );

		Vector3 cameraAt = Camera.localPosition;
		bool shaken = false;
		// The camera must move within 150 frames, and by then at least one rock has fallen below y
		// 0.
		for( int i = 0; i < 150 && !shaken; i++ )
		{
			EngineLoop.Step();
			shaken = cameraAt != Camera.localPosition;
		}
		Assert.True( shaken );
		Assert.Contains( Boss.GetComponentsInChildren<VolcanoRock>(), r => r.transform.position.y < 0f );
	}

	[Fact]
	public void TurtleCauldronWalksToItsTargetAndBackOnEachBossAttack()
	{
		Stage( 4, 4 );
		TurtleCauldron turtle = Play.Find( "SceneData/TurtleCauldron" ).GetComponent<TurtleCauldron>();
		Animator animator = turtle.GetComponent<Animator>();
		Vector3 home = turtle.transform.position;
		Vector3 target = Play.Find( "SceneData/TurtleCauldronWalkTarget" ).transform.position;
		// Timeline in total seconds: walking with anim 7 at 25.1, at the target with anim 11 at
		// 35.1, facing y = 180 degrees at 37.1, and home with anim 0, walking over, at 47.7.
		EngineLoop.Run( 25.1f );
		Assert.True( turtle.IsWalking_ );
		Assert.Equal( 7, animator.GetInteger( "anim" ) );
		EngineLoop.Run( 10f );
		Assert.Equal( 11, animator.GetInteger( "anim" ) );
		Assert.True( Vector3.Distance( target, turtle.transform.position ) < 0.01f );
		EngineLoop.Run( 2f );
		Assert.InRange( turtle.transform.eulerAngles.y, 179f, 181f );
		EngineLoop.Run( 10.6f );
		Assert.False( turtle.IsWalking_ );
		Assert.Equal( 0, animator.GetInteger( "anim" ) );
		Assert.True( Vector3.Distance( home, turtle.transform.position ) < 0.01f );
	}

	[Theory]
	[InlineData( 2, "stalagmiteStackId_" )]
	[InlineData( 3, "rockVolleyId_" )]
	public void BossResetRestartsItsAttackIds( int world, string counter )
	{
		Stage( world, 4 );
		EngineLoop.Run( 27f );
		BossBase boss = Boss;
		// The id counters are private, so they are read by reflection; a wrong field name gives
		// null here and the GetValue call then throws.
		FieldInfo ids = boss.GetType().GetField( counter, BindingFlags.Instance | BindingFlags.NonPublic );
		Assert.True( (int) ids.GetValue( boss ) > 0 );
		// Reset is called directly, and both counters must be back to 0.
		boss.Reset();
		Assert.Equal( 0, (int) ids.GetValue( boss ) );
	}

	[Fact]
	public void TransitionCallsItsMidwayThenItsCompletionCallbackWhileTheGameIsPaused()
	{
		Stage( 1, 2 );
		string screenshot = Path.Combine( Application.persistentDataPath, "sns_shot.png" );
		// F5 forces a stage clear while playing; the loop waits up to 100 frames for the game to
		// pause.
		EngineLoop.PressKey( KeyCode.F5 );
		for( int i = 0; i < 100 && 0f != Time.timeScale; i++ )
		{
			EngineLoop.Step();
		}
		Assert.Equal( 0f, Time.timeScale );
		float pausedAt = Time.time;
		// While paused Time.time must not move, even over the up to 60 frames it takes the score
		// page to appear.
		for( int i = 0; i < 60 && null == GameObject.Find( "GameMenu/Top/4_Score" ); i++ )
		{
			EngineLoop.Step();
		}
		Assert.Equal( pausedAt, Time.time );
		Assert.NotNull( GameObject.Find( "GameMenu/Top/4_Score" ) );
		// The screenshot file is not there when the score page first shows, but is written within
		// the next second.
		Assert.False( File.Exists( screenshot ) );
		EngineLoop.Run( 1f );
		Assert.True( File.Exists( screenshot ) );
		Assert.NotNull( GameObject.Find( "GameMenu/Top/4_Score" ) );
	}

	[Fact]
	public void StalagmiteStepsThroughItsTimedRiseStatesAndIsFreedWhenDone()
	{
		Stage( 2, 4 );
		// true includes inactive stalagmites, so a free one from the pool can be taken before any
		// attack.
		Stalagmite stalagmite = Boss.GetComponentsInChildren<Stalagmite>( true ).First();
		Assert.False( stalagmite.InUse_ );
		// BeginRise marks it in use at once; a touch on the leg straight after does no damage and
		// no stun.
		stalagmite.BeginRise( new Vector3( 3f, 0f, 3f ), 0.5f, 10, 0 );
		Assert.True( stalagmite.InUse_ );
		EngineLoop.Trigger( stalagmite.transform.Find( "Collider" ).gameObject, Play.Find( "Claw/LowerLeg" ) );
		Assert.Equal( 100, HP );
		Assert.NotEqual( ClawController.ClawMovementState.Stunned, Claw.ClawMovementState_ );
		// Run is given the gap to the next mark, 0.9, 0.4, 0.9, 1.2 and then 1.0 s, so checks fall
		// at 0.9, 1.3, 2.2 and 3.4 s in total; y scale must then be 0.01, between 0.02 and 0.99, 1
		// and 6, each within 1e-4.
		float[] at = { 0.9f, 1.3f, 2.2f, 3.4f, 4.4f };
		float[] minScale = { 0.01f, 0.02f, 1f, 6f };
		float[] maxScale = { 0.01f, 0.99f, 1f, 6f };
		float t = 0f;
		for( int i = 0; i < 4; i++ )
		{
			EngineLoop.Run( at[ i ] - t );
			t = at[ i ];
			Assert.InRange( stalagmite.transform.localScale.y, minScale[ i ] - 1e-4f, maxScale[ i ] + 1e-4f );
		}
		EngineLoop.Run( at[ 4 ] - t );
		// By 4.4 s it is inactive and back in the pool.
		Assert.False( stalagmite.gameObject.activeSelf );
		Assert.False( stalagmite.InUse_ );
	}

	[Fact]
	public void VolcanoThrowsOneLineOfRocksPerLoopOfItsVolleyWhileHoldingTheAttack()
	{
		Stage( 3, 4 );
		EngineLoop.Run( 25f );
		BossVolcano volcano = (BossVolcano) Boss;
		System.Collections.Generic.List<int> lines = new System.Collections.Generic.List<int>();
		int falling = 0;
		// For 360 frames each rise in the rock count is taken as one new line, and every falling
		// rock must lie within |x| + |z| of 5.
		for( int i = 0; i < 360; i++ )
		{
			EngineLoop.Step();
			int now = volcano.GetComponentsInChildren<VolcanoRock>().Length;
			if( now > falling )
			{
				lines.Add( now - falling );
				Assert.All( volcano.GetComponentsInChildren<VolcanoRock>(), r => Assert.InRange( Mathf.Abs( r.transform.position.x ) + Mathf.Abs( r.transform.position.z ), 0f, 5.001f ) );
			}
			falling = now;
			// The attack must hold for about 2 s per volley less 0.3 s; e.g. with 3 volleys, for
			// the first 5.7 seconds.
			if( 2f * volcano.RockVolliesToFire_ - 0.3f > i * EngineLoop.FrameTime )
			{
				Assert.Equal( BossBase.BossState.Attacking, volcano.bossState_ );
			}
		}
		Assert.Equal( volcano.RockVolliesToFire_, lines.Count );
		for( int i = 0; i < lines.Count; i++ )
		{
			// Lines alternate in size, the odd ones being 13 minus the first; e.g. 5, 8, 5, 8.
			Assert.Equal( 13 - lines[ 0 ], i % 2 == 0 ? 13 - lines[ i ] : lines[ i ] );
		}
		Assert.Equal( BossBase.BossState.Normal, volcano.bossState_ );
	}

	[Fact]
	public void MimicSetOffByABlastFlashesAndExplodesOnItsFixedClockSevenSecondsLater()
	{
		ClawGameMain gameMain = Stage( 1, 2 );
		FieldEnemyBase mimic = Enemy( Type.Mimic );
		FieldEnemyBase near = Enemy( Type.Chubby );
		// The Chubby is put one unit to the left, so the blast's push shows up in its forces.
		near.transform.position = mimic.transform.position + Vector3.left;
		Material head = mimic.GetComponentsInChildren<MeshRenderer>().First( r => "HedMesh" == r.name ).material;
		Color headColor = head.color;
		// A blast centred one unit to the right sets the mimic off; a second later its head colour
		// has changed.
		mimic.ReceiveExplosionDamage( mimic.transform.position + Vector3.right, 1f );
		EngineLoop.Run( 1f );
		Assert.NotEqual( headColor, head.color );
		near.BodyRigidbody_.addedForces.Clear();
		float blastAt = 0f;
		// t counts from 1 because a second has already run; the first t at which the Chubby gets a
		// force must lie between 7.1 and 7.8.
		for( float t = 1f; t < 9f && 0f == blastAt; t += EngineLoop.FrameTime )
		{
			EngineLoop.Step();
			blastAt = near.BodyRigidbody_.addedForces.Count > 0 ? t : 0f;
		}
		Assert.InRange( blastAt, 7.1f, 7.8f );
		// The claw is not near, so HP stays at 100.
		Assert.Equal( 100, HP );
		EngineLoop.Run( 2.1f );
		Assert.DoesNotContain( mimic, gameMain.FieldEnemies_ );
	}

	[Fact]
	public void SpringJumpWaitsForItsOwnCueBeforeEachOfItsTwoTimedHops()
	{
		Stage( 1, 2 );
		FieldEnemyBase spring = Enemy( Type.SpringJump );
		string runs = "";
		int last = Anim( spring ), frames = 0;
		// Each change appends the previous animation and how many frames it lasted, so the run
		// still going at the end is never written.
		for( int i = 0; i < 180; i++ )
		{
			EngineLoop.Step();
			if( Anim( spring ) != last )
			{
				runs += last + "x" + frames + " ";
				last = Anim( spring );
				frames = 0;
			}
			frames++;
		}
		// Idle first, of any length, then twice anim 14 for 30 to 32 frames followed by anim 8 for
		// 45 to 47.
		Assert.Matches( "^0x\\d+ 14x3[0-2] 8x4[5-7] 14x3[0-2] 8x4[5-7] $", runs );
	}

	[Fact]
	public void SpringHeldByTheClawHasItsTimedActionsCancelled()
	{
		Stage( 1, 2 );
		FieldEnemyBase spring = Enemy( Type.Spring );
		Grab( spring );
		// Held for 10 seconds it shows anim 1 only and never becomes ungrabbable.
		Assert.Equal( "1", Watch( spring, 10f ) );
	}
}

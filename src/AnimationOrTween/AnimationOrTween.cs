namespace AnimationOrTween
{
	/// <summary>
	/// This enumeration is used by ActiveAnimation.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// This tween will start playing when the widget receives a Click event..
		/// </summary>

		OnClick,

		/// <summary>
		/// This tween will be played when the mouse hovers over a widget.
		/// </summary>

		OnHover,

		/// <summary>
		/// This tween will be played when the widget is pressed.
		/// </summary>

		OnPress,
		
		/// <summary>
		/// This tween will be played during OnHover if the state is true (mouse is hovering).
		/// </summary>

		OnHoverTrue,

		/// <summary>
		/// This tween will be played during OnHover is the state is false (mouse is not hovering).
		/// </summary>

		OnHoverFalse,

		/// <summary>
		/// This tween will be played during OnPress if the state is 'pressed'.
		/// </summary>

		OnPressTrue,

		/// <summary>
		/// This tween will be played during OnPress is the state is 'not pressed'.
		/// </summary>

		OnPressFalse,

		/// <summary>
		/// The tween will be triggered when the game object is enabled.
		/// </summary>

		OnActivate,

		/// <summary>
		/// The tween will be played when the game object is activated with the state set to 'true'.
		/// </summary>

		OnActivateTrue,

		/// <summary>
		/// The tween will be played when the game object is activated with the state set to 'false'.
		/// </summary>

		OnActivateFalse,
		
		/// <summary>
		/// The tween will be triggered when the game object is double clicked and only when this game object receives on a Click event..
		/// </summary>
		OnDoubleClick,
		
		/// <summary>
		/// This tween will play when the object becomes selected.
		/// </summary>

		OnSelect,
		
		/// <summary>
		/// Tweens on select only if the 'selected' value is 'true'.
		/// </summary>

		OnSelectTrue,
		
		/// <summary>
		/// Tweens on select only if the 'selected' value is 'false'.
		/// </summary>

		OnSelectFalse,
	}

	/// <summary>
	/// Animation or tween group direction.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Values are signs usable as multipliers; Toggle is 0 and must be resolved to a direction
		/// before use.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
	
	/// <summary>
	/// Values mirror Direction, so a condition can be compared with the direction a play finished
	/// in.
	/// </summary>
	public enum DisableCondition
	{
		/// <summary>
		/// Disable the game object only if the animation finished playing in reverse.
		/// </summary>

		DisableAfterReverse = -1,

		/// <summary>
		/// Leave the game object enabled as the animation's/tween's duration time passes.
		/// </summary>

		DoNotDisable = 0,

		/// <summary>
		/// Disable the game object only if the animation finished playing forward.
		/// </summary>

		DisableAfterForward = 1,
	}
	
	public enum EnableCondition
	{
		/// <summary>
		/// Do nothing. Don't activate or deactivate. Just assume the object is already activated.
		/// </summary>

		DoNothing = 0,
		
		/// <summary>
		/// Activate this object first as the animation/tween begins.
		/// </summary>

		EnableThenPlay = 1,
	}
}

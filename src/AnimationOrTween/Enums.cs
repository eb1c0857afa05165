namespace AnimationOrTween
{
	/// <summary>
	/// Which state the direction is in.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// The signed values are reused by DisableCondition below: -1 for reverse and 1 for
		/// forward.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// What should happen to the object after the tween finishes has played?
	/// </summary>

	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// What to do if the target game object happens to be disabled when the tween gets activated?
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}

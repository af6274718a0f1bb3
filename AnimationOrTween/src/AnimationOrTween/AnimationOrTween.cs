using UnityEngine;
namespace AnimationOrTween
{
	/// <summary>
	/// Conditions that must be met in order to change the object's active state.
	/// </summary>
	/// 
	public enum DisableCondition
	{
		/// <summary>
		/// Do not disable the game object after the animation finishes playing.
		/// </summary>
		DoNotDisable = 0,

		/// <summary>
		/// Disable the object if the animation had finished playing in reverse (animating backwards).
		/// </summary>
		DisableAfterReverse = -1,

		/// <summary>
		/// Disable the object if the animation had finished playing forward.
		/// </summary>
		DisableAfterForward = 1,
	}

	/// <summary>
	/// Conditions that must be met in order for the game object to be enabled.
	/// </summary>
	/// 
	public enum EnableCondition
	{
		/// <summary>
		/// Do nothing.
		/// </summary>
		DoNothing = 0,

		/// <summary>
		/// If the object is disabled, it will be enabled and the animation will start playing from the beginning.
		/// </summary>
		EnableThenPlay = 1,	
	}
}

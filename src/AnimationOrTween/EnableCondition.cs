/*
 * Two choices: zero does nothing, and one enables and then plays.
 */
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1
    }
}

// Stand-in for the UI toolkit's tweens: UITweener (linear, advanced each frame while enabled),
// TweenPosition, TweenColor, and UIPlayTween, which toggles a target's tweens on click as a scene's buttons do.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	float mAmountPerDelta = 1000f;
	float mDuration;
	float mFactor;

	// Factor change per second; its sign is the direction (positive: forward).
	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				float amount = duration > 0f ? 1f / duration : 1000f;
				mAmountPerDelta = mAmountPerDelta < 0f ? -amount : amount;
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	public void Update()
	{
		mFactor = Mathf.Clamp01(mFactor + amountPerDelta * Time.deltaTime);
		OnUpdate(mFactor);
		if ((mAmountPerDelta > 0f && mFactor >= 1f) || (mAmountPerDelta < 0f && mFactor <= 0f))
		{
			enabled = false;
		}
	}

	public void Play(bool forward)
	{
		mAmountPerDelta = forward ? Mathf.Abs(amountPerDelta) : -Mathf.Abs(amountPerDelta);
		enabled = true;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	// Reverses the direction and plays; from the very start it plays forward.
	public void Toggle()
	{
		Play(mFactor <= 0f || amountPerDelta < 0f);
	}

	// Goes to the start of the current direction and samples it.
	public void ResetToBeginning()
	{
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		OnUpdate(mFactor);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	protected override void OnUpdate(float factor)
	{
		var widget = GetComponent<UIWidget>();
		if (widget != null) widget.color = Color.Lerp(from, to, factor);
	}
}

public class UIPlayTween : MonoBehaviour
{
	public GameObject tweenTarget;

	public void OnClick()
	{
		foreach (var tween in (tweenTarget != null ? tweenTarget : gameObject).GetComponents<UITweener>())
		{
			tween.Toggle();
		}
	}
}

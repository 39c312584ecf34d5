/*
 * Plays a one-shot win effect on two child images, a light and a light circle, each driven by its
 * own scale, alpha and rotation tweens. initControl finds the children and their tween components
 * once, and playAnim calls it before anything else, so it works whether or not OnEnable has
 * already run. playAnim activates the object and restarts all six tweens with staggered delays.
 * Three of the tweens get a second, reverse leg through finish callbacks, and the light's rotation
 * hides the object when it ends.
 */
using UnityEngine;

public class WinAnimMgr : MonoBehaviour 
{
	private TweenScale				winAnimLightTwScale;
	private TweenAlpha				winAnimLightTwAlpha;
	private TweenRotation			winAnimLightTwRotation;
	private GameObject				goWinAnimLight;

	private TweenRotation			winAnimLightCircleTwRotation;
	private TweenScale				winAnimLightCircleTwScale;
	private TweenAlpha				winAnimLightCircleTwAlpha;
	private GameObject				goWinAnimLightCircle;
		
	/// <summary>
	/// Guards initControl so the child lookups and GetComponent calls run only once per component.
	/// </summary>
	private bool 					m_bInitControl 		= false;
	private bool					m_bInitListener		= false;

	private void OnEnable()
	{
		initControl();
		addListener();
	}

	private void OnDisable()
	{
		removeListener();
	}

	private void initControl()
	{
		if (m_bInitControl)
		{
			return;
		}
		
		m_bInitControl = true;

		goWinAnimLight						= Extends.findGameObject(transform, "imgWinAnimLight");
		// The child names must match the hierarchy exactly, spelling included, or the tween fields
		// below have no object to read from.
		goWinAnimLightCircle				= Extends.findGameObject(transform, "imigWinAnimLightCircle");

		winAnimLightTwScale					= goWinAnimLight.GetComponent<TweenScale>();
		winAnimLightTwAlpha					= goWinAnimLight.GetComponent<TweenAlpha>();
		winAnimLightTwRotation				= goWinAnimLight.GetComponent<TweenRotation>();

		winAnimLightCircleTwRotation		= goWinAnimLightCircle.GetComponent<TweenRotation>();
		winAnimLightCircleTwScale			= goWinAnimLightCircle.GetComponent<TweenScale>();
		winAnimLightCircleTwAlpha			= goWinAnimLightCircle.GetComponent<TweenAlpha>();
	}

	private void addListener()
	{
		if(m_bInitListener)
		{
			return;
		}

		m_bInitListener = true;
	}

	private void removeListener()
	{
		m_bInitListener = false;
	}

	public void playAnim()
	{
		initControl();
		addListener();

		gameObject.SetActive(true);

		#region LightAnim

		// This counter is local to each playAnim call and is captured by the closure. The callback
		// also fires when the return leg it starts finishes, so the counter lets the return leg
		// run only once.
		int nWinAnimLightTwScaleCount = 0;

		winAnimLightTwScale.from = new Vector3(1f, 1f, 1f);
		// Timeline: the light grows from 1 to 1.5 between 1s and 1.5s, then shrinks back to 1
		// between 1.5s and 2s.
		winAnimLightTwScale.to = new Vector3(1.5f, 1.5f, 1f);
		winAnimLightTwScale.duration = 0.5f;
		winAnimLightTwScale.delay = 1f;
		// Rewinds to 'from' so that a replay does not begin from the previous run's end state.
		winAnimLightTwScale.ResetToBeginning();
		winAnimLightTwScale.PlayForward();
		winAnimLightTwScale.AddOnFinished(() =>
		{
			if(nWinAnimLightTwScaleCount > 0)
			{
				return;
			}
			nWinAnimLightTwScaleCount++;
			winAnimLightTwScale.from = new Vector3(1.5f, 1.5f, 1f);
			winAnimLightTwScale.to = Vector3.one;
			winAnimLightTwScale.duration = 0.5f;
			winAnimLightTwScale.delay = 0f;
			winAnimLightTwScale.ResetToBeginning();
			winAnimLightTwScale.PlayForward();
		});

		winAnimLightTwAlpha.from = 0f;
		winAnimLightTwAlpha.to = 1f;
		winAnimLightTwAlpha.duration = 0.5f;
		winAnimLightTwAlpha.delay = 1f;
		winAnimLightTwAlpha.ResetToBeginning();
		winAnimLightTwAlpha.PlayForward();

		winAnimLightTwRotation.from = Vector3.zero;
		winAnimLightTwRotation.to = new Vector3(0f, 0f, -300f);
		winAnimLightTwRotation.duration = 1.5f;
		// With a 2s delay and a 1.5s duration, the spin runs from 2s to 3.5s, after the light's
		// scale pulse ends at 2s.
		winAnimLightTwRotation.delay = 2f;
		winAnimLightTwRotation.ResetToBeginning();
		winAnimLightTwRotation.PlayForward();
		// Deactivating at 3.5s ends the effect and triggers OnDisable, which clears the listener
		// flag.
		winAnimLightTwRotation.AddOnFinished(() =>
		{
			gameObject.SetActive(false);					
		});

		#endregion

		#region LightCircleAnim

		winAnimLightCircleTwRotation.from = Vector3.zero;
		winAnimLightCircleTwRotation.to = new Vector3(0f, 0f, -350f);
		winAnimLightCircleTwRotation.duration = 1.5f;
		// The circle spins from 0.5s to 2s while its scale and alpha pulse.
		winAnimLightCircleTwRotation.delay = 0.5f;
		winAnimLightCircleTwRotation.ResetToBeginning();
		winAnimLightCircleTwRotation.PlayForward();

		int nWinAnimLightCircleTwScaleCount = 0;
		
		winAnimLightCircleTwScale.from = Vector3.one;
		winAnimLightCircleTwScale.to = new Vector3(1.4f, 1.4f, 1f);
		winAnimLightCircleTwScale.duration = 0.5f;
		winAnimLightCircleTwScale.delay = 0f;
		winAnimLightCircleTwScale.ResetToBeginning();
		winAnimLightCircleTwScale.PlayForward();
		winAnimLightCircleTwScale.AddOnFinished(() =>
		{
			if(nWinAnimLightCircleTwScaleCount > 0)
			{
				return;
			}
			nWinAnimLightCircleTwScaleCount++;
			winAnimLightCircleTwScale.from = new Vector3(1.4f, 1.4f, 1f);
			winAnimLightCircleTwScale.to = Vector3.one;
			winAnimLightCircleTwScale.duration = 0.5f;
			// The 1s delay holds the circle at 1.4 from 0.5s to 1.5s, so it shrinks back between
			// 1.5s and 2s.
			winAnimLightCircleTwScale.delay = 1f;
			winAnimLightCircleTwScale.ResetToBeginning();
			winAnimLightCircleTwScale.PlayForward();
		});

		int nWinAnimLightCircleTwAlphaCount = 0;

		winAnimLightCircleTwAlpha.from = 0f;
		winAnimLightCircleTwAlpha.to = 1f;
		winAnimLightCircleTwAlpha.duration = 0.5f;
		winAnimLightCircleTwAlpha.delay = 0f;
		winAnimLightCircleTwAlpha.ResetToBeginning();
		winAnimLightCircleTwAlpha.PlayForward();
		winAnimLightCircleTwAlpha.AddOnFinished(() =>
		{
			if(nWinAnimLightCircleTwAlphaCount > 0)
			{
				return;
			}
			nWinAnimLightCircleTwAlphaCount++;
			winAnimLightCircleTwAlpha.from = 1f;
			winAnimLightCircleTwAlpha.to = 0f;
			winAnimLightCircleTwAlpha.duration = 0.5f;
			// The fade-out runs from 1.5s to 2s, together with the shrink, so the circle is hidden
			// before the light starts to spin.
			winAnimLightCircleTwAlpha.delay = 1f;
			winAnimLightCircleTwAlpha.ResetToBeginning();
			winAnimLightCircleTwAlpha.PlayForward();
		});

		#endregion	
	}
}

/*
 * Drives a Spine SkeletonAnimation on the same object by changing animations on track 0, queueing
 * follow-ups, swapping back to the prior one and flipping, tinting or sorting the renderer. Each
 * play method stores the outgoing animation name and loop flag in previousAnimation and
 * previousAnimationLoop, which PlayPrevious swaps back. Animation loops are lists of clips that a
 * single coroutine steps through in order or at random. Calling any play or queue method with
 * stopLoop true stops that coroutine first, while the coroutine itself passes false so it does not
 * stop itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class BG_SpineController : MonoBehaviour
{

    public SkeletonAnimation skeleton;
    public SkeletonDataAsset skeletonDataAnimations;
    private MeshRenderer renderer;
    public string flipAnimation;

    [ReadOnly] private string previousAnimation;
    [ReadOnly] private bool previousAnimationLoop;
    /// <summary>
    /// Name last assigned through this component, compared in PlayAnimation to decide whether to
    /// restart from the setup pose.
    /// </summary>
    [ReadOnly] private string currentAnimation;

    [Header("Current Color")]
    public Color skeletonColor;

    /// <summary>
    /// One playlist for AnimationLoopCoroutine: with random false clips play in list order and
    /// wrap, otherwise a random clip differing from the last one is picked each step.
    /// </summary>
    [Serializable]
    public class AnimationLoop
    {
        [ReadOnly]
        public int index;
        public bool random;
        public bool loopOnStart;
        [Serializable]
        public class AnimationData
        {
            public string animationName;
            /// <summary>
            /// Seconds the coroutine waits before moving to the next clip; zero or less logs an
            /// error and waits 0.1 s instead.
            /// </summary>
            public float animationDuration;
            public bool loop;
        }
        public List<AnimationData> animations = new List<AnimationData>();
    }

    [Header("Animation Loops")]
    public List<AnimationLoop> animationLoops = new List<AnimationLoop>();
    /// <summary>
    /// Handle of the running loop coroutine, or null; StopAnimationLoop relies on it to stop the
    /// one active loop.
    /// </summary>
    private Coroutine animationLoopCoroutine;


    void Awake()
    {
        if (skeleton == null)
        {
            skeleton = GetComponent<SkeletonAnimation>();
        }
        if (skeleton != null)
        {
            currentAnimation = skeleton.AnimationName;
        }
        renderer = GetComponent<MeshRenderer>();
    }

    void Update()
    {
        // Copies the live skeleton color each frame so it shows in the inspector; skeleton must be
        // assigned by now or this throws.
        skeletonColor = skeleton.skeleton.GetColor();
    }

    private void Start()
    {
        PlaySpineAnimation();

    }

    public SkeletonDataAsset animationReturn(SkeletonAnimation skeleton)
    {
        return skeleton.skeletonDataAsset;
    }

	public void PlayAnimation(string animationName)
	{
		PlayAnimation(animationName, true);
	}
	public void PlayAnimation(string animationName, bool stopLoop = false)//play anim stope loop
    {

        Debug.Log("8");

		if (skeleton && skeleton.skeleton != null)
        {
            if (stopLoop)
            {
                StopAnimationLoop();
            }
			previousAnimation = skeleton.AnimationName;
            previousAnimationLoop = skeleton.loop;

            // Every clip started here plays once; the loop flag is set before the name so the new
            // animation picks it up.
            SetLoop(false);

            if (animationName == currentAnimation)
            {
                // Clearing track 0 and resetting to the setup pose first makes the reassignment
                // start the same animation again from frame zero, and Update(0) applies that pose
                // at once.
                skeleton.state.ClearTrack(0);
                skeleton.skeleton.SetToSetupPose();

                currentAnimation = skeleton.AnimationName = animationName;
                skeleton.Update(0f);
            }
            else
            {
                currentAnimation = skeleton.AnimationName = animationName;
            }
        }
    }

    public void PlayAnimationLoop(string animationName)
    {
        PlayAnimationLoop(animationName, true);
    }
	public void PlayAnimationLoop(string animationName, bool stopLoop = false)
	{
        Debug.Log("9");

		if (skeleton)
		{
            if (stopLoop)
			{
                StopAnimationLoop();
            }
			previousAnimation = skeleton.AnimationName;
            previousAnimationLoop = skeleton.loop;

            SetLoop(true);

            currentAnimation = skeleton.AnimationName = animationName;
            // Applies the new animation immediately instead of waiting for the next frame.
            skeleton.Update(0f);
        }
    }

    public void PlayPrevious()
	{
		PlayPrevious(true);
	}
	public void PlayPrevious(bool stopLoop = false)
	{
		// Swaps current and previous, so two calls in a row return to where they started: with Run
		// then Jump playing, the first call plays Run and stores Jump as previous, the second
		// plays Jump again.
		if (previousAnimation != "" && skeleton)
		{
			if (stopLoop)
			{
				StopAnimationLoop();
			}
			string replacedAnimation = currentAnimation;
			bool replacedLoop = skeleton.loop;

			SetLoop(previousAnimationLoop);

			currentAnimation = skeleton.AnimationName = previousAnimation;

			previousAnimation = replacedAnimation;
			previousAnimationLoop = replacedLoop;
		}
	}

	public void SetLoop(bool value) {
		if (skeleton) {
            skeleton.loop = value;
        }
    }

    public void AddNextAnimation(string animationName)
    {
        AddNextAnimation(animationName, true);
	}
	public void AddNextAnimationLoop(string animationName)
	{
		AddNextAnimationLoop(animationName, true);
	}
	public void AddNextAnimation(string animationName, bool stopLoop = true)
	{
		if (skeleton)
		{
			if (stopLoop)
			{
				StopAnimationLoop();
			}
			// Queues on track 0 after whatever is already queued there, without replacing the
			// playing animation.
			skeleton.AnimationState.AddAnimation(0, animationName, false, 0f);
		}
	}
	public void AddNextAnimationLoop(string animationName, bool stopLoop = true)
	{
		if (skeleton)
		{
			if (stopLoop)
			{
				StopAnimationLoop();
			}
			skeleton.AnimationState.AddAnimation(0, animationName, true, 0f);
		}
	}

	public void SetFlip(bool value)
    {
	    if (value)
	    {
		    // Uses the absolute scale so the result does not depend on the current sign: x of 2 or
		    // -2 both become -2 here and 2 in the other branch.
		    transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * -1, transform.localScale.y, transform.localScale.z);
	    }
	    else
	    {
		    transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
	    }
    }
    
    public void Flip()
    {
		if (skeleton)
		{
			if (flipAnimation != "")
			{
				string animationBeforeFlip = skeleton.AnimationName;
				bool loopBeforeFlip = skeleton.loop;

				skeleton.loop = false;
				// The flip clip plays once, then the animation that was running is queued after it
				// with its original loop setting; passing false keeps any animation loop coroutine
				// running.
				skeleton.AnimationName = flipAnimation;

				if (loopBeforeFlip)
				{
					AddNextAnimationLoop(animationBeforeFlip, false);
				}
				else
				{
					AddNextAnimation(animationBeforeFlip, false);
				}
			}
			else
			{
				Debug.Log("<color=red>Flip animation not set!</color>");
			}
			// Negates x rather than setting it, so each call mirrors the object again; this runs
			// even when no flip clip is set.
			transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
		}
	}

	public void SetOrder(int value)
    {
		if (renderer == null)
		{
			renderer = GetComponent<MeshRenderer>();
		}
		if (renderer != null)
		{
            renderer.sortingOrder = value;
        }
    }

    public void SetAlpha(float value)
    {
        // Alpha is limited to 0..1, so 1.5 becomes 1 and -0.2 becomes 0.
        value = Mathf.Clamp01(value);
        if (skeleton)
		{
			skeleton.skeleton.A = value;
		}
    }

    public void SetColor(string hex)
    {
        Color newCol = new Color();
        // The boolean result is not checked; the color applied is whatever the out value holds
        // after parsing.
        ColorUtility.TryParseHtmlString(hex, out newCol);

        if (skeleton)
        {
            skeleton.skeleton.SetColor(newCol);
        }
    }

    public void SetTimeScale(float value)
    {
        skeleton.timeScale = value;
    }
    
    public void SetSkin(string skinName)
    {
        skeleton.Skeleton.SetSkin(skinName);
    }

    public void StartAnimationLoop(int index)
    {
        Debug.Log("Start Animation Loop");

        // index has to be below the number of loops and the chosen loop must hold clips; otherwise
        // an error is logged and the running loop, if any, keeps going.
        if (animationLoops.Count > index)
        {
			Debug.Log("1");

			if (animationLoops[index].animations.Count > 0)
            {

				Debug.Log("3");


				// Only one loop runs at a time, so any earlier one is stopped before the new
				// coroutine is stored.
				StopAnimationLoop();
                animationLoopCoroutine = StartCoroutine(AnimationLoopCoroutine(animationLoops[index]));
            }
			else
			{
				Debug.Log("2");

				Debug.LogError("Animation Loop animations list is empty! \ngo: " + name);
            }
        }
        else
        {
			Debug.Log("4");

			Debug.LogError("Animation Loop index is invalid! \ngo: " + name);
        }
    }
    public void StopAnimationLoop()
    {
        if (animationLoopCoroutine != null)
        {
            StopCoroutine(animationLoopCoroutine);
            animationLoopCoroutine = null;
        }
    }

    public MeshRenderer GetRenderer()
    {
        return renderer;
    }

    IEnumerator AnimationLoopCoroutine(AnimationLoop loopData)
    {
		Debug.Log("5");

		// Starting at -1 makes the first in-order step land on clip 0; with three clips the order
		// is 0, 1, 2, 0, and so on.
		int currentIndex = -1;
        int maxIndex = loopData.animations.Count - 1;
        while (true)
        {
            if (loopData.random)
            {
                currentIndex = GetRandomIndex(0, maxIndex + 1, currentIndex);
            }
            else
            {
                currentIndex++;
                if (currentIndex > maxIndex)
                {
                    currentIndex = 0;
                }
            }
            if (loopData.animations[currentIndex].loop)
            {
				Debug.Log("6");

				PlayAnimationLoop(loopData.animations[currentIndex].animationName, false);
            }
            else
            {
				Debug.Log("7");

				PlayAnimation(loopData.animations[currentIndex].animationName, false);
            }
            // A single-clip loop plays its clip once and ends; this also keeps GetRandomIndex from
            // having no other index to choose.
            if (loopData.animations.Count <= 1)
            {
                break;
            }
            if (loopData.animations[currentIndex].animationDuration <= 0)
            {
                Debug.LogError("Animation Loop duration is <= 0! \ngo: " + this.name);
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return new WaitForSeconds(loopData.animations[currentIndex].animationDuration);
            }
        }
    }
    
    public void PlaySpineAnimation()
    {
        // Setting the name, updating and then setting track 0 directly makes Idle play looping
        // from the first frame at start.
        skeleton.AnimationName = "Idle";
        skeleton.Update(0f);
        skeleton.AnimationState.SetAnimation(0, "Idle", true);
    }

    int GetRandomIndex(int min, int max, int current)
    {
        int randomIndex = 0;
        // Draws from min inclusive to max exclusive until the result differs from current, so a
        // random loop never plays the same clip twice in a row.
        do
        {
            randomIndex = UnityEngine.Random.Range(min, max);
        }
        while (randomIndex == current);
        return randomIndex;
    }
    
    void OnValidate()
    {
    }

    
}

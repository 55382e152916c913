/*
 * Makes a transform and its SpriteRenderer or Image "wave" with DOTween. Scale, local position and
 * alpha each loop forever between their current value and a target, while rotation is a per-frame
 * spin, a one-shot turn to a Z degree, or a swing that rebuilds one tweener after every
 * half-swing. Play calls Stop and then starts the enabled effects. ResetWaver and OnDisable stop
 * them and restore the values captured in Awake. Pauses between swings, and random alpha pauses,
 * are scheduled as delayed BgEvents through BgEventController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using DG.Tweening.Core;
using MyBox;
using Random = UnityEngine.Random;

public class BGWaver : MonoBehaviour
{
    [Header("Waver Properties")]
    public float period = 1f;
    public bool playOnStart = true;

    /// <summary>
    /// Stays true until Start has finished, because on first activation OnEnable runs before Start
    /// and would otherwise play a second time alongside playOnStart.
    /// </summary>
    private bool waitStart = true;


    /// <summary>
    /// Invoked on every enable, whether or not playOnEnable is set.
    /// </summary>
    public BgEventSystem onEnable;
    public bool playOnEnable;
    public bool resetOnDisable;


    [Header("Rotate Properties")]
    public bool rotateFullCircle;
    [ConditionalField(nameof(rotateFullCircle), false)]
    public float addAngle;

    [Space]
    public bool rotateToDegree;
    [ConditionalField(nameof(rotateToDegree), false)]
    public float degree;
    [ConditionalField(nameof(rotateToDegree), false)]
    public float rotationTime;

    [Space]
    public bool rotate;
    [ConditionalField(nameof(rotate), false)]
    public float pause;
    [ConditionalField(nameof(rotate), false)]
    public bool randomPauseDuration;

    [ConditionalField(nameof(rotate), false)]
    public Vector2 minMaxPauseDuration;

    [ConditionalField(nameof(rotate), false)]
    public bool randomOffset;

    [ConditionalField(nameof(rotate), false)]
    public Vector2 minMaxAngleOffset;


    [ConditionalField(nameof(rotate), false)]
    public float angleOffset = 45f;
    [ConditionalField(nameof(rotate), false)]
    public bool customRotateInEasing;
    [ConditionalField(nameof(rotate), false)]
    public AnimationCurve customRotateInEasingCurve;
    [ConditionalField(nameof(rotate), false)]
    public bool customRotateOutEasing;
    [ConditionalField(nameof(rotate), false)]
    public AnimationCurve customRotateOutEasingCurve;
    [ConditionalField(nameof(rotate), false)]
    public Ease rotateInEasing = Ease.InOutSine;
    [ConditionalField(nameof(rotate), false)]
    public Ease rotateOutEasing = Ease.InOutSine;
    [ConditionalField(nameof(rotate), false)]
    public RotateMode rotateMode;
    // START VARIABLES

    [Header("Position Properties")]
    public bool usePosProp;
    [ConditionalField(nameof(usePosProp), false)]
    public bool randomPosition;
    [ConditionalField(nameof(usePosProp), false)]
    public Vector2 minMaxPosX;
    [ConditionalField(nameof(usePosProp), false)]
    public Vector2 minMaxPosY;
    [ConditionalField(nameof(usePosProp), false)]
    public bool positionX;
    [ConditionalField(nameof(usePosProp), false)]
    public bool positionY;
    [ConditionalField(nameof(usePosProp), false)]
    public Ease positionInEasing = Ease.InOutSine;
    [ConditionalField(nameof(usePosProp), false)]
    public Ease positionOutEasing = Ease.InOutSine;
    [ConditionalField(nameof(usePosProp), false)]
    public Vector2 positionOffset;
    [ConditionalField(nameof(usePosProp), false)]
    public bool customPositionInEasing;
    [ConditionalField(nameof(usePosProp), false)]
    public AnimationCurve customPositionInEasingCurve;
    [ConditionalField(nameof(usePosProp), false)]
    public bool customPositionOutEasing;
    [ConditionalField(nameof(usePosProp), false)]
    public AnimationCurve customPositionOutEasingCurve;

    [Header("Scale Properties")]
    public bool useScaleProp;
    [ConditionalField(nameof(useScaleProp), false)]
    public bool scaleX;
    [ConditionalField(nameof(useScaleProp), false)]
    public bool scaleY;
    [ConditionalField(nameof(useScaleProp), false)]
    public Vector2 scale;
    [ConditionalField(nameof(useScaleProp), false)]
    public Ease scaleInEasing = Ease.InOutSine;
    [ConditionalField(nameof(useScaleProp), false)]
    public Ease scaleOutEasing = Ease.InOutSine;
    [ConditionalField(nameof(useScaleProp), false)]
    public bool customScaleInEasing;
    [ConditionalField(nameof(useScaleProp), false)]
    public AnimationCurve customScaleInEasingCurve;
    [ConditionalField(nameof(useScaleProp), false)]
    public bool customScaleOutEasing;
    [ConditionalField(nameof(useScaleProp), false)]
    public AnimationCurve customScaleOutEasingCurve;

    [Header("Alpha Properties")]
    public bool alpha;
    [ConditionalField(nameof(alpha), false)]
    public float alphaPause;
    [ConditionalField(nameof(alpha), false)]
    public bool alphaRandomPause;

    [ConditionalField(nameof(alpha), false)]
    public Vector2 minMaxAlphaPause;

    [Range(0f, 1f)]
    public float alphaValue = 0.5f;
    [ConditionalField(nameof(alpha), false)]
    public Ease alphaInEasing = Ease.InOutSine;
    [ConditionalField(nameof(alpha), false)]
    public Ease alphaOutEasing = Ease.InOutSine;
    [ConditionalField(nameof(alpha), false)]
    public bool customAlphaInEasing;
    [ConditionalField(nameof(alpha), false)]
    public AnimationCurve customAlphaInEasingCurve;
    [ConditionalField(nameof(alpha), false)]
    public bool customAlphaOutEasing;
    [ConditionalField(nameof(alpha), false)]
    public AnimationCurve customAlphaOutEasingCurve;

    /// <summary>
    /// Captured once in Awake and written back by ResetWaver and OnDisable; originalColor is only
    /// read from a SpriteRenderer or Image.
    /// </summary>
    private Vector3     originalScale;
    private Vector3     originalPos;
    private Color       originalColor;
    private Quaternion  originalRotation;

    private Vector3 _scale;
    private Vector3 _position;
    private GameObject _element;
    private Color _startColor;
    private Color _color;

    private Tweener scaleIn;
    private Tweener scaleOut;

    private Tweener rotateTweener;
    /// <summary>
    /// Set by UpdateRotate; while it is true, each completed half-swing steps rotateUpdatedValue
    /// and rotateUpdatedPeriod back toward angleOffset and period.
    /// </summary>
    private bool rotateFalling;
    /// <summary>
    /// Flips after every half-swing and picks the negative end (true) or the positive end (false)
    /// of the swing.
    /// </summary>
    private bool back;
    private int rotateReturnCount;
    private float rotateReturnValue;
    private float rotateReturnPeriod;
    private float rotateUpdatedValue;
    private float rotateUpdatedPeriod;
    private Vector3 rotateInitialValue;

    private Tweener positionIn;
    private Tweener positionOut;

    private Tweener alphaIn;
    private Tweener alphaOut;

    private Sequence scaleSequence;
    private Sequence positionSequence;
    private Sequence alphaSequence;

    private bool isRotating;

    // END VARIABLES

    public bool RotateFullCircle
    {
        get => rotateFullCircle;
        // Setting true restarts the spin. Setting false stops the running coroutine, and
        // CircleRotationCo also checks this flag each frame.
        set
        {
            rotateFullCircle = value;

            if (fullCircleRotation != null)
                StopCoroutine(fullCircleRotation);
            if (rotateFullCircle)
                fullCircleRotation = StartCoroutine(CircleRotationCo());
        }
    }

    void Awake()
    {
        originalScale   = transform.localScale;
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if(spriteRenderer)
        {
            originalColor      = spriteRenderer.color;
        }
        else if (GetComponent<Image>())
        {
            originalColor      = GetComponent<Image>().color;
        }
        originalRotation    = transform.localRotation;
        originalPos         = transform.localPosition;
    }

    /// <summary>
    /// Does the same restore as ResetWaver, but only when resetOnDisable is set.
    /// </summary>
    private void OnDisable()
    {
        if(!resetOnDisable) return;
        reset = true;
        Stop();
        if (usePosProp)
        {
            transform.localPosition = originalPos;
        }

        if (rotate || rotateToDegree || rotateFullCircle)
        {
            transform.localRotation = originalRotation;
        }

        if (alpha)
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if(spriteRenderer)
            {
                spriteRenderer.color = originalColor;
            }
            else if (GetComponent<Image>())
            {
                GetComponent<Image>().color = originalColor;
            }
        }

        if (useScaleProp)
        {
            transform.localScale = originalScale;
        }
    }

    private void OnEnable()
    {
        onEnable.InvokeEvents();
        // Replays only after Start has run; first-time playback is left to playOnStart.
        if (!waitStart && playOnEnable)
        {
            Play();
        }
    }

    void Start()
    {
        // Swaps reversed ranges so that Random.Range gets min before max, e.g. minMaxAngleOffset
        // (30,10) becomes (10,30); each swap applies only when its random option is on.
        if (randomOffset && minMaxAngleOffset.x > minMaxAngleOffset.y)
        {
            float cache = minMaxAngleOffset.x;
            minMaxAngleOffset.x = minMaxAngleOffset.y;
            minMaxAngleOffset.y = cache;
        }
        if(randomPosition && minMaxPosX.x > minMaxPosX.y)
        {
            float cacheX = minMaxPosX.x;
            minMaxPosX.x = minMaxPosX.y;
            minMaxPosX.y = cacheX;
        }
        if (randomPosition && minMaxPosY.x > minMaxPosY.y)
        {
            float cacheY = minMaxPosY.x;
            minMaxPosY.x = minMaxPosY.y;
            minMaxPosY.y = cacheY;
        }
        if (randomPauseDuration && minMaxPauseDuration.x > minMaxPauseDuration.y)
        {
            float pTemp = minMaxPauseDuration.x;
            minMaxPauseDuration.x = minMaxPauseDuration.y;
            minMaxPauseDuration.y = pTemp;
        }
        if (alphaRandomPause && minMaxAlphaPause.x > minMaxAlphaPause.y)
        {
            float pTemp = minMaxAlphaPause.x;
            minMaxAlphaPause.x = minMaxAlphaPause.y;
            minMaxAlphaPause.y = pTemp;
        }

        isRotating = false;

        // Must be set before Play, because SetAlpha looks up its components through _element.
        _element = gameObject;

        if (playOnStart)
        {
            Play();
        }
        waitStart = false;
    }

    public void ResetWaver()
    {
        // reset makes GetNewRandomPos return the object to originalPos instead of choosing a new
        // target.
        reset = true;
        Stop();
        if (usePosProp)
        {
            transform.localPosition = originalPos;
        }

        if (rotate || rotateToDegree || rotateFullCircle)
        {
            transform.localRotation = originalRotation;
        }

        if (alpha)
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if(spriteRenderer)
            {
                spriteRenderer.color = originalColor;
            }
            else if (GetComponent<Image>())
            {
                GetComponent<Image>().color = originalColor;
            }
        }

        if (useScaleProp)
        {
            transform.localScale = originalScale;
        }
    }

    public void Play()
    {
        reset = false;
        // Stop comes first so that repeated Play calls don't stack tweens. Scale and position then
        // take whatever the transform holds now as their base.
        Stop();
        if (scaleX || scaleY)
        {
            SetScale();
        }

        if (positionX || positionY)
        {
            SetPosition();
        }

        // Only one rotation mode runs, in priority order: full circle, then to-degree, then swing.
        if (rotateFullCircle)
        {
            fullCircleRotation = StartCoroutine(CircleRotationCo());
        }
        else if (rotateToDegree)
        {
            RotateToDegree();
        }
        else if (rotate)
        {
            // The swing centres on the current Z, and the working amplitude and duration start
            // from angleOffset and period.
            rotateInitialValue = transform.localEulerAngles;
            rotateUpdatedPeriod = period;
            rotateUpdatedValue = angleOffset;
            
            SetRotate();
        }

        if (alpha)
        {
            SetAlpha();
        }
    }

    /// <summary>
    /// Kills the looping sequences and the swing tweener, and stops the spin coroutine. Pending
    /// delayed swing calls see the null rotateTweener and do nothing.
    /// </summary>
    public void Stop()
    {
        if (scaleSequence != null)
        {
            scaleSequence.Kill();
            scaleSequence = null;
        }
        if (positionSequence != null)
        {
            positionSequence.Kill();
            positionSequence = null;
        }
        if (alphaSequence != null)
        {
            alphaSequence.Kill();
            alphaSequence = null;
        }
        if (rotateTweener != null)
        {
            rotateTweener.Kill();
            rotateTweener = null;
        }
        if (fullCircleRotation != null)
        {
            StopCoroutine(fullCircleRotation);
            fullCircleRotation = null;
        }
    }

    // ROTATE OVERRIDES
    Coroutine fullCircleRotation;
    public void RotateToDegree()
    {
        StartCoroutine(RotateToDegreeCo());
    }

    IEnumerator RotateToDegreeCo()
    {
        float elapsed = 0f;
        Quaternion startRot = transform.localRotation;
        Quaternion endRot = Quaternion.Euler(0f, 0f, degree);
        while (elapsed < rotationTime)
        {
            elapsed += Time.deltaTime;
            // Quaternion.Lerp clamps t to 1, so the last frame lands exactly on endRot even when
            // elapsed overshoots; a rotationTime of 0 or less skips the loop.
            transform.rotation = Quaternion.Lerp(startRot, endRot, elapsed / rotationTime);
            yield return null;
        }
    }
    
    public void RotateOnce(float angle)
    {
        StartCoroutine(RotateCircleOnceCo(angle));
    }

    IEnumerator RotateCircleOnceCo(float angle)
    {
        float elapsed = 0f;
        // Treats angle as degrees per second for one full turn: 90 gives 4 s, and the sign of
        // angle picks +360 or -360.
        float rotTime = Mathf.Abs(360 / angle);
        Quaternion startRot = transform.localRotation;
        float endAngle = angle > 0 ? 360 : -360;

        while (elapsed < rotTime)
        {
            elapsed += Time.deltaTime;
            // The offset is applied on top of the starting rotation, and Mathf.Lerp clamps, so the
            // turn ends exactly one revolution from startRot.
            transform.localRotation = startRot * Quaternion.Euler(0f, 0f, Mathf.Lerp(0f, endAngle, elapsed / rotTime));
            yield return null;
        }
    }
    
    public void SetFullCircleRotation(float degree)
    {
        if (fullCircleRotation != null)
            StopCoroutine(fullCircleRotation);

        // Stored in addAngle as well, because StopFullRotateAt steps by addAngle. The new
        // coroutine only turns while rotateFullCircle is true.
        addAngle = degree;
        fullCircleRotation = StartCoroutine(CircleRotationCo(false, degree));
    }
    
    public void StopFullRotateAt(float degree)
    {
        if (fullCircleRotation != null)
            StopCoroutine(fullCircleRotation);

        StartCoroutine(StopFullRotCo(degree));
    }

    IEnumerator StopFullRotCo(float degree)
    {
        // Rounds world Z to whole degrees and wraps it into 0..360 before stepping.
        float zRot = Mathf.RoundToInt(transform.rotation.eulerAngles.z % 360f);

        while (zRot < 0)
        {
            zRot += 360f;
        }

        // Keeps stepping by addAngle until the target is within one step, then snaps. For example,
        // z 350, degree 10, step 5 goes 355, 0, 5 and then snaps to 10.
        while (Mathf.Abs(Mathf.DeltaAngle(zRot, degree)) > Mathf.Abs(addAngle))
        {
            zRot = (zRot + addAngle) % 360;

            transform.rotation = Quaternion.Euler(0f, 0f, zRot);
            yield return null;
        }
        transform.rotation = Quaternion.Euler(0f, 0f, degree);
    }

    IEnumerator CircleRotationCo(bool useAddAngle = true, float newAngle = 0f)
    {
        // The per-frame angle is fixed when the coroutine starts, so later changes to addAngle
        // need a restart.
        float angle = useAddAngle ? addAngle : newAngle;
        while(rotateFullCircle)
        {
            transform.localEulerAngles += new Vector3(0, 0, angle);
            yield return null;
        }
    }

    /// <summary>
    /// Expects a swing to be running, since it reads rotateTweener. If randomOffset is set,
    /// SetRotate replaces newAngle with a random angleOffset.
    /// </summary>
    public void UpdateRotate(float newAngle, float newSpeed, int returnSwingCount)
    {
        rotateUpdatedValue = newAngle;
        rotateUpdatedPeriod = newSpeed;

        // Shortens the rebuilt half-swing to the time left in the current one: newSpeed 0.5 with
        // the tween 40% done gives 0.3 s.
        rotateUpdatedPeriod = newSpeed * (1- rotateTweener.ElapsedPercentage());

        rotateReturnCount = returnSwingCount;
        // Spreads the return to the base values over returnSwingCount half-swings. With period 1,
        // newSpeed 0.5 and 5 swings, that is 0.1 s per step; with angleOffset 10 and newAngle 30,
        // it is 4° per step.
        rotateReturnPeriod = Mathf.Abs(period - newSpeed) / rotateReturnCount;
        rotateReturnValue = Mathf.Abs(angleOffset - rotateUpdatedValue) / rotateReturnCount;
        rotateFalling = true;

        SetRotate();

        // Restored after SetRotate has built the tween, so that the stepping back toward period
        // starts from the full newSpeed.
        rotateUpdatedPeriod = newSpeed;
    }

    void SetScale()
    {
        _scale = transform.localScale;

        if (scaleX)
        {
            _scale.x = scale.x;
        }

        if (scaleY)
        {
            _scale.y = scale.y;
        }

        // The in tween goes to the target scale with z kept. The out tween returns to the scale
        // read at build time, and the sequence then loops forever.
        scaleIn = transform.DOScale(_scale, period);
        scaleOut = transform.DOScale(transform.localScale, period);

        if (customScaleInEasing)
        {
            scaleIn.SetEase(customScaleInEasingCurve);
        }
        else
        {
            scaleIn.SetEase(scaleInEasing);
        }

        if (customScaleOutEasing)
        {
            scaleOut.SetEase(customScaleOutEasingCurve);
        }
        else
        {
            scaleOut.SetEase(scaleOutEasing);
        }

        scaleSequence = DOTween.Sequence().SetLoops(-1).Append(scaleIn).Append(scaleOut);
    }
    /// <summary>
    /// Runs when each single half-swing tweener completes. While falling, it moves the amplitude
    /// and duration one step toward angleOffset and period and clamps them so they never overshoot,
    /// e.g. 30 → 26 → … → 10 with a 4° step.
    /// </summary>
    void OnRotateStepComplete()
    {
        if (rotateFalling)
        {

            if (rotateUpdatedValue != angleOffset)
            {

                if (rotateUpdatedValue > angleOffset)
                {
                    rotateUpdatedValue -= rotateReturnValue;
                    if (rotateUpdatedValue < angleOffset)
                    {
                        rotateUpdatedValue = angleOffset;
                    }
                }
                else if (rotateUpdatedValue < angleOffset)
                {
                    rotateUpdatedValue += rotateReturnValue;
                    if (rotateUpdatedValue > angleOffset)
                    {
                        rotateUpdatedValue = angleOffset;
                    }
                }
                
            }

            if (rotateUpdatedPeriod != period)
            {
                if (rotateUpdatedPeriod > period)
                {
                    rotateUpdatedPeriod -= rotateReturnPeriod;
                    if (rotateUpdatedPeriod < period)
                    {
                        rotateUpdatedPeriod = period;
                    }
                }
                else if (rotateUpdatedPeriod < period)
                {
                    rotateUpdatedPeriod += rotateReturnPeriod;
                    if (rotateUpdatedPeriod > period)
                    {
                        rotateUpdatedPeriod = period;
                    }
                }
                
            }
        }

        back = !back;

        // With a pause, the next half-swing starts from a delayed BgEvent rather than right away.
        if (randomPauseDuration || pause > 0)
        {
            float pauseDuration = pause;

            if (randomPauseDuration)
            {
                pauseDuration = Random.Range(minMaxPauseDuration.x, minMaxPauseDuration.y);
            }

            BgEvent rotateCall = new BgEvent()
            {
                delayTime = pauseDuration,
                inputState = BgEvent.InputState.Current,
                eventToInvoke = new UnityEvent()
            };

            rotateCall.eventToInvoke.AddListener(() =>
            {
                // If Stop killed the swing during the pause, the delayed call does nothing.
                if (rotateTweener != null) SetRotate();
            });

            BgEventController.Instance.InvokeEvents(rotateCall);
        }
        else
        {
            SetRotate();
        }
    }

    void StopRotate()
    {
        if (rotateTweener != null)
        {
            rotateTweener.Kill();
            rotateTweener = null;
        }
    }

    void SetRotateTweeners()
    {
        _element = gameObject;

        // Targets initial Z plus or minus the current amplitude over the current duration: with
        // initial 0 and amplitude 15, the swing alternates between 15 and -15.
        if (_element.GetComponent<RectTransform>() != null)
            rotateTweener = _element.GetComponent<RectTransform>()
           .DOLocalRotate(back ? new Vector3(0f, 0f, rotateInitialValue.z - rotateUpdatedValue) : new Vector3(0f, 0f, rotateInitialValue.z + rotateUpdatedValue), rotateUpdatedPeriod)
           .OnStepComplete(OnRotateStepComplete);
        else
            rotateTweener = transform
           .DOLocalRotate(back ? new Vector3(0f, 0f, rotateInitialValue.z - rotateUpdatedValue) : new Vector3(0f, 0f, rotateInitialValue.z + rotateUpdatedValue), rotateUpdatedPeriod)
           .OnStepComplete(OnRotateStepComplete);
    }

    /// <summary>
    /// The outward half uses the in easing and the return half uses the out easing; a custom curve,
    /// when enabled, takes the place of the Ease value.
    /// </summary>
    void SetRotateEasing()
    {
        if (!back)
        {
            if (customRotateInEasing)
            {
                rotateTweener.SetEase(customRotateInEasingCurve);
                return;
            }

            rotateTweener.SetEase(rotateInEasing);
        }
        else
        {
            if (customRotateOutEasing)
            {
                rotateTweener.SetEase(customRotateOutEasingCurve);
                return;
            }

            rotateTweener.SetEase(rotateOutEasing);
        }
    }

    void SetRotate()
    {
        if (randomOffset)
        {
            // Rolled again on every half-swing, so each side can get a different amplitude.
            angleOffset = Random.Range(minMaxAngleOffset.x, minMaxAngleOffset.y);
            rotateUpdatedValue = angleOffset;
        }

        // The old tweener is killed before the new one is built, so only one swing tween exists at
        // a time.
        StopRotate();
        SetRotateTweeners();

        SetRotateEasing();
    }

    void SetPosition()
    {
        _position = transform.localPosition;
        
        if (positionX)
        {
            _position.x += positionOffset.x;
        }

        if (positionY)
        {
            _position.y += positionOffset.y;
        }

        // The random offset applies to both axes whatever positionX and positionY say. For
        // example, base x 0 with offset 1 and range (-0.5,0.5) gives x between 0.5 and 1.5.
        if (randomPosition)
        {
            _position.x += Random.Range(minMaxPosX.x, minMaxPosX.y);
            _position.y += Random.Range(minMaxPosY.x, minMaxPosY.y);
        }

        positionIn = transform.DOLocalMove(_position, period);
        positionOut = transform.DOLocalMove(new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z), period);

        if (customPositionInEasing)
        {
            positionIn.SetEase(customPositionInEasingCurve);
        }
        else
        {
            positionIn.SetEase(positionInEasing);
        }

        if (customPositionOutEasing)
        {
            positionOut.SetEase(customPositionOutEasingCurve);
        }
        else
        {
            positionOut.SetEase(positionOutEasing);
        }
        // OnStepComplete fires at the end of each in-and-out loop, which is when GetNewRandomPos
        // can rebuild the sequence with a fresh target.
        positionSequence = DOTween.Sequence().SetLoops(-1).Append(positionIn).Append(positionOut).OnStepComplete(GetNewRandomPos);
    }

    bool reset;
    void GetNewRandomPos()
    {
        if(reset)
        {
            transform.localPosition = originalPos;
            return;
        }

        // A position that isn't random keeps looping the same sequence unchanged.
        if(!randomPosition) return;
        
        // The loop has just returned to its start, so the rebuilt sequence takes that same point
        // as its base.
        positionSequence.Kill();
        SetPosition();
    }

    void SetAlpha()
    {
        // The start color is read from the SpriteRenderer when present, but the tween goes to the
        // Image when both exist; only alpha differs between the two ends.
        if (_element.GetComponent<SpriteRenderer>() != null || _element.GetComponent<Image>() != null)
        {
            Image image = GetComponent<Image>();
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

            if(spriteRenderer)
            {
                _startColor = spriteRenderer.color;
            }
            else
            {
                _startColor = image.color;
            }
            _color = _startColor;
            _color.a = alphaValue;

            if (image)
            {
                alphaIn = image.DOColor(_color, period);
                alphaOut = image.DOColor(_startColor, period);
            }
            else
            {
                alphaIn = spriteRenderer.DOColor(_color, period);
                alphaOut = spriteRenderer.DOColor(_startColor, period);
            }

            if (customAlphaInEasing)
            {
                alphaIn.SetEase(customAlphaInEasingCurve);
            }
            else
            {
                alphaIn.SetEase(alphaInEasing);
            }

            if (customAlphaOutEasing)
            {
                alphaOut.SetEase(customAlphaOutEasingCurve);
            }
            else
            {
                alphaOut.SetEase(alphaOutEasing);
            }
            alphaSequence = DOTween.Sequence().SetLoops(-1).Append(alphaIn).Append(alphaOut);

            if (alphaRandomPause)
            {
                SetAlphaPause();
            }
            else if(alphaPause > 0)
            {
                // A fixed pause is applied as the sequence's delay.
                alphaSequence.SetDelay(alphaPause);
            }
        }
    }
    void SetAlphaPause()
    {
        // Rolls a pause, applies it as the sequence delay, and then schedules itself again after
        // that same pause, so a new random delay is set over and over.
        float pauseDuration = Random.Range(minMaxAlphaPause.x, minMaxAlphaPause.y);


        alphaSequence.SetDelay(pauseDuration);

        BgEvent pauseCall = new BgEvent()
        {
            delayTime = pauseDuration,
            inputState = BgEvent.InputState.Current,
            eventToInvoke = new UnityEvent()
        };

        pauseCall.eventToInvoke.AddListener(() =>
        {
            SetAlphaPause();
        });

        BgEventController.Instance.InvokeEvents(pauseCall);
    }
}

/*
 * Moves an object along Bezier splines through a small state machine whose current method Update
 * calls each frame. The expected order is SetParent, then Init (idle at the tagged spawner,
 * collider off), then StartSpline, which makes the collider a trigger and starts Follow. Entering
 * a block's trigger runs ContactBlock, which takes the block's next spline, restarts at its
 * beginning and raises speed. SwitchSpline moves onto another spline of the same block by gesture.
 * Follow also sums the distance travelled, and it halts while a wall-clock check finds game time
 * running at the wrong rate.
 */
using UnityEngine;

public class AI_SplineFollower : MonoBehaviour
{
    private Vector3 vUp = Vector3.up;
    private Transform trsfCur;
    private AI_Block scrptCurBlock;
    private delegate void FState();
    private FState StateMethod;
    private BezierSplineComponent scrptCurSpline;
    public float fSplineWidth;
    public float fInitialSpeed;
    public float fSpeed;
    private float fCurPosition;
    /// <summary>
    /// Position at the previous frame. Follow adds the difference to fTotalDistance, so each path
    /// that jumps fCurPosition sets this to match, and the jump is not counted.
    /// </summary>
    private float fPrevPosition;
    private float fTotalDistance;
    private float fDistanceThird;
    private float fDistanceTwoThirds;
    BaseSpline.SplineIterator splineIterator;

    public Ease.Easing easing = Ease.Easing.Linear;
    private Vector3 vPrevDiffNext;
    /// <summary>
    /// Spline length seen in the last Follow frame; SwitchSpline scales the position by it.
    /// </summary>
    private float fPrevSplineLength;
    private float fSplineWayFactor = 1.0f;

    private GameObject goSpawner;
    private AI_Player scrptPlayer;

    private GST_DifficultyManager scrptDifficultyManager;

    private float fPrevSeconds = -1;
    /// <summary>
    /// Game time summed since the last five-second wall-clock tick. It starts at 5, so the first
    /// tick never flags cheating.
    /// </summary>
    private float fDeltaSeconds = 5.0f;
    private bool bCheckSeconds = false;
    private bool bIsCheating;

	public void Init(string _sSpawnerName)
    {
        StateMethod = new FState(EnterIdle);
        GetComponent<Collider>().enabled = false;
        fSpeed = fInitialSpeed * 0.8f;
        fSplineWayFactor = 1;
        trsfCur = transform;
        goSpawner = GameObject.FindGameObjectWithTag(_sSpawnerName);    
        trsfCur.position = goSpawner.transform.position;
        trsfCur.rotation = goSpawner.transform.rotation;
        scrptCurSpline = null;
        GetComponent<Collider>().enabled = false;
        // scrptPlayer is used without a check, so SetParent must have run first.
        scrptPlayer.SpeedChanged(fSpeed);
    }

    public void StartSpline(bool _bNewGame)
    {
        if (_bNewGame)
        {
            fTotalDistance = 0;
            // fDistanceThird plus fDistanceTwoThirds always equals fTotalDistance; Follow checks that
            // sum to detect outside tampering with the distance.
            fDistanceThird = fTotalDistance / 3;
            fDistanceTwoThirds = 2 * (fTotalDistance / 3);
        }
        GetComponent<Collider>().enabled = true;
        GetComponent<Collider>().isTrigger = true;
        StateMethod = new FState(EnterFollow);
        StateMethod.Invoke();
    }

    public void OffSetSpline(float _fMeter)
    {
        float length = scrptCurSpline.Spline.Length;
        // Places the follower _fMeter along the current spline and matches fPrevPosition, so the
        // jump adds nothing to the distance total.
        fCurPosition = _fMeter * length / length;
        fPrevPosition = fCurPosition;
    }

    public void SetSpline(BezierSplineComponent _scrptSpline)
    {
        if (_scrptSpline != scrptCurSpline)
        {
            scrptCurSpline = _scrptSpline;
            splineIterator = scrptCurSpline.Spline.GetIterator();
            splineIterator.SetTransform(scrptCurSpline.transform);
        }
    }
    
    public void SetParent(AI_Player _scrptPlayer)
    {
        scrptPlayer = _scrptPlayer;
    }
    
    public void StopSpline()
    {
        StateMethod = new FState(EnterIdle);
    }
    
    public float GetTotalDistance()
    {

        return fTotalDistance/2;
    }

    public BezierSplineComponent SwitchSpline(AdditionnalCollection.eGesture _gesture)
    {
        // scrptCurBlock is set only by OnTriggerEnter, so this needs a block to have been entered.
        BezierSplineComponent newSpline = scrptCurBlock.SwitchSpline(scrptCurSpline, _gesture);
                
        if(newSpline != scrptCurSpline)
        {
            BaseSpline.SplineIterator newSplineIterator = newSpline.Spline.GetIterator();
            newSplineIterator.SetTransform(newSpline.transform);
            float fLength = newSpline.Spline.Length;
            // Keeps the same fraction of the spline: 30 along a 60-long spline maps to 40 on an
            // 80-long one.
            float fPosition = fCurPosition / fPrevSplineLength * newSpline.Spline.Length;            
            newSplineIterator.SetOffset(Ease.EaseByType(Ease.Easing.Linear, 0, fLength, fPosition / fLength));
            // This compares a squared distance, so fSplineWidth acts as a squared radius: a value
            // of 4 accepts points within 2 units. Farther away, the switch is refused with null.
            if (Vector3.SqrMagnitude(trsfCur.position - newSplineIterator.GetPosition()) < fSplineWidth)
            {
                scrptCurSpline = newSpline;
                splineIterator = scrptCurSpline.Spline.GetIterator();
                splineIterator.SetTransform(scrptCurSpline.transform);
                fCurPosition = fCurPosition / fPrevSplineLength * scrptCurSpline.Spline.Length;
                fPrevPosition = fCurPosition;
                return scrptCurSpline;
            }
            else
                return null;
        }        
        return null;
    }

    void OnTriggerEnter(Collider other)
    {
        AI_Block scrptBlock = other.gameObject.GetComponent<AI_Block>();
        if (scrptBlock != null)
        {
            scrptCurBlock = scrptBlock;
            ContactBlock(scrptBlock);
        }
    }

    void ContactBlock(AI_Block _scrptBlock)
    {
        if (scrptPlayer != null)
        {
            scrptPlayer.SetCurBlock(_scrptBlock);
        }
        scrptCurSpline = _scrptBlock.GetSpline(scrptCurSpline);

        fCurPosition = 0;
        fPrevPosition = fCurPosition;
        fSplineWayFactor = 1;
        splineIterator = scrptCurSpline.Spline.GetIterator();
        splineIterator.SetTransform(scrptCurSpline.transform);
        // Speed grows by 0.04 per block up to 27; for example, 26.98 becomes 27.
        fSpeed = Mathf.Clamp(fSpeed + 0.04f, 0, 27);
        scrptPlayer.SpeedChanged(fSpeed);
    }

    void EnterIdle()
    {
        StateMethod = new FState(Idle);
    }

    void Idle()
    {

    }

    void EnterFollow()
    {
        fPrevSeconds = -1;
        fDeltaSeconds = 5.0f;
        bCheckSeconds = false;
        StateMethod = new FState(Follow);
        StateMethod.Invoke();
    }

    void OnApplicationPause(bool bPause)
    {
        // A pause breaks the link between wall clock and game time, so checking stops until the
        // next five-second tick restarts it.
        fDeltaSeconds = 5.0f;
        bCheckSeconds = false;
    }

    void CheatDetection()
    {
        System.DateTime date = System.DateTime.Now;
        if (Time.timeScale == 1.0f)
        {
            // Fires once per wall-clock second that is a multiple of 5; fPrevSeconds stops the
            // other frames within that second from firing again.
            if (date.Second % 5 == 0 && date.Second != fPrevSeconds)
            {
                // Game time since the last tick should be about 5 seconds. A sum of 3.2 gives a
                // gap of 1.8, which is over 1.3, so Follow stops moving until a later tick
                // measures within range.
                bIsCheating = Mathf.Abs(fDeltaSeconds - 5.0f) > 1.3f;
                fPrevSeconds = date.Second;
                fDeltaSeconds = 0.0f;
                bCheckSeconds = true;
            }
            if (bCheckSeconds)
            {             
                fDeltaSeconds += Time.deltaTime;	
            }
        }
        else
        {
            // Any time scale other than 1 would skew the comparison, so checking is switched off
            // until the next tick.
            fDeltaSeconds = 5.0f;
            bCheckSeconds = false;
        }
        
    }

    void Follow()
    {
        CheatDetection();
        // Movement freezes while cheating is flagged, when there is no spline, or while time is
        // stopped.
        if (!bIsCheating && scrptCurSpline != null && Time.timeScale != 0)
        {
            float lastFrame = Time.smoothDeltaTime;
            
            float fLength = scrptCurSpline.Spline.Length;

                fCurPosition += fSpeed * lastFrame * fSplineWayFactor;


                // A mismatch over one unit throws the whole total away rather than repairing it.
                if (Mathf.Abs(fTotalDistance - (fDistanceThird + fDistanceTwoThirds)) > 1.0f)
                {
                    fTotalDistance = 0;
                }

            fTotalDistance += fCurPosition - fPrevPosition;
            fDistanceThird = fTotalDistance / 3;
            fDistanceTwoThirds = 2 * (fTotalDistance / 3);

            fPrevPosition = fCurPosition;
            
            splineIterator.SetOffset(Ease.EaseByType(Ease.Easing.Linear, 0, fLength, fCurPosition / fLength));
            // Rotation
            Vector3 vPosFor = splineIterator.GetPosition();
            Vector3 vDirForward = vPosFor - transform.position;
            vDirForward = vDirForward.normalized * lastFrame * fSpeed;
            float fPositionNext = (fCurPosition + fSpeed * lastFrame * fSplineWayFactor);
            Vector3 vPosNext;

            if (fPositionNext >= fLength)
            {
                //Dans le cas d'un virage on gardera la dérnière direction
                vPosNext = vPrevDiffNext;
            }
            else
            {
                // This leaves the iterator at the look-ahead point, so the position assigned below
                // is one step ahead of fCurPosition, except near the end, where it stays at
                // fCurPosition.
                splineIterator.SetOffset(Ease.EaseByType(easing, 0, fLength, fPositionNext / fLength));
                vPosNext = splineIterator.GetPosition() - vPosFor;
                vPrevDiffNext = vPosNext;
            }
            // Turns a fraction of the way each frame: at 60 fps, 0.0167 × 7 is about 12%, so
            // corners are smoothed over several frames.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(vPosNext, vUp), lastFrame * 7);


            // Position
            transform.position = splineIterator.GetPosition();

        fPrevSplineLength = fLength;
        
        }
    }

    private void Update()
    {
        // StateMethod has no default, so Init or StartSpline must set it before the first frame.
        StateMethod.Invoke();
    }
}

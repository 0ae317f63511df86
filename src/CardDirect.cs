/*
 * Plays one of eight scripted card animations on a card's moving transform, each run as a
 * coroutine stored in _directProc so Stop can halt it. Init must run first to supply the card, the
 * transform to move and the shared ObjectPool and CardManager, and Start must have run before
 * ROT_CORNER, which needs the IngameUIController it finds. PlayDirect records the chosen
 * CARD_DIRECT, and Play unpacks the loose argument array into the matching Play_ method, which
 * starts its Proc coroutine. Every proc ends by calling CardManager.CheckDirectComplete and
 * clearing _directProc, and most also spawn a pooled effect and hide what they moved. Static
 * arrays hold route positions, scales, alphas and depth counters shared by all instances.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

//..............................
//----------카드연출----------
//..............................

public class CardDirect : MonoBehaviour
{
    /// <summary>
    /// Depth counters per RAIN_SHOWER scale bucket: entries 0-9 are read for the rising phase and
    /// entries 10-19 for the falling phase, and each read lowers the entry by 5, so the next card
    /// in the same bucket gets a depth 5 lower.
    /// </summary>
    public static int[] _depth_2 = new int[20];

    /// <summary>
    /// Brightness multipliers indexed by the same scale bucket, from 0.7 for the smallest cards to
    /// 1 for the largest.
    /// </summary>
    public static float[] _alpha_2 = new float[] { 0.7f, 0.74f, 0.77f, 0.8f, 0.84f, 0.87f, 0.9f, 0.94f, 0.97f, 1 };


    private Transform _transform;
    private Transform _moveTransform;
    private CCard _card;
    private IEnumerator _directProc;
    private Vector3 _tempVector;
    private float _speed;
    private float _rotSpeed;


    /// <summary>
    /// Rotation that RotCornerProc snaps back to after each leg, undoing the spin.
    /// </summary>
    private static Quaternion _startRot_4 = Quaternion.identity;

    /// <summary>
    /// SPEED route tables indexed [endPosIndex][step]; SpeedProc reads steps 0-4 of _endPos_3 and
    /// steps 1-4 of _scale_3 and _alpha_3, so any route it uses needs five entries.
    /// </summary>
    public static Vector3[][] _endPos_3 = new Vector3[4][];
    public static float[][] _scale_3 = new float[4][];
    public static float[][] _alpha_3 = new float[4][];

    /// <summary>
    /// Cached once in Init and shared by every CardDirect instance.
    /// </summary>
    private static ObjectPool _objectPool;
    private static CardManager _cardManager;

    private Transform _left;
    private Transform _right;
    private CObject _butterFly;
    /// <summary>
    /// One static direction shared by all cards: it sets the spin and corner order in
    /// RotCornerProc.
    /// </summary>
    public static bool _isRight;
    private IngameUIController _ingameUIController;

    public CARD_DIRECT _currentDirect
    {
        get;
        private set;
    }

    void Awake()
    {
        _transform = transform;
    }

    /// <summary>
    /// Must be called before any direct, since every proc uses _moveTransform, _card, _objectPool
    /// or _cardManager.
    /// </summary>
    public void Init(CCard card, Transform moveTransform)
    {
        if (null == _objectPool)
        {
            _objectPool = UnitySingleton<ObjectPool>.Instance;
        }
        if (null == _cardManager)
        {
            _cardManager = UnitySingleton<CardManager>.Instance;
        }
        _card = card;
        _moveTransform = moveTransform;
    }
    /// <summary>
    /// Restores only active state, local position and rotation of the moved transform; scale and
    /// sprite colors stay as the last direct left them.
    /// </summary>
    public void Reset()
    {
        _moveTransform.gameObject.SetActive(true);
        _moveTransform.localPosition = Vector3.zero;
        _moveTransform.rotation = Quaternion.identity;
    }

    public void PlayDirect(CARD_DIRECT direct, params object[] args)
    {
        _currentDirect = direct;
        Play(args);
    }

    /// <summary>
    /// Arguments are cast by position, so a missing or mistyped entry throws at the cast;
    /// CARD_DIRECT values with no case do nothing.
    /// </summary>
    private void Play(params object[] args)
    {
        switch (_currentDirect)
        {
            case CARD_DIRECT.JUMP_DISAPPEAR: Play_JumpDisappear(); break;
            case CARD_DIRECT.RAIN_SHOWER: Play_RainShower(); break;
            case CARD_DIRECT.BUTTERFLY: Play_ButterFly((Transform)args[0], (Transform)args[1]); break;
            case CARD_DIRECT.SPEED: Play_Speed((int)args[0]); break;
            case CARD_DIRECT.ROT_CORNER: Play_RotCorner((int)args[0]); break;
            case CARD_DIRECT.SHOT: Play_Shot(); break;
            // Order: orbit centre, slot index, start angular speed, direction flag, orbit time,
            // wait before spiralling out.
            case CARD_DIRECT.FIREWORKS: Play_FireWorks((Vector3)args[0], (int)args[1], (float)args[2], (bool)args[3], (float)args[4], (float)args[5]); break;
            // Order: orbit centre, angular speed, direction flag, orbit time, number of hops,
            // pause per hop, stagger per card, card index.
            case CARD_DIRECT.TRAIN_ROT: Play_TrainRot((Vector3)args[0], (float)args[1], (bool)args[2], (float)args[3], (int)args[4], (float)args[5], (float)args[6], (int)args[7]); break;
        }
    }

    /// <summary>
    /// The only method here that halts a running direct; it does nothing once a proc has cleared
    /// _directProc, and it returns the butterfly to the pool if one is out.
    /// </summary>
    public void Stop()
    {
        if (null != _directProc)
        {
            StopCoroutine(_directProc);
            _directProc = null;
            if (null != _butterFly)
            {
                _butterFly.ObjectOff();
                _butterFly = null;
            }
        }
    }
    private void Play_ButterFly(Transform left, Transform right)
    {
        _left = left;
        _right = right;
        _directProc = FlyProc();
        _butterFly = _objectPool.GetObject(POOL_NAME.BUTTERFLY);
        StartCoroutine(_directProc);
    }

    IEnumerator FlyProc()
    {
        // Starts the butterfly halfway between the two transforms; left at x=-1 and right at x=1
        // give x=0.
        float startAngle = _butterFly.SetPosition(_left.position + (_right.position - _left.position) * 0.5f,_left,_right);
        // Integer range 5-9, so 0.5 to 0.9 units per second, then decaying by 0.1 per second.
        float speed = UnityEngine.Random.Range(5, 10)*0.1f;
        float deltaTime = 0;
        float addTime = 0;
        Vector3 start = Vector3.one;
        Vector3 end = start * 0.3f;


        Vector3 currentForward = _butterFly._transform.up;
        // Heads toward a random point with x from -5.0 to 5.9 and y from -6.0 to 0.9 at z=1,
        // measured from the butterfly's position.
        Vector3 forward = (new Vector3(UnityEngine.Random.Range(-50, 60) * 0.1f,UnityEngine.Random.Range(-60, 10) * 0.1f,1) - _butterFly._transform.position).normalized;

        float finishTime = 2.5f;
        float angleFs = 0;
        float x = _butterFly._transform.position.x;
        float y = _butterFly._transform.position.y;
        float bias = 1;
        bool isCheck = false;

        while (addTime < finishTime)
        {
            deltaTime = Time.deltaTime;
            _butterFly._transform.Translate(_butterFly._transform.up * deltaTime * speed,Space.World);
            // angleFs blends the up vector from the old heading to the target; the first turn
            // takes one second because bias starts at 1.
            _butterFly._transform.up=Vector3.Lerp(currentForward, forward, angleFs);
            addTime += deltaTime;
            angleFs += deltaTime*bias;
            speed -= deltaTime * 0.1f;
            speed = Mathf.Max(speed, 0.2f);

            // On reaching the target, a new one is chosen from the current heading and bias drops
            // to 0.5, so later turns take about two seconds.
            if (angleFs>=1)
            {
                angleFs -= 1;
                currentForward = _butterFly._transform.up;
                forward = (new Vector3(UnityEngine.Random.Range(-50, 60) * 0.1f, UnityEngine.Random.Range(-60, 70) * 0.1f, 1) - _butterFly._transform.position).normalized;
                bias = 0.5f;
            }

            x = _butterFly._transform.position.x;
            y = _butterFly._transform.position.y;
            // Leaving x within ±0.6 or y within -6..5 mirrors the target on that axis and restarts
            // the blend, but only once per flight.
            if (!isCheck)
            {
                if (x < -0.6f || x > 0.6f)
                {
                    angleFs = 0;
                    currentForward = _butterFly._transform.up;
                    forward.x *= -1;
                    isCheck = true;
                }
                if (y < -6 || y > 5)
                {
                    angleFs = 0;
                    currentForward = _butterFly._transform.up;
                    forward.y *=-1;
                    isCheck = true;
                }
            }

            yield return null;
        }

        
        // Completion is reported before the effect spawns and the butterfly and both end
        // transforms are hidden.
        _cardManager.CheckDirectComplete();
        _objectPool.GetObject((POOL_NAME)((int)POOL_NAME.EFFECT1 + UnityEngine.Random.Range(0,3))).SetPosition(_butterFly._transform.position);
        _butterFly.ObjectOff();
        _butterFly = null;
        _left.gameObject.SetActive(false);
        _right.gameObject.SetActive(false);
        _directProc = null;

    }

    private void Play_FireWorks(Vector3 point, int index, float speed, bool isRight,float delay,float waitDelay)
    {
        _directProc = FireWorksProc(point, index, speed, isRight, delay, waitDelay);
        StartCoroutine(_directProc);
    }

    IEnumerator FireWorksProc(Vector3 point,int index,float speed,bool isRight,float delay,float waitDelay)
    {
        // Slot angle is index times 27.692308 degrees; index 2 gives about 55.38 degrees.
        _slotRotation = Quaternion.Euler(0, 0, 27.692308f * index);
        // End point lies 0.05 from point, rotated by the slot angle; index 0 gives point + (0.05,
        // 0, 0).
        _endPos_1 = point+new Vector3(0.05f, 0, 0);
        _endPos_1 = _slotRotation * (_endPos_1 - point);
        _endPos_1 = point + _endPos_1;
        // The card's up is turned to point outward from the centre along the same slot direction.
        _descUp = (_endPos_1 - point).normalized;
        float fs = 0;

        _startPos_1 = _moveTransform.position;
        _currentUp = _moveTransform.up;
        // fs rises by twice the frame time, so the spring move to the slot lasts about half a
        // second.
        while (fs < 1)
        {
            _moveTransform.position = NGUIMath.SpringLerp(_startPos_1, _endPos_1, 8f, fs);
            _moveTransform.up = NGUIMath.SpringLerp(_currentUp,_descUp,8f,fs);
            fs += Time.deltaTime * 2;
            yield return null;
        }

        fs = 0;
        Vector3 axis = Vector3.forward;
        // isRight orbits around Vector3.forward, otherwise Vector3.back; TrainRotProc uses the
        // opposite mapping.
        if (!isRight)
        {
            axis = Vector3.back;
        }

        Vector3 addPos=new Vector3();
        // Total orbit time is delay plus waitDelay; the first waitDelay seconds are a plain orbit
        // at constant radius.
        delay += waitDelay;
        while (fs < delay)
        {
            fs += Time.deltaTime;
            _moveTransform.RotateAround(point, axis, speed * Time.deltaTime);
            if (fs >= waitDelay)
            {
                // After waitDelay the radius grows by 1.05 × frame time of itself each frame,
                // about 2.86 times per second, giving an outward spiral.
                addPos = (_moveTransform.position - point) * Time.deltaTime*1.05f;
                _moveTransform.position += addPos; 
            }
            // Angular speed in degrees per second grows by 0.4 each second.
            speed += Time.deltaTime * 0.4f;
            yield return null;
        }

        _objectPool.GetObject((POOL_NAME)((int)POOL_NAME.EFFECT1 + UnityEngine.Random.Range(0, 3))).SetPosition(_moveTransform.position);
        _moveTransform.gameObject.SetActive(false);
        _cardManager.CheckDirectComplete();
        _directProc = null;
    }


    private Vector3 _descUp;
    private Vector3 _currentUp;
    private Quaternion _slotRotation;

    private void Play_JumpDisappear()
    {
        _directProc = JumpDisappearProc();
        StartCoroutine(_directProc);
    }

    IEnumerator JumpDisappearProc()
    {
        _startPos_1 = _moveTransform.position;
        // x from -6 to 6 gives an end x from -0.6 to 0.6.
        int x = UnityEngine.Random.Range(-6, 7);
        int y = UnityEngine.Random.Range(-2, -7);
        // midy from 10 to 17 puts the arc's peak height between 1.0 and 1.7.
        int midy = UnityEngine.Random.Range(10, 18);
        _endPos_1 = new Vector3(x * 0.1f, y * 0.1f, 0);
        // The mid point is the control point of a quadratic curve: lerping start→mid and then that
        // point→end by the same fs traces the arc.
        _midPos_1 = new Vector3(_endPos_1.x * 0.4f, midy*0.1f, 0);
        _speed = 0.5f;
        // Turns per second from the end height: y = -5 gives 1.5 and y = -2 gives 0.5.
        _rotSpeed = (-y - 5) / (float)3 + 1.5f;
        float rotDirection = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
        float fs = 0;

        while (fs < 1)
        {
            // _speed starts at 0.5 and grows 0.5 per second, so the jump speeds up as it falls.
            fs += Time.smoothDeltaTime * _speed;
            _speed += Time.deltaTime * 0.5f;
            _tempVector = Vector3.Lerp(_startPos_1, _midPos_1, fs);
            _moveTransform.position = Vector3.Lerp(_tempVector, _endPos_1, fs);
            _moveTransform.Rotate(Vector3.forward * rotDirection * Time.smoothDeltaTime * 360f * _rotSpeed);
            yield return null;
        }

        _objectPool.GetObject((POOL_NAME)((int)POOL_NAME.EFFECT1 + UnityEngine.Random.Range(0, 3))).SetPosition(_moveTransform.position);
        _moveTransform.gameObject.SetActive(false);
        _cardManager.CheckDirectComplete();
        _directProc = null;
    }

    private void Play_RainShower()
    {
        _directProc = RainShowerProc();
        StartCoroutine(_directProc);
    }

    IEnumerator RainShowerProc()
    {
        // Integer range -5..5, so scale runs from 0.5 to 1.5.
        float scale = 1f + UnityEngine.Random.Range(-5, 6) * 0.1f;
        // Maps scale to a bucket, e.g. scale 0.5 gives 0; the top of the range would reach 10 and
        // is clamped to 9.
        int index = (int)(scale * 10f) - 5;
        

        index = Mathf.Min(index, (_alpha_2.Length - 1));
        index = Mathf.Max(index, 0);

        int depth1 = _depth_2[index];
        _depth_2[index] -= 5;

        // Shifts into the second half of _depth_2; the alpha lookups below subtract the length
        // again to get the bucket back.
        index += _alpha_2.Length;
        int depth2 = _depth_2[index];
        _depth_2[index] -= 5;



        float fs = 0;
        // Idle for about 0.67 seconds before rising.
        while (fs < 1.0f)
        {
            fs += Time.deltaTime * 1.5f;
            yield return null;
        }

        // Rises one unit in y at speed 5, about 0.2 seconds.
        _speed_2 = 5;
        _startPos_2 = _moveTransform.position;
        _endPos_2 = _startPos_2;
        _endPos_2.y++;


     
        _card.SetDepth(depth1);
       
        fs = 0;
        while (fs < 1)
        {
            fs += Time.smoothDeltaTime * _speed_2;
            _moveTransform.position = Vector3.Lerp(_startPos_2, _endPos_2, fs);
            yield return null;
        }


        _card.SetDepth(depth2);
        _speed_2 = 1.0f+UnityEngine.Random.Range(0, 5)*0.1f;
        
        // Multiplying Color.white scales alpha too, so alpha is set back to 1 and only the RGB is
        // dimmed by the bucket's value.
        _card._cardSpr.color = Color.white * _alpha_2[index - _alpha_2.Length];
        _card._cardSpr.alpha = 1.0f;

        _card._numberSpr.color = _card._numSprStartColor*_alpha_2[index - _alpha_2.Length];
        _card._numberSpr.alpha = 1;


        _startPos_2 = _endPos_2;
        // The fall starts from a new random x between -0.5 and 0.5 at the risen height.
        _startPos_2.x = UnityEngine.Random.Range(-5, 6) * 0.1f;
        _endPos_2 = _startPos_2;
        _endPos_2.y = UnityEngine.Random.Range(-2, -7) * 0.1f;

        // The bucket's scale takes effect only for the fall.
        _moveTransform.localScale = new Vector3(scale, scale, 1);

        fs = 0;
        while (fs < 1)
        {
            fs += Time.smoothDeltaTime * _speed_2;
            _moveTransform.position=Vector3.Lerp(_startPos_2, _endPos_2, fs);
            yield return null;
        }

        _objectPool.GetObject((POOL_NAME)((int)POOL_NAME.EFFECT1 + UnityEngine.Random.Range(0, 3))).SetPosition(_moveTransform.position);
        _moveTransform.gameObject.SetActive(false);
        _cardManager.CheckDirectComplete();
        _directProc = null;
    }

    void Start()
    {
        // ROT_CORNER depends on this lookup; it needs an IngameUIController at that path in the
        // scene.
        _ingameUIController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();
    }

  
    
    /// <summary>
    /// Working copy of the four corners, shrunk by 0.8 after each leg; it is copied again at the
    /// start of each RotCornerProc, so shrinking never carries over and the static corners stay
    /// untouched.
    /// </summary>
    private Vector3[] _tempEndPos = new Vector3[4];
    /// <summary>
    /// Start speed of each leg and also its gain per second.
    /// </summary>
    private float _tempSpeed = 1.27f;

    private void Play_RotCorner(int index)
    {
        _directProc = RotCornerProc(index);
        StartCoroutine(_directProc);
    }

    IEnumerator RotCornerProc(int index)
    {
        // Refreshes the static corner positions before they are copied.
        _ingameUIController.CheckCornerPos();
        for (int a = 0; a < _tempEndPos.Length; a++)
        {
            _tempEndPos[a] = IngameUIController._cornerPos[a];
        }
        _index_4 = index;
        float fs = 0;
        _speed_4 = _tempSpeed;
        _startPos_4 = _moveTransform.position;
        _endPos_4 = _tempEndPos[_index_4];
        // The shared _isRight decides the spin direction for every leg.
        Vector3 rotVector = _isRight ? Vector3.forward : -Vector3.forward;

        // First leg goes to the corner given by index at unscaled size, spinning as it moves.
        while (fs < 1)
        {
            fs += Time.smoothDeltaTime * _speed_4;
            _moveTransform.position = Vector3.Lerp(_startPos_4, _endPos_4, fs);
            _moveTransform.Rotate(rotVector * Time.smoothDeltaTime * _speed_4 * 360);
            _speed_4 += Time.deltaTime * _tempSpeed;
            yield return null;
        }

        // Each corner is scaled toward the world origin, so later legs trace a smaller square:
        // 0.8, 0.64, 0.512, then 0.4096 of the originals.
        for (int b = 0; b < _tempEndPos.Length; b++)
        {
            _tempEndPos[b] *= 0.8f;
        }

        _card._cardSpr.color = Color.white;
        _card._numberSpr.color = _card._numSprStartColor;

        // Snapping to the exact end undoes the spin and any overshoot of fs past 1.
        _moveTransform.rotation = _startRot_4;
        _moveTransform.position = _endPos_4;

        fs = 0;
        while (fs < 0.1f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        // Four more legs, each to the next corner in turn.
        int count = 4;
        while (count > 0)
        {
            fs = 0;
            // Corner index wraps: with _isRight, 3 goes to 0, otherwise 0 goes to 3.
            if (_isRight)
            {
                _index_4++;
                if (_index_4 > 3)
                {
                    _index_4 = 0;
                }
            }
            else
            {
                _index_4--;
                if (_index_4 < 0)
                {
                    _index_4 = 3;
                }
            }

            _startPos_4 = _moveTransform.position;
            _endPos_4 = _tempEndPos[_index_4];
            _speed_4 = _tempSpeed;

            while (fs < 1)
            {
                fs += Time.smoothDeltaTime * _speed_4;
                _moveTransform.position = Vector3.Lerp(_startPos_4, _endPos_4, fs);
                _moveTransform.Rotate(rotVector * Time.smoothDeltaTime * _speed_4 * 360);
                _speed_4 += Time.deltaTime * _tempSpeed;
                yield return null;
            }
            _moveTransform.rotation = _startRot_4;
            _moveTransform.position = _endPos_4;
            count--;

            for (int c = 0; c < _tempEndPos.Length; c++)
            {
                _tempEndPos[c] *= 0.8f;
            }

            fs = 0;
            while (fs < 0.1f)
            {
                fs += Time.deltaTime;
                yield return null;
            }
        }

        // Last leg flies to the card panel centre.
        _startPos_4 = _moveTransform.position;
        _endPos_4 = IngameUIController._cardPanelCenter;
        fs = 0;
        _speed_4 = _tempSpeed;
        while (fs < 1)
        {

            fs += Time.smoothDeltaTime * _speed_4;
            _moveTransform.position = Vector3.Lerp(_startPos_4, _endPos_4, fs);
            _moveTransform.Rotate(rotVector * Time.smoothDeltaTime * _speed_4 * 360);
            _speed_4 += Time.deltaTime * _tempSpeed;
            yield return null;

        }
        
        // Effect only for card numbers divisible by 4, such as 4 or 8.
        if ((_card._cardNum % 4) == 0)
        {
            _objectPool.GetObject((POOL_NAME)((int)POOL_NAME.EFFECT1 + UnityEngine.Random.Range(0, 3))).SetPosition(_moveTransform.position);
        }
        _moveTransform.gameObject.SetActive(false);

        // The start-index-3 card numbered 1 spawns an effect and waits 0.5 seconds before
        // reporting completion.
        if ((index == 3) && (_card._cardNum == 1))
        {
            _objectPool.GetObject((POOL_NAME)((int)POOL_NAME.EFFECT1 + UnityEngine.Random.Range(0, 3))).SetPosition(_moveTransform.position);
            fs = 0;
            while (fs < 0.5f)
            {
                fs += Time.deltaTime;
                yield return null;
            }
        }
        
       
        _cardManager.CheckDirectComplete();
     
        _directProc = null;

    }

    /// <summary>
    /// Instance scratch state: the _1 fields serve FireWorks, JumpDisappear and TrainRot, and the
    /// _2 fields serve RainShower, so one component can run only one direct at a time without them
    /// clashing.
    /// </summary>
    private Vector3 _startPos_1;
    private Vector3 _midPos_1;
    private Vector3 _endPos_1;
    private Vector3 _startPos_2;
    private Vector3 _endPos_2;

    private float _speed_2;


    //shot
    private Vector3 _center_5;
    private Vector3 _startPos_3;
    private float _speed_3;
    /// <summary>
    /// Leg state for RotCornerProc; _index_4 is the corner being flown to.
    /// </summary>
    private Vector3 _startPos_4;
    private Vector3 _endPos_4;
    private float _speed_4;
    private float _speed5 = 0.2f;
    private float _speed6 = 0.2f;
    private int _index_4 = 0;

    private void Play_Shot()
    {
        _center_5 = IngameUIController._cardPanelCenter;
        _directProc = ShotProc();
        StartCoroutine(_directProc);
    }
       
    IEnumerator ShotProc()
    {
        // Random xy direction normalized with z = 1, then z dropped: rolls (3, 4) give (3, 4,
        // 1)/√26, length about 0.98; rolls (0, 0) give a zero direction.
        Vector3 moveDir = new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10), 1).normalized;
        moveDir.z = 0;
        // Speed 2.0 to 4.9 units per second falls by 1 per second, so the shot lasts that many
        // seconds.
        float speed = UnityEngine.Random.Range(20, 50) * 0.1f;
        float baseSpeed = speed;

        Vector3 currentPos = _moveTransform.position;
        float deltaTime = Time.deltaTime;
        Vector3 scale = _moveTransform.localScale;
        while (speed > 0)
        {
            deltaTime = Time.deltaTime;
            // Translate without a Space argument moves in the transform's local axes.
            _moveTransform.Translate(moveDir * deltaTime * speed);
            speed -= deltaTime;
            currentPos = _moveTransform.position;

            // Keeps the card in a box x -0.5..0.5, y -0.5..0.2; hitting an edge clamps it there
            // and picks a new random direction.
            if (currentPos.y > 0.2f)
            {
                currentPos.y = 0.2f;
                _moveTransform.position = currentPos;
                moveDir = new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 0), 1).normalized;
                moveDir.z = 0;
            }

            if (currentPos.y < -0.5f)
            {
                currentPos.y = -0.5f;
                _moveTransform.position = currentPos;
                moveDir = new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(1, 10), 1).normalized;
                moveDir.z = 0;
            }

            if (currentPos.x < -0.5f)
            {
                currentPos.x = -0.5f;
                _moveTransform.position = currentPos;
                moveDir = new Vector3(UnityEngine.Random.Range(1, 10), UnityEngine.Random.Range(-10, 10), 1).normalized;
                moveDir.z = 0;
            }

            if (currentPos.x > 0.5f)
            {
                currentPos.x = 0.5f;
                _moveTransform.position = currentPos;
                moveDir = new Vector3(UnityEngine.Random.Range(-1, -10), UnityEngine.Random.Range(-10, 10), 1).normalized;
                moveDir.z = 0;
            }

            // Scale shrinks linearly with speed, reaching 0 as speed reaches 0.
            scale.y = scale.x = speed / baseSpeed;
            _moveTransform.localScale = scale;

            yield return null;
        }

        _objectPool.GetObject((POOL_NAME)((int)POOL_NAME.EFFECT1 + UnityEngine.Random.Range(0, 3))).SetPosition(_moveTransform.position);
        _moveTransform.gameObject.SetActive(false);
        _cardManager.CheckDirectComplete();
       
        _directProc = null;
    }

    private void Play_Speed(int endPosIndex)
    {
        _directProc = SpeedProc(endPosIndex);
        StartCoroutine(_directProc);
    }

    IEnumerator SpeedProc(int endPosIndex)
    {
        float fs = 0;
        // Speed starts at 1.2 and gains 0.6 per second across all five legs, since it is never
        // reset.
        _speed_3 = 1.2f;
        _startPos_3 = _moveTransform.position;

        float colorFs = 0;
        Color numSprColor = _card._numberSpr.color;
        // First leg to step 0 also fades the card from gray to white and the number back to its
        // start color.
        while (fs < 1)
        {
            fs += Time.smoothDeltaTime * _speed_3;
            colorFs += Time.smoothDeltaTime * _speed_3;
            _moveTransform.position = Vector3.Lerp(_startPos_3, _endPos_3[endPosIndex][0], fs);
            _card._cardSpr.color = Color.Lerp(Color.gray, Color.white, colorFs);
            _card._numberSpr.color = Color.Lerp(numSprColor, _card._numSprStartColor, colorFs);
            _speed_3 += Time.deltaTime * 0.6f;
            yield return null;
        }

        _card._cardSpr.color =  Color.white;
        _card._numberSpr.color = _card._numSprStartColor;

        // Four more legs to steps 1-4, each first setting that step's scale and brightness.
        int count = 4;
        int index = 1;
        
        while (count > 0)
        {
            fs = 0;
            _moveTransform.localScale = new Vector3(_scale_3[endPosIndex][index], _scale_3[endPosIndex][index],1);
            _startPos_3 = _moveTransform.position;
           

            // Color.white × alpha dims all channels, so alpha is set back to 1 and only RGB stays
            // dimmed.
            _card._cardSpr.color = Color.white * _alpha_3[endPosIndex][index];
            _card._cardSpr.alpha = 1.0f;

            _card._numberSpr.color = _card._numSprStartColor * _alpha_3[endPosIndex][index];
            _card._numberSpr.alpha = 1;
            while (fs < 1)
            {
                fs += Time.smoothDeltaTime * _speed_3;
                _moveTransform.position = Vector3.Lerp(_startPos_3, _endPos_3[endPosIndex][index], fs);
                _speed_3 += Time.deltaTime * 0.6f;
                yield return null;
            }
            index++;
            count--;
            yield return null;
        }

        // No effect spawns here; the card is just hidden.
        _moveTransform.gameObject.SetActive(false);
        _cardManager.CheckDirectComplete();
        _directProc = null;
    }

    private void Play_TrainRot(Vector3 point,float speed,bool isRight,float delay,int index, float waitDelay,float moveWait,int cardIndex)
    {
        _directProc = TrainRotProc(point, speed, isRight, delay,index,waitDelay,moveWait,cardIndex);
        StartCoroutine(_directProc);
    }

    IEnumerator TrainRotProc(Vector3 point, float speed, bool isRight, float delay, int index, float waitDelay, float moveWait,int cardIndex)
    {
        float fs = 0;
        Vector3 descPos=Vector3.zero;
        // One hop per remaining index, each after waitDelay seconds: index 3 visits
        // _upCardBasePoses[2], then [1], then [0].
        while (index > 0)
        {
            fs = 0;
            while (fs < waitDelay)
            {
                fs += Time.deltaTime;
                yield return null;
            }

            fs = 0;
            // An index above 3 matches no case, so descPos stays at its last value, Vector3.zero
            // on the first hop.
            switch (index)
            {
                case 1:
                    {
                        if (_isRight)
                        {
                            descPos = _cardManager._upCardBasePoses[0].position;
                        }
                        else
                        {
                            descPos = _cardManager._upCardBasePoses[0].position;
                        }
                        break;
                    }
                case 2:
                    {
                        if (_isRight)
                        {
                            descPos = _cardManager._upCardBasePoses[1].position;
                        }
                        else
                        {
                            descPos = _cardManager._upCardBasePoses[1].position;
                        }
                        break;
                    }
                case 3:
                    {
                        if (_isRight)
                        {
                            descPos = _cardManager._upCardBasePoses[2].position;
                        }
                        else
                        {
                            descPos = _cardManager._upCardBasePoses[2].position;
                        }
                        break;
                    }
            }
            _startPos_1 = _moveTransform.position;
            while (fs < 1)
            {
                // Each hop takes about 0.2 seconds, then snaps exactly to the target.
                fs += Time.deltaTime * 5;
                _moveTransform.position = Vector3.Lerp(_startPos_1, descPos, fs);
                yield return null;
            }
            _moveTransform.position = descPos;
            index--;
            yield return null;
        }

        fs = 0;
        // Staggers cards: moveWait 0.2 with cardIndex 3 waits 0.6 seconds, and cardIndex 0 does
        // not wait.
        moveWait *= cardIndex;
        while (fs < moveWait)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        fs = 0;
        float y = _moveTransform.position.y;
        // Falls at 1.5 units per second until at or below the orbit centre's height.
        while (y > point.y)
        {
            _moveTransform.Translate(Vector3.down * Time.deltaTime * 1.5f);
            y = _moveTransform.position.y;
            yield return null;
        }


        fs = 0;
        Vector3 axis = Vector3.forward;
        if (isRight)
        {
            axis = Vector3.back;
        }

        Vector3 addPos = new Vector3();
        while (fs < delay)
        {
            fs += Time.deltaTime;
            _moveTransform.RotateAround(point, axis, speed * Time.deltaTime);
            // The radius shrinks by 1.3 × frame time of itself each frame, giving an inward spiral
            // while the angular speed grows by 1 per second.
            addPos = (_moveTransform.position - point) * Time.deltaTime * 1.3f;
            _moveTransform.position -= addPos;
            speed += Time.deltaTime;
            yield return null;
        }

        _objectPool.GetObject((POOL_NAME)((int)POOL_NAME.EFFECT1 + UnityEngine.Random.Range(0, 3))).SetPosition(_moveTransform.position);
        _moveTransform.gameObject.SetActive(false);
        _cardManager.CheckDirectComplete();
        _directProc = null;

    }

}

using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The structure that is desired to be stored in ObjectPool
/// ObjectPool 에 저장하고자 하는 구조체
/// </summary>
public struct PoolDataStruct
{
    // The prefab object to be registered. It is used to additionally generate when there are no more queues.
    // 등록하고자 하는 프리팹 오브젝트. 큐가 부족하면 추가 생성을 할 떄 사용.
    public GameObject _prefab;

    // The number of objects that are initially created by the queue
    // 큐에 초기에 생성하는 오브젝트의 수
    public int _wholeCount;

    // the number that the objects currently stored in the queue may use
    // 현재 큐에 저장되어 있는 오브젝트가 사용할 수 있는 수
    public int _currentCount;

    // A queue responsible for managing ObjectPools
    // ObjectPool 을 관리하는 큐
    public Queue<CObject> _queue;

    // The name of the pool (it is used when responding to the desired poolName)
    // 풀의 이름 (원하는 poolName 에 대해 응답할 때 사용)
    public POOL_NAME _poolName;


    /// <summary>
    /// _currentCount starts equal to count, matching the number of instances CreateObject enqueues.
    /// </summary>
    public PoolDataStruct(GameObject prefab, int count, POOL_NAME name)
    {
        _prefab = prefab;
        _wholeCount = count;
        _currentCount = count;
        _queue = new Queue<CObject>();
        _poolName = name;
    }
}


/// <summary>
/// Class using dictionary and queue to respond to requests from object pool and allocation
/// 객체 풀과 할당에 대한 요청에 대응하기 위해 사전과 대기열을 사용하는 클래스
/// </summary>
public class ObjectPool : UnitySingleton<ObjectPool>
{
    /// <summary>
    /// Prefabs load from this folder by enum name, e.g. POOL_NAME.SHADOW loads
    /// "Prefab/ObjectPool/SHADOW".
    /// </summary>
    const string _path = "Prefab/ObjectPool/";
    // The dictionary that stores the created ObjectPools. Each dictionary stores one type of object
    // 생성된 ObjectPools 를 저장하는 사전. 각 사전은 1 종류의 오브젝트 저장
    Dictionary<POOL_NAME, PoolDataStruct> _poolDictionary = new Dictionary<POOL_NAME, PoolDataStruct>();

    // The struct used to cache the ObjectPool
    // ObjectPool 을 캐시 하는데 사용되는 구조체
    PoolDataStruct _returnData;

    // A cached value for creating a return value within the query
    // 쿼리 내에서 반환 값 생성을 위해 캐시 된 값
    CObject _returnValue = null;

    // 생성할 오브젝트를 캐싱하기 위한 변수
    GameObject _prefab = null;

    // 생성한 오브젝트를 캐싱하기 위한 변수
    GameObject _poolObject = null;

    // 경로를 조합하는데 사용되는 StringBuilder
    StringBuilder _sb = new StringBuilder();

    protected override void Init()
    {
    }

    /// <summary>
    /// PoolInitialization
    /// 풀 초기화
    /// </summary>
    public void ObjectPoolInit()
    {
        // If it is not already initialized, then initialize the ObjectPool
        // 이미 초기화되지 않은 경우, ObjectPool를 초기화
        if (_poolDictionary == null)
        {
            _poolDictionary = new Dictionary<POOL_NAME, PoolDataStruct>();
        }

        // Destroys the queued instances of every pool. Instances handed out and not yet returned
        // are left alone.
        ClearAll();
    }

    /// <summary>
    /// Object creation
    /// 오브젝트 생성
    /// </summary>
    /// <param name="poolName">Name of the pool to be generated 생성할 풀의 이름</param>
    /// <param name="count">number of objects to be generated 생성할 오브젝트 수</param>
    public void CreateObject(POOL_NAME poolName, int count)
    {
        // If the desired pool already exists, don't create it and then return
        // 만약 원하는 풀이 이미 존재하는 경우, 창조하지 말고 복귀하세요
        if (_poolDictionary.ContainsKey(poolName) == true)
        {
            // An existing pool keeps its original size; the requested count is ignored.
            return;
        }

        // Load the resources of the object to be generated
        // 생성할 오브젝트의 리소스 로드

        _sb.Length = 0;
        _prefab = Resources.Load<GameObject>(_sb.AppendFormat("{0}{1}", _path, poolName.ToString()).ToString());

        // If there is no resource, then return 
        // 만약 자원이 없으면, 반환
        if (null == _prefab)
        {
            // No pool is added here. GetObject then reads the missing key and throws a
            // KeyNotFoundException.
            return;
        }

        // Create a struct to get memory for the data to be saved to the object pool
        // 객체 풀에 저장 될 데이터에 대한 메모리를 얻기 위해 구조체를 만듭니다.
        _returnData = new PoolDataStruct(_prefab, count, poolName);

        // Create the requested number of objects
        // 요청한 수만큼 개체 생성
        for (int i = 0; i < count; ++i)
        {
            _poolObject = GameObject.Instantiate(_prefab) as GameObject;
            // The prefab must carry a CObject component for the pool to hold a usable instance.
            _returnValue = _poolObject.GetComponent<CObject>();

            // Store it in the queue of _returnData
            // _returnData의 대기열에 저장합니다.
            _returnData._queue.Enqueue(_returnValue);
        }

        // Store the corresponding _returnData in the dictionary under poolName
        // 사전에 poolName 으로 _returnData 를 저장한다
        _poolDictionary.Add(poolName, _returnData);
    }

    /// <summary>
    /// Return to the object pool of the object
    /// 객체의 객체 풀로 반환
    /// </summary>
    /// <param name="poolName">Name of the pool to restore 복원 할 풀의 이름</param>
    /// <param name="obj">Instance of the object to return 반환 할 개체의 인스턴스</param>
    public void ReturnObject(POOL_NAME poolName, CObject obj)
    {
        // If there is a corresponding pool, perform a return
        // 해당 풀이 있으면 리턴을 수행
        if (_poolDictionary.ContainsKey(poolName) == true)
        {
            // Copy the struct first; it is a value type and is written back afterwards
            // 구조체는 값 형식이므로 먼저 복사한 뒤 다시 저장합니다.
            _returnData = _poolDictionary[poolName];

            // If it is already Return, then return
            // Return하고 있으면, 반환
            if (obj._isReturn == true)
            {
                // Guards against a double return. That would enqueue one instance twice and raise
                // _currentCount above the number of distinct instances.
                return;
            }

            // Otherwise set it to return and disable the object
            // 그렇지 않으면 사용을 위해 반환 및 해당 개체를 비활성화하도록 설정
            obj.SetIsReturn(true);
            // _currentCount mirrors the queue size and is what GetObject checks before dequeuing.
            _returnData._currentCount++;

            // Disable the object
            // 오브젝트 비활성화
            obj._gameobject.SetActive(false);

            // After enqueue the object to return to the queue
            // 대기열로 돌아가기 위해 객체를 인큐한 후
            _returnData._queue.Enqueue(obj);
            // The queue is a shared reference, but the changed count lives only in the copy, so
            // the struct is written back.
            _poolDictionary[poolName] = _returnData;
        }
        else
        {
            // An object whose pool was released or cleared is destroyed instead of being queued.
            obj.SetIsReturn(true);
            obj._gameobject.SetActive(false);
            GameObject.Destroy(obj._gameobject);
        }
    }

    /// <summary>
    /// Get the Pool Object Object
    /// 풀 오브젝트 오브젝트 얻기
    /// </summary>
    /// <param name="poolName">돌려 받을 객체가 저장되는 객체 풀 이름</param>
    /// <returns>요청 유형 및 일치 객체</returns>
	public CObject GetObject(POOL_NAME poolName)
    {
        // If the corresponding pool does not exist, first create it and then
        // 해당 풀이 존재하지 않으면 먼저 그것을 만들고 
        if (_poolDictionary.ContainsKey(poolName) == false)
        {
            // The new one-instance pool hands that instance out straight away.
            CreateObject(poolName, 1);
        }

        // Copy the struct first; it is a value type and is written back afterwards
        // 구조체는 값 형식이므로 먼저 복사한 뒤 다시 저장합니다.
        _returnData = _poolDictionary[poolName];

        // If the object pool generated (cached) by the struct corresponding to the objectName is enough, then
        // objectName에 대응하는 구조체에 의해 생성 된 (캐시 된) 오브젝트 풀이 충분하다면
        if (_returnData._currentCount > 0)
        {
            // An empty queue yields a new instance instead of throwing on Dequeue.
            _returnData._currentCount--;

            // Take an object out of the queue
            // 큐에서 객체를 꺼냅니다.
            _returnValue = _returnData._queue.Dequeue();
            _poolDictionary[poolName] = _returnData;
        }
        // If this is simply not enough, then additionally generate an object
        // 충분하지 않은 경우, 추가로 오브젝트를 생성합니다.
        else
        {
            // Extra instances join the pool when returned. With a pool of 2 and 3 objects out,
            // _wholeCount becomes 3, and _currentCount reaches 3 once all are returned.
            _poolObject = GameObject.Instantiate(_returnData._prefab) as GameObject;
            _returnValue = _poolObject.GetComponent<CObject>();

            // Since you created an additional object, increment the total count
            // 추가 객체를 만들었으므로 총 개수를 증가시킵니다.
            _returnData._wholeCount++;
            _poolDictionary[poolName] = _returnData;
        }

        // Return the acquired value to the caller
        // 획득한 값을 발신자에게 반환
        _returnValue.SetIsReturn(false);

        return _returnValue;
    }

    /// <summary>
    /// Generic version of GetObject
    /// GetObject의 일반 버전
    /// </summary>
    /// <typeparam name="T">파라미터로 전달 된 클래스</typeparam>
    /// <param name="poolName">돌려 받을 객체가 저장되는 객체 풀 이름</param>
    public T GetObject<T>(POOL_NAME poolName) where T : class
    {
        // If the corresponding pool does not exist, first create it and then
        // 해당 풀이 존재하지 않으면 먼저 그것을 만들고 
        if (_poolDictionary.ContainsKey(poolName) == false)
        {
            CreateObject(poolName, 1);
        }

        // Copy the struct first; it is a value type and is written back afterwards
        // 구조체는 값 형식이므로 먼저 복사한 뒤 다시 저장합니다.
        _returnData = _poolDictionary[poolName];

        // If the object pool generated (cached) by the struct corresponding to the objectName is enough, then
        // objectName에 대응하는 구조체에 의해 생성 된 (캐시 된) 오브젝트 풀이 충분하다면
        if (_returnData._currentCount > 0)
        {
            _returnData._currentCount--;

            // Take an object out of the queue
            // 큐에서 객체를 꺼냅니다.
            _returnValue = _returnData._queue.Dequeue();
            _poolDictionary[poolName] = _returnData;
        }
        // If this is simply not enough, then additionally generate an object
        // 충분하지 않은 경우, 추가로 오브젝트를 생성합니다.
        else
        {
            _poolObject = GameObject.Instantiate(_returnData._prefab) as GameObject;
            _returnValue = _poolObject.GetComponent<CObject>();

            // Since you created an additional object, increment the total count
            // 추가 객체를 만들었으므로 총 개수를 증가시킵니다.
            _returnData._wholeCount++;
            _poolDictionary[poolName] = _returnData;
        }

        // "as T" yields null when the pooled component is not a T.
        _returnValue.SetIsReturn(false);

        // Return the acquired value to the caller
        // 획득한 값을 발신자에게 반환
        return _returnValue as T;
    }

    /// <summary>
    /// Releases the object
    /// 객체 릴리스
    /// </summary>
    /// <param name="poolName">리소스를 해제 할 개체 풀의 이름</param>
    public void ReleaseObject(POOL_NAME poolName)
    {
        // 해당 풀이 존재하면 큐를 비우고 사전에서 제거
        if (_poolDictionary.ContainsKey(poolName) == true)
        {
            _returnData = _poolDictionary[poolName];
            // The queued instances are dropped from the pool without Destroy. Instances returned
            // later are destroyed by ReturnObject because the key is gone.
            _returnData._queue.Clear();

            _poolDictionary.Remove(poolName);
        }
    }

    /// <summary>
    ///모든 리소스를 해제합니다.
    /// </summary>
    public void ClearAll()
    {
        // If the count within the dictionary is at least 1, 
        // 만약 사전 내의 카운트가 적어도 1이면,
        if (_poolDictionary.Count > 0)
        {
            // The enumerator that releases the object pool
            // 개체 풀을 해제하는 열거자
            System.Collections.IEnumerator iterartor = _poolDictionary.Values.GetEnumerator();

            while (iterartor.MoveNext() == true)
            {
                _returnData = (PoolDataStruct)iterartor.Current;
                // The count is read once because each Dequeue shrinks Count.
                for (int i = _returnData._queue.Count - 1; i >= 0; --i)
                {
                    GameObject.Destroy(_returnData._queue.Dequeue()._gameobject);
                }

                _returnData._queue.Clear();
            }
            // The dictionary is cleared after enumeration ends, since changing it while
            // enumerating throws.
            _poolDictionary.Clear();
        }
    }

    /// <summary>
    ///모든 리소스 해제 (2)
    /// </summary>
    public void ClearAll(params object[] ignore)
    {
        if (_poolDictionary.Count <= 0)
        {
            return;
        }

        List<POOL_NAME> ignoreList = new List<POOL_NAME>();
        List<POOL_NAME> removeList = new List<POOL_NAME>();

        for (int i = 0; i < ignore.Length; i++)
        {
            // Every ignore argument must be a boxed POOL_NAME. Any other type throws an
            // InvalidCastException on unboxing.
            ignoreList.Add((POOL_NAME)ignore[i]);
        }

        // The enumerator that releases the object pool
        // 개체 풀을 해제하는 열거자
        var iterartor = _poolDictionary.Values.GetEnumerator();

        while (iterartor.MoveNext() == true)
        {
            _returnData = iterartor.Current;
            bool isIgnore = false;

            for (int i = 0; i < ignoreList.Count; i++)
            {
                if (ignoreList[i].Equals(_returnData._poolName) == true)
                {
                    isIgnore = true;
                    break;
                }
            }

            if (isIgnore == false)
            {
                // Names are collected first and removed after the loop, because removing during
                // enumeration throws an InvalidOperationException.
                removeList.Add(_returnData._poolName);
            }
        }

        for (int i = 0; i < removeList.Count; i++)
        {
            // The indexer returns a struct copy, but its queue is the same object, so Dequeue
            // empties the stored queue.
            for (int k = _poolDictionary[removeList[i]]._queue.Count-1; k >= 0; k--)
            {
                GameObject.Destroy(_poolDictionary[removeList[i]]._queue.Dequeue()._gameobject);
            }

            _poolDictionary[removeList[i]]._queue.Clear();
            _poolDictionary.Remove(removeList[i]);
        }
    }
}

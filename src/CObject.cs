using System;
using UnityEngine;

/// <summary>
/// Base of every object that ObjectPool hands out (cards, hint cards, effects, flying stars...).
/// Awake caches the game object and transform. ObjectPool marks an instance returned or in use
/// through SetIsReturn. The SetPosition/Init overloads are the entry points that the pooled kinds
/// override; each kind overrides only its own, and the base versions do nothing.
/// </summary>
public class CObject : MonoBehaviour
{
    public GameObject _gameobject { get; private set; }

    public Transform _transform { get; private set; }

    /// <summary>
    /// True while the pool has the instance handed out.
    /// </summary>
    public bool _isActive { get; set; }

    /// <summary>
    /// True while the instance sits in its pool's queue.
    /// </summary>
    public bool _isReturn { get; private set; }

    public virtual void Awake()
    {
        _gameobject = gameObject;
        _transform = transform;
    }

    public void SetIsReturn(bool value)
    {
        _isReturn = value;
        _isActive = !value;
    }

    public virtual void ObjectOn()
    {
        _gameobject.SetActive(true);
    }

    public virtual void ObjectOff()
    {
        _gameobject.SetActive(false);
    }

    public virtual void SetPosition(Vector3 position)
    {
    }

    public virtual void SetPosition(Vector3 position, Transform parent)
    {
    }

    public virtual CObject SetPosition(Transform target)
    {
        return this;
    }

    public virtual CObject SetPosition(Transform target, Vector3 value)
    {
        return this;
    }

    public virtual CObject SetPosition(CCard card, int cardCount, int depth)
    {
        return this;
    }

    public virtual CObject SetPosition(Vector3 position, int index, int cardNum, POOL_NAME poolName)
    {
        return this;
    }

    public virtual float SetPosition(Vector3 position, Transform left, Transform right)
    {
        return 0f;
    }

    public virtual CObject InitHintCard(CCard card, Vector3 startPos, Vector3 endPos, int depth)
    {
        return this;
    }

    public virtual void InitHintChildCard(CHintCard card, CCard child, Vector3 localPos, int depth)
    {
    }

    public virtual CObject InitEventCard(Transform parent, Vector3 localPos, int id, int x, int y, int index, int cardIndex)
    {
        return this;
    }

    public virtual void SetShuffleCard(Vector3 start, Vector3 end, int currentCardId, string backSprName, Action<bool> action, int depth, bool isTopOnly = false)
    {
    }

    public virtual void SetShadowDepth(int depth)
    {
    }
}

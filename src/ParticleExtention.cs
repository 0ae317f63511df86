using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Basic effect using particles
/// 파티클을 이용한 기본 이펙트
/// </summary>
public class ParticleExtention : MonoBehaviour
{
    GameObject  _gameobject;
    ParticleSystem  _particle;

    public bool _isPlaying { get; private set; }

    // Whether playback follows the time scale
    // 타임스케일을 따라 재생할지 여부
    public bool _isUseTimeScale;

    /// <summary>
    /// Availavility of play, when activated, the particle plays automatically when the object is set to Active state
    /// 플레이의 가용성, 활성화하면 객체가 액티브 상태로 설정되어있을 때 입자가 자동으로 재생됩니다.
    /// </summary>
    public bool _playAutomaticaly;
    
    bool _withChildren;

    float _length;
    
    System.Collections.IEnumerator _playProc;

    bool _isLoop;

    void Awake()
    {
        _gameobject = gameObject;
        _particle = _gameobject.GetComponent<ParticleSystem>();

        if (null == _particle)
        {
            return;
        }

        // One cycle plus the lifetime of the last particle emitted. A 2 s duration with a 1.5 s
        // lifetime gives 3.5 s. Only the constant lifetime value is read.
        _length = _particle.main.duration + _particle.main.startLifetime.constant;
        _isLoop = _particle.main.loop;

        // Read only in Awake, so it must be set before the first activation. Later activations do
        // not autoplay.
        if(_playAutomaticaly)
        {
            _playProc = PlayParticle();
            StartCoroutine(_playProc);
        }
    }

    /// <summary>
    /// Playback
    /// 플레이
    /// </summary>
    public void Play()
    {
        if (_gameobject.activeSelf == false)
        {
            _gameobject.SetActive(true);
        }
        if (null != _playProc)
        {
            StopCoroutine(_playProc);
        }
        _playProc = PlayParticle();
        StartCoroutine(_playProc);
    }

    /// <summary>
    /// Playback
    /// 플레이 
    /// </summary>
    /// <param name="withChildren">Whether to play even if it has sub-particles 서브 파티클을 가지고 있다 하더라도 재생시킬 것인지 여부</param>
    public void Play(bool withChildren)
    {
        if (_gameobject.activeSelf == false)
        {
            _gameobject.SetActive(true);
        }
        _withChildren = withChildren;
        if (null != _playProc)
        {
            StopCoroutine(_playProc);
        }
        _playProc = PlayParticle();
        StartCoroutine(_playProc);
    }

    public void Stop()
    {
        _isPlaying = false;
    }

    /// <summary>
    /// Processing execution
    /// 프로세스 실행
    /// </summary>
    System.Collections.IEnumerator PlayParticle()
    {
        float fs = 0.0f;
        _isPlaying = true;
        float unscaleDeltaTime = 0f;
        
        // Simulate with unscaled time advances the particles even when Time.timeScale is 0.
        if(!_isUseTimeScale)
        {
            // TimeScale 이 0이기 때문에, 일시정지 중에 계속 파티클 이펙트 재생
            // 파티클 재생 중지는 외부에서 수동으로 해야함.
            if (_isLoop)
            {
                // The first call restarts the system. Later calls pass restart false and advance
                // it frame by frame.
                _particle.Simulate(Time.unscaledDeltaTime, true, true);
                // Ends only when Stop() clears _isPlaying.
                while (_isPlaying)
                {
                    unscaleDeltaTime = Time.unscaledDeltaTime;
                    _particle.Simulate(unscaleDeltaTime, true, false, true);

                    fs += unscaleDeltaTime;
                    if (fs >= _length)
                    {
                        fs = 0.0f;
                    }
                    yield return null;
                }
            }// 루프가 아닌 파티클 재생 시 
            else
            {
                _particle.Simulate(Time.unscaledDeltaTime, true, true);
                // A non-looping effect runs for _length unscaled seconds.
                while (fs <= _length)
                {
                    unscaleDeltaTime = Time.unscaledDeltaTime;
                    _particle.Simulate(unscaleDeltaTime, true, false, true);

                    fs += unscaleDeltaTime;
                    yield return null;
                }
            }
        }
        else
        {
            _particle.Play();
            while (_particle.isPlaying && _isPlaying)
            {
                yield return null;
            }
        }

        // TimeScale 0x 일때는 isPlaying 이 false가 됨;
        _playProc = null;
        _isPlaying = false;

        _particle.Stop();

        // The object is deactivated when playback ends. Both Play overloads reactivate it.
        _gameobject.SetActive(false);
    }
}

/*
 * Flips a mini match card with a coroutine that turns it about the Y axis toward 180 degrees,
 * then, past half its progress, back toward zero, swapping the back sprite's depth at that turn so
 * the other face draws on top. SetAtlas sets the back and menu sprites beforehand, and Rotate
 * starts the flip after stopping any flip still running, so only one coroutine moves the transform
 * at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Stage = StageInfo.StageInfo;

/// <summary>
/// Class that processes mini match card's rotation
/// 미니매치 카드 회전을 처리하는 클래스
/// </summary>
public class RotateMiniMatchCard : MonoBehaviour
{
    Transform   _transform;

    UISprite    _back;
    UISprite    _front;
    UISprite    _menu;

    static Vector3 _forwardRot = Vector3.zero;
    static Vector3 _backRot = new Vector3(0f, 180f, 0f);

    /// <summary>
    /// Shared by every card: forward is no rotation, backward is 180 degrees about Y.
    /// </summary>
    static Quaternion   _forwardQuaternion  = Quaternion.Euler(_forwardRot);
    static Quaternion   _backwardQuaternion = Quaternion.Euler(_backRot);

    Quaternion  _currentQuaternion;
    Quaternion  _descQuaternion; 

    /// <summary>
    /// Progress gained per second; at 60 frames per second each frame adds about 0.083, so a flip
    /// takes about 12 frames, roughly 0.2 seconds.
    /// </summary>
    float       _rotSpeed = 5.0f;

    System.Collections.IEnumerator  _rotateProc;

    void Awake()
    {
        _transform = transform;

        _back = _transform.Find("Back").GetComponent<UISprite>();
        _front = _transform.Find("Front").GetComponent<UISprite>();
        _menu = _transform.Find("menu").GetComponent<UISprite>();
    }

    public void SetAtlas(UIAtlas atlas, int index, string menuName)
    {
        _back.atlas = atlas;
        _back.spriteName = string.Format("{0}_back", index);

        _menu.spriteName = menuName;
        _menu.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        _menu.MakePixelPerfect();

        // After pixel-perfect sizing, a menu sprite wider than 86 is clamped to 86, and
        // BasedOnWidth keeps its height in proportion.
        if (_menu.width > 86)
        {
            _menu.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            _menu.width = 86;
        }
    }

    public void Rotate(bool toBack)
    {
        if (_rotateProc != null)
        {
            StopCoroutine(_rotateProc);
        }

        _rotateProc = RotateProc(toBack);
        StartCoroutine(_rotateProc);
    }

    IEnumerator RotateProc(bool toBack)
    {
        float   fs = 0.0f;

        bool    isHalf = false;

        // Slerp starts from the card's present angle, so a flip that interrupts another continues
        // from the partial turn.
        _currentQuaternion = _transform.rotation;
        _descQuaternion = _backwardQuaternion;

        if (toBack == false)
        {           
            _back.depth = 23;
        }
        else
        {
            _back.depth = 20;
        }

        while (fs < 1.0f)
        {
            fs += Time.smoothDeltaTime * _rotSpeed;

            if(toBack == false)
            {
                _transform.rotation = Quaternion.Slerp(_currentQuaternion, _descQuaternion, fs);
            }
            else
            {
                _transform.rotation = Quaternion.Slerp(_currentQuaternion, _descQuaternion, fs);
            }
            
            // At the midpoint the second leg restarts from the current angle toward forward while
            // fs keeps running from 0.5 to 1.
            if (isHalf == false && fs >= 0.5f)
            {
                isHalf = true;

                if (toBack == false)
                {
                    _back.depth = 20;
                }
                else
                {
                    _back.depth = 23;
                }

                _currentQuaternion = _transform.rotation;
                _descQuaternion = _forwardQuaternion;
            }

            yield return null;
        }

        // The midpoint switch always runs before the loop ends, so this snaps to the forward
        // rotation.
        _transform.rotation = _descQuaternion;

        if (toBack == false)
        {
            _back.depth = 20;
        }
        else
        {
            _back.depth = 23;
        }
        _rotateProc = null;
    }
}

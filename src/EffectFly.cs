/*
 * Flies the object from a start point to an end point along an EMath.Parabola arc, driven by a
 * DOTween value tween. It can also face along the path and swell and then shrink on the way.
 */
using UnityEngine;
using DG.Tweening;

public class EffectFly : MonoBehaviour
{
    public bool isDic = true;
    public bool isBig = false;
    Vector3 startPos;
    Vector3 endPos;
    float durTime;
    Vector3 oldPos;
    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
    }

    public void SetPosition(Vector3 _startPos, Vector3 _endPos,  float height , float _time)
    {
        transform.position = _startPos;
        startPos = _startPos;
        endPos = _endPos;
        durTime = _time;
        if(isDic)transform.LookAt(_endPos);
        var oldScale = transform.localScale;
        DOTween.To((value) =>
        {
            oldPos = transform.position;
            transform.position = EMath.Parabola(startPos, endPos, height, value);
            // Looking at the position from before this step turns the object toward where it came
            // from on each update.
            if(isDic)transform.LookAt(oldPos);
        }, 0, 1, durTime).SetEase(Ease.InSine);
        if(isBig)
        {
            // The first half scales from 1x to 1.5x, and the second half scales from 1.5x down to
            // 1.5 − 0.85 = 0.65x of the size at the call.
            DOTween.To((value) =>
            {
                transform.localScale = oldScale * (1 + 0.5f * value);
            }, 0, 1, durTime * 1 / 2).SetEase(Ease.Linear).OnComplete(() => {
                DOTween.To((value) =>
                {
                    transform.localScale = oldScale * (1.5f - 0.85f * value);
                }, 0, 1, durTime * 1 / 2).SetEase(Ease.Linear);
            });
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}

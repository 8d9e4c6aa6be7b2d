using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public static class FastTween
    {
        // Yielded inside a coroutine: one update a frame, the last one exactly 'to'.
        public static IEnumerator Tween(float from, float to, float duration, Action<float> onUpdate,
            TweenEases.EaseType ease)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                onUpdate(from + (to - from) * TweenEases.Evaluate(ease, elapsed / duration));
                yield return null;
                elapsed += Time.deltaTime;
            }
            onUpdate(to);
        }
    }
}

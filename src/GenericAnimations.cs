/*
 * Fades a text adapter's alpha from its current value to a target with sine easing, first
 * cancelling tweens on it.
 */
using UnityEngine;
using Assets.Scripts.UI;

public class GenericAnimations : MonoBehaviour
{
    public static void FadeText(TextAdapter adapter,float to = 0, float time = .4f)
    {
        if (adapter == null) return;
        LeanTween.cancel(adapter.gameObject);
        var color = adapter.color;

        LeanTween.value(adapter.gameObject, adapter.color.a, to, time).setEase(LeanTweenType.easeInOutSine).setOnUpdate((val) => {
            if (adapter == null) return;
            color.a = val;
            adapter.color = color;
        });
    }
}

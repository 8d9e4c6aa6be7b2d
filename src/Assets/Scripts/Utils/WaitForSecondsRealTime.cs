/*
 * Renames Unity's WaitForSecondsRealtime, which waits in unscaled time and ignores Time.timeScale.
 */
using UnityEngine;

public class WaitForSecondsRealTime : WaitForSecondsRealtime
{
    public WaitForSecondsRealTime(float time) : base(time)
    {
    }
}

// Replacement for the easing helper: interpolation between two values by easing type.
public static class Ease
{
    public enum Easing { Linear }

    /// <summary>The value between _fStart and _fEnd at _fT (0 to 1) for the easing.</summary>
    public static float EaseByType(Easing _easing, float _fStart, float _fEnd, float _fT)
    {
        switch (_easing)
        {
            default:
                return _fStart + (_fEnd - _fStart) * _fT;
        }
    }
}

/*
 * Integer grid coordinate with component-wise arithmetic, Manhattan distance and length, a clamped
 * one-step direction, and conversion to a world position on the XZ plane. Equality compares both
 * components, and the hash mixes them so the struct can serve as a dictionary key.
 */
using UnityEngine;
using System;
using Sirenix.OdinInspector;

[System.Serializable]
public struct IntVector2
{
    [BoxGroup("Vector2 (int)", showLabel: false)]
    public int x;

    [BoxGroup("Vector2 (int)", showLabel: false)]
    public int y;

    public IntVector2(int _x, int _y)
    {
        x = _x;
        y = _y;
    }

    /* Equality */
    public override bool Equals(object obj)
    {
        if (obj.GetType() == typeof(IntVector2))
            return this == (IntVector2)obj;

        return false;
    }

    public override int GetHashCode()
    {
        // Shifting y before the XOR keeps swapped pairs apart: (1,2) gives 1^8=9 while (2,1) gives
        // 2^4=6.
        return x.GetHashCode() ^ (y.GetHashCode() << 2);
    }

    public static IntVector2 operator +(IntVector2 _start, IntVector2 _target)
    {
        return new IntVector2(_start.x + _target.x, _start.y + _target.y);
    }

    public static IntVector2 operator -(IntVector2 _start, IntVector2 _target)
    {
        return new IntVector2(_start.x - _target.x, _start.y - _target.y);
    }

    public static IntVector2 operator *(IntVector2 _intVector, float _value)
    {
        // The int cast truncates each product toward zero, so (3,-3)*0.5 gives (1,-1), not (2,-2).
        return new IntVector2((int)(_intVector.x * _value), (int)(_intVector.y * _value));
    }

    public static IntVector2 operator *(IntVector2 _intVectorOne, IntVector2 _intVectorTwo)
    {
        return new IntVector2(_intVectorOne.x * _intVectorTwo.x, _intVectorOne.y * _intVectorTwo.y);
    }

    public static bool operator ==(IntVector2 _start, IntVector2 _target)
    {
        return (_start.x == _target.x && _start.y == _target.y);
    }

    public static bool operator !=(IntVector2 _start, IntVector2 _target)
    {
        return !(_start == _target);
    }

    /// <summary>
    /// Manhattan distance: from (0,0) to (3,-2) it is 3+2=5.
    /// </summary>
    public static int Distance(IntVector2 _start, IntVector2 _target)
    {
        return Mathf.Abs(_start.x - _target.x) + Mathf.Abs(_start.y - _target.y);
    }

    public static IntVector2 Zero
    {
        get { return new IntVector2(0, 0); }
    }

    /// <summary>
    /// Each component is clamped to -1..1, so (0,0) toward (5,-2) gives (1,-1), a diagonal step;
    /// RemoveDiagonal can then zero one axis.
    /// </summary>
    public static IntVector2 Direction(IntVector2 _start, IntVector2 _target)
    {
        IntVector2 result = _target - _start;

        result.x = Mathf.Clamp(result.x, -1, 1);
        result.y = Mathf.Clamp(result.y, -1, 1);

        return result;
    }

    public int Length()
    {
        return Mathf.Abs(x) + Mathf.Abs(y);
    }

    public void RemoveDiagonal(bool _removeX)
    {
        if (_removeX)
            x = 0;
        else
            y = 0;
    }

    public override string ToString()
    {
        return string.Format("x:{0} y:{1}", x, y);
    }

    /// <summary>
    /// Grid y maps to negative world z, so larger y lies further toward -z; world height is always
    /// 0.
    /// </summary>
    public Vector3 ToVector3()
    {
        return new Vector3(x, 0, -y);
    }
}

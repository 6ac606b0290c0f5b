/*
 * Small serializable integer vectors. Int2 holds the axial hex coordinates q and r passed to
 * HexGrid, with component-wise addition, subtraction and scaling. Int3 holds three ints that can
 * be reached by name or by index.
 */
using UnityEngine;

[System.Serializable]
public struct Int2
{
    public int q, r;
    public Int2(int q, int r)
    {
        this.q = q;
        this.r = r;
    }

    /// <summary>
    /// Copies q into x and r into y unchanged; it is not a hex-to-world position.
    /// </summary>
    public Vector2 vector2
    {
        get
        {
            return new Vector2(q, r);
        }
    }

    /// <summary>
    /// Formats as q and r separated by a space, e.g. "2 -1".
    /// </summary>
    public override string ToString()
    {
        return q + " " + r;
    }

    public static Int2 operator +(Int2 a, Int2 b)
    {
        return new Int2(a.q + b.q, a.r + b.r);
    }
    public static Int2 operator *(Int2 a, int c)
    {
        return new Int2(a.q * c, a.r * c);
    }
    public static Int2 operator *(int c, Int2 a)
    {
        return new Int2(a.q * c, a.r * c);
    }

    public static Int2 operator -(Int2 a, Int2 b)
    {
        return new Int2(a.q - b.q, a.r - b.r);
    }

}

[System.Serializable]
public struct Int3
{
    public int x, y, z;

    public Int3(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public Int3(Int3 other)
    {
        x = other.x;
        y = other.y;
        z = other.z;
    }

    public Vector3 vector3
    {
        get
        {
            return new Vector3(x, y, z);
        }
    }

    /// <summary>
    /// Indices 0, 1 and 2 map to x, y and z; any other index reads as 0 and is ignored on write.
    /// </summary>
    public int this[int index]
    {
        get
        {
            switch (index)
            {
                case 0:
                    return x;
                case 1:
                    return y;
                case 2:
                    return z;
            }
            return 0;
        }

        set
        {
            switch(index) {
                case 0:
                    x = value;
                    break;
                case 1:
                    y = value;
                    break;
                case 2:
                    z=value;
                    break;
            }
        }
    }

}

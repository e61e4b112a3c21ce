// Stand-in for UnityEngine.Rect and UnityEngine.RectInt: axis-aligned rectangles (float and int).
using System;

namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

        public float x { get { return m_XMin; } set { m_XMin = value; } }
        public float y { get { return m_YMin; } set { m_YMin = value; } }
        public float width { get { return m_Width; } set { m_Width = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }

        public Vector2 position
        {
            get { return new Vector2(m_XMin, m_YMin); }
            set { m_XMin = value.x; m_YMin = value.y; }
        }

        public Vector2 size
        {
            get { return new Vector2(m_Width, m_Height); }
            set { m_Width = value.x; m_Height = value.y; }
        }

        public float xMin
        {
            get { return m_XMin; }
            set { float oldMax = xMax; m_XMin = value; m_Width = oldMax - m_XMin; }
        }

        public float yMin
        {
            get { return m_YMin; }
            set { float oldMax = yMax; m_YMin = value; m_Height = oldMax - m_YMin; }
        }

        public float xMax
        {
            get { return m_Width + m_XMin; }
            set { m_Width = value - m_XMin; }
        }

        public float yMax
        {
            get { return m_Height + m_YMin; }
            set { m_Height = value - m_YMin; }
        }

        public Vector2 min
        {
            get { return new Vector2(xMin, yMin); }
            set { xMin = value.x; yMin = value.y; }
        }

        public Vector2 max
        {
            get { return new Vector2(xMax, yMax); }
            set { xMax = value.x; yMax = value.y; }
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        /// <summary>
        /// Equality goes through Equals, so two rects holding NaN compare equal here. Unity's ==
        /// compares each field with == and gives false for NaN.
        /// </summary>
        public static bool operator ==(Rect a, Rect b) => a.Equals(b);
        public static bool operator !=(Rect a, Rect b) => !a.Equals(b);

        public bool Equals(Rect other) => m_XMin.Equals(other.m_XMin) && m_YMin.Equals(other.m_YMin) && m_Width.Equals(other.m_Width) && m_Height.Equals(other.m_Height);
        public override bool Equals(object obj) => obj is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(m_XMin, m_YMin, m_Width, m_Height);
        public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
    }

    public struct RectInt : IEquatable<RectInt>
    {
        private int m_XMin;
        private int m_YMin;
        private int m_Width;
        private int m_Height;

        public RectInt(int xMin, int yMin, int width, int height)
        {
            m_XMin = xMin;
            m_YMin = yMin;
            m_Width = width;
            m_Height = height;
        }

        public RectInt(Vector2Int position, Vector2Int size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public int x { get { return m_XMin; } set { m_XMin = value; } }
        public int y { get { return m_YMin; } set { m_YMin = value; } }
        public int width { get { return m_Width; } set { m_Width = value; } }
        public int height { get { return m_Height; } set { m_Height = value; } }

        public Vector2Int position
        {
            get { return new Vector2Int(m_XMin, m_YMin); }
            set { m_XMin = value.x; m_YMin = value.y; }
        }

        public Vector2Int size
        {
            get { return new Vector2Int(m_Width, m_Height); }
            set { m_Width = value.x; m_Height = value.y; }
        }

        /// <summary>
        /// These four are read-only here, while Unity's RectInt also lets xMin, yMin, xMax and yMax
        /// be set.
        /// </summary>
        public int xMin => Math.Min(m_XMin, m_XMin + m_Width);
        public int yMin => Math.Min(m_YMin, m_YMin + m_Height);
        public int xMax => Math.Max(m_XMin, m_XMin + m_Width);
        public int yMax => Math.Max(m_YMin, m_YMin + m_Height);

        public bool Equals(RectInt other) => m_XMin == other.m_XMin && m_YMin == other.m_YMin && m_Width == other.m_Width && m_Height == other.m_Height;
        public override bool Equals(object obj) => obj is RectInt r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(m_XMin, m_YMin, m_Width, m_Height);
        public override string ToString() => $"(x:{x}, y:{y}, width:{width}, height:{height})";
    }
}

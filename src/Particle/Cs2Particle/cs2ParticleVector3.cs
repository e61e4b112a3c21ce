/*
 * Mutable three-float value type used by the particle matrix and spline code. Its arithmetic also
 * accepts UnityEngine.Vector3 on either side and returns this type. Operators build new values,
 * while normalize and CopyFrom change the variable they are called on.
 */
using UnityEngine;

namespace DalraDor.Particle.Cs2Particle
{
    /// <summary>
    /// As a struct, it is copied whole on assignment and when passed as an argument, so changing a
    /// copy leaves the source alone.
    /// </summary>
    public struct cs2ParticleVector3
    {
        public float x;
        public float y;
        public float z;

        //コンストラクタ
        public cs2ParticleVector3(float src_x, float src_y, float src_z)
        {
            this.x = src_x;
            this.y = src_y;
            this.z = src_z;
        }

        //コピーコンストラクタ
        public cs2ParticleVector3(cs2ParticleVector3 src)
        {
            x = src.x;
            y = src.y;
            z = src.z;
        }

        //コピーコンストラクタ
        public cs2ParticleVector3(UnityEngine.Vector3 src)
        {
            x = src.x;
            y = src.y;
            z = src.z;
        }

        /// <summary>
        /// Overwrites this instance's components in place instead of returning a new value.
        /// </summary>
        public void CopyFrom(UnityEngine.Vector3 src)
        {
            x = src.x;
            y = src.y;
            z = src.z;
        }

        /// <summary>
        /// Together with the mixed overloads below, lets Unity vectors and this type be added in
        /// either order. The result is always cs2ParticleVector3.
        /// </summary>
        public static cs2ParticleVector3 operator +(cs2ParticleVector3 a, cs2ParticleVector3 b)
        {
            cs2ParticleVector3 result = new cs2ParticleVector3()
            {
                x = a.x + b.x,
                y = a.y + b.y,
                z = a.z + b.z
            };
            return result;
        }

        public static cs2ParticleVector3 operator +(cs2ParticleVector3 a, UnityEngine.Vector3 b)
        {
            cs2ParticleVector3 result = new cs2ParticleVector3()
            {
                x = a.x + b.x,
                y = a.y + b.y,
                z = a.z + b.z
            };
            return result;
        }

        public static cs2ParticleVector3 operator +(UnityEngine.Vector3 a, cs2ParticleVector3 b)
        {
            cs2ParticleVector3 result = new cs2ParticleVector3()
            {
                x = a.x + b.x,
                y = a.y + b.y,
                z = a.z + b.z
            };
            return result;
        }

        /// <summary>
        /// Computes a minus b per component. The spline code uses it for segment directions and
        /// gaps.
        /// </summary>
        public static cs2ParticleVector3 operator -(cs2ParticleVector3 a, cs2ParticleVector3 b)
        {
            cs2ParticleVector3 result = new cs2ParticleVector3()
            {
                x = a.x - b.x,
                y = a.y - b.y,
                z = a.z - b.z
            };
            return result;
        }

        public static cs2ParticleVector3 operator -(cs2ParticleVector3 a, UnityEngine.Vector3 b)
        {
            cs2ParticleVector3 result = new cs2ParticleVector3()
            {
                x = a.x - b.x,
                y = a.y - b.y,
                z = a.z - b.z
            };
            return result;
        }

        public static cs2ParticleVector3 operator -(UnityEngine.Vector3 a, cs2ParticleVector3 b)
        {
            cs2ParticleVector3 result = new cs2ParticleVector3()
            {
                x = a.x - b.x,
                y = a.y - b.y,
                z = a.z - b.z
            };
            return result;
        }

        /// <summary>
        /// Scales each component. Multiplying by 0 gives the zero vector.
        /// </summary>
        public static cs2ParticleVector3 operator *(cs2ParticleVector3 a, float fNum)
        {
            cs2ParticleVector3 result = new cs2ParticleVector3()
            {
                x = a.x * fNum,
                y = a.y * fNum,
                z = a.z * fNum
            };
            return result;
        }

        /// <summary>
        /// A zero divisor follows float rules and yields infinity or NaN components rather than an
        /// exception.
        /// </summary>
        public static cs2ParticleVector3 operator /(cs2ParticleVector3 a, float fNum)
        {
            cs2ParticleVector3 result = new cs2ParticleVector3()
            {
                x = a.x / fNum,
                y = a.y / fNum,
                z = a.z / fNum
            };
            return result;
        }

        /// <summary>
        /// 内積
        /// </summary>
        public float dot(cs2ParticleVector3 src)
        {
            // Example: (1,2,3)·(4,5,6) = 4 + 10 + 18 = 32.
            return (this.x * src.x + this.y * src.y + this.z * src.z);
        }

        public float dot(Vector3 src)
        {
            return (this.x * src.x + this.y * src.y + this.z * src.z);
        }

        /// <summary>
        /// Right-handed cross product: (1,0,0) × (0,1,0) gives (0,0,1), and swapping the operands
        /// flips the sign.
        /// </summary>
        public cs2ParticleVector3 cross(cs2ParticleVector3 src)
        {
            cs2ParticleVector3 ret = new cs2ParticleVector3()
            {
                x = (this.y * src.z - this.z * src.y),
                y = (this.z * src.x - this.x * src.z),
                z = (this.x * src.y - this.y * src.x)
            };

            return ret;
        }

        public cs2ParticleVector3 cross(Vector3 src)
        {
            cs2ParticleVector3 ret = new cs2ParticleVector3()
            {
                x = (this.y * src.z - this.z * src.y),
                y = (this.z * src.x - this.x * src.z),
                z = (this.x * src.y - this.y * src.x)
            };

            return ret;
        }

        /// <summary>
        /// ベクトルの長さ
        /// </summary>
        public float length()
        {
            // Example: (3,4,0) has length 5.
            return (Mathf.Sqrt(this.x * this.x + this.y * this.y + this.z * this.z));
        }

        //単位ベクトル化
        public void normalize()
        {
            // A zero-length vector is left unchanged rather than divided by zero.
            float length = this.length();
            if (length <= 0.0f)
                return;
            x /= length;
            y /= length;
            z /= length;
        }

        //２点間の距離
        public float distance(cs2ParticleVector3 src)
        {
            // Gives the same value as (src − this).length(), so the order of the two points does
            // not matter.
            return (Mathf.Sqrt(Mathf.Pow((src.x - x), 2) + Mathf.Pow(src.y - y, 2) + Mathf.Pow(src.z - z, 2)));
        }

        public float distance(Vector3 src)
        {
            return (Mathf.Sqrt(Mathf.Pow((src.x - x), 2) + Mathf.Pow(src.y - y, 2) + Mathf.Pow(src.z - z, 2)));
        }
    }
}

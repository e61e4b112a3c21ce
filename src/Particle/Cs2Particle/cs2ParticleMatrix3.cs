/*
 * Holds a 4×4 float matrix as sixteen named fields, where the first digit is the row and the
 * second the column. The translation sits in the fourth column, so vectors are treated as columns.
 * The single-index indexer walks the fields column by column; the two-index indexer, the default
 * constructor, zero, the scalar product and CopyFrom all go through it. The set* methods overwrite
 * the whole matrix with one basic transform, while RotateX/Y/Z and Scale multiply such a matrix on
 * the right of this one and copy the product back. transform applies the top three rows to a point
 * with an implied w of 1.
 */
using UnityEngine;

namespace DalraDor.Particle.Cs2Particle
{
    /// <summary>
    /// This is a reference type. The operators return new instances, while the Rotate, Scale and
    /// Translate methods change this instance in place.
    /// </summary>
    public class cs2ParticleMatrix3
    {
        /// <summary>
        /// Field _rc holds row r, column c. _14, _24 and _34 carry the translation that transform
        /// adds.
        /// </summary>
        public float _11;
        public float _21;
        public float _31;
        public float _41;
        public float _12;
        public float _22;
        public float _32;
        public float _42;
        public float _13;
        public float _23;
        public float _33;
        public float _43;
        public float _14;
        public float _24;
        public float _34;
        public float _44;

        /// <summary>
        /// Maps a linear index to the fields in column order: 0–3 are column one (_11, _21, _31,
        /// _41), 4–7 are column two, and so on, so index 13 is _24. Indices outside 0–15 read as 0,
        /// and writes to them are dropped.
        /// </summary>
        public float this[int index]
        {
            get
            {
                float ret = 0.0f;
                switch (index)
                {
                    case 0:
                        ret = _11;
                        break;
                    case 1:
                        ret = _21;
                        break;
                    case 2:
                        ret = _31;
                        break;
                    case 3:
                        ret = _41;
                        break;

                    case 4:
                        ret = _12;
                        break;
                    case 5:
                        ret = _22;
                        break;
                    case 6:
                        ret = _32;
                        break;
                    case 7:
                        ret = _42;
                        break;

                    case 8:
                        ret = _13;
                        break;
                    case 9:
                        ret = _23;
                        break;
                    case 10:
                        ret = _33;
                        break;
                    case 11:
                        ret = _43;
                        break;

                    case 12:
                        ret = _14;
                        break;
                    case 13:
                        ret = _24;
                        break;
                    case 14:
                        ret = _34;
                        break;
                    case 15:
                        ret = _44;
                        break;
                    default:
                        break;
                }
                return ret;
            }
            set
            {
                switch (index)
                {
                    case 0:
                        _11 = value;
                        break;
                    case 1:
                        _21 = value;
                        break;
                    case 2:
                        _31 = value;
                        break;
                    case 3:
                        _41 = value;
                        break;

                    case 4:
                        _12 = value;
                        break;
                    case 5:
                        _22 = value;
                        break;
                    case 6:
                        _32 = value;
                        break;
                    case 7:
                        _42 = value;
                        break;

                    case 8:
                        _13 = value;
                        break;
                    case 9:
                        _23 = value;
                        break;
                    case 10:
                        _33 = value;
                        break;
                    case 11:
                        _43 = value;
                        break;

                    case 12:
                        _14 = value;
                        break;
                    case 13:
                        _24 = value;
                        break;
                    case 14:
                        _34 = value;
                        break;
                    case 15:
                        _44 = value;
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Zeroes every element through the indexer, giving the all-zero matrix rather than the
        /// identity.
        /// </summary>
        public cs2ParticleMatrix3()
        {
            for (int i = 0; i < 16; i++)
            {
                this[i] = 0f;
            }
        }

        /// <summary>
        /// Arguments are taken row by row: the first four fill _11 to _14. A call therefore reads
        /// like the matrix written out.
        /// </summary>
        public cs2ParticleMatrix3(float s11, float s12, float s13, float s14,
                    float s21, float s22, float s23, float s24,
                    float s31, float s32, float s33, float s34,
                    float s41, float s42, float s43, float s44)
        {
            this._11 = s11;
            this._12 = s12;
            this._13 = s13;
            this._14 = s14;
            this._21 = s21;
            this._22 = s22;
            this._23 = s23;
            this._24 = s24;
            this._31 = s31;
            this._32 = s32;
            this._33 = s33;
            this._34 = s34;
            this._41 = s41;
            this._42 = s42;
            this._43 = s43;
            this._44 = s44;
        }
        ~cs2ParticleMatrix3()
        {

        }

        /// <summary>
        /// x picks the row and y the column, because (y*4)+x matches the column-order linear index.
        /// For example, this[1,3] is index 13, the field _24.
        /// </summary>
        public float this[int x, int y]
        {
            get
            {
                return this[(y * 4) + x];
            }
            set
            { this[(y * 4) + x] = value; }
        }

        /// <summary>
        /// Standard product: each element is a row of src1 dotted with a column of src2. With
        /// column vectors, the result applies src2 first and src1 second. A new matrix is returned
        /// and neither operand is changed.
        /// </summary>
        public static cs2ParticleMatrix3 operator *(cs2ParticleMatrix3 src1, cs2ParticleMatrix3 src2)
        {
            cs2ParticleMatrix3 matrix = new cs2ParticleMatrix3()
            {
                _11 = (src1._11 * src2._11) + (src1._12 * src2._21) + (src1._13 * src2._31) + (src1._14 * src2._41),
                _12 = (src1._11 * src2._12) + (src1._12 * src2._22) + (src1._13 * src2._32) + (src1._14 * src2._42),
                _13 = (src1._11 * src2._13) + (src1._12 * src2._23) + (src1._13 * src2._33) + (src1._14 * src2._43),
                _14 = (src1._11 * src2._14) + (src1._12 * src2._24) + (src1._13 * src2._34) + (src1._14 * src2._44),

                _21 = (src1._21 * src2._11) + (src1._22 * src2._21) + (src1._23 * src2._31) + (src1._24 * src2._41),
                _22 = (src1._21 * src2._12) + (src1._22 * src2._22) + (src1._23 * src2._32) + (src1._24 * src2._42),
                _23 = (src1._21 * src2._13) + (src1._22 * src2._23) + (src1._23 * src2._33) + (src1._24 * src2._43),
                _24 = (src1._21 * src2._14) + (src1._22 * src2._24) + (src1._23 * src2._34) + (src1._24 * src2._44),

                _31 = (src1._31 * src2._11) + (src1._32 * src2._21) + (src1._33 * src2._31) + (src1._34 * src2._41),
                _32 = (src1._31 * src2._12) + (src1._32 * src2._22) + (src1._33 * src2._32) + (src1._34 * src2._42),
                _33 = (src1._31 * src2._13) + (src1._32 * src2._23) + (src1._33 * src2._33) + (src1._34 * src2._43),
                _34 = (src1._31 * src2._14) + (src1._32 * src2._24) + (src1._33 * src2._34) + (src1._34 * src2._44),

                _41 = (src1._41 * src2._11) + (src1._42 * src2._21) + (src1._43 * src2._31) + (src1._44 * src2._41),
                _42 = (src1._41 * src2._12) + (src1._42 * src2._22) + (src1._43 * src2._32) + (src1._44 * src2._42),
                _43 = (src1._41 * src2._13) + (src1._42 * src2._23) + (src1._43 * src2._33) + (src1._44 * src2._43),
                _44 = (src1._41 * src2._14) + (src1._42 * src2._24) + (src1._43 * src2._34) + (src1._44 * src2._44),
            };


            return matrix;
        }

        /// <summary>
        /// Multiplies all sixteen elements, including the bottom row and _44. A translation matrix
        /// times 2 therefore no longer has 1 in _44.
        /// </summary>
        public static cs2ParticleMatrix3 operator *(cs2ParticleMatrix3 src1, float num)
        {
            cs2ParticleMatrix3 retMatrix = new cs2ParticleMatrix3();
            for (int i = 0; i < 16; i++)
            {
                retMatrix[i] = src1[i] * num;
            }

            return retMatrix;
        }

        /// <summary>
        /// Overwrites every element, discarding any translation, rotation or scale held before.
        /// </summary>
        public void identity()
        {
            _11 = 1.0f;
            _12 = 0f;
            _13 = 0f;
            _14 = 0f;
            _21 = 0f;
            _22 = 1.0f;
            _23 = 0f;
            _24 = 0f;
            _31 = 0f;
            _32 = 0f;
            _33 = 1f;
            _34 = 0f;
            _41 = 0f;
            _42 = 0f;
            _43 = 0f;
            _44 = 1f;
        }


        public void zero()
        {
            for (int i = 0; i < 16; i++)
            {
                this[i] = 0f;
            }
        }


        /// <summary>
        /// Sets an identity with the offset in the fourth column and discards any rotation or scale
        /// already held. Translate adds an offset without that reset.
        /// </summary>
        public void setTranslation(float x, float y, float z)
        {
            _11 = 1f;
            _12 = 0f;
            _13 = 0f;
            _14 = x;
            _21 = 0f;
            _22 = 1f;
            _23 = 0f;
            _24 = y;
            _31 = 0f;
            _32 = 0f;
            _33 = 1f;
            _34 = z;
            _41 = 0f;
            _42 = 0f;
            _43 = 0f;
            _44 = 1f;
        }

        public void setTranslation(cs2ParticleVector3 v)
        {
            setTranslation(v.x, v.y, v.z);
        }


        /// <summary>
        /// Builds a rotation about X from an angle cut to three decimals toward zero: 1.23456
        /// becomes 1.234 and -0.0019 becomes -0.001. Here s holds the cosine and c the sine. For a
        /// positive angle, (0,1,0) maps to (0, cos, sin), turning +Y toward +Z.
        /// </summary>
        public void setXRotation(float rad)
        {
            // 小数点以下4位以下は切り捨てる
            float fRad = (int)(rad * 1000) / 1000f;

            float s = Mathf.Cos(fRad);
            float c = Mathf.Sin(fRad);

            _11 = 1f;
            _12 = 0f;
            _13 = 0f;
            _14 = 0f;
            _21 = 0f;
            _22 = s;
            _23 = -c;
            _24 = 0f;
            _31 = 0f;
            _32 = c;
            _33 = s;
            _34 = 0f;
            _41 = 0f;
            _42 = 0f;
            _43 = 0f;
            _44 = 1f;
        }
        /// <summary>
        /// Y rotation with the same truncation. (1,0,0) maps to (cos, 0, -sin), so a positive angle
        /// turns +X toward -Z.
        /// </summary>
        public void setYRotation(float rad)
        {
            // 小数点以下4位以下は切り捨てる
            float fRad = (int)(rad * 1000) / 1000f;

            float s = Mathf.Cos(fRad);
            float c = Mathf.Sin(fRad);
            _11 = s;
            _12 = 0f;
            _13 = c;
            _14 = 0f;
            _21 = 0f;
            _22 = 1f;
            _23 = 0f;
            _24 = 0f;
            _31 = -c;
            _32 = 0f;
            _33 = s;
            _34 = 0f;
            _41 = 0f;
            _42 = 0f;
            _43 = 0f;
            _44 = 1f;
        }

        /// <summary>
        /// Z rotation with the same truncation. For rad = π/2 the angle becomes 1.570, giving cos ≈
        /// 0.0008 and sin ≈ 1, so (1,0,0) maps to about (0.0008, 1, 0).
        /// </summary>
        public void setZRotation(float rad)
        {
            // 小数点以下4位以下は切り捨てる
            float fRad = (int)(rad * 1000f) / 1000f;

            float s = Mathf.Cos(fRad);
            float c = Mathf.Sin(fRad);
            _11 = s;
            _12 = -c;
            _13 = 0f;
            _14 = 0f;
            _21 = c;
            _22 = s;
            _23 = 0f;
            _24 = 0f;
            _31 = 0f;
            _32 = 0f;
            _33 = 1f;
            _34 = 0f;
            _41 = 0f;
            _42 = 0f;
            _43 = 0f;
            _44 = 1f;
        }

        /// <summary>
        /// Diagonal scale with no translation. A zero factor collapses that axis.
        /// </summary>
        public void setScaling(float x, float y, float z)
        {
            _11 = x;
            _12 = 0f;
            _13 = 0f;
            _14 = 0f;
            _21 = 0f;
            _22 = y;
            _23 = 0f;
            _24 = 0f;
            _31 = 0f;
            _32 = 0f;
            _33 = z;
            _34 = 0f;
            _41 = 0f;
            _42 = 0f;
            _43 = 0f;
            _44 = 1f;
        }

        /// <summary>
        /// Copies element by element, so a product held in a temporary replaces this object's
        /// contents. Every reference to this object sees the change.
        /// </summary>
        private void CopyFrom(cs2ParticleMatrix3 src)
        {
            for (int i = 0; i < 16; i++)
            {
                this[i] = src[i];
            }
        }

        /// <summary>
        /// Multiplies the rotation on the right, so it acts on points before the existing
        /// transform. On a matrix already translated by (5,0,0), RotateZ turns points about the
        /// local origin, which still lands at (5,0,0).
        /// </summary>
        public void RotateX(float rad)
        {
            cs2ParticleMatrix3 temp_matrix = new cs2ParticleMatrix3();
            temp_matrix.setXRotation(rad);
            cs2ParticleMatrix3 temp2 = this * temp_matrix;
            CopyFrom(temp2);
        }

        public void RotateY(float rad)
        {
            cs2ParticleMatrix3 temp_matrix = new cs2ParticleMatrix3();
            temp_matrix.setYRotation(rad);
            cs2ParticleMatrix3 temp2 = this * temp_matrix;
            CopyFrom(temp2);
        }

        public void RotateZ(float rad)
        {
            cs2ParticleMatrix3 temp_matrix = new cs2ParticleMatrix3();
            temp_matrix.setZRotation(rad);
            cs2ParticleMatrix3 temp2 = this * temp_matrix;
            CopyFrom(temp2);
        }

        /// <summary>
        /// Adds directly to the translation column instead of multiplying. The offset is therefore
        /// in output space and is not scaled or rotated by the current matrix: with a scale of 2 in
        /// place, Translate(1,0,0) still moves results by exactly 1.
        /// </summary>
        public void Translate(float x, float y, float z)
        {
            _14 += x;
            _24 += y;
            _34 += z;
        }

        public void Translate(cs2ParticleVector3 v)
        {
            _14 += v.x;
            _24 += v.y;
            _34 += v.z;
        }

        /// <summary>
        /// Multiplies the scale on the right, so input points are scaled before the current
        /// transform. The fourth column, M times (0,0,0,1), stays unchanged.
        /// </summary>
        public void Scale(float x, float y, float z)
        {
            cs2ParticleMatrix3 temp_matrix = new cs2ParticleMatrix3();
            temp_matrix.setScaling(x, y, z);
            cs2ParticleMatrix3 temp2 = this * temp_matrix;
            CopyFrom(temp2);
        }

        public void Scale(cs2ParticleVector3 v)
        {
            cs2ParticleMatrix3 temp_matrix = new cs2ParticleMatrix3();
            temp_matrix.setScaling(v.x, v.y, v.z);
            cs2ParticleMatrix3 temp2 = this * temp_matrix;
            CopyFrom(temp2);
        }

        /// <summary>
        /// Uses only the top three rows with w = 1, so the bottom row is ignored and there is no
        /// perspective divide. For example, after setTranslation(1,2,3), the point (1,1,1) becomes
        /// (2,3,4).
        /// </summary>
        public void transform(cs2ParticleVector3 src, out cs2ParticleVector3 dst)
        {
            dst = new cs2ParticleVector3();
            dst.x = (_11 * src.x) + (_12 * src.y) + (_13 * src.z) + _14;
            dst.y = (_21 * src.x) + (_22 * src.y) + (_23 * src.z) + _24;
            dst.z = (_31 * src.x) + (_32 * src.y) + (_33 * src.z) + _34;
        }

        /// <summary>
        /// Same arithmetic as the out overload, but returns the result instead.
        /// </summary>
        public cs2ParticleVector3 transform(cs2ParticleVector3 src)
        {
            cs2ParticleVector3 dst = new cs2ParticleVector3();
            dst.x = (_11 * src.x) + (_12 * src.y) + (_13 * src.z) + _14;
            dst.y = (_21 * src.x) + (_22 * src.y) + (_23 * src.z) + _24;
            dst.z = (_31 * src.x) + (_32 * src.y) + (_33 * src.z) + _34;
            return dst;
        }
    }
}

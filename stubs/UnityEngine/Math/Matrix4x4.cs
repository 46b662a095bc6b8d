// Stand-in for Unity (UnityEngine), written from this project's calls. Not Unity's code.
using System;

namespace UnityEngine
{
    // Column-major like Unity: mRC is row R, column C; points are column vectors.
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public static Matrix4x4 zero { get { return new Matrix4x4(); } }

        public static Matrix4x4 identity
        {
            get { var m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; }
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float x = q.x, y = q.y, z = q.z, w = q.w;
            var m = new Matrix4x4();
            m.m00 = (1f - 2f * (y * y + z * z)) * s.x;
            m.m10 = (2f * (x * y + z * w)) * s.x;
            m.m20 = (2f * (x * z - y * w)) * s.x;
            m.m01 = (2f * (x * y - z * w)) * s.y;
            m.m11 = (1f - 2f * (x * x + z * z)) * s.y;
            m.m21 = (2f * (y * z + x * w)) * s.y;
            m.m02 = (2f * (x * z + y * w)) * s.z;
            m.m12 = (2f * (y * z - x * w)) * s.z;
            m.m22 = (1f - 2f * (x * x + y * y)) * s.z;
            m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z; m.m33 = 1f;
            return m;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new Matrix4x4();
            for (int row = 0; row < 4; row++)
                for (int col = 0; col < 4; col++)
                {
                    float sum = 0f;
                    for (int k = 0; k < 4; k++)
                        sum += a[row, k] * b[k, col];
                    r[row, col] = sum;
                }
            return r;
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            float x = m00 * p.x + m01 * p.y + m02 * p.z + m03;
            float y = m10 * p.x + m11 * p.y + m12 * p.z + m13;
            float z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            return new Vector3(x / w, y / w, z / w);
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z,
                m10 * v.x + m11 * v.y + m12 * v.z,
                m20 * v.x + m21 * v.y + m22 * v.z);
        }

        // Gauss-Jordan elimination with the largest pivot in each column; zero when the matrix has no inverse.
        public Matrix4x4 inverse
        {
            get
            {
                var m = this;
                var r = identity;
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int i = c + 1; i < 4; i++)
                        if (Math.Abs(m[i, c]) > Math.Abs(m[p, c])) p = i;
                    if (m[p, c] == 0f)
                        return zero;
                    for (int j = 0; j < 4; j++)
                    {
                        float t = m[c, j]; m[c, j] = m[p, j]; m[p, j] = t;
                        t = r[c, j]; r[c, j] = r[p, j]; r[p, j] = t;
                    }
                    float d = m[c, c];
                    for (int j = 0; j < 4; j++) { m[c, j] /= d; r[c, j] /= d; }
                    for (int i = 0; i < 4; i++)
                    {
                        float f = m[i, c];
                        if (i == c || f == 0f) continue;
                        for (int j = 0; j < 4; j++) { m[i, j] -= f * m[c, j]; r[i, j] -= f * r[c, j]; }
                    }
                }
                return r;
            }
        }
    }
}

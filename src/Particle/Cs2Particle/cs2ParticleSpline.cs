/*
 * Moves a point along a path through up to twenty stored points, using cubic Hermite segments.
 * addSpline appends points and keeps a running sum of the straight-line gaps between them. build
 * sets a tangent at each point and stores the frame count. getPosition turns a frame into a
 * distance along the path, finds the segment containing it and evaluates the curve there. build
 * has to run after the last addSpline and before getPosition, since getPosition divides by the
 * frame count that build stores.
 */
using UnityEngine;

namespace DalraDor.Particle.Cs2Particle
{
    class cs2ParticleSpline
    {
        private const int TABLE_SIZE = 20;

        /// <summary>
        /// Hermite basis. The constraint matrix times H, applied to (t³, t², t) plus its fourth
        /// column, gives (2t³−3t²+1)p0 + (−2t³+3t²)p1 + (t³−2t²+t)v0 + (t³−t²)v1. This passes
        /// through p0 at t = 0 and p1 at t = 1.
        /// </summary>
        private cs2ParticleMatrix3 H = new cs2ParticleMatrix3(
             2, -3, 0, 1,
            -2, 3, 0, 0,
             1, -2, 1, 0,
             1, -1, 0, 0
            );

        class spline
        {
            public spline() { }
            public spline(spline src)
            {
                pos = new cs2ParticleVector3(src.pos);
                speed = new cs2ParticleVector3(src.speed);
                tt = src.tt;
                distance = src.distance;
            }
            ~spline() { }

            public cs2ParticleVector3 pos;
            public cs2ParticleVector3 speed;
            public float tt;
            /// <summary>
            /// distance is the straight-line gap from the previous point, and 0 for the first
            /// point.
            /// </summary>
            public float distance;
        };

        private spline[] m_table;
        private float m_end_frame;
        /// <summary>
        /// Sum of all gaps, that is, the path length over which frames are spread evenly.
        /// </summary>
        private float m_distance;
        private int m_table_size;
        /// <summary>
        /// Count of filled entries, bounded by m_table_size.
        /// </summary>
        private int m_use_size;

        public cs2ParticleSpline()
        {
            m_table = new spline[TABLE_SIZE];
            m_table_size = TABLE_SIZE;
            m_use_size = 0;
            m_distance = 0f;
        }
        ~cs2ParticleSpline()
        {
        }
        public void addSpline(cs2ParticleVector3 pos)
        {
            // A point added to a full table wraps back to index 0. The wrap does not reset
            // m_distance.
            if (m_use_size >= m_table_size)
            {
                m_use_size = 0;
            }
            cs2ParticleSpline.spline work = new cs2ParticleSpline.spline();
            work.pos = pos;
            work.speed = new cs2ParticleVector3(0, 0, 0);
            if (m_use_size == 0)
            {
                work.distance = 0f;
            }
            else {
                work.distance = work.pos.distance(m_table[m_use_size - 1].pos);
            }
            m_table[m_use_size] = work;


            m_use_size++;
            m_distance += work.distance;
        }

        /// <summary>
        /// Each inner point's tangent runs from its previous neighbour to its next one, scaled to
        /// length smooth: left is prev − cur, so next − cur − left equals next − prev. The end
        /// points use the direction of their own segment, and with exactly two points both share
        /// it. Nothing changes when end_frame is 0 or fewer than two points exist.
        /// </summary>
        public void build(float end_frame, float smooth = 1.0f)
        {
            if (end_frame == 0f)
            {
                return;
            }
            if (m_use_size < 2)
            {
                return;
            }
            float len;
            if (m_use_size == 2)
            {
                cs2ParticleVector3 dt = m_table[1].pos - m_table[0].pos;
                len = dt.length();
                dt = dt / len;
                dt = dt * smooth;
                m_table[0].speed = dt;
                m_table[1].speed = dt;

            }
            else
            {
                cs2ParticleVector3 temp_vector;
                for (int i = 1; i < m_use_size - 1; i++)
                {
                    cs2ParticleVector3 left = m_table[i - 1].pos - m_table[i].pos;
                    temp_vector = m_table[i + 1].pos - m_table[i].pos - left;
                    len = temp_vector.length();
                    temp_vector = temp_vector / len;
                    temp_vector = temp_vector * smooth;
                    m_table[i].speed = temp_vector;
                }
                temp_vector = m_table[1].pos - m_table[0].pos;
                len = temp_vector.length();
                temp_vector = temp_vector / len;
                temp_vector = temp_vector * smooth;
                m_table[0].speed = temp_vector;

                temp_vector = m_table[m_use_size - 1].pos - m_table[m_use_size - 2].pos;
                len = temp_vector.length();
                temp_vector = temp_vector / len;
                temp_vector = temp_vector * smooth;
                m_table[m_use_size - 1].speed = temp_vector;
            }
            m_end_frame = end_frame;
        }

        /// <summary>
        /// Example: points (0,0,0), (3,0,0) and (3,4,0) have gaps 0, 3 and 4, a total of 7. With
        /// end frame 70, frame 50 maps to distance 5. The loop passes the first gap (3 ≤ 5) and
        /// stops at the second (3 + 4 &gt; 5), so t = (5 − 3) / 4 = 0.5 between the second and
        /// third points. Frames at or past the end give distance 7; i then runs up to m_use_size
        /// and the last point is returned.
        /// </summary>
        public cs2ParticleVector3 getPosition(float frame)
        {
            if (m_use_size < 2)
            {
                return m_table[0].pos;
            }
            if (frame <= 0f)
            {
                return m_table[0].pos;
            }
            float w_frame = frame;
            if (frame >= m_end_frame)
            {
                w_frame = m_end_frame;
            }
            float dist = w_frame / m_end_frame * m_distance;

            float work_dist = 0f;
            int i = 0;
            for (i = 1; i < m_use_size; i++)
            {
                if ((work_dist + m_table[i].distance) > dist)
                {
                    break;
                }
                work_dist += m_table[i].distance;
            }
            cs2ParticleVector3 ret;
            ret = new cs2ParticleVector3();
            if (i == m_use_size)
            {
                ret.x = m_table[i - 1].pos.x;
                ret.y = m_table[i - 1].pos.y;
                ret.z = m_table[i - 1].pos.z;
                return ret;
            }

            cs2ParticleMatrix3 constraint;

            float t = dist - work_dist;
            t = t / m_table[i].distance;
            // The rows hold x, y and z of the start point, end point, start tangent and end
            // tangent. The last row keeps w at 1.
            constraint = new cs2ParticleMatrix3(
                m_table[i - 1].pos.x, m_table[i].pos.x, m_table[i - 1].speed.x, m_table[i].speed.x,
                m_table[i - 1].pos.y, m_table[i].pos.y, m_table[i - 1].speed.y, m_table[i].speed.y,
                m_table[i - 1].pos.z, m_table[i].pos.z, m_table[i - 1].speed.z, m_table[i].speed.z,
                0f, 0f, 0f, 1f
                );

            cs2ParticleMatrix3 temp_matrix = constraint * H;
            cs2ParticleVector3 temp_vector = new cs2ParticleVector3(t * t * t, t * t, t);
            ret = temp_matrix.transform(temp_vector);
            return ret;
        }

        /// <summary>
        /// Entries in m_table stay in place; addSpline overwrites them starting from index 0.
        /// </summary>
        public void reset()
        {
            m_end_frame = 0f;
            m_use_size = 0;
            m_distance = 0f;
            m_table_size = TABLE_SIZE;
        }
    }
}

/*
 * Draws one textured quad for a particle with Unity's DrawMesh. The constructor builds four
 * corners sized to the material's main texture, copies the current particle record in through
 * UpdateParticle, and builds the mesh. Each setter compares the new value with its cached copy and
 * raises a dirty flag only on change. Draw then rebuilds the mesh or the transform only when the
 * matching flag is set, and submits the quad with a property block that carries the tint. Changes
 * made to particle reach the screen only after UpdateParticle and then Draw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace DalraDor.Particle.Cs2Particle
{
    class Cs2ParticleMesh
    {
        public Mesh mesh { get; private set; }
        private Material material;
        /// <summary>
        /// Public record of corners, texture coordinates, color and transform. UpdateParticle and
        /// MakeMesh read it, and the constructor fills its four corners before anything else
        /// touches it.
        /// </summary>
        public Cs2ParticleBase.PARTICLE particle = new Cs2ParticleBase.PARTICLE();
        private Vector3 position = Vector3.zero;
        private Vector3 scale = Vector3.one;
        private Vector3 rotate = Vector3.zero;
        private float priority = 5000f;
        private Matrix4x4 matrix = Matrix4x4.identity;
        private MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
        private Vector3 anchor = Vector3.zero;
        /// <summary>
        /// Cache of the corner texture coordinates. SetUV compares it with particle.p[i].tx, and
        /// MakeMesh reads UVs from here rather than from the particle.
        /// </summary>
        private Vector2[] uv = new Vector2[4];
        /// <summary>
        /// World offset fixed at construction. SetMatrix adds it to the particle position.
        /// </summary>
        private Vector3 parentPosition;
        private Vector3 finalPosition = Vector3.zero;
        private Cs2ParticleBase.BLENDMODE blendMode;

        /// <summary>
        /// The flags start true, so the first Draw builds both the mesh and the matrix.
        /// </summary>
        private bool updateMatrix = true;
        private bool updateMesh = true;
        private bool updateMaterial = true;

        public Cs2ParticleMesh(Material material, Cs2ParticleBase particleBase, Vector3 parent)
        {
            this.material = material;

            particle.p = new Cs2ParticleBase.VERTEX[4];
            for (int i = 0; i < 4; i++)
            {
                particle.p[i] = new Cs2ParticleBase.VERTEX();
            }

            // The quad size in pixels defaults to 16 by 16 when the material has no main texture.
            // Otherwise it matches the texture: a 64×32 texture gives corners (0,0), (64,0),
            // (0,32) and (64,32).
            float x = 16, y = 16;

            if (material.mainTexture != null)
            {
                x = material.mainTexture.width;
                y = material.mainTexture.height;
            }
            particle.p[0].v.x = 0f; particle.p[0].v.y = 0f; particle.p[0].v.z = 0f;
            particle.p[1].v.x = x; particle.p[1].v.y = 0f; particle.p[1].v.z = 0f;
            particle.p[2].v.x = 0f; particle.p[2].v.y = y; particle.p[2].v.z = 0f;
            particle.p[3].v.x = x; particle.p[3].v.y = y; particle.p[3].v.z = 0f;

            // Corner 0 takes texture coordinate (0,0) and corner 3 takes (1,1), matching the
            // vertex layout above.
            particle.p[0].tx.x = 0f; particle.p[0].tx.y = 0f;
            particle.p[1].tx.x = 1f; particle.p[1].tx.y = 0f;
            particle.p[2].tx.x = 0f; particle.p[2].tx.y = 1f;
            particle.p[3].tx.x = 1f; particle.p[3].tx.y = 1f;

            particle.p[0].col = Color.white;
            particle.p[1].col = Color.white;
            particle.p[2].col = Color.white;
            particle.p[3].col = Color.white;
            particle.col = Color.white;

            parentPosition = parent;
            // Opaque white gives the property block a color before UpdateParticle replaces it.
            SetColor(new Color32(0xff, 0xff, 0xff, 0xff));
            

            // A particleAlpha of 0xff leaves the particle's own alpha unchanged in this first
            // update.
            UpdateParticle(particleBase, 0xff);


            // Building here makes mesh non-null after construction. updateMesh stays true, so the
            // first Draw rebuilds the mesh once more.
            MakeMesh();
        }
        
        /// <summary>
        /// The anchor is the pivot that MakeMesh subtracts from every corner. On a 16×16 quad, an
        /// anchor of (8,8,0) centers the quad on the transform origin.
        /// </summary>
        public void SetAnchor(Vector3 anc)
        {
            if (anchor != anc)
            {
                anchor = anc;
                updateMesh = true;
            }
        }

        /// <summary>
        /// Copies each corner's texture coordinate into the cache and marks the mesh for a rebuild
        /// only when at least one of them differs. Corner positions in particle.p have no such
        /// check, so changing them alone leaves updateMesh as it was.
        /// </summary>
        public void SetUV()
        {
            var i = 0;
            while (i < 4)
            {
                if (particle.p[i].tx != uv[i])
                {
                    uv[i] = particle.p[i].tx;
                    updateMesh = true;
                }
                i = i + 1;
            }
        }

        public void UpdateParticle(Cs2ParticleBase particleBase, byte particleAlpha)
        {
            SetPosition(particle.pos);
            SetRotate(particle.rot);
            SetScale(particle.scale);
            Color32 col = particle.col;
            // The byte operands are promoted to int, so the product cannot overflow before the
            // division. For example, alpha 200 with particleAlpha 128 gives 200*128/255 = 100
            // after integer truncation, and particleAlpha 255 keeps the alpha as it is.
            col.a = (byte)(col.a * particleAlpha / 0xff);
            SetColor(col);
            SetAnchor(particle.anchor);
            SetUV();
            
            SetBlendMode(particleBase.BlendMode);
        }

        /// <summary>
        /// Turns the particle blend mode into source and destination factors and writes them as
        /// shader floats. They go on the material object, not the property block, so they affect
        /// every draw that uses this material. Because blendMode starts at the enum's default
        /// value, a first call with that same value writes nothing.
        /// </summary>
        public void SetBlendMode(Cs2ParticleBase.BLENDMODE mode)
        {
            if (mode != blendMode)
            {
                blendMode = mode;

                float src, dst;

                switch (mode)
                {
                    case Cs2ParticleBase.BLENDMODE.BM_NORM:
                        src = (float)BlendMode.SrcAlpha;
                        dst = (float)BlendMode.OneMinusSrcAlpha;
                        break;
                    case Cs2ParticleBase.BLENDMODE.BM_ADD1:
                        src = (float)BlendMode.SrcAlpha;
                        dst = (float)BlendMode.One;
                        break;
                    case Cs2ParticleBase.BLENDMODE.BM_ADD2:
                        src = (float)BlendMode.One;
                        dst = (float)BlendMode.OneMinusSrcAlpha;
                        break;
                    case Cs2ParticleBase.BLENDMODE.BM_MUL:
                        src = (float)BlendMode.Zero;
                        dst = (float)BlendMode.SrcColor;
                        break;
                    case Cs2ParticleBase.BLENDMODE.BM_INV:
                        src = (float)BlendMode.OneMinusDstColor;
                        dst = (float)BlendMode.Zero;
                        break;
                    case Cs2ParticleBase.BLENDMODE.BM_DBL:
                        src = (float)BlendMode.DstColor;
                        dst = (float)BlendMode.One;
                        break;
                    // Any mode not listed above gets ordinary alpha blending, the same as BM_NORM.
                    default:
                        src = (float)BlendMode.SrcAlpha;
                        dst = (float)BlendMode.OneMinusSrcAlpha;
                        break;
                }

                material.SetFloat("_SrcFactor", src);
                material.SetFloat("_DstFactor", dst);
            }
        }

        /// <summary>
        /// Clear drops everything else held in the block, so _Color is the only per-draw override
        /// passed to DrawMesh.
        /// </summary>
        public void SetColor(Color32 col)
        {
            propertyBlock.Clear();
            propertyBlock.SetColor("_Color", col);
        }

        /// <summary>
        /// Position, rotation and scale flag the matrix only when the value actually changes, so
        /// repeated calls with the same state cause no rebuild.
        /// </summary>
        public void SetPosition(Vector3 pos)
        {
            if (position != pos)
            {
                position = pos;
                updateMatrix = true;
            }
        }

        public void SetRotate(Vector3 rot)
        {
            if (rotate != rot)
            {
                rotate = rot;
                updateMatrix = true;
            }
        }

        public void SetScale(Vector3 sc)
        {
            if (scale != sc)
            {
                scale = sc;
                updateMatrix = true;
            }
        }

        public void SetPriority(float pri)
        {
            if (priority != pri)
            {
                priority = pri;
                updateMatrix = true;
            }
        }

        /// <summary>
        /// Rebuilds the mesh and matrix only when their flags are set, then queues the quad for
        /// every camera (null camera) on layer 0, submesh 0, with the tint block. DrawMesh draws
        /// for the current frame only, so the quad shows only in frames where Draw is called.
        /// </summary>
        public void Draw()
        {
            if (updateMesh)
            {
                MakeMesh();
                updateMesh = false;
            }
            if (updateMatrix)
            {
                SetMatrix();
                updateMatrix = false;
            }
            UnityEngine.Graphics.DrawMesh(mesh, matrix, material, 0, null, 0, propertyBlock);
        }

        /// <summary>
        /// Reuses one Mesh and clears it before refilling, so vertex and index data from the
        /// previous build do not remain.
        /// </summary>
        private void MakeMesh()
        {
            if (mesh == null)
            {
                mesh = new Mesh();
            }
            else
            {
                mesh.Clear();
            }


            // Corners are stored in the order p0, p3, p2, p1. Mesh vertex 1 is therefore the (x,y)
            // corner and vertex 3 the (x,0) corner. Subtracting the anchor shifts the pivot.
            List<Vector3> vertices = new List<Vector3>()
            {
                particle.p[0].v - anchor,
                particle.p[3].v - anchor,
                particle.p[2].v - anchor,
                particle.p[1].v - anchor,
            };
            mesh.SetVertices(vertices);

            // The UVs use the same reordering, so each mesh vertex keeps its own corner's
            // coordinate.
            List<Vector2> uvs = new List<Vector2>()
            {
                uv[0],
                uv[3],
                uv[2],
                uv[1],
            };
            mesh.SetUVs(0, uvs);

            // Indices 0,3,1 give the corners p0, p1, p3, and 0,1,2 give p0, p3, p2. The two
            // triangles share the p0–p3 diagonal and together cover the quad.
            List<int> triangle = new List<int>()
            {
                0, 3, 1,
                0, 1, 2,
            };
            mesh.SetTriangles(triangle, 0);
        }

        /// <summary>
        /// Builds translation × Rz × Ry × Rx × scale, so a vertex is scaled first, then rotated
        /// about X, Y and Z in that order, then moved. Rotations are held in radians and are
        /// negated and converted to degrees for Quaternion.Euler. Y is subtracted, so a larger
        /// position.y moves the quad down.
        /// </summary>
        private void SetMatrix()
        {
            // Example: parent (100,200,0) with position (10,30,250) gives the translation (110,
            // 170, 2.5).
            matrix = Matrix4x4.Translate(new Vector3(parentPosition.x + position.x,
                parentPosition.y - position.y,
                PlanePriorityToZ(position.z) + parentPosition.z));
            matrix = matrix * Matrix4x4.Rotate(Quaternion.Euler(0, 0, 180f / Mathf.PI * -rotate.z));
            matrix = matrix * Matrix4x4.Rotate(Quaternion.Euler(0, 180f / Mathf.PI * -rotate.y, 0));
            matrix = matrix * Matrix4x4.Rotate(Quaternion.Euler(180f / Mathf.PI * -rotate.x, 0, 0));
            matrix = matrix * Matrix4x4.Scale(scale);

            finalPosition = new Vector3(parentPosition.x + position.x,
                parentPosition.y - position.y,
                PlanePriorityToZ(position.z) + parentPosition.z);
        }

        /// <summary>
        /// Divides by 100, so a depth value of 250 becomes 2.5 world units.
        /// </summary>
        private float PlanePriorityToZ(float pri)
        {
            return pri / 100f;
        }
    }
}

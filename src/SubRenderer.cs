/*
 * Base for per-graphic render helpers: it keeps the owning graphic for subclasses, and every
 * lifecycle hook is an empty virtual method, so a subclass overrides only the hooks it uses.
 */
using DalraDor.File;
using UnityEngine;

namespace DalraDor
{
    public class SubRenderer
    {
        protected CsGraphic OwnerGraphic;

        public SubRenderer(CsGraphic cg)
        {
            OwnerGraphic = cg;
        }

        public virtual void Dispose()
        {
        }

        public virtual void Create()
        {
        }

        public virtual void Update()
        {
        }
        public virtual void Invalidate()
        {
        }
        public virtual void Enable(bool enable)
        {
        }
        public virtual void SetRenderingOrder(int order)
        {
        }

        public virtual void ChangePlane(CsPlane parent)
        {
        }
    }
}

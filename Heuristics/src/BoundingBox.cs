/*
 * Holds four integer values r, l, u and d; Clone copies them field by field into a new instance,
 * so editing the copy leaves the source unchanged.
 */
using System;

namespace Heuristics
{
    class BoundingBox:ICloneable
    {
        public int r;
        public int l;
        public int u;
        public int d;

        public BoundingBox()
        {

        }
        public BoundingBox(int r_, int l_, int u_, int d_)
        {
            this.r = r_;
            this.l = l_;
            this.u = u_;
            this.d = d_;
        }

        /// <summary>
        /// Routes the untyped interface call to the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        public BoundingBox Clone()
        {
            BoundingBox cloneBBox = new BoundingBox();
            cloneBBox.d = d;
            cloneBBox.l = l;
            cloneBBox.r = r;
            cloneBBox.u = u;
            return cloneBBox;
        }
    }
}

/*
 * Holds four integer edge values and copies them field by field; Rectangle.checkBBox1 compares a
 * rectangle's corners against these edges, and Rectangle.Clone copies a box through the typed
 * Clone.
 */
using System;

namespace DefaultCBC
{
    class BoundingBox:ICloneable
    {
        public int r;
        public int l;
        public int u;
        public int d;
        public BoundingBox() { }
        public BoundingBox(int r_, int l_, int u_, int d_)
        {
            r = r_;
            l = l_;
            u = u_;
            d = d_;
        }

        /// <summary>
        /// The explicit interface member forwards to the typed Clone, so both return a new box.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public BoundingBox Clone()
        {
            BoundingBox clone = new BoundingBox();
            clone.d = this.d;
            clone.l = this.l;
            clone.r = this.r;
            clone.u = this.u;
            return clone;
        }
    }
}

using System;

namespace finalCode
{
    /// <summary>
    /// A box given by four indices, where -1 or the row or column count marks a wall. Two boxes are
    /// treated as duplicates only when all four fields are equal.
    /// </summary>
    class BoundingBox : ICloneable
    {
        // member variables
        public int r; // right most point
        public int l; // left most point
        public int u; // upper most point
        public int d; // lower most point

        // creates object that doesn't need parameters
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

        object ICloneable.Clone()
        {
            // Calls the typed Clone so that both interfaces return an independent copy of the
            // fields.
            return this.Clone(); // this calls the custome clone clarified below this function
        }

        /// <summary>
        /// Creates a new BoundingBox that is an exact copy of the current one.
        /// </summary>
        /// <returns>A copy of the selected BoundingBox.</returns>
        public BoundingBox Clone()
        {
            BoundingBox cloneBBox = new BoundingBox();
            cloneBBox.d = this.d;
            cloneBBox.l = this.l;
            cloneBBox.r = this.r;
            cloneBBox.u = this.u;
            return cloneBBox;

        } // simple clone code

    }

}

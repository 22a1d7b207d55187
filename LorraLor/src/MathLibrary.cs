namespace LorraLor
{
    /// <summary>
    /// Value type: assignment and passing copy both fields, so changing a copy never changes the
    /// original.
    /// </summary>
    public struct Coords
    {

        public double x;
        public double y;

        public Coords(double p1, double p2)
        {
            x = p1;
            y = p2;
        }
    }

    public struct SensorPoint
    {
        public double x;
        public double y;
        public double r;
        public double tick;

        /// <summary>
        /// Arguments map in order to x, y, r, tick; swapping them compiles silently since all are
        /// double.
        /// </summary>
        public SensorPoint(double p1, double p2, double p3, double p4)
        {
            x = p1;
            y = p2;
            r = p3;
            tick = p4;
        }
    }


}

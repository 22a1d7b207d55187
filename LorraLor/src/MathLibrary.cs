/*
 * Defines two mutable value types of doubles: a two-field coordinate pair and a four-field sensor
 * point, each with a constructor that sets every field.
 */
namespace LorraLor
{
    public struct Coords
    {

        public double x;
        public double y;

        public Coords(double x, double y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct SensorPoint
    {
        public double x;
        public double y;
        public double r;
        public double tick;

        /// <summary>
        /// Arguments go to the fields in declaration order; being a struct, copies made on
        /// assignment are independent.
        /// </summary>
        public SensorPoint(double x, double y, double r, double tick)
        {
            this.x = x;
            this.y = y;
            this.r = r;
            this.tick = tick;
        }
    }


}

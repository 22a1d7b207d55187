using System.Collections.Generic;

namespace PSmtDB
{
    /// <summary>
    /// Base of every model's calibration tables. smtdb maps a key to a 13-by-9 grid of sampled
    /// screen coordinates; addsmt maps a temperature position (0 to 239, 0.125° steps from 10°) to
    /// one of those keys. A model's x class sets both; its y class sets smtdb only.
    /// </summary>
    public class SmtDB
    {
        public Dictionary<int, int[,]> smtdb = new Dictionary<int, int[,]>();
        public int[] addsmt;

        /// <summary>
        /// Fills smtdb (and, for an x class, addsmt). The base holds no grids.
        /// </summary>
        public virtual void SetDb()
        {
        }

        /// <summary>
        /// Version of the table format that NewMath reports as versionDb.
        /// </summary>
        public int GetVersion()
        {
            return 1;
        }

        /// <summary>
        /// The ideal 13-by-9 grid of one axis: the x or y reference coordinate of every node, as
        /// NewMath's SetTotalIdealPoints lays them out without the pixel offset. Models without
        /// measured grids use it, so the matrix correction leaves a point where it is.
        /// </summary>
        protected static int[,] IdealGrid(bool xAxis)
        {
            int[] refX = { 50, 100, 200, 370, 540, 710, 880, 980, 1030 };
            int[] refY = { 30, 50, 100, 150, 420, 690, 960, 1230, 1500, 1770, 1820, 1870, 1890 };
            int[,] grid = new int[13, 9];
            for (int row = 0; row < 13; row++)
                for (int col = 0; col < 9; col++)
                    grid[row, col] = xAxis ? refX[col] : refY[row];
            return grid;
        }

        /// <summary>
        /// An addsmt that names one key at all 240 temperature positions.
        /// </summary>
        protected static int[] SingleKey(int key)
        {
            int[] list = new int[240];
            for (int i = 0; i < list.Length; i++)
                list[i] = key;
            return list;
        }
    }
}

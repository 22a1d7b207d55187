namespace PSmtDB
{
    /// <summary>
    /// Y-axis tables for the SMT32A model. No measured y grids exist: each of the fifteen keys of
    /// SMT32ADBx gets the ideal reference grid, so only the x axis is corrected.
    /// </summary>
    public class SMT32ADBy : SmtDB
    {
        public override void SetDb()
        {
            int[] keys = { 13000, 13875, 14125, 15375, 17750, 20125, 21375, 23000, 25250, 26250,
                           26625, 28125, 29875, 31250, 33000 };
            foreach (int key in keys)
                smtdb.Add(key, IdealGrid(false));
        }
    }
}

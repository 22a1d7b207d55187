namespace PSmtDB
{
    /// <summary>
    /// X-axis tables for the SMT50K model. No measured grid exists for it: its one grid is the
    /// ideal reference grid, and every temperature position names that grid's key.
    /// </summary>
    public class SMT50KDBx : SmtDB
    {
        public override void SetDb()
        {
            smtdb.Add(25000, IdealGrid(true));
            addsmt = SingleKey(25000);
        }
    }
}

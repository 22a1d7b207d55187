namespace PSmtDB
{
    /// <summary>
    /// Y-axis tables for the SMT55K model: the ideal reference grid under the key of SMT55KDBx.
    /// </summary>
    public class SMT55KDBy : SmtDB
    {
        public override void SetDb()
        {
            smtdb.Add(25000, IdealGrid(false));
        }
    }
}

namespace PSmtDB
{
    /// <summary>
    /// Y-axis tables for the SMT50K model: the ideal reference grid under the key of SMT50KDBx.
    /// </summary>
    public class SMT50KDBy : SmtDB
    {
        public override void SetDb()
        {
            smtdb.Add(25000, IdealGrid(false));
        }
    }
}

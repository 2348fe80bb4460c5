namespace Application.Dal.DataModel
{
    /// <summary>
    /// The same model as RENDARENEntities under its own connection string name.
    /// </summary>
    public partial class CPSEntities : RENDARENEntities
    {
        public CPSEntities()
            : base("name=CPSEntities")
        {
        }
    }
}

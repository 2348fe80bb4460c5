/*
 * Records a decision text with who created and last modified it and when.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class Acceptorreject
    {
        /// <summary>
        /// EF picks Id as the key by its naming convention.
        /// </summary>
        public int Id { get; set; }
        public string Decision { get; set; }
        public string CreatedBy { get; set; }
        public Nullable<System.DateTime> CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public Nullable<System.DateTime> ModifiedOn { get; set; }
    }
}

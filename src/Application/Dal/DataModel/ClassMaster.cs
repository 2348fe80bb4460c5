/*
 * Lookup row naming a class under a numeric Id.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class ClassMaster
    {
        public int Id { get; set; }
        public string Class { get; set; }
    }
}

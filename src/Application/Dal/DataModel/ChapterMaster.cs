/*
 * Lookup row giving a chapter its name under a numeric Id.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class ChapterMaster
    {
        public int Id { get; set; }
        public string ChapterName { get; set; }
    }
}

/*
 * Holds an answer option linked to a class and question by nullable ints, with an IsEnabled flag.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class OptionMaster
    {
        public int Id { get; set; }
        public Nullable<int> Class { get; set; }
        public Nullable<int> Question { get; set; }
        public string Answer { get; set; }
        public Nullable<bool> IsEnabled { get; set; }
    }
}

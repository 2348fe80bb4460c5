/*
 * Holds a question and its answer tied to class, subject and chapter numbers, with an IsEnabled
 * flag.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class QuestionMaster
    {
        public int Id { get; set; }
        /// <summary>
        /// These are nullable ints; QuestionViewModel carries the same three as text.
        /// </summary>
        public Nullable<int> Class { get; set; }
        public Nullable<int> Subject { get; set; }
        public Nullable<int> Chapter { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
        public Nullable<bool> IsEnabled { get; set; }
    }
}

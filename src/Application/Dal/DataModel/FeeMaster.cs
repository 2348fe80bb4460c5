/*
 * Holds a fee amount for a category number and a Standed given as text.
 */
namespace Application.Dal.DataModel
{
    using System;

    public partial class FeeMaster
    {
        public int Id { get; set; }
        public Nullable<int> CategoryId { get; set; }
        public string Standed { get; set; }
        public Nullable<decimal> Amount { get; set; }
    }
}
